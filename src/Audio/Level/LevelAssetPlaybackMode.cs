namespace Audio.Level
{
	/// <summary>
	/// How NAudioLevelAssetPlayer schedules a level asset's sound.
	/// </summary>
	public enum LevelAssetPlaybackMode
	{
		TriggerOnlyOnce,
		LoopAudioAsset,
		WaitThenTrigger,
		TriggerThenWait,
		WaitThenTriggerAndPauseUntilSoundIsDonePlaying,
		TriggerAndPauseUntilSoundIsDonePlayingThenWait
	}
}
