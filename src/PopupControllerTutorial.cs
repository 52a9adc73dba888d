using UnityEngine;

/// <summary>
/// The tutorial's popup window: a PopupController with button captions, key icons and a step
/// counter.
/// </summary>
public class PopupControllerTutorial : PopupController
{
	public UILabel[] buttonsConfirmation;
	public UILabel[] buttonsDecline;

	public UISprite singleIcon;
	public UISprite firstIcon;
	public UISprite secondIcon;
	public UILabel counterLabel;

	/// <summary>
	/// Keeps a second click from reaching the buttons while the window fades out.
	/// </summary>
	public void DisableButtons()
	{
		foreach (UIButton button in GetComponentsInChildren<UIButton>())
			button.isEnabled = false;
	}

	public void SetSingleIcon(bool active, string spriteName)
	{
		singleIcon.spriteName = spriteName;
		NGUITools.SetActive(singleIcon.gameObject, active);
	}

	public void SetDoubleIcons(bool active, string firstSpriteName, string secondSpriteName)
	{
		firstIcon.spriteName = firstSpriteName;
		secondIcon.spriteName = secondSpriteName;
		NGUITools.SetActive(firstIcon.gameObject, active);
		NGUITools.SetActive(secondIcon.gameObject, active);
	}

	/// <summary>
	/// Shows the step number out of the role's step count, e.g. "3/11".
	/// </summary>
	public void SetCounter(int current, int max)
	{
		counterLabel.text = current + "/" + max;
		NGUITools.SetActive(counterLabel.gameObject, true);
	}
}
