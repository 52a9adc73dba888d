namespace Analytics
{
	/// <summary>
	/// The analytics events; a level's events are named with the level's prefix and this name.
	/// </summary>
	public enum AnalyticsEvent
	{
		GameStart,
		ShotsHit,
		ShotsFired,
		Takedowns,
		CameraSpotted,
		HazardTransformer,
		HazardSteamPipe,
		HackerSpySwitch,
		AINeutralised,
		SpyDie,
		ObjectTagged,
		AlarmTriggered,
		AlarmCancelled,
		CameraDisabled,
		GameOver,
		HackerBribe,
		HackerDrop,
		NodeCracked,
		Disconnect,
		GameQuit,
		SceneStarted,
		SceneCompleted,
		MissionCompleted
	}
}
