/*
 * Serializable pair of a name and an audio clip for inspector fields.
 */
using UnityEngine;

[System.Serializable]
public class MenuTitleNewsSounds {

	public string name;

	public AudioClip audioClip;
}
