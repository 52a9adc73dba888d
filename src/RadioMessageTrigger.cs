using UnityEngine;

/// <summary>
/// A scene trigger that plays a radio message once, when the local player's avatar enters it. The
/// id is the tag of the message's start node in the level's RadioMessages conversation.
/// </summary>
public class RadioMessageTrigger : MonoBehaviour
{
	public string radioMessageId;

	private bool hasPlayed;

	public static void PlayRadioMessage(string id)
	{
		ConversationHandler.instance.PlayRadioMessage(id);
	}

	void OnTriggerEnter(Collider col)
	{
		if (!hasPlayed && col.tag == "Player" && GameInfo.gameRole == GameRole.Agent)
		{
			hasPlayed = true;
			PlayRadioMessage(radioMessageId);
		}
	}
}
