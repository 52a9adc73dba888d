/*
 * Keeps at most one popup alive in static state. CreatePopup instantiates the "PopupWindow"
 * resource and hooks its three button events to private handlers. Each handler closes the popup
 * first and then runs the caller's callback. The cursor lock is saved on create and restored on
 * close. The time and block type of the last close decide whether the next popup's background
 * fades in.
 */
using System;
using UnityEngine;

// A class for opening and closing the popup controller, ensuring only one is open at a time
public static class Popup
{
    public static bool IsDisplayingPopup
    {
        get
        {
            // Relies on Unity's overloaded null check: after ClosePopup destroys the object, this
            // compares equal to null even though the field is never cleared.
            return popup != null;
        }
    }


	static PopupController popup = null;

    private static PopupController.FirstButtonHandler firstButtonPressed;
    private static PopupController.SecondButtonHandler secondButtonPressed;
    private static PopupController.DismissedHandler dismissed;
    
    /// <summary>
    /// Until the first close this is DateTime.MinValue, so secondsSinceClose is huge and the
    /// fade-in happens.
    /// </summary>
    private static DateTime lastPopupClosedIn;
    private static PopupBlock lastPopupBlockType;


    /// <summary>
    /// The cursor lock state from before the current popup opened; ClosePopup writes it back.
    /// </summary>
    private static bool previousLockState;

	public static PopupController CreatePopup(PopupButton buttonType, string mainText, PopupBlock blocking = PopupBlock.Blocking, string firstButtonText = null,
        PopupController.FirstButtonHandler firstButtonPressedEvent = null, bool isDismissable = false, string secondButtonText = null,
        PopupController.SecondButtonHandler secondButtonPressedEvent = null, PopupController.DismissedHandler OnDismiss = null, bool pauseIfVisible = false, bool confirmableByEnter = false)
    {
        if(popup != null)
        {
			Debug.LogError("There was already a popup when we tried to open a new popup [Doesn't break anything] . The text was: " + popup.UiLabel.text);
            // Closing here restores the cursor lock and stamps the close time, so the fade check
            // below sees a close that happened zero seconds ago.
            ClosePopup();
        }

		GameObject obj = (GameObject)MonoBehaviour.Instantiate(Resources.Load("PopupWindow", typeof(GameObject)));
        popup = obj.GetComponent<PopupController>();
        float secondsSinceClose = (float)(DateTime.Now.Subtract(lastPopupClosedIn).TotalMilliseconds / 1000);
        // A fade happens unless the last popup was Blocking and closed within two frames. For
        // example, at a deltaTime of 0.016 a Blocking popup replaced within 0.032 s shows its
        // background at once.
        bool fadeInBackground = lastPopupBlockType != PopupBlock.Blocking || lastPopupBlockType == PopupBlock.Blocking && secondsSinceClose >= Time.deltaTime * 2;
        popup.Initalize(buttonType, isDismissable, blocking, pauseIfVisible, fadeInBackground, confirmableByEnter);

        popup.UiLabel.text = mainText;

        if(!string.IsNullOrEmpty(firstButtonText))
        {
            popup.SetOKButtonText(firstButtonText);
        }
        if (!string.IsNullOrEmpty(secondButtonText))
        {
            popup.SetCancelButtonText(secondButtonText);
        }

        // Callbacks are kept in statics and replaced on every create, so only the newest popup's
        // callbacks can fire.
        firstButtonPressed = firstButtonPressedEvent;
        secondButtonPressed = secondButtonPressedEvent;
        dismissed = OnDismiss;

        popup.SecondButtonPressedEvent += OnCancelButtonPressedEvent;
        popup.FirstButtonPressedEvent += OkButtonPressedEvent;
        popup.OnDismiss += DismissEvent;

        previousLockState = Screen.lockCursor;
        Screen.lockCursor = false;

        return popup;
    }

    private static void OkButtonPressedEvent()
    {
        // Closing before the callback lets a callback open a new popup that stays open. The same
        // order is used in the other two handlers.
        ClosePopup();
        if (firstButtonPressed != null)
        {
            firstButtonPressed();
        }
    }

    private static void DismissEvent()
    {
        ClosePopup();
        if (dismissed != null)
        {
            dismissed();
        }
    }

    private static void OnCancelButtonPressedEvent()
    {
        ClosePopup();
        if (secondButtonPressed != null)
        {
            secondButtonPressed();
        }
    }

	public static void ClosePopup()
	{
		// Failures during close are logged and not rethrown, so the handlers still go on to run
		// their callbacks.
		try
		{
			Screen.lockCursor = previousLockState;
			// The close time is recorded even when no popup exists.
			lastPopupClosedIn = System.DateTime.Now;
            if (popup != null)
            {
                popup.FirstButtonPressedEvent -= OkButtonPressedEvent;
                popup.SecondButtonPressedEvent -= OnCancelButtonPressedEvent;
                popup.OnDismiss -= DismissEvent;

                lastPopupBlockType = popup.BlockType;

                // DestroyImmediate removes the object at once, so IsDisplayingPopup becomes false
                // before this method returns.
                MonoBehaviour.DestroyImmediate(popup.gameObject);
            }
            else
            {
                // With nothing open, the block type is None, which makes the next popup fade in.
                lastPopupBlockType = PopupBlock.None;
            }
		}
        catch(Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }
    }
}
