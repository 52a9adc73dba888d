using UnityEngine;

/// <summary>
/// The log kept in release builds too: messages go to the player log.
/// </summary>
public static class ProdLog
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}
}
