/*
 * Sends chat lines to every client over a Photon RPC, then formats each received line with a role
 * color and hands it to both the agent and the hacker chat managers.
 */
using UnityEngine;

public class TextChatMessageManager : Photon.MonoBehaviour
{
	#region FIELDS

	private const string hackerColor = "[37C4BD]";
	private const string agentColor = "[007DE6]";
	private const string endColorTag = "[-]";

	/// <summary>
	/// The instance.
	/// </summary>
	public static TextChatMessageManager instance;
	#endregion // FIELDS

	#region METHODS

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	public void ProcessChatMessage(string message, string playerName, GameRole sender)
	{
		// PhotonTargets.All includes the sender, so the local client also displays its own message
		// through the RPC. The role travels as its enum name.
		photonView.RPC("ProcessChatMessage_RPC",
		               PhotonTargets.All, 
		               message, 
		               playerName, 
		               sender.ToString());

		// This counter is raised only on the sending client.
		Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.ChatMessageCount);
	}

	[RPC]
	private void ProcessChatMessage_RPC(string message, string playerName, string sender)
	{
		// Enum.Parse throws if the name matches no GameRole member.
		GameRole enumSender = (GameRole)System.Enum.Parse(typeof(GameRole), sender);

		message = message.Replace("\n", string.Empty);

		string formattedMessage = string.Empty;
		// Only the Agent and MC roles get a format. Any other role leaves the string empty, and it
		// is still added.
		switch(enumSender)
		{
		case GameRole.Agent:
			formattedMessage = agentColor + playerName + ": " + endColorTag + ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.ChatResponse) + message + endColorTag;
			break;
		case GameRole.MC:
			formattedMessage = hackerColor + playerName + ": " + endColorTag + ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.ChatResponse) + message + endColorTag;
			break;
		}
		AgentTextChatManager.instance.AddNewChatEntry(formattedMessage);
		HackerTextChatManager.instance.AddNewChatEntry(formattedMessage);
	}
	#endregion // METHODS
}
