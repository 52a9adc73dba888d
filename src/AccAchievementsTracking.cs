/*
 * Records, per tracking key, which missions the player has finished under a condition such as no
 * footprint or co-op. It asks TrackingSerialization whether all missions are finished for a key or
 * a play style. Recording is skipped when the current mission is already stored or no current
 * level number is available.
 */
using EnumOptimization.Generics;
using UnityEngine;
using System.Collections.Generic;

public static class AccAchievementsTracking
{

	public static bool HasFinishedAllMissionsInPlayStyle(PlayStyle playStyle)
	{	
		// Play-style keys are "PlayerStyle_" plus the enum name, e.g. "PlayerStyle_Anonymous".
		return TrackingSerialization.HasFinishedAllMissions("PlayerStyle_" + playStyle);
	}

	const string GLOBAL_DIC_KEY_NOFOOTPRINT = "NoFootprint";
	public static void FinishedMissionWithNoFootprint()
	{
		TryAddToSerializer(GLOBAL_DIC_KEY_NOFOOTPRINT);
	}
	public static bool HasFinishedAllMissionsWithNoFootprint()
	{
		return TrackingSerialization.HasFinishedAllMissions(GLOBAL_DIC_KEY_NOFOOTPRINT);
	}


	
	const string GLOBAL_DIC_KEY_COOP = "FinishedCoop";
	public static void FinishedMissionInCoop()
	{
		TryAddToSerializer(GLOBAL_DIC_KEY_COOP);
	}
	public static bool HasFinishedAllMissionsInCoop()
	{
		return TrackingSerialization.HasFinishedAllMissions(GLOBAL_DIC_KEY_COOP);
	}



	static void TryAddToSerializer(string key)
	{
		MissionNumber currentMission;
		if (!HasFinishedBefore(key) && GameInfoHelper.TryGetCurrentLevelNumber(out currentMission))
		{
			TrackingSerialization.TryAdd(key, currentMission);
		}
	}
	static bool HasFinishedBefore(string key)
	{
		MissionNumber currentMission;
		return GameInfoHelper.TryGetCurrentLevelNumber(out currentMission) &&
			TrackingSerialization.ContainsValue(key, currentMission);
		

	}
}
