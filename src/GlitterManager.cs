/*
 * Keeps a fixed pool of fifty glitter objects under this UI object and spawns them at a random
 * rate while isEmitting is set. Start builds the pool and deactivates every member. Update then
 * splits elapsed time into 0.01-second slots, and each slot has a glitterChance-in-100 chance to
 * reactivate the next pooled object and pass it to Glitter.Activate, which later switches it off
 * again.
 */
using UnityEngine;
using System.Collections;

public class GlitterManager : MonoBehaviour {
	private const int MAX_CNT_GLITTER = 50;
	private const int STD_GLITTER_CHANCE = 4;
	public GameObject prefabGlitter;
	private ArrayList glitters = new ArrayList(MAX_CNT_GLITTER);

	private int glitterChance = 10;
	private float activationDelta = 0.01f;
	public bool isEmitting = false;

	private int lastActivatedIndex;
	private float collectedDeltaTime = 0f;


	// Use this for initialization
	void Start () {
		isEmitting = true;
		collectedDeltaTime = 0;
		this.InitGlitters();
		this.Reset();
		
	}
	
	// Update is called once per frame
	void Update () {
		if (isEmitting) {
			collectedDeltaTime += Time.deltaTime;
			
			// Time left over below one slot is carried forward by the subtraction below, so a
			// 0.035 s frame gives about three slots and keeps 0.005 s for the next frame.
			int cntInterval = (int)(collectedDeltaTime /activationDelta);
			for (int i = 0 ; i < cntInterval; i++) {
				//Probability of happening x% glitterChance /100 
				if (UnityEngine.Random.Range (0, 100) < glitterChance) {
					GameObject glitter = GetInactiveGlitter ();
					if (glitter != null) {
						glitter.SetActive (true);
						Glitter script = glitter.GetComponent<Glitter> ();

						RectTransform glitterMask =  gameObject.GetComponent<RectTransform>();

						// Re-parenting and then moving the glitter to first sibling makes it draw
						// before, and so behind, the other children.
						glitter.transform.SetParent(null);
						glitter.transform.SetParent(gameObject.transform);
						glitter.transform.SetAsFirstSibling();
						script.Activate(0 , glitterMask.rect.width * gameObject.transform.localScale.x, glitterMask.rect.height * gameObject.transform.localScale.y , - 50);
					}
				}
				collectedDeltaTime -= activationDelta;
			}
		}
	}

	//To Get Inactive glitter
	private GameObject GetInactiveGlitter () {
		// Only the next slot in round-robin order is tried; if that glitter is still active,
		// nothing else is searched and this slot spawns nothing.
		lastActivatedIndex++;
		
		if (lastActivatedIndex >= MAX_CNT_GLITTER) {
			lastActivatedIndex = 0;
		}
		
		GameObject glitter = (GameObject) glitters [lastActivatedIndex];
		
		if (glitter != null && !glitter.activeSelf) {
			return glitter;
		}
	
		return null;
	}

	//FUnction to init a glitter based on MAx Count
	private void InitGlitters() {
		for (int i = 0; i < MAX_CNT_GLITTER; i++) {
			GameObject glitter = Instantiate(prefabGlitter);
			glitters.Add(glitter);
			glitter.transform.SetParent(gameObject.transform);
		}
	}

	//Function to reset the emission with deactivating all glitters.
	private void Reset () {
		DeactivateAllGlitter();
		isEmitting = true;
	}

	//Function to Deactivate All
	private void DeactivateAllGlitter () {
		for (int i = 0; i < MAX_CNT_GLITTER; ++i) {
			GameObject glitter = (GameObject)glitters [i];
			glitter.SetActive(false);
		}
	}
}
