/*
 * A tutorial dialog that fills the children of contentRect with lines from texts and staggers
 * their fade-in. Each child needs a TutorialText component. Unless alreadyShown is set, the
 * buttons stay hidden until every non-empty line has had time to appear.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogTutor : Dialog
{
    public bool alreadyShown;
    public bool enableBackToMenuButton;
    public List<string> texts;
    public string rightButtonText = string.Empty;
    public string leftButtonText = string.Empty;

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();

        // This overrides the base class's label-based visibility, so the left button depends only
        // on enableBackToMenuButton.
        panelButtonLeft.gameObject.SetActive(enableBackToMenuButton);

        var index = 0;
        foreach (RectTransform child in contentRect)
        {
            child.gameObject.SetActive(false);
        }

        // Each non-empty text adds one step, which is two units of fade delay. Empty entries reuse
        // the current delay and hide their background. For texts "A", "", "B" the fade delays are
        // 0, 2 and 2, delay ends at 2, and the buttons appear after 4 seconds. Children beyond
        // texts.Count stay hidden.
        var delay = 0;
        foreach (RectTransform child in contentRect)
        {
            if (texts.Count > index)
            {
                child.GetComponent<TutorialText>().fadeInDelay = delay * 2;
                child.GetComponent<TutorialText>().labelText.text = texts[index];
                child.gameObject.SetActive(true);

                if (texts[index] == string.Empty)
                {
                    child.GetComponent<TutorialText>().backgroundImage.gameObject.SetActive(false);
                }
                else
                {
                    child.GetComponent<TutorialText>().backgroundImage.gameObject.SetActive(true);
                }

                if (!string.IsNullOrEmpty(texts[index]))
                {
                    delay += 1;
                }
            }

            index += 1;
        }
        // Fix buttons.
        if (!alreadyShown)
        {
            panelButtonRight.gameObject.SetActive(false);
            panelButtonLeft.gameObject.SetActive(false);
            // ShowButtons is called by name here, so renaming it breaks this delayed call.
            Invoke("ShowButtons", delay * 2);
        }
        else
        {
            panelButtonLeft.gameObject.SetActive(enableBackToMenuButton);
            panelButtonRight.gameObject.SetActive(true);
        }
    }

    public void ShowButtons()
    {
        panelButtonLeft.gameObject.SetActive(enableBackToMenuButton);
        panelButtonRight.gameObject.SetActive(true);
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
    }

    public override void OnLeftButtonClicked()
    {
        base.OnLeftButtonClicked();
    }

    public override void OnMenuClosed()
    {
        base.OnMenuClosed();
    }
}
