using UnityEngine;

// ReSharper disable CheckNamespace
public class ClockWallSetTime : MonoBehaviour
// ReSharper restore CheckNamespace
{
	public GameObject armHours;
	public GameObject armMinutes;
	
	[Tooltip("If true, clock will only update on the minute, otherwise movement is smooth and continuous")]
	public bool intervalUpdate = true;
	
	[Tooltip("Hours plus or minus with which to offset the time from the current time at the mission location")]
	public int timezoneOffset = 0;
	
	private float currentMinute = -1.0f;
	private InfoLevel infoLevel;
	
	/// <summary>
	/// The InfoLevel lookup runs lazily on the first tick; with no object tagged InfoLevel, this
	/// throws on every tick.
	/// </summary>
	void FixedUpdate ()
	{
        if (infoLevel == null) infoLevel = GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<InfoLevel>();
		
		// currentMinute starts at -1 so the first tick always poses the arms. In interval mode
		// the arms move whenever minute y differs from currentMinute, including when the hour
		// wraps.
		if ((!intervalUpdate) || (infoLevel.missionTime.y != currentMinute))
		{
			// 30 degrees per hour plus 0.5 per minute, e.g. 3:30 gives 90 + 15 = 105 degrees;
			// minutes use 6 degrees each, so 30 minutes gives 180.
			float hours = ((float)(infoLevel.missionTime.x + timezoneOffset) * 30.0f) + ((float)infoLevel.missionTime.y * 0.5f);
			float minutes = (float)infoLevel.missionTime.y * 6.0f;

			armHours.transform.localRotation = Quaternion.Euler(new Vector3(hours, 0.0f, 0.0f));
			armMinutes.transform.localRotation = Quaternion.Euler(new Vector3(minutes, 0.0f, 0.0f));
			
			currentMinute = infoLevel.missionTime.y;
		}
	}
}
