/*
 * Shows the description for xmlTag while hovered and clears it on hover exit.
 */
using UnityEngine;

public class NotifyDescriptionGeneric : MonoBehaviour
{
	public string xmlTag;

	private void OnHover(bool isOver)
	{
		if(isOver)
		{
			OptionsDescription.instance.ChangeDescription(xmlTag);
		}
		else
		{
			OptionsDescription.instance.ChangeDescription(null);
		}
	}
}
