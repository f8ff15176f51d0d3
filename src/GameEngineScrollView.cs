/*
 * Moves a ScrollRect's content by easing its anchoredPosition toward lerpTarget in Update, on the
 * axis chosen by scrollRect.vertical. Targets come from three places: the
 * verticalNormalizedPosition setter (used by Scroll), EnsureVisible when input focus lands on a
 * different content child, and SnapToCenterNode once a drag ends and the fling slows. The drag
 * handlers stop easing so the user's drag is not fought. The shared flags lerp, dragEnd,
 * reachedMin, reachedMax and scrollDone decide what Update does. Positions treat the scroll range
 * as running from minus to plus half of the content size minus the viewport size.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;



public class GameEngineScrollView : GameEngineNavigatableContent, IBeginDragHandler, IEndDragHandler, IDragHandler

{
    private ScrollRect scrollRect;
 
	private RectTransform rectTransformViewport;
	private RectTransform rectTransformScrollRect;
	private RectTransform contentRectTransform;
    public bool snapToCenter = true;

	/// <summary>
	/// Easing rate after focus moves; scrollSpeedOnSnap is the rate after a drag, and scrollSpeed
	/// holds whichever is current.
	/// </summary>
	public float scrollSpeedOnFocusSelect = 10;
	public float scrollSpeedOnSnap = 2;
    private float scrollSpeed = 10;

	// Animated 
	private RectTransform selectedRectTransform;
    private Vector3 selectedDifference;
    private float contentDifference;
    private float selectedPosition;
    private float currentScrollRectPosition;
    /// <summary>
    /// Bounds that EnsureVisible compares the focused child's position against; outside them it
    /// scrolls.
    /// </summary>
    private float above;
    private float below;
    private Vector3 positionSelected;
    private Vector3 positionRect;
    /// <summary>
    /// Set when the focused child needs no scrolling; Update then skips focus tracking until a new
    /// selection arrives.
    /// </summary>
    private bool scrollDone;
    private bool drag;
    private bool dragEnd;
    private bool lerp;
    private Vector2 lerpTarget;
    /// <summary>
    /// Set when a drag is released past an end of the range, so easing pulls the content back to
    /// that end.
    /// </summary>
    private bool reachedMin;
    private bool reachedMax;

	/// <summary>
	/// Content child that last received focus; scrolling happens only when focus moves to a
	/// different child.
	/// </summary>
	public GameObject lastFocusedGameObject;

	/// <summary>
	/// Unscaled time keeps easing going while Time.timeScale is zero.
	/// </summary>
	public bool useUnscaledDeltaTime;

	public enum ScrollTo
	{
		Top,
		Bottom
	};

	/// <summary>
	/// The setter hands the value to ScrollRect and eases toward it.
	/// </summary>
	public float verticalNormalizedPosition 
	{
		get
		{	
			return scrollRect.verticalNormalizedPosition;
		}
		set 
		{
			// Refreshes layout so the sizes read below are current.
			Canvas.ForceUpdateCanvases();

			if(contentRectTransform == null)
			{
				return;
			}

			scrollRect.verticalNormalizedPosition = value;

			lerp = true;

			lerpTarget = contentRectTransform.anchoredPosition;

			if(scrollRect.vertical)
			{
				if(contentRectTransform.rect.height < rectTransformViewport.rect.height)
				{
					lerpTarget.y = 0.0f;
				}
				else
				{
					var diff = contentRectTransform.rect.height - rectTransformViewport.rect.height;
					// Maps 1 to -diff/2 and 0 to +diff/2. Example: content 1000 and viewport 400
					// give diff 600, so 1 targets -300, 0.5 targets 0 and 0 targets 300.
					lerpTarget.y = diff / 2.0f - (diff*value);
				}
			}
			else
			{
				// A horizontal ScrollRect gets the same mapping on x.
				if (contentRectTransform.rect.width < rectTransformViewport.rect.width)
				{
					lerpTarget.x = 0.0f;

				} 

				else
				{
					var diff = contentRectTransform.rect.width - rectTransformViewport.rect.width;
					lerpTarget.x = diff / 2.0f - (diff * value);

				}

			}

			// Clears end and drag state so Update neither clamps to an old end nor starts a snap
			// over this target.
			reachedMax = false;
			reachedMin = false;
			scrollDone = false;
			dragEnd = false;
            drag = false;

		}
	}


	public override void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();


		rectTransformScrollRect = scrollRect.GetComponent<RectTransform>();
		rectTransformViewport = scrollRect.viewport.GetComponent<RectTransform>();
        // The inherited content is assigned before base.Awake runs.
        content = scrollRect.content;
        this.contentRectTransform = content;




		scrollDone = false;


        base.Awake();
	}

	void OnEnable()
	{
		// Resumes focus tracking each time the view is enabled.
		scrollDone = false;
	}

	void Reset()
	{
		lerp = false;
		reachedMin = false;
		reachedMax = false;
		scrollDone = false;
        drag = false;
		dragEnd = false;
		lastFocusedGameObject = null;
	}

	public void Scroll(ScrollTo scrollTo, bool animated = true)
	{
		Reset();

        if (scrollTo == ScrollTo.Top)
		{
			verticalNormalizedPosition = 1;
		}
		else
		{
			verticalNormalizedPosition = 0;
		}


		// The target was set before the rebuild and is set again after it, so the final target
		// uses the rebuilt sizes.
		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransformScrollRect);



        if (scrollTo == ScrollTo.Top)
		{
			verticalNormalizedPosition = 1;
		}
		else
		{
			verticalNormalizedPosition = 0;
		}

		if (!animated)
		{
			if (this.contentRectTransform == null)
				return;

			// Jumps straight to the target; lerp stays set, so Update keeps easing toward the
			// position already reached.
			contentRectTransform.anchoredPosition = lerpTarget;

		}
	}

	public void EnsureVisible(GameObject child)
	{
		selectedRectTransform = child.GetComponent<RectTransform>();



		positionSelected = selectedRectTransform.anchoredPosition;
		positionRect = rectTransformViewport.anchoredPosition;

		if (scrollRect.vertical)
		{
			// selectedPosition is compared with above and below on one scale along the scroll
			// axis.
			selectedDifference = rectTransformViewport.anchoredPosition - selectedRectTransform.anchoredPosition;
			contentDifference = contentRectTransform.rect.height - rectTransformViewport.rect.height;

			// Confusing to me but it works
			selectedPosition = contentRectTransform.rect.height - selectedDifference.y;

			// Example: contentDifference 600 and normalizedPosition 0.5 give 300; with viewport
			// 400 and child height 100, above is 650 and below 350.
			currentScrollRectPosition = scrollRect.normalizedPosition.y * contentDifference;
			above = currentScrollRectPosition - (selectedRectTransform.rect.height / 2.0f) + rectTransformViewport.rect.height;
			below = currentScrollRectPosition + (selectedRectTransform.rect.height / 2.0f);
		}
		else
		{
			selectedDifference = rectTransformViewport.anchoredPosition - selectedRectTransform.anchoredPosition;
			contentDifference = contentRectTransform.rect.width - rectTransformViewport.rect.width;

			// Confusing to me but it works
			selectedPosition = -selectedDifference.x;

			currentScrollRectPosition = scrollRect.normalizedPosition.x * contentDifference;
            
			above = currentScrollRectPosition - (selectedRectTransform.rect.width / 2.0f) + rectTransformViewport.rect.width;
			below = currentScrollRectPosition + (selectedRectTransform.rect.width / 2.0f);
		}


		if (selectedPosition > above)
		{
			// The child lies past the far bound, so scroll by the overshoot. Continuing the
			// example, selectedPosition 700 gives offset 50, position 350, normalized about 0.583
			// and a target of 300 - 350 = -50.
			var offset = selectedPosition - above;
			var newScrollRectPosition = currentScrollRectPosition + offset;
			float newNormalizedPosition = 0;

			// With no scroll range, normalized 1 still maps to a target of 0 because the
			// half-range is 0.
			if (contentDifference == 0)
			{
				newNormalizedPosition = 1;
			}
			else
			{
				newNormalizedPosition = newScrollRectPosition / contentDifference;
			}

			if (scrollRect.vertical)
			{
				// Same mapping as the verticalNormalizedPosition setter: half the range minus the
				// normalized value times the full range.
				lerpTarget.y = (((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f) - (newNormalizedPosition * 2.0f) * ((contentRectTransform.rect.height - rectTransformViewport.rect.height)/2.0f));
			}
			else
			{

				lerpTarget.x = (((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f) - (newNormalizedPosition * 2.0f) * ((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f));
			}

			lerp = true;
		}
		else if (selectedPosition < below)
		{
			// The child lies before the near bound; the negative offset scrolls back.
			var offset = selectedPosition - below;
			var newScrollRectPosition = currentScrollRectPosition + offset;

			float newNormalizedPosition = 0;

			if (contentDifference == 0)
			{
				newNormalizedPosition = 1;
			}
			else
			{
				newNormalizedPosition = newScrollRectPosition / contentDifference;
			}

			if (scrollRect.vertical)
			{
				lerpTarget.y = (((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f) - (newNormalizedPosition * 2.0f) * ((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f));
			}
			else
			{

				lerpTarget.x = (((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f) - (newNormalizedPosition * 2.0f) * ((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f));
			}
			lerp = true;
		}
        else
        {
            // Already visible: focus tracking pauses until a new selection.
            scrollDone = true;
		}
	}

    void Update()
    {
		// No children means nothing to ease toward or snap to.
		if(contentRectTransform.childCount == 0)
		{
			return; 
		}

		// After a drag, note whether the content was released past either end of its range.
		if(dragEnd)
		{
			if(scrollRect.vertical)
			{
				if(contentRectTransform.anchoredPosition.y < -((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f))
				{
					reachedMin = true;
					reachedMax = false;
				}
				if(contentRectTransform.anchoredPosition.y > ((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f))
				{
					reachedMax = true;
					reachedMin = false;
				}
			}
			else
			{
				// The width check keeps content narrower than the viewport, whose range would be
				// negative, from being flagged.
				if(contentRectTransform.rect.width >= rectTransformViewport.rect.width && contentRectTransform.anchoredPosition.x < -((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f))
				{
					reachedMin = true;
					reachedMax = false;
				}
				if(contentRectTransform.rect.width >= rectTransformViewport.rect.width && contentRectTransform.anchoredPosition.x > ((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f))
				{
					reachedMax = true;
					reachedMin = false;
				}
			}
		}

		if(lerp)
		{
			if(scrollRect.vertical)
			{
				// An end reached during the drag overrides any snap target and pulls the content
				// back to that end.
				if(reachedMin)
				{
					lerpTarget.y = -((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f);
				}
				else if(reachedMax)
				{
					lerpTarget.y = ((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f);
				}
			}
			else
			{
				if(reachedMin)
				{
					lerpTarget.x = -((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f);
				}
				else if(reachedMax)
				{
					lerpTarget.x = ((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f);
				}
			}

			if (useUnscaledDeltaTime)
			{
				// Each frame covers scrollSpeed times the frame time of the remaining distance.
				// Example: speed 10 at 0.016 s covers 16%, so motion slows near the target.
				contentRectTransform.anchoredPosition = Vector2.Lerp(contentRectTransform.anchoredPosition, lerpTarget, scrollSpeed * Time.unscaledDeltaTime);
			}
			else
			{
				contentRectTransform.anchoredPosition = Vector2.Lerp(contentRectTransform.anchoredPosition, lerpTarget, scrollSpeed * Time.deltaTime);
			}

		}

		if(dragEnd)
		{
			if(scrollRect.vertical)
			{
				// Snapping waits until the fling speed on the scroll axis drops below 20; dragEnd
				// is cleared first so the snap starts once.
				if(Mathf.Abs(scrollRect.velocity.y) < 20)
				{
					dragEnd = false;
					SnapToCenterNode();
				}
			}
			else
			{
				if(Mathf.Abs(scrollRect.velocity.x) < 20)
				{
					dragEnd = false;
					SnapToCenterNode();
				}
			}
		}

        if (scrollDone)
        {
            // A fresh selection reopens focus tracking.
            if (GameEngineInput.Instance.justSelectedGameObject != null)
            {
                scrollDone = false;
            } 

            else return;

        }

		var focusedGameObject = GameEngineInput.Instance.selectedGameObject;

		if(focusedGameObject == null)
		{
			return;
		}

        // Finds the direct content child that is, or contains, the focused object; focus outside
        // the content leaves scrolling alone.
        foreach (RectTransform child in scrollRect.content)
        {
			
			if (focusedGameObject.transform.IsChildOf(child) || focusedGameObject.gameObject == child.gameObject)

			{
				if (lastFocusedGameObject != child.gameObject)
				{
					// Cancels any snap or end clamp so the focus target wins.
					lerp = false;
					dragEnd = false; reachedMax = false; reachedMin = false;

					EnsureVisible(child.gameObject);
					scrollSpeed = scrollSpeedOnFocusSelect;

					lastFocusedGameObject = child.gameObject;
				}

				return;
			}
        }
    }

	public void OnBeginDrag(PointerEventData eventData)
	{
        // Stops easing so the ScrollRect's own drag moves the content.
        drag = true;
		lerp = false;
		dragEnd = false;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		drag = false;
		reachedMin = false;
		reachedMax = false;

		// Update snaps once the fling slows, at the slower snap speed.
		dragEnd = true;
		scrollSpeed = scrollSpeedOnSnap;
	}

	Rect GetNodeRect(RectTransform child)
	{
		var nodeRect = child.rect;
		// Centres the rect on the child's anchored position, with y negated so it grows downward.
		// Example: anchored y -150 and height 100 give y from 100 to 200.
		nodeRect.x = child.anchoredPosition.x - nodeRect.width / 2.0f;
		nodeRect.y = -child.anchoredPosition.y - nodeRect.height / 2.0f;
		return nodeRect;

	}

	public void SnapToNode(RectTransform child)
	{
		var nodeRect = GetNodeRect(child);

		lerp = true;
		// Starting from the current position keeps the other axis where it is.
		lerpTarget = contentRectTransform.anchoredPosition;

		if(scrollRect.vertical)
		{
			// Both ends are clamped, so an entry near either end does not target past it.
			lerpTarget.y = nodeRect.center.y - contentRectTransform.rect.height / 2.0f ;

			if(contentRectTransform.rect.height < rectTransformViewport.rect.height)
			{

			}
			else if (lerpTarget.y < -((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f))
			{
				lerpTarget.y = -((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f);
			}
			else if (lerpTarget.y > ((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f))
			{
				lerpTarget.y = ((contentRectTransform.rect.height - rectTransformViewport.rect.height) / 2.0f);
			}
		}
		else
		{
			lerpTarget.x = nodeRect.center.x - contentRectTransform.rect.width / 2.0f;

			// Content narrower than the viewport has no scroll range and stays centred.
			if (contentRectTransform.rect.width < rectTransformViewport.rect.width)
			{
				lerpTarget.x = 0.0f;
			}
			else if(lerpTarget.x < -((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f))
			{
				lerpTarget.x = -((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f);
			}
			else if (lerpTarget.x > ((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f))
			{
				lerpTarget.x = ((contentRectTransform.rect.width - rectTransformViewport.rect.width) / 2.0f);
			}
		}
	}

	public void SnapToCenterNode()
	{
        RectTransform closestChild = null;
		var closestDistance = Single.MaxValue;


		float center;

		if (scrollRect.vertical)
		{
			// Reference point that each child's node rect is tested against.
			center = contentRectTransform.anchoredPosition.y + contentRectTransform.rect.height / 2.0f;
		}
		else
		{
			center = contentRectTransform.anchoredPosition.x + contentRectTransform.rect.width / 2.0f;
		}

        foreach (RectTransform child in scrollRect.content)
		{
			var nodeRect = GetNodeRect(child);


			if(scrollRect.vertical)
			{
				// A child spanning the reference point wins at once; otherwise the child with the
				// nearest edge is used.
				if (nodeRect.yMin < center && nodeRect.yMax > center)
				{
					SnapToNode(child);
					return;
				}

				var d = Mathf.Abs(center - nodeRect.yMin);
				if (d < closestDistance)
				{
					closestChild = child;
					closestDistance = d;
				}
				d = Mathf.Abs(center - nodeRect.yMax);
				if (d < closestDistance)
				{
					closestChild = child;
					closestDistance = d;
				}
			}
			else
			{
				if (nodeRect.xMin < center && nodeRect.xMax > center)
				{
					SnapToNode(child);
					return;
				}

				var d = Mathf.Abs(center - nodeRect.xMin);
				if (d < closestDistance)
				{
					closestChild = child;
					closestDistance = d;
				}
				d = Mathf.Abs(center - nodeRect.xMax);
				if (d < closestDistance)
				{
					closestChild = child;
					closestDistance = d;
				}
			}
		}


		// Stays null only when the content has no children.
		if (closestChild != null)
		{
			SnapToNode(closestChild);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
        // Runs on every drag event, so easing stays off for the whole drag.
        drag = true;
		lerp = false;
		dragEnd = false;
	}
}
