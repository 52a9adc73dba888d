using UnityEngine;

/// <summary>
/// Short notifications for the player (objective completed, pickups, partner joined). Each message
/// is a row in the message table, coloured by its notification type; the row's KillMessage removes
/// it when its animation ends.
/// </summary>
public class PlayerMessageManager : Photon.MonoBehaviour
{
	public enum PlayerMessageType
	{
		Simple
	}

	public enum PlayerMessageNotificationType
	{
		Positive,
		Negative,
		Notify,
		Warning
	}

	public static PlayerMessageManager instance;

	public UITable messageTable;
	public GameObject simpleMessagePrefab;
	public Color positiveColor = Color.green;
	public Color negativeColor = Color.red;
	public Color notifyColor = Color.white;
	public Color warningColor = Color.yellow;

	void Awake()
	{
		instance = this;
	}

	public void ShowPlayerMessage(PlayerMessageType type, PlayerMessageNotificationType notificationType, string text)
	{
		GameObject message = NGUITools.AddChild(messageTable.gameObject, simpleMessagePrefab);
		UILabel label = message.GetComponentInChildren<UILabel>();
		label.text = text;
		switch (notificationType)
		{
		case PlayerMessageNotificationType.Positive:
			label.color = positiveColor;
			break;
		case PlayerMessageNotificationType.Negative:
			label.color = negativeColor;
			break;
		case PlayerMessageNotificationType.Notify:
			label.color = notifyColor;
			break;
		case PlayerMessageNotificationType.Warning:
			label.color = warningColor;
			break;
		}
		messageTable.Reposition();
	}

	/// <summary>
	/// Shows the message to the other player only.
	/// </summary>
	public void ShowPlayerMessageToClient(PlayerMessageType type, PlayerMessageNotificationType notificationType, string text)
	{
		photonView.RPC("ShowPlayerMessageRPC", PhotonTargets.Others, (int)type, (int)notificationType, text);
	}

	[RPC]
	void ShowPlayerMessageRPC(int type, int notificationType, string text)
	{
		ShowPlayerMessage((PlayerMessageType)type, (PlayerMessageNotificationType)notificationType, text);
	}

	public void DestroyMessage(GameObject message)
	{
		Destroy(message);
		messageTable.repositionNow = true;
	}
}
