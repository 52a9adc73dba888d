/*
 * Drives one on-screen keypad button. Its label shows its assigned string, and clicks feed
 * KeyPadNumHUDHandler: clear all, clear one, or append a digit. While the keypad HUD is open and
 * text chat is off, the matching keyboard key is turned into the same click, press and hover
 * messages.
 */
using UnityEngine;

public class KeyPadButton : MonoBehaviour {

    /// <summary>
    /// Set per button in the inspector. "CE" and "C" act as commands, and any other value is
    /// appended to the code as typed text.
    /// </summary>
    public string number;


    // Called when the script is loaded
    void Awake() {
        // Change the button text (since all keyboards are similar and it is not worth it to do individually)
        GetComponentInChildren<UILabel>().text = number;
    }

    // Called when it detects a mouse click
    void OnClick() {
            // No feedback check here, because AddNewDigit, ClearAll and ClearOne each ignore input
            // themselves while feedback is showing.
            if (number == "CE")
                KeyPadNumHUDHandler.instance.ClearAll();
            else if (number == "C")
                KeyPadNumHUDHandler.instance.ClearOne();
            else
                KeyPadNumHUDHandler.instance.AddNewDigit(number);
    }

    // Called when the button is pressed
    void OnPress(bool isPressed) { 
        // Keyboard input reaches this method too, through SendMessage, so keys and clicks show the
        // same pressed and normal art.
        if (isPressed)
            GetComponent<UISprite>().spriteName = "KeypadButtonPressed";
        else
            GetComponent<UISprite>().spriteName = "KeypadButtonNormal";
    }

    // OnClick isn't working because the trigger collides with the key pad screen
    void Update() {
        // Polled every frame. The chat check stops digits typed into chat from also entering the
        // keypad code.
        if (KeyPadNumHUDHandler.instance.IsVisible && !AgentTextChatManager.instance.IsEnabled) {

            // Only CE and the ten digits have keys; "C" has no case here and can only be clicked.
            switch (number)
            {
                case "CE":
                    CheckKeyInteraction(KeyCode.Delete);      // Delete
                    break;
                case "0":
                    CheckKeyInteraction(KeyCode.Keypad0, KeyCode.Alpha0);      // 0
                    break;
                case "1":
                    CheckKeyInteraction(KeyCode.Keypad1, KeyCode.Alpha1);      // 1
                    break;
                case "2":
                    CheckKeyInteraction(KeyCode.Keypad2, KeyCode.Alpha2);       // 2
                    break;
                case "3":
                    CheckKeyInteraction(KeyCode.Keypad3, KeyCode.Alpha3);       // 3
                    break;
                case "4":
                    CheckKeyInteraction(KeyCode.Keypad4, KeyCode.Alpha4);       // 4
                    break;
                case "5":
                    CheckKeyInteraction(KeyCode.Keypad5, KeyCode.Alpha5);       // 5
                    break;
                case "6":
                    CheckKeyInteraction(KeyCode.Keypad6, KeyCode.Alpha6);       // 6
                    break;
                case "7":
                    CheckKeyInteraction(KeyCode.Keypad7, KeyCode.Alpha7);       // 7
                    break;
                case "8":
                    CheckKeyInteraction(KeyCode.Keypad8, KeyCode.Alpha8);       // 8
                    break;
                case "9":
                    CheckKeyInteraction(KeyCode.Keypad9, KeyCode.Alpha9);       // 9
                    break;
            }
        } 
    }
    
    /// <summary>
    /// key2 defaults to None for buttons with a single key; with two keys, either one counts.
    /// Holding either Shift key ignores the input entirely.
    /// </summary>
    private void CheckKeyInteraction(KeyCode key, KeyCode key2 = KeyCode.None) {
        if (!Input.GetKey(KeyCode.RightShift) && !Input.GetKey(KeyCode.LeftShift)) {
            if (key2 != KeyCode.None) {
                // Press is checked before release, so if both happen in one frame only the press
                // is handled.
                if (Input.GetKeyDown(key) || Input.GetKeyDown(key2))
                    KeyHasBeenPressed();
                 else if (Input.GetKeyUp(key) || Input.GetKeyUp(key2))
                    KeyHasBeenReleased();
            } else {
                if  (Input.GetKeyDown(key))
                    KeyHasBeenPressed();
                else if (Input.GetKeyUp(key))
                    KeyHasBeenReleased();
            }
        }
    }

    private void KeyHasBeenReleased() {
        DelayHoverEffect();
    }

    /// <summary>
    /// Release only resets the press and hover state; no value reaches the handler.
    /// </summary>
    private void DelayHoverEffect() {
        SendMessage("OnPress", false);
        SendMessage("OnHover", false);
    }

    /// <summary>
    /// While feedback is showing, a key does nothing, not even the pressed sprite. Otherwise
    /// SendMessage calls OnClick, OnPress and OnHover on every component of this GameObject that
    /// defines them, this one included.
    /// </summary>
    private void KeyHasBeenPressed() {
        if (!KeyPadNumHUDHandler.instance.IsGivingFeedBack) {
            SendMessage("OnClick");
            SendMessage("OnPress", true);
            SendMessage("OnHover", true);
        }

    }

}
