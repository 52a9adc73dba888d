using UnityEngine;

/// <summary>
/// A period that passes: Check (or CheckFixed, once per FixedUpdate) is true once the period has
/// passed since the timer was made or Reset, and stays true until Reset. A min/max pair draws a
/// new random period at every Reset; an offset delays only the first period.
/// </summary>
public class LogicTimer
{
	/// <summary>
	/// Seconds counted since the last Reset (negative while a start offset lasts).
	/// </summary>
	public float timer;

	private float minPeriod;
	private float maxPeriod;
	private float period;
	private float lastTime;

	public LogicTimer(float period) : this(period, period, 0f)
	{
	}

	public LogicTimer(float min, float max) : this(min, max, 0f)
	{
	}

	public LogicTimer(float min, float max, float offset)
	{
		minPeriod = min;
		maxPeriod = max;
		Reset();
		timer = -offset;
	}

	public bool Check()
	{
		timer += Time.time - lastTime;
		lastTime = Time.time;
		return timer >= period;
	}

	/// <summary>
	/// Counts one fixed step per call, so it belongs in FixedUpdate.
	/// </summary>
	public bool CheckFixed()
	{
		timer += Time.fixedDeltaTime;
		lastTime = Time.time;
		return timer >= period;
	}

	public void Reset()
	{
		timer = 0f;
		lastTime = Time.time;
		period = Random.Range(minPeriod, maxPeriod);
	}
}
