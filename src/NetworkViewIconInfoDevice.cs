using UnityEngine;

/// <summary>
/// A device node whose hacking the mission turns on and off; until then its action is refused.
/// </summary>
public class NetworkViewIconInfoDevice : NetworkViewIconInfo
{
	private bool isDeviceHackable;

	public bool IsDeviceHackable
	{
		get { return isDeviceHackable; }
		set
		{
			isDeviceHackable = value;
			UpdateIconSprite(this);
		}
	}

	public override bool ExecuteAction(string actionToExecute, float delayTime)
	{
		if (!isDeviceHackable)
		{
			return false;
		}
		return base.ExecuteAction(actionToExecute, delayTime);
	}
}
