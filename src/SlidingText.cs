/*
 * Scrolls a ScrollRect's content sideways without end, jumping back to the start once it nears the
 * right edge.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlidingText : MonoBehaviour {

    private ScrollRect scrollRect;

    public float speed = 5.0f;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Update()
    {
        // A larger speed scrolls more slowly: at 5, one full pass takes about 5 seconds.
        scrollRect.horizontalNormalizedPosition += Time.deltaTime / speed;
        if (scrollRect.horizontalNormalizedPosition >= 0.999)
        {
            scrollRect.horizontalNormalizedPosition = 0.0f;
        }
    }
}
