/*
 * Lists the values an analytics event can carry, from hit and shot counts to session details such
 * as scene, mode, outfit and game version. The type only names these values and contains no logic.
 */
namespace Analytics
{
	/// <summary>
	/// The parameters the analytics events carry.
	/// </summary>
	public enum AnalyticsParameter
	{
		/// <summary>
		/// Members get implicit values in order, so HitsOnCharacter is 0 and ChatMessageCount is
		/// 42. Inserting or reordering a member shifts every later value.
		/// </summary>
		HitsOnCharacter,
		HitsOnObject,
		HitsHeadshot,
		HitsDamage,
		ShotsFiredBall,
		ShotsFiredAP,
		ShotsFiredAirfoil,
		ShotsFiredSalvo,
		ShotsFiredUranium,
		Takedowns,
		TakedownsLethal,
		TakedownsCorner,
		TakedownsArmed,
		SpottedCount,
		TransformerActivatedCount,
		SteamPipeActivatedCount,
		SwitchCount,
		HackerTime,
		SpyTime,
		AiIncapacitationType,
		PlayerIncapacitationType,
		TagType,
		TriggerType,
		AlarmCancelledCount,
		Awareness,
		GameOverReason,
		BribeCount,
		DropType,
		NodeType,
		PlayTime,
		DayOfTheWeek,
		HourOfTheDay,
		PlayerMode,
		GameMode,
		SceneName,
		Outfit,
		Footprint,
		MissionTime,
		SecondaryObjectivePercentage,
		SecondaryObjectiveCount,
		IntelObtainedPercentage,
		GameVersion,
		ChatMessageCount
	}
}
