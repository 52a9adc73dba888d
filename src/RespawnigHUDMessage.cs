/*
 * Shows a respawn countdown label over a background sprite. It is reached through a static
 * instance and starts hidden.
 */
using UnityEngine;

public class RespawnigHUDMessage : MonoBehaviour
{
	public UILabel labelLeaveLevel;

	public UISprite background;

	public static RespawnigHUDMessage instance;

	private void Awake()
	{
		RespawnigHUDMessage.instance = this;
		this.Hide();
	}

	public void SetLabelTimeRespawning(int seconds)
	{
		// For example, 5 produces "Respawning player in 5 seconds".
		this.labelLeaveLevel.text = "Respawning player in " + seconds + " seconds";
	}

	/// <summary>
	/// Only enables the widgets. Hide clears the text, so the label must be set again to show
	/// anything.
	/// </summary>
	public void Show()
	{
		this.labelLeaveLevel.enabled = true;
		this.background.enabled = true;
	}

	public void Hide()
	{
		this.labelLeaveLevel.text = string.Empty;
		this.labelLeaveLevel.enabled = false;
		this.background.enabled = false;
	}
}
