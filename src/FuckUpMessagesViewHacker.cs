using UnityEngine;
using Pathfinding.Behave;

/// <summary>
/// Class to post a message for a hacker. Using the ConsoleWindow the message becomes permanently visible 
/// </summary>
public class FuckUpMessagesViewHacker : FuckUpMessagesView
{
	#region abstract methods
	public override void PostMessage(string msg)
	{
		// The console keeps every line, so posting several messages stacks them in the console
		// instead of replacing one.
		ConsoleWindow.instance.PostNewLineText(msg,ConsoleColors.ConsoleColor.Error,false);
	}

	public override void ClearMessage()
	{
		// Nothing is removed here; this only logs a warning.
		Debug.LogWarning("Can't clear the message from hacker side, the messages are permanent");
	}
	#endregion abstract methods
}
