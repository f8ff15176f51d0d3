using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One falling, spinning, flickering particle; it runs until its y drops to deactivationY, then
/// disables itself for reuse.
/// </summary>
public class Glitter : MonoBehaviour {
	private SpriteRenderer spriteRenderer;
	private float deactivationY;

	private enum ScaleMode{
		Grow,
		Shrink
	}

	//Velocity
	private float fallSpeed;
	private float sideSpeed;
	private float baseScale = 1f;
	private float scaleSpeed = 1f;
	private ScaleMode scaleMode = ScaleMode.Shrink;

	private float rotationChange;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 position = transform.position;
		// Checked before moving, so a particle that crosses the limit is drawn one more frame
		// below it.
		if(position.y <= this.deactivationY) {
			Deactivate();
			return;
		}
		//Decrease y pos by fallSpeed
		position.y = position.y + this.fallSpeed * Time.deltaTime;
		position.x = position.x + this.sideSpeed * Time.deltaTime;
		transform.position = position;

		transform.Rotate(new Vector3(0f,0f,rotationChange*Time.deltaTime));

		Vector3 scale = transform.localScale;
		switch (this.scaleMode) {
		case ScaleMode.Shrink:
			// scaleSpeed is applied per frame, not per second, so the flicker rate follows the
			// frame rate.
			scale.y -= this.scaleSpeed;
			if(scale.y< 0.05) {
				// The shrunken scale is not written here, so y stays at or above 0.05 and the next
				// frame starts growing.
				this.scaleMode = ScaleMode.Grow;
			}else {
				transform.localScale = scale;
			}
			break;
		case ScaleMode.Grow:
			scale.y += this.scaleSpeed;
			if(scale.y > this.baseScale) {
				this.scaleMode = ScaleMode.Shrink;
			}else {
				transform.localScale = scale;
			}
			break;
		}
	}

	/*
	 * Function to Activate
	 * Description : Set Random X value
	 				 Set a random Image Color
	* 				 Set the deactivationY
	 * Parameters : minX - lowest value of initial X position for particle 
	 * 				maxX - highest value of initial X position for particle
	 * 				actY - Y position of of initial y position for particle
	 * 				deacY - Set the deactivationY
	 */
	public void Activate(float minX, float maxX, float actY, float deacY) {
		float posX = UnityEngine.Random.Range(minX, maxX);
		transform.position = new Vector3(posX, actY);
		Image img = GetComponent<Image>();
		
		// The upper bound is exclusive for integers, so n is 0, 1 or 2 and one colour is always
		// set.
		int n = UnityEngine.Random.Range (0,3);
		
		if(n == 0) {
			img.color = new Color32(255, 0, 0, 222);
		}else if(n == 1) {
			img.color = new Color32(50, 50, 255, 222);
		}else if(n == 2) {
			img.color = new Color32(255, 255, 255, 222);
		}
		
		//To always have constant speed irrespektive of resulution;
		float scaleActivationValue = GameEngineMath.ScaleValueWithSource(actY, 320f, 640f, .5f, 1);
		
		// Integer Range, so spin is a whole number of degrees per second from -60 to 59.
		rotationChange = UnityEngine.Random.Range(-60,60);
		fallSpeed = UnityEngine.Random.Range(-220f, -170f) *scaleActivationValue;
		sideSpeed = UnityEngine.Random.Range(-100f, 100f) *scaleActivationValue;
		baseScale =  UnityEngine.Random.Range(0.7f, 1f);
		transform.localScale = new Vector3(baseScale, baseScale, baseScale);
		this.scaleMode = ScaleMode.Shrink;
		scaleSpeed = UnityEngine.Random.Range(6f, 11f) * 0.02f;
		
		this.deactivationY = deacY;
	}

	/*
	 * Function to Deactivate
	 * Description : Deactivate the current object
	 */
	private void Deactivate () {
		gameObject.SetActive(false);	
	}
}
