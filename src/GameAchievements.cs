/*
 * Singleton that unlocks Steam achievements and shares them across the Photon session. Local
 * unlocks go through the SteamStatsAndAchievements component found in the scene.
 * UnlockAchievementClient sends the achievement as an int to the other players, and
 * UnlockAchievementRPC casts it back and unlocks it on each receiver. Every step catches and logs
 * its exceptions, so a Steam failure does not reach the caller.
 */
using UnityEngine;

public class GameAchievements : Photon.MonoBehaviour
{
	public static GameAchievements instance;
	void Awake()
	{
		// Whichever instance wakes last becomes the static instance.
		instance = this;
	}

	public void Unlock(SteamStatsAndAchievements.Achievement achievement)
	{
		ProdLog.Log("Unlocking achievement: " + achievement);
		Debug.Log("Unlocking achievement: " + achievement);

		try
		{
			// If no such component exists the call throws, and the catch only logs it.
			UnityEngine.Object.FindObjectOfType<SteamStatsAndAchievements>().UnlockAchievement(achievement);
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
		}
	}

	public void CheckAchievementSocialEngineering()
	{
		ProdLog.Log("CheckAchievementSocialEngineering");
		try
		{
			if (SteamAchievements().HasCompletedSocialEngineering())
				Debug.Log("Achievement Sneakers");


			// Sneakers is unlocked here and sent to the others only when the story dictionary
			// instance exists.
			if (GlobalStoryDictionary.instance && SteamAchievements().HasCompletedSocialEngineering())
			{
				SteamAchievements().UnlockAchievement(SteamStatsAndAchievements.Achievement.Sneakers);
				UnlockAchievementClient(SteamStatsAndAchievements.Achievement.Sneakers);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
		}
	}

	public static SteamStatsAndAchievements SteamAchievements()
	{
		return UnityEngine.Object.FindObjectOfType<SteamStatsAndAchievements>();
	}

	public void UnlockAchievementClient(SteamStatsAndAchievements.Achievement achievement)
	{
		Debug.Log("Unlocking achievement on the client");

		try
		{
			// ZeroFootprint also records the current mission as finished with no footprint and
			// saves the profile, both here on the sender and in the RPC on each receiver.
			if (achievement == SteamStatsAndAchievements.Achievement.ZeroFootprint)
			{
				AccAchievementsTracking.FinishedMissionWithNoFootprint();
				SaveManager.instance.SaveProfileData();
			}
			photonView.RPC("UnlockAchievementRPC", PhotonTargets.Others, (int) achievement);
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
		}
	}

	[RPC]
	public void UnlockAchievementRPC(int achievementInt)
	{
		Debug.Log("Unlocking achievement on the client");

		try
		{

			SteamStatsAndAchievements.Achievement achievement = (SteamStatsAndAchievements.Achievement) achievementInt;

			Debug.Log("Unlocking achievement on the client " + achievement);

            if (achievement == SteamStatsAndAchievements.Achievement.ZeroFootprint)
			{
				AccAchievementsTracking.FinishedMissionWithNoFootprint();
				SaveManager.instance.SaveProfileData();
			}

			UnityEngine.Object.FindObjectOfType<SteamStatsAndAchievements>().UnlockAchievement(achievement);
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
		}
	}

	public void IncreaseSteamDossierStat()
	{
		Debug.Log("IncreaseSteamDossierStat called");

		try
		{
			UnityEngine.Object.FindObjectOfType<SteamStatsAndAchievements>().IncreaseSteamDossierStat();
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
		}
	}

	public void CheckAnonymousHackerAchievement()
	{
		photonView.RPC("CheckAnonymousHackerAchievementRPC", PhotonTargets.Others);
	}

	public bool HasCompletedAnonymous()
	{
		// True only for this exact text, so any other order or any extra entry fails the check.
		return GlobalStoryDictionary.instance.GetString("PlayerStyle_Anonymous") == "Missions:0,1,2,3,5,7,9,10";
	}

	[RPC]
	public void CheckAnonymousHackerAchievementRPC()
	{
		// Either the tracked play-style record or the exact story string is enough to unlock
		// Anonymous on each receiving client.
		if (AccAchievementsTracking.HasFinishedAllMissionsInPlayStyle(PlayStyle.Anonymous) || HasCompletedAnonymous())
		{

			Unlock(SteamStatsAndAchievements.Achievement.Anonymous);
		}
	}

	public void UnlockAnonymousHackerAchievementFromServer()
	{
		Debug.Log("Unlock Anonymous: YES");
		// Sent to the master client, which runs UnlockAchievementClient and so passes the
		// achievement on to everyone else.
		photonView.RPC("UnlockAnonymousHackerAchievementRPC_ToServer", PhotonTargets.MasterClient);
	}

	[RPC]
	public void UnlockAnonymousHackerAchievementRPC_ToServer()
	{
		Debug.Log("Unlock Anonymous");
		UnlockAchievementClient(SteamStatsAndAchievements.Achievement.Anonymous);
	}
}
