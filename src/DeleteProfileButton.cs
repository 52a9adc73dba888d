/*
 * Asks the player to confirm deleting the current profile; on confirmation it deletes the profile
 * and raises ProfileDeleted, unless it is the only profile left.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIButton))]
public class DeleteProfileButton : MonoBehaviour 
{
	private UIButton uiButton;
	
	public delegate void ProfileDeletedHandler();
	public event ProfileDeletedHandler ProfileDeleted;

	void Awake(){
		uiButton = GetComponent<UIButton>();
	}

    void OnClick()
    {
        string deleteText = LocalizationGUI.instance.GetLocalizedText("DeleteProfileText");

		// The localized text holds a [profilename] placeholder, which is filled with the current
		// profile's name.
		deleteText = deleteText.Replace("[profilename]", ProfileManager.CurrentProfile.Name);

		Popup.CreatePopup(PopupButton.Two, deleteText, PopupBlock.Tinted,
		                  LocalizationGUI.instance.GetLocalizedText("DeleteProfileOk"), () => {
			List<ProfileManager.ProfileInfo> profiles = ProfileManager.GetAllProfilesInfo();

			// With one profile or none, confirming does nothing and no event fires.
			if(profiles.Count > 1)
			{
				ProfileManager.DeleteProfile(ProfileManager.CurrentProfile.Number);
						
				if(ProfileDeleted != null)
					ProfileDeleted();
			}
		}, true, LocalizationGUI.instance.GetLocalizedText("DeleteProfileCancel"), null);
    }

	/// <summary>
	/// Relies on Awake having already cached uiButton.
	/// </summary>
	public void SetButtonActive(bool isActive)
	{
		uiButton.isEnabled = isActive;
	}
}
