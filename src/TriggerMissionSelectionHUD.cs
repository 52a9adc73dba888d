using UnityEngine;

/// <summary>
/// The HQ trigger that opens mission selection when the agent walks into it.
/// </summary>
public class TriggerMissionSelectionHUD : MonoBehaviour
{
	void OnTriggerEnter(Collider col)
	{
		if (col.tag == "Player" && GameInfo.gameRole == GameRole.Agent && !MissionSelectionLoadoutHandler.instance.IsEnabled)
		{
			MissionSelectionLoadoutHandler.instance.ActivateHUD();
		}
	}
}
