/*
 * Widens a LayoutElement's minimum width by how far the element's screen rect reaches past the
 * safe area on the left, the right or both. Awake records the starting minWidth. Every
 * ApplySafeArea call recomputes from that value, so repeated calls do not add up.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Rewired;

using UnityEngine.Purchasing;

using CI.QuickSave;
using Immersive.OrientationHelper;

using UnityStandardAssets.ImageEffects;

using TMPro;


using Facebook.Unity;
using ExitGames.Client.Photon;

public class GameEngineSafeAreaAdjustLayoutElement : GameEngineSafeAreaBase
{
	public enum InsetMode
	{
		None,
		Enlarge
	};
    public InsetMode insetLeft = InsetMode.None;
    public InsetMode insetRight = InsetMode.None;

    [HideInInspector]
    public float initialLayoutElementMinimumSize = 0;

	LayoutElement layoutElement = null;

    public override void Awake()
    {
        base.Awake();

        // Store Element
		layoutElement = GetComponent<LayoutElement>();
        if (layoutElement != null)
        {
            initialLayoutElementMinimumSize = layoutElement.minWidth;	
        }
    }

    public override void ApplySafeArea(Rect safeArea)
    {
        switch (insetLeft)
        {
            case (InsetMode.Enlarge):
            {
                // A safe area starting at x 44 over an element at x 0 with a starting width of 100
                // gives a minWidth of 144. layoutElement must exist whenever a side is Enlarge,
                // because it is used here without a check.
                var left = (safeArea.left - GetScreenRectPosition(rectTransform).left);
                layoutElement.minWidth = (initialLayoutElementMinimumSize + left);
                break;
            }
        }

        // If both sides are Enlarge, the right-side width adds to the left-side one.
        switch (insetRight)
        {
            case (InsetMode.Enlarge):
            {
                // Continuing that example, a right inset of 34 raises 144 to 178; with only the
                // right side set to Enlarge, it would give 134.
                var right = (GetScreenRectPosition(rectTransform).right - safeArea.right);
                layoutElement.minWidth = ((insetLeft == InsetMode.Enlarge ? layoutElement.minWidth : initialLayoutElementMinimumSize) + right);
                break;
            }
        }
    }
};
