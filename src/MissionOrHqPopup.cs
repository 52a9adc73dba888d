/*
 * Replaces the [MISSION_NAME] placeholder in the label with the name given to Init, once Start
 * runs.
 */
using UnityEngine;

public class MissionOrHqPopup : MonoBehaviour
{
	public UILabel uiLabel;

	private string missionName;

	public void Init(string missionName)
	{
		this.missionName = missionName;
	}
	public void Start()
	{
		uiLabel.text = uiLabel.text.Replace("[MISSION_NAME]", missionName);
	}

}
