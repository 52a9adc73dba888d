using UnityEngine;

public class TextChatBase : MonoBehaviour 
{
	#region FIELDS

	/// <summary>
	/// Prefix that marks a line as a command instead of a chat message.
	/// </summary>
	protected const string commandString = "/";

	/// <summary>
	/// Is the chat enabled?
	/// </summary>
	public bool IsEnabled;
	#endregion // FIELDS
	
	#region METHODS

	/// <summary>
	/// Enables the chat.
	/// </summary>
	public virtual void EnableChat()
	{
		IsEnabled = true;
		// Also makes the object visible. Subclasses add their own input setup before or after this
		// call.
		NGUITools.SetActive(gameObject, true);
	}

	/// <summary>
	/// Disables the chat.
	/// </summary>
	public virtual void DisableChat()
	{
		// Only clears the flag. Each subclass decides what to hide.
		IsEnabled = false;
	}
	#endregion // METHODS
}
