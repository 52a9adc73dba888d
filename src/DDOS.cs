/*
 * Gates and tracks the hacker's DDoS. TryLaunchingDDOS refuses while one is active, when no
 * charges remain or while the network view is still rebooting. Otherwise it starts the mission
 * coroutine, sets the active flag, spends one charge, raises DDOSLaunchEvent and bumps a Steam
 * stat. StopDDOS clears the flag.
 */
using UnityEngine;

public class DDOS : MonoBehaviour
{
	private bool ddosInProgress = false;
	private HackerController _hackerController;

	public bool DdosInProgress
	{
		get { return ddosInProgress; }
	}

	public delegate void DDOSLaunchHandler();
	public event DDOSLaunchHandler DDOSLaunchEvent;

	public bool TryLaunchingDDOS(out float timeout)
	{
		_hackerController = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();
		// timeout is filled before the checks, so callers get the hacker's DDoS timeout even when
		// the launch is refused.
		timeout = _hackerController.DdosTimeOut;

		if (ddosInProgress || _hackerController.AvailableDdos == 0 || !NetworkViewLogic.instance.IsDoneRebooting())
		{
			return false;
		}

		MissionControllerManager.instance.StartDDOSCoroutine(this);

		LaunchDDOS();
		_hackerController.AvailableDdos -= 1;

		if (DDOSLaunchEvent != null)
		{
			DDOSLaunchEvent();

		}

		// Achievement // Achievement // Achievement // Achievement // Achievement
		// you have launched a DDoS
		SteamStatsAndAchievements steamstats = GameAchievements.SteamAchievements();
		steamstats.IncreaseDDOSUsesStat();
		// Achievement // Achievement // Achievement // Achievement // Achievement
		return true;
	}

	public void LaunchDDOS()
	{
		ddosInProgress = true;
	}

	public void StopDDOS()
	{
		ddosInProgress = false;
	}
}
