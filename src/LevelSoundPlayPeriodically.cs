/*
 * Activates the LevelSound at random intervals, counting down only while the sound can play.
 */
using UnityEngine;

public class LevelSoundPlayPeriodically : LevelSoundTriggererBase
{
	public Vector2 triggerInterval;
	public bool triggerFirstImmediately;
	float _remaining;
	
	void Start ()
	{
		if(!triggerFirstImmediately)
		{
			_remaining	= NewTime();
		}
		else
		{
			_remaining	= 0f;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!enabled)
		{
			return;
		}
		
		if(!LevelSound.CanPlay)
		{
			return;
		}
		
		_remaining -= Time.deltaTime;
		if(_remaining <= 0f)		
		{
			_remaining		= NewTime();
			LevelSound.Activate();
		}
	}
	
	public float NewTime()
	{
		// Example: a triggerInterval of (5, 10) gives a wait of 5 to 10 seconds.
		// triggerFirstImmediately starts the countdown at 0, so the first counted Update fires.
		return Random.Range(triggerInterval.x, triggerInterval.y);
	}
}
