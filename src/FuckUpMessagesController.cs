using UnityEngine;
using Pathfinding.Behave;

/// <summary>
/// The class that controls messages that fuck things up for a specific role
/// </summary>
public class FuckUpMessagesController : MonoBehaviour
{
	public FuckUpMessagesView fuckUpMessagesView;

	// This method will attempt to localize and post a message on the role's view if the message has been localized
	public void LocalizeAndPostMessage(string localizationTag)
	{
		// Any exception from localization or the view is logged here, so a bad message can never
		// break the calling gameplay code.
		try
		{
			// Messages raised before the mission starts are dropped, not queued.
			if(!MissionFlowManager.gameHasStarted)
				return;
			string msg;
			if(LocalizationGUI.instance.Localized_Data.TryGetValue(localizationTag,out msg))
			{
				// The tags in the text are resolved using white as the colour argument before the
				// text goes to the view.
				TextManipulation.ProcessTagsInText(ref msg, "ffffff");
				fuckUpMessagesView.PostMessage(msg);
			}
			else
			{
				Debug.LogError("Trying to report message "+localizationTag+" but that doesn't seem to be part of the localization");
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError("Something went wrong in the FuckUpMessagesController: "+e);
		}
	}

	public void ClearMessage()
	{
		fuckUpMessagesView.ClearMessage();
	}
}
