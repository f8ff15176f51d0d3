/*
 * Calls the virtual ApplySafeArea with the current safe area, in GameEngineSafeArea's 1136 by 640
 * space, whenever the screen size, safe area or RectTransform has changed since the last
 * LateUpdate. Awake caches the RectTransform and its starting rect for subclasses.
 */
using UnityEngine;

public class GameEngineSafeAreaBase : MonoBehaviour {
	protected RectTransform rectTransform;

	protected Rect initialRectTransform;

	private Vector2 lastScreenSize;

	public bool debug = false;

	//this Rect contains the safeArea
	Rect lastSafeArea = new Rect( 0, 0, 0, 0 );

	public virtual void Awake() {
		rectTransform = GetComponent<RectTransform>();
		initialRectTransform = rectTransform.rect;
	}

	public Rect GetScreenRectPosition( RectTransform rectTransform ) {
		// Scales position into the 1136-wide space: on a 2272-pixel screen the factor is 0.5, so x
		// = 1000 becomes 500, and a 200-wide rect with pivot 0.5 starts at 400. Only x and width
		// are filled.
		float scaleFactor = 1136.0f / Screen.width;

		Vector2 position = rectTransform.position * scaleFactor;
		Vector2 size = rectTransform.rect.size;
		Vector2 pivot = rectTransform.pivot;

		position.x -= size.x * pivot.x;

		return new Rect( position.x, 0, size.x, 0 );
	}

	public virtual void ApplySafeArea( Rect safeArea ) {
	}

	public virtual void LateUpdate() {
		bool hasChanged = false;

		if ( lastScreenSize.x != Screen.width ) {
			hasChanged = true;
		} else if ( lastScreenSize.y != Screen.height ) {
			hasChanged = true;
		}

		Rect safeArea = GameEngineSafeArea.GetSafeArea();
		if ( lastSafeArea != safeArea ) {
			hasChanged = true;
		}

		if ( rectTransform.hasChanged ) {
			hasChanged = true;
		}

		if ( hasChanged ) {
			lastScreenSize.x = Screen.width;
			lastScreenSize.y = Screen.height;
			lastSafeArea = safeArea;

			ApplySafeArea( safeArea );
		}
	}
}
