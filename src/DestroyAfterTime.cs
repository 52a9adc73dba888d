using UnityEngine;

// ReSharper disable CheckNamespace
public class DestroyAfterTime : MonoBehaviour
// ReSharper restore CheckNamespace
{
	public float time = 10f;

	void Update()
	{
		// Counts scaled time, so pausing with timeScale 0 also pauses the countdown.
		time -= Time.deltaTime;
		if (time <= 0f)
		{
			Destroy(gameObject);
		}
	}
}
