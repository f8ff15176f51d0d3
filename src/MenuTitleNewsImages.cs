/*
 * Serializable pair of a name and a sprite for Unity inspector fields.
 */
using UnityEngine;

[System.Serializable]
public class MenuTitleNewsImages {

	public string name;

	public Sprite sprite;
}
