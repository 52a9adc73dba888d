/*
 * Popup window component. Initalize sets which button group shows, how the background blocker
 * appears, and whether Escape and Enter work. Update turns those keys into the same events the
 * buttons raise. FirstButtonPressedEvent, SecondButtonPressedEvent and OnDismiss are the hooks the
 * static Popup class subscribes to. Initalize has to run before the text setters, because they
 * depend on the stored button type.
 */
using UnityEngine;

public class PopupController : MonoBehaviour {

    /// <summary>
    /// Duration in seconds of the blocker's alpha tween.
    /// </summary>
    public const float BLOCKER_FADE_IN_TIME = 0.075f; //75 ms

    public delegate void FirstButtonHandler();
    public delegate void SecondButtonHandler();
    public delegate void DismissedHandler();

    public event FirstButtonHandler FirstButtonPressedEvent;
    public event SecondButtonHandler SecondButtonPressedEvent;
    public event DismissedHandler OnDismiss;
    private bool isDismissable = false;
    private bool canBeConfirmedByPressingEnter = false;


    public GameObject buttonOK;
    public GameObject buttonOK_Cancel;
    public UISprite backgroundBlocker;
    public UILabel UiLabel;

    private PopupButton buttonType = PopupButton.None;
    private PopupBlock blockType = PopupBlock.None;
    public bool PauseIfVisible;

    public PopupBlock BlockType
    {
        get
        {
            return blockType;
        }
    }

    protected virtual void Awake()
    {

    }

    /// <summary>
    /// Initalize is called once, right after instantiation. The buttonType it stores decides which
    /// labels SetOKButtonText and SetCancelButtonText can change.
    /// </summary>
    public void Initalize(PopupButton buttonType, bool isDismissable = false, PopupBlock backgroundBlocked = PopupBlock.Blocking, 
        bool pauseIfVisible = false, bool fadeInBackground = true, bool canBeConfirmedByPressingEnter = false)
    {
        this.isDismissable = isDismissable;
        this.blockType = backgroundBlocked;
        this.canBeConfirmedByPressingEnter = canBeConfirmedByPressingEnter;

        SetButtonType(buttonType);

        // When fadeInBackground is false, the blocker keeps its prefab state entirely: it is
        // neither shown nor hidden here, and its alpha is not touched.
        if (fadeInBackground && backgroundBlocker != null)
		{
            backgroundBlocker.gameObject.SetActive(backgroundBlocked != PopupBlock.None);
			if(backgroundBlocked == PopupBlock.Transparent)
			{
			    // Transparent leaves the blocker active but almost invisible at alpha 0.01.
			    backgroundBlocker.alpha = 0.01f;
			}
			else if(backgroundBlocked == PopupBlock.Blocking)
			{
                // The prefab's alpha becomes the tween target. For example, a prefab alpha of 0.6
                // drops to 0.01 and then fades back to 0.6 over 0.075 s.
                float alpha = backgroundBlocker.alpha;
                backgroundBlocker.alpha = 0.01f;
				TweenAlpha.Begin(backgroundBlocker.gameObject, BLOCKER_FADE_IN_TIME, alpha);
			}
		}

        PauseIfVisible = pauseIfVisible;
    }

    public void Update()
    {
        // GetKeyUp fires when Escape is released, and only for dismissable popups.
        if (isDismissable && Input.GetKeyUp(KeyCode.Escape))
        {
            DismissWindow();
        }
        // Enter is ignored while chat is open. Either Return or keypad Enter raises the same event
        // as the OK button.
        if(canBeConfirmedByPressingEnter && !GameInfo.IsChatOpened)
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                OKButtonPressed();
            }
        }
    }

    private void DismissWindow()
    {
        if (isDismissable && OnDismiss != null)
        {
            OnDismiss();
        }
    }

    public void OKButtonPressed()
    {
        // With no subscriber, pressing the button does nothing.
        if (FirstButtonPressedEvent != null)
        { 
            FirstButtonPressedEvent();
        }
    }

    protected virtual void SetButtonType(PopupButton btnType)
    {
        buttonType = btnType;
        // Any other button type leaves both button groups as they are.
        switch (btnType)
        { 
            case PopupButton.One:
                NGUITools.SetActive(buttonOK, true);
                NGUITools.SetActive(buttonOK_Cancel, false);
                break;
            case PopupButton.Two:
                NGUITools.SetActive(buttonOK, false);
                NGUITools.SetActive(buttonOK_Cancel, true);
                break;
            case PopupButton.None:
                NGUITools.SetActive(buttonOK, false);
                NGUITools.SetActive(buttonOK_Cancel, false);
                break;
        }
    }

    public void CancelButtonPressed()
    {
        if (SecondButtonPressedEvent != null)
        {
            SecondButtonPressedEvent();
        }
    }

    public void SetOKButtonText(string text)
    {
        if (buttonType == PopupButton.Two)
        {
            // The label is found through the group's PopupButtons component. When the button type
            // is None, the text is ignored.
            buttonOK_Cancel.GetComponent<PopupButtons>().OK_Button.GetComponentInChildren<UILabel>().text = text;
        }
        else if (buttonType == PopupButton.One)
        {
            buttonOK.GetComponent<PopupButtons>().OK_Button.GetComponentInChildren<UILabel>().text = text;
        }
    }

    public void SetCancelButtonText(string text)
    {
        // A cancel label exists only in the two-button layout, so other types ignore the text.
        if (buttonType == PopupButton.Two)
        {
            buttonOK_Cancel.GetComponent<PopupButtons>().Cancel_Button.GetComponentInChildren<UILabel>().text = text;
        }    
    }
}
