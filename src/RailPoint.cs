/*
 * Marks a rail point, and its Start method is empty and does nothing.
 */
using UnityEngine;

public class RailPoint : MonoBehaviour
{
	private void Start()
	{
	}
}
