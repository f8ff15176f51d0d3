/*
 * Binds the engine's generic autoplay base to this type; its own members do nothing.
 */
using UnityEngine;
using Rewired;

public class Autoplay : GameEngineAutoplay<Autoplay> {

	public Autoplay() {
	}

	void Start() {
	}

	void Update() {
	}
}
