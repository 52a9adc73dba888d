/*
 * Setting isEnabled switches every UIButton on this object between Normal and Disabled; reading it
 * checks only this button.
 */
using UnityEngine;

public class LAUIButton : UIButton
{
    public override bool isEnabled
    {
        get { return state != State.Disabled; }
        set
        {
            UIButton[] buttons = GetComponents<UIButton>();
            foreach (UIButton button in buttons)
            {
                button.SetState(value ? State.Normal : State.Disabled, false);
            }
        }
    }
}
