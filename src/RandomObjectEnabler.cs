using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On Awake, switches off every listed object, then switches on a random set of minAmount to
/// maxAmount of them, each picked at most once.
/// </summary>
public class RandomObjectEnabler : MonoBehaviour
{
	private void Awake()
	{
		List<GameObject> list = new List<GameObject>(this.gameObjects);
		// The int overload of Random.Range excludes its upper bound, hence maxAmount + 1.
		int num = UnityEngine.Random.Range(this.minAmount, this.maxAmount + 1);
		foreach (GameObject gameObject in this.gameObjects)
		{
			gameObject.SetActive(false);
		}
		while (num > 0)
		{
			// Stops early when the count asked for is larger than the list.
			if (list.Count == 0)
			{
				break;
			}
			GameObject gameObject2 = list[UnityEngine.Random.Range(0, list.Count)];
			list.Remove(gameObject2);
			gameObject2.SetActive(true);
			num--;
		}
	}

	public GameObject[] gameObjects;

	public int minAmount;

	public int maxAmount;
}
