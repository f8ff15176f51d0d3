/*
 * Keeps a RectTransform's left and right edges inside a screen safe area by changing offsetMin and
 * offsetMax. Awake records the starting offsets. ApplySafeArea compares the safe rect with the
 * rect's screen position. It pushes an edge inward when the safe area cuts into it, and pulls the
 * edge back toward its recorded start when the safe area later leaves room. Each side either
 * insets, moving only that edge, or moves the whole rect.
 */
using UnityEngine.UI;
using UnityEngine;



public class GameEngineSafeAreaInset : GameEngineSafeAreaBase {

    public InsetMode insetLeft;
    public InsetMode insetRight;

    [HideInInspector]
    public Vector2 initialSize;
    [HideInInspector]
    public Vector2 initialOffsetMin;
    [HideInInspector]
    public Vector2 initialOffsetMax;

    /// <summary>
    /// Inset changes only the edge on that side, so the width changes; Move shifts both edges by
    /// the same amount, so the width is kept.
    /// </summary>
    public enum InsetMode
    {
		Inset,
		Move
    }

	public override void Awake()
	{
        base.Awake();

	    // Captured after base.Awake. ApplySafeArea never gives an edge back past these starting
	    // offsets.
	    initialSize = rectTransform.rect.size;
		initialOffsetMin = rectTransform.offsetMin;
        initialOffsetMax = rectTransform.offsetMax;
	}

	public override void ApplySafeArea(Rect safeArea)
	{
        // -Vector2.one marks an offset as unchanged; at the end only values that differ from it
        // and from the current offset are written.
        var newOffsetMin = -Vector2.one;
        var newOffsetMax = -Vector2.one;

		if( debug )
		{
            Debug.Log("SafeArea  : " + safeArea);
			Debug.Log("ScreenRect: " + this.GetScreenRectPosition(rectTransform) + ", left: " + GetScreenRectPosition(rectTransform).left + ", right: " + GetScreenRectPosition(rectTransform).right);
			Debug.Log("initialOffsetMin: " + initialOffsetMin + ", max: " + initialOffsetMax);
			Debug.Log("currentOffsetMin: " + rectTransform.offsetMin + ", max: " + rectTransform.offsetMax);
		}
		//left
		float offsetX = safeArea.left - this.GetScreenRectPosition(rectTransform).left;
        // A negative gap means the left edge is further in than the safe area needs. The edge
        // returns only as far as it was inset beyond initialOffsetMin, otherwise it stays.
        if (offsetX < -0.5f)
        {
            if (rectTransform.offsetMin.x > initialOffsetMin.x)
            {
                offsetX = initialOffsetMin.x - rectTransform.offsetMin.x;
            }
            else
            {
                offsetX = 0.0f;
            }
        }
		// Gaps within half a unit count as aligned. Example: safe left 88 and rect left 0 give
		// offsetX 88, so offsetMin.x grows by 88.
		if (offsetX > 0.5f || offsetX < -0.5f)
		{
			if (debug)
			{
				Debug.Log("inset left by " + offsetX);
			}

			newOffsetMin = rectTransform.offsetMin + new Vector2(offsetX, 0.0f);
            if (insetLeft == InsetMode.Move)
			{
				newOffsetMax = rectTransform.offsetMax + new Vector2(offsetX, 0.0f);
			}
			
		}
		//right
		offsetX = safeArea.right - this.GetScreenRectPosition(rectTransform).right;
        // Mirror of the left side: a positive gap is spare room, and offsetMax.x is only pulled
        // back toward initialOffsetMax.
        if (offsetX > 0.5f)
		{
            if (rectTransform.offsetMax.x < initialOffsetMax.x)
            {
                offsetX = initialOffsetMax.x - rectTransform.offsetMax.x;
            }
            else
            {
                offsetX = 0.0f;
            }
        }
		if (offsetX < -0.5f || offsetX > 0.5f)
		{
            if (debug)
			{
				Debug.Log("inset right by " + offsetX);
			}
            // In Move mode this newOffsetMin replaces any value the left step computed.
            if (insetRight == InsetMode.Move)
			{
				newOffsetMin = rectTransform.offsetMin + new Vector2(offsetX, 0.0f);
			}
            newOffsetMax = rectTransform.offsetMax + new Vector2(offsetX, 0.0f);
        }

        //update offset min max
		if (newOffsetMin != -Vector2.one && newOffsetMin != rectTransform.offsetMin)
		{
			rectTransform.offsetMin = newOffsetMin;
		}
        if (newOffsetMax != -Vector2.one && newOffsetMax != rectTransform.offsetMax)
        {
            rectTransform.offsetMax = newOffsetMax;
        }
	}
}
