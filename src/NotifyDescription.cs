/*
 * On hover, shows the description keyed by the bound option's setting name, or the fallback text
 * when no option is bound; leaving clears it.
 */
using UnityEngine;

public class NotifyDescription : MonoBehaviour
{
	public BindOptionValue bindOptionScript;

	private void OnHover(bool isOver)
	{
		if(isOver)
		{
			string bindName = bindOptionScript != null ? bindOptionScript.settingName : string.Empty;
			OptionsDescription.instance.ChangeDescription(bindName);
		}
		else
		{
			OptionsDescription.instance.ChangeDescription(null);
		}
	}
}
