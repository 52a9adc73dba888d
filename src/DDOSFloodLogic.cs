using UnityEngine;

/// <summary>
/// Counts the flood time the hacker has spent on a DDoS: each click on the flood button adds
/// timePerClick seconds.
/// </summary>
public class DDOSFloodLogic : MonoBehaviour
{
	public float timePerClick = 1f;
	public float timeUsed;

	public void AddTimeUsed()
	{
		timeUsed += timePerClick;
	}
}
