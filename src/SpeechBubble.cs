/*
 * Shows a text bubble for a set time. Show activates it and starts a countdown, and Update runs
 * the countdown down and deactivates the object at zero. The bubble starts hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SpeechBubble : MonoBehaviour
{
    public Text text;
    float timeBeforeHide;

    void Start()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Zero or negative values mean no countdown is running.
        if (timeBeforeHide > 0)
        {
            timeBeforeHide -= Time.deltaTime;
            if (timeBeforeHide <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void Show(string message, float time = 3f)
    {
        text.text = message;
        gameObject.SetActive(true);
        timeBeforeHide = time;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        // The negative time leaves no countdown pending.
        timeBeforeHide = -1f;
    }

    public bool IsActive()
    {
        return gameObject.GetActive();
    }
}
