/*
 * Labels one keybinding row from localization data, falling back to the raw name with an error
 * log, then initializes each child KeybindingButton and, when disabled, greys the label and hides
 * both buttons.
 */
using System;
using UnityEngine;

public class KeybindingRow : MonoBehaviour
{
	public const string KeybindingPrefix = "Keybinding";

	public UILabel nameLabel;

	public GameObject primaryButtonGo;

    public GameObject secondaryButtonGo;

    public bool isEnabled = true;

	public void Init(string keybindingName)
	{
		string text;
		// The key is the prefix plus the name, e.g. "Jump" looks up "KeybindingJump".
		if (LocalizationGUI.instance.Localized_Data.TryGetValue(KeybindingPrefix + keybindingName, out text))
		{
			this.nameLabel.text = text.ToUpperInvariant();
		}
		else
		{
			this.nameLabel.text = keybindingName;
			Debug.LogError("Couldn't find localization for " + keybindingName + ", XML tag was Keybinding" + keybindingName);
		}
		KeybindingButton[] componentsInChildren = base.GetComponentsInChildren<KeybindingButton>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].Init(keybindingName);

            // This is checked inside the loop, so with no child buttons the disabled styling is
            // never applied.
            if (!isEnabled)
            {
                nameLabel.color = new UnityEngine.Color(0.2745098f, 0.3529412f, 0.42352941f);
                primaryButtonGo.SetActive(false);
                secondaryButtonGo.SetActive(false);
            }
		}
	}
}
