/*
 * Hides every listed object on Awake, then reactivates a random subset of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomObjectEnabler : MonoBehaviour
{
	private void Awake()
	{
		List<GameObject> list = new List<GameObject>(this.gameObjects);
		// The int upper bound of Range is exclusive, hence the +1, so min 2 and max 4 picks 2, 3
		// or 4. Removing each pick prevents repeats, and the loop stops early when the list runs
		// out.
		int amount = UnityEngine.Random.Range(this.minAmount, this.maxAmount + 1);
		foreach (GameObject gameObject in this.gameObjects)
		{
			gameObject.SetActive(false);
		}
		while (amount > 0)
		{
			if (list.Count == 0)
			{
				break;
			}
			GameObject picked = list[UnityEngine.Random.Range(0, list.Count)];
			list.Remove(picked);
			picked.SetActive(true);
			amount--;
		}
	}

	public GameObject[] gameObjects;

	public int minAmount;

	public int maxAmount;
}
