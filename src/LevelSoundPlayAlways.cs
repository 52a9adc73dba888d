using UnityEngine;

public class LevelSoundPlayAlways : LevelSoundTriggererBase
{
	// Use this for initialization
	void Start ()
	{
		// Activation alone is enough: LevelSound restarts looping cues itself.
		LevelSound.Activate();
	}
}
