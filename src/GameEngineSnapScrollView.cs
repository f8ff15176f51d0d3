/*
 * Turns a ScrollRect into a carousel that snaps its content to fixed page positions.
 * RebuildContent measures the viewport, counts the active children, can size each child through a
 * LayoutElement, resizes the content, and computes one anchor position per page. Drags, input
 * buttons and the ScrollTo calls set a target that LateUpdate eases the content toward. When the
 * content arrives, PageChanged updates selectedPage, raises onPageChange and moves the scroll
 * indicators. LateUpdate also rebuilds whenever the active child count, the viewport size or
 * autoLayoutChildren changes, and every method relies on the references Awake caches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;




/// <summary>
/// A simple carousel implementation
/// </summary>
[ExecuteInEditMode()]
public class GameEngineSnapScrollView : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{	

	/// <summary>
	/// Handlers receive the new page index and the active child at that index, or null when the
	/// index is past the item count.
	/// </summary>
	public delegate void PageSnapChange(int page,Transform transform); // event type
	public event PageSnapChange onPageChange;

	/// <summary>
	/// The viewport length on the scroll axis is divided by this to get itemSize, e.g. a width of
	/// 900 with 3 visible gives items of 300.
	/// </summary>
	public int itemsVisibleAtOnce = 1; // for sliding set to 1, for grid set to more whatever fits
	/// <summary>
	/// Divides the total content length and, when more than one item is visible, the item count
	/// used to work out the number of pages.
	/// </summary>
	public int itemsPerPage		= 1; // set to 1 for horz & vert scrolling, for grid should be divideable by 3, 6,9, etc
	public bool autoLayoutChildren = false;
	/// <summary>
	/// Holds the autoLayoutChildren value from the last rebuild, so LateUpdate can rebuild when the
	/// flag is toggled.
	/// </summary>
	bool cachedAutoLayoutChildren = false;
	/// <summary>
	/// The last page reported by PageChanged; RebuildContent clamps it to the new page count.
	/// </summary>
	public int selectedPage = 0;

	public bool useFastSwipe = true;
	/// <summary>
	/// Minimum pointer travel in screen pixels for a quick drag to count as a fast swipe.
	/// </summary>
	public int fastSwipeThreshold = 10;

	
	public Transform content { get { return scrollRect.content; }}
	public GameEngineScrollIndicators scrollIndicators = null;

	/// <summary>
	/// Viewport size at the last rebuild; LateUpdate rebuilds when the current size differs.
	/// </summary>
	protected Vector2 cachedScrollRectSize = new Vector2(0,0);

	/// <summary>
	/// Active children and snap positions as of the last RebuildContent; pages stays 0 when there
	/// are no active children.
	/// </summary>
	protected int countItems = 0;
	protected int pages = 0;
	protected ScrollRect scrollRect = null;
	protected RectTransform scrollRectTransform;
	protected RectTransform contentRectTransform;
	/// <summary>
	/// While lerp is true, LateUpdate moves the content's localPosition toward lerpTarget each
	/// frame.
	/// </summary>
	protected bool lerp;
	protected Vector3 lerpTarget;
	/// <summary>
	/// Lets OnDrag start a drag itself when no begin event was recorded; OnEndDrag sets it back to
	/// true.
	/// </summary>
	protected bool startDrag = true;
	protected Vector3 positionOnDragStart = new Vector3();
	protected int pageOnDragStart = 0;

	/// <summary>
	/// While the timer is on, LateUpdate adds one per frame, so the counter holds the drag's length
	/// in frames, compared against fastSwipeTarget.
	/// </summary>
	protected bool fastSwipeTimer = false;
	protected int  fastSwipeCounter = 0;
	protected int  fastSwipeTarget = 10; // Traget time in Frames
	protected bool fastSwipe = false;

	/// <summary>
	/// Sized to countItems, but only the first pages entries are filled.
	/// </summary>
	protected Vector3[] pagesAnchorPosition = null;
	/// <summary>
	/// contentMaxPosition is the content position at page 0, and each later page lies itemSize
	/// further toward contentMinPosition.
	/// </summary>
	protected float contentMinPosition = 0;
	protected float contentMaxPosition = 0;
	protected float contentSize = 0;

	protected float itemSize = 0;
	protected bool horizontal = true;

	public string buttonAxisScrollLeft;
	public string buttonAxisScrollRight;

	/// <summary>
	/// These flags are set once in Awake, so axis names changed after Awake are not picked up.
	/// </summary>
	bool buttonAxisScrollLeftEnabled = false;
	bool buttonAxisScrollRightEnabled = false;
	public string buttonAxisSelectLeft;
	public string buttonAxisSelectRight;

	bool buttonAxisSelectLeftEnabled = false;
	bool buttonAxisSelectRightEnabled = false;

	public bool autoscrollToFocusNode = false;

	public Transform selectedTransform = null;

	



#region PUBLIC FUNCTIONS

	public void Awake()
	{
		// Needs a ScrollRect with assigned content on the same GameObject, or the following lines
		// fail.
		scrollRect = GetComponent<ScrollRect>();
		scrollRectTransform = scrollRect.GetComponent<RectTransform>();
		contentRectTransform = scrollRect.content.GetComponent<RectTransform>(); 

		buttonAxisScrollLeftEnabled		= !String.IsNullOrEmpty(buttonAxisScrollLeft);
		buttonAxisScrollRightEnabled	= !String.IsNullOrEmpty(buttonAxisScrollRight);

		buttonAxisSelectLeftEnabled		= !String.IsNullOrEmpty(buttonAxisSelectLeft);
		buttonAxisSelectRightEnabled	= !String.IsNullOrEmpty(buttonAxisSelectRight);
	}

	public int GetActiveChildren()
	{
		int resultCount = 0;
		// there is no direct way to count active children
		foreach (Transform child in contentRectTransform)
		{
			// Uses activeSelf, so a child that is switched off itself is skipped, while one hidden
			// only by an inactive parent still counts.
			if (child.gameObject.activeSelf==true)
				resultCount++;
		}
		return resultCount;
	}

	public void RebuildContent()
	{
		// Takes the orientation from the ScrollRect; any ScrollRect not set to horizontal is
		// treated as vertical.
		if (scrollRect.horizontal == true)
			horizontal = true;
		else
			horizontal = false;

		// set ANY constraint on the scroll view rect to fix the size
		cachedScrollRectSize = scrollRectTransform.rect.size;

		countItems = GetActiveChildren();

		cachedAutoLayoutChildren = autoLayoutChildren;

		if (horizontal)
			itemSize = scrollRectTransform.rect.size.x / itemsVisibleAtOnce;
		else
			itemSize = scrollRectTransform.rect.size.y / itemsVisibleAtOnce;

		// Sets a minimum size along the scroll axis so a layout group on the content gives every
		// active child itemSize, and zero on the other axis.
		if(autoLayoutChildren==true && countItems>0)
		{
			foreach (Transform child in contentRectTransform)
			{
				if (!child.gameObject.activeSelf)
					continue;

				// add the layout element component
				LayoutElement layoutElement = child.GetComponent<LayoutElement>();
				if(!layoutElement)
					layoutElement = child.gameObject.AddComponent<LayoutElement>(); 

				if (horizontal)
				{
					layoutElement.minWidth = itemSize;
					layoutElement.minHeight = 0;
				}
				else
				{
					layoutElement.minHeight = itemSize;
					layoutElement.minWidth = 0;
				}
			}
		}

		// For example, itemSize 300, 6 items and itemsPerPage 1 give content 1800 long.
		float totalItemSize = (itemSize * countItems) / itemsPerPage;

		if (horizontal)
			contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalItemSize);
		else
			contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalItemSize);

		// updates array when items are added or removed
		Array.Resize(ref pagesAnchorPosition,countItems);

		pages = 0;

		if(countItems > 0)
		{
			float storeHorizontalScrollPos = scrollRect.horizontalNormalizedPosition;
			float storeVerticalScrollPos = scrollRect.verticalNormalizedPosition;

			// With one visible item every item is a page, e.g. 5 items give 5 pages; otherwise,
			// e.g. 12 items, itemsPerPage 3 and 2 visible give 12/3 - 2 + 1 = 3 pages, and never
			// fewer than 1.
			if(itemsVisibleAtOnce==1)
			{
				pages = Mathf.Max(countItems - itemsVisibleAtOnce + 1,1);
			}
			else
			{
				pages = Mathf.Max((countItems/itemsPerPage) - itemsVisibleAtOnce + 1,1);
			}

			// Sets normalized positions 0 and 1 and reads back localPosition to find the content's
			// two extreme positions, then restores the user's scroll position afterwards.
			if (horizontal)
			{
					scrollRect.verticalNormalizedPosition = 0;
					scrollRect.horizontalNormalizedPosition = 0;
					contentMaxPosition = contentRectTransform.localPosition.x / (itemsPerPage);
					scrollRect.horizontalNormalizedPosition = 1;
					contentMinPosition = contentRectTransform.localPosition.x;
			}
			else
			{
					scrollRect.verticalNormalizedPosition = 0;
					scrollRect.horizontalNormalizedPosition = 0;
					contentMaxPosition = contentRectTransform.localPosition.y / (itemsPerPage);
					scrollRect.verticalNormalizedPosition = 1;
					contentMinPosition = contentRectTransform.localPosition.y;
			}

			scrollRect.horizontalNormalizedPosition = storeHorizontalScrollPos;
			scrollRect.verticalNormalizedPosition = storeVerticalScrollPos;

			contentSize = contentMaxPosition - contentMinPosition;

			// Page i sits itemSize further along from page 0, e.g. with contentMaxPosition 0 and
			// itemSize 300, page 2 is at -600.
			for (int i = 0; i < pages; i++)
			{
				if (horizontal)
				{
					pagesAnchorPosition[i] = new Vector3(contentMaxPosition - (itemSize * i), contentRectTransform.localPosition.y, contentRectTransform.localPosition.z);
				}
				else
				{
					pagesAnchorPosition[i] = new Vector3(contentRectTransform.localPosition.x, contentMaxPosition - (itemSize * i), contentRectTransform.localPosition.z);
				}

			}
	
			// Jumps to the clamped page without raising onPageChange.
			selectedPage = Math.Min(selectedPage, pages - 1);
			ScrollToIntern(selectedPage, true);

			if(scrollIndicators!=null)
			{
				scrollIndicators.SetPage(selectedPage, pages);
			}
		}
	}

	public void EnsureVisible(Transform node, bool immediately = false, bool scrollEntirePage = false)
	{
		RectTransform item = node.GetComponent<RectTransform>();

		int requiredPage=0;
		int pageUntil=0;

		// Both values are truncated to int, e.g. x 650 and itemSize 300 give item 2. Vertical pages
		// count from the bottom, so an item's offset down from the top is counted from the end.
		int currItemPos = horizontal ? (int) item.anchoredPosition.x / (int) itemSize : countItems - 1 - (int) -item.anchoredPosition.y / (int) itemSize;

		// requiredPage is the first page whose window still shows the item, e.g. item 4 with 3
		// visible gives page 2; pageUntil is the last such page, the item's own index.
		requiredPage = currItemPos - (itemsVisibleAtOnce -1);
		if(requiredPage<0)
			requiredPage=0;
		
		pageUntil = currItemPos;

		// Scrolls only when the current page lies outside requiredPage..pageUntil, going to the
		// nearer edge, or to the far edge when scrollEntirePage is set.
		if(selectedPage < requiredPage)
		{
			ScrollTo(scrollEntirePage == false ? requiredPage : pageUntil,immediately);
		}
		else if(selectedPage > pageUntil)
		{
			ScrollTo(scrollEntirePage == false ? pageUntil : requiredPage,immediately);
		}
	}

	public void EnsureVisibleOnSelect(Transform node)
	{
		EnsureVisible (node, false, false);
	}

	/// <summary>
	/// Moves the view without calling PageChanged; RebuildContent uses it so that a rebuild does
	/// not fire onPageChange.
	/// </summary>
	void ScrollToIntern(int page, bool immediate = false)
	{
		if(pages==0)
		{
			lerp = false;
			if (horizontal == true)
				scrollRect.horizontalNormalizedPosition = 0f;
			else
				scrollRect.verticalNormalizedPosition = 0f;
			return;
		}

		page = Math.Min(page, pages-1);
		page = Math.Max(page,0);

		if (immediate)
		{
			lerp = false;
			if (horizontal == true)
			{
				// Maps the page onto the ScrollRect's 0..1 range, e.g. page 2 of 5 gives 2/4 =
				// 0.5.
				if (pages <= 1)
					scrollRect.horizontalNormalizedPosition = 0;
				else
					scrollRect.horizontalNormalizedPosition =  (float) page / (pages-1);
			}
			else
			{
				if (pages <= 1)
					scrollRect.verticalNormalizedPosition = 0;
				else
					scrollRect.verticalNormalizedPosition =  (float) page / (pages-1);
			}
		}
		else
		{
			// An animated move only sets the target; LateUpdate moves the content and reports the
			// page on arrival.
			lerp = true;
			lerpTarget = pagesAnchorPosition[page];
		}

	}

	public void ScrollTo(int page, bool immediate = false)
	{
		if(pages==0)
			return;
		page = Math.Min(page, pages-1);
		page = Math.Max(page,0);

		ScrollToIntern(page, immediate);
		// Reports the new page at once, before any animation ends; LateUpdate reports again when
		// the content arrives.
		PageChanged(page);
	}


	public void ScrollToNode(Transform node, bool immediate = false)
	{
		int p=0;
		// Counts all direct children, inactive ones included, and does nothing if node is not a
		// direct child.
		foreach (Transform child in contentRectTransform)
		{
			if(child==node)
			{
				ScrollTo(p,immediate);
				return;
			}
			p++;
		}
	}

	public void ScrollNext(bool immediate = false)
	{
		int page = selectedPage + 1;
		ScrollTo (page, immediate);
	}

	public void ScrollPrev(bool immediate = false)
	{
		int page = selectedPage - 1;
		ScrollTo (page, immediate);
	}

	public Transform GetActiveChild(int index)
	{
		// Returns the index-th active child, skipping inactive ones, or null when there are fewer
		// active children.
		foreach (Transform child in contentRectTransform)
		{
			if (!child.gameObject.activeSelf)
				continue;

			// if index equals 0 then we found our child
			if(index==0)
				return child;

			// does not match this child so decrement
			index--;
		}
		return null;
	}

#endregion




	public void Update()
	{
		// With ExecuteInEditMode this also runs in the editor, where input is skipped.
		if (!Application.isPlaying)
			return;

		if (buttonAxisScrollLeftEnabled && GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown(buttonAxisScrollLeft))
		{
			// Buttons act only while this scroll view is the object selected in GameEngineInput.
			if (GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(gameObject)==true)
			{					
				ScrollPrev();
			}
		}

		if (buttonAxisScrollRightEnabled && GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown(buttonAxisScrollRight))
		{
			if (GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(gameObject)==true)
			{					
				ScrollNext();
			}
		}


		if (buttonAxisSelectRightEnabled && GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown(buttonAxisSelectRight))
		{
			if (GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(gameObject)==true)
			{					
				// Uses selectedPage + 1 as a direct child index, submits that child's Button if it
				// has one, then scrolls to the child.
				int nextIndex = selectedPage + 1;
				Transform child = nextIndex < scrollRect.content.childCount ? scrollRect.content.transform.GetChild(nextIndex) : null;
				if (child!=null)
				{
					Button childButton = child.GetComponent<Button>();
					if (childButton!=null)
					{
						PointerEventData pointerData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
						ExecuteEvents.Execute(childButton.gameObject,pointerData,ExecuteEvents.submitHandler);		
					}

					ScrollToNode(child);
				}
			}
		}



	}

	private void ScrollRight()
	{
		if(pages==0)
			return;

		// Advances from the page held at drag start by a whole window, e.g. page 1 with 3 visible
		// and 5 pages goes to page 4.
		if(pageOnDragStart<pages-1)
		{
			int nextPage = Mathf.Min(pages-1, pageOnDragStart + itemsVisibleAtOnce);
			lerp = true;
			lerpTarget = pagesAnchorPosition[nextPage];
			PageChanged(nextPage);
		}
	}

	private void ScrollLeft()
	{
		if(pages==0)
			return;

		if (pageOnDragStart > 0)
		{
			// Moves back a whole window and stops at page 0.
			int prevPage = Mathf.Max(0, pageOnDragStart - itemsVisibleAtOnce);
			lerp = true;
			lerpTarget = pagesAnchorPosition[prevPage];
			PageChanged(prevPage);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		fastSwipeCounter = 0;
		fastSwipeTimer = true;
		positionOnDragStart = eventData.position;
		// Records where the drag started, in both screen position and page, for OnEndDrag.
		pageOnDragStart = CurrentPage();
	}


	/// <summary>
	/// Returns the page that is currently most visible "snapped to"
	/// </summary>
	/// <returns></returns>
	public int CurrentPage()
	{
		float pos;
		// find the page closest to the current anchored position so we can snap to it
		if (horizontal == true)
			pos = contentMaxPosition - contentRectTransform.localPosition.x;
		else
			pos = contentMaxPosition - contentRectTransform.localPosition.y;

		pos = Mathf.Clamp(pos, 0, contentSize);

		float fractionalPage = pos/itemSize;
		int currentPage = Mathf.Clamp( Mathf.RoundToInt(fractionalPage), 0, pages);
		return currentPage;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		startDrag = true;
		float swipeDiff = 0f;

		// Positive when the pointer moved left or down in screen coordinates, which pages forward.
		if (horizontal == true)
			swipeDiff = positionOnDragStart.x - eventData.position.x;
		else
			swipeDiff = positionOnDragStart.y - eventData.position.y;

		if(useFastSwipe)
		{

			fastSwipe = false;
			fastSwipeTimer = false;

			// A fast swipe needs both a drag of at most fastSwipeTarget frames and more than
			// fastSwipeThreshold pixels of travel; any other drag snaps to the nearest page.
			if(fastSwipeCounter <= fastSwipeTarget)
			{
				if(Math.Abs(swipeDiff) > fastSwipeThreshold)
				{
					fastSwipe = true;
				}
			}


			if (fastSwipe)
			{
				if (swipeDiff > 0)
					ScrollRight();
				else
					ScrollLeft();
			}
			else
			{
			    if (pages == 0)
			        return;
				lerp = true;
				lerpTarget = pagesAnchorPosition[CurrentPage()];
			}
		}
		else
		{
		    if (pages == 0)
		        return;
			lerp = true;
			lerpTarget = pagesAnchorPosition[CurrentPage()];
		}

	}

	public void OnDrag(PointerEventData eventData)
	{
		// Stops any running animation so the ScrollRect can follow the pointer.
		lerp = false;

		if(startDrag) 
		{
			OnBeginDrag(eventData);
			startDrag = false;
		}
	}

	void PageChanged(int page)
	{
		selectedPage = page;
		Transform selectedTransform = null;
		if(selectedPage>=countItems)
			selectedTransform = null;
		else
			selectedTransform = GetActiveChild(selectedPage);

		if(onPageChange!=null)
		{
			onPageChange(selectedPage, selectedTransform);
		}

		this.selectedTransform = selectedTransform;

		if(scrollIndicators!=null)
		{
			// Vertical pages count from the bottom, so the indicators get the flipped index, e.g.
			// page 0 of 4 is shown as 3.
			if (horizontal == true)
				scrollIndicators.SetPage(selectedPage, pages);
			else
				scrollIndicators.SetPage(pages-selectedPage -1, pages);
		}	}


	public void LateUpdate()
	{
		// condition for update view
		if((GetActiveChildren()!=countItems) 

			|| !scrollRectTransform.rect.size.Equals(cachedScrollRectSize)
			|| cachedAutoLayoutChildren != autoLayoutChildren)
			RebuildContent();

	    if (lerp)
	    {
	        // Moves 15 times unscaled delta time of the remaining distance each frame, about a
	        // quarter at 60 frames per second, and keeps working when timeScale is 0.
	        float remainingDistance = Vector3.Distance(contentRectTransform.localPosition, lerpTarget);
	        contentRectTransform.localPosition =
	            Vector3.Lerp(contentRectTransform.localPosition, lerpTarget, 15f*Time.unscaledDeltaTime);
	        float currentDistance = Vector3.Distance(contentRectTransform.localPosition, lerpTarget);
	        // Stops within 1 unit, or when a long frame made the distance grow, then places the
	        // content exactly and reports the page it landed on.
	        if (currentDistance < 1.0f || remainingDistance < currentDistance)
	        {
	            contentRectTransform.localPosition = lerpTarget;
	            lerp = false;
				PageChanged(CurrentPage());
	        }

	    }

	    if (fastSwipeTimer)
			fastSwipeCounter++;

		// Scrolls so that any object just selected under the content, at any depth, is in view.
		if (Application.isPlaying && autoscrollToFocusNode)
		{
			if (GameEngineSingleton<GameEngineInput>.Instance.justSelectedGameObject!=null
				&& GameEngineSingleton<GameEngineInput>.Instance.justSelectedGameObject.transform.IsChildOf(scrollRect.content))
			{
				EnsureVisibleOnSelect(GameEngineSingleton<GameEngineInput>.Instance.justSelectedGameObject.transform);
			}
		}
	}

}
