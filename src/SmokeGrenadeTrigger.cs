using System;
using UnityEngine;

/// <summary>
/// On a smoke grenade's smoke: announces the smoke when it comes into play.
/// </summary>
public class SmokeGrenadeTrigger : MonoBehaviour
{
	public static event Action<SmokeGrenadeTrigger> OnSmokeGrenadeTriggered;

	private void Start()
	{
		if (OnSmokeGrenadeTriggered != null)
		{
			OnSmokeGrenadeTriggered(this);
		}
	}
}
