/*
 * A modal dialog with up to three buttons. Awake clears the button labels, the caller then sets
 * label text, and OnMenuOpen shows only the buttons whose label is not empty. Each click handler
 * plays the click sound, calls menuManager.PopMenu unless a dontClose flag stops it, and then
 * invokes that button's delegate with the dialog. OnMenuClosed destroys the dialog's GameObject.
 * OnCloseClicked sends a close action to whichever button handlers the onCloseIs flags select.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : Menu
{
    public delegate void onLeftButtonDelegate(Dialog dialog);

    public delegate void onMiddleButtonDelegate(Dialog dialog);

    public delegate void onRightButtonDelegate(Dialog dialog);

    public GameObject panelButtonLeft;
    public GameObject panelButtonRight;
    public GameObject panelButtonMiddle;

    public Image buttonImageLeft;
    public Image buttonImageRight;
    public Image buttonImageMiddle;
    public Image image;

    public Text labelHeader;
    public Text labelTitle;
    public Text labelText;
    public Text labelButtonLeft;
    public Text labelButtonRight;
    public Text labelButtonMiddle;

    public RectTransform contentRect;

    public onLeftButtonDelegate onLeftButton;
    public onRightButtonDelegate onRightButton;
    public onMiddleButtonDelegate onMiddleButton;

    public bool dontCloseOnButtonClick;
    public bool dontCloseOnLeftClick;
    public bool dontCloseOnRightClick;
    public bool onCloseIsLeft;
    public bool onCloseIsRight;
    public bool onCloseIsMiddle;

    public override void Awake()
    {
        // Labels start empty so any button the caller leaves unlabelled stays hidden when
        // OnMenuOpen runs.
        base.Awake();

        labelButtonLeft.text = string.Empty;
        labelButtonRight.text = string.Empty;
        labelButtonMiddle.text = string.Empty;

        panelButtonMiddle.gameObject.SetActive(false);
    }

    public virtual void OnLeftButtonClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // PopMenu is called before the callback runs, and either dontCloseOnButtonClick or
        // dontCloseOnLeftClick skips it. Only this handler is virtual, so a subclass can override
        // left clicks but not the others.
        if (!dontCloseOnButtonClick && !dontCloseOnLeftClick) menuManager.PopMenu();
        if (onLeftButton != null) onLeftButton(this);
    }

    public void OnRightButtonClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        if (!dontCloseOnButtonClick && !dontCloseOnRightClick) menuManager.PopMenu();
        if (onRightButton != null) onRightButton(this);
    }

    public void OnMiddleButtonClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Only the shared dontCloseOnButtonClick flag applies here, because there is no flag for
        // the middle button alone.
        if (!dontCloseOnButtonClick) menuManager.PopMenu();
        if (onMiddleButton != null) onMiddleButton(this);
    }

    public override void OnMenuOpen()
    {
        // Button visibility is decided from the label text at open time, so labels must be set
        // before the menu opens.
        if (labelButtonLeft.text != string.Empty)
        {
            panelButtonLeft.SetActive(true);
        }
        else
        {
            panelButtonLeft.SetActive(false);
        }

        if (labelButtonRight.text != string.Empty)
        {
            panelButtonRight.SetActive(true);
        }
        else
        {
            panelButtonRight.SetActive(false);
        }

        if (labelButtonMiddle.text != string.Empty)
        {
            panelButtonMiddle.SetActive(true);
        }
        else
        {
            panelButtonMiddle.SetActive(false);
        }

        base.OnMenuOpen();
    }

    public override void OnMenuClosed()
    {
        Destroy(gameObject);
    }

    public void OnCloseClicked()
    {
        // The flags are independent. Setting several runs several handlers in this order, and
        // setting none makes the close action do nothing.
        if (onCloseIsLeft) OnLeftButtonClicked();
        if (onCloseIsRight) OnRightButtonClicked();
        if (onCloseIsMiddle) OnMiddleButtonClicked();
    }
}
