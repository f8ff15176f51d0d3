/*
 * Scrolls the attached ScrollRect vertically while the named input buttons are held, moving the
 * normalized position by speed per second, up for scrollUp and down for scrollDown; holding both
 * cancels out.
 */
using UnityEngine;
using UnityEngine.UI;



public class ScrollRectController : MonoBehaviour
{
    public float speed;
    public string scrollUp = "UIScrollUp";
    public string scrollDown = "UIScrollDown";

    ScrollRect scrollRect;



    // Use this for initialization
    void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
    }



    // Update is called once per frame
    void Update()
    {
        if (GameEngineInput.Instance.GetButton(scrollUp))
        {
            scrollRect.verticalNormalizedPosition += Time.deltaTime * speed;
        }

        if (GameEngineInput.Instance.GetButton(scrollDown))
        {
            scrollRect.verticalNormalizedPosition -= Time.deltaTime * speed;
        }
    }
}
