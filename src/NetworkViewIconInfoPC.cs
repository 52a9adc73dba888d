using UnityEngine;

/// <summary>
/// A computer. Once cracked, the password the hacker got is sent to the agent's side, where the
/// PC login screen reads it.
/// </summary>
public class NetworkViewIconInfoPC : NetworkViewIconInfo
{
	private string password;

	/// <summary>
	/// Set on the master client from the hacker's crack.
	/// </summary>
	public string Password
	{
		set { password = value; }
	}

	/// <summary>
	/// The password sent by the hacker, else this node's own.
	/// </summary>
	public string GetPCPassword()
	{
		return string.IsNullOrEmpty(password) ? GetPassword() : password;
	}

	protected override void OnFinishCrackNode()
	{
		if (GameInfo.IsSingle() || GameInfo.gameRole == GameRole.MC)
		{
			MissionControllerManager.instance.SetPCPasswordInAgent(tag, GetPassword());
		}
		base.OnFinishCrackNode();
	}
}
