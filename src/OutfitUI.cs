using System;
using UnityEngine;

/// <summary>
/// The outfit picked in the loadout menu, from its entries (named after the outfits): it offers
/// the selected mission's outfits, its first picked until the player clicks another, which it keeps
/// while the same mission stays chosen.
/// </summary>
public class OutfitUI : MonoBehaviour
{
	public AgentEnum SelectedOutFit;
	// The mission whose outfits were last offered.
	GameLevels outfitsLevel;

	void OnEnable()
	{
		MissionSelectionData mission;
		if (MissionSelectionLoadoutHandler.instance && MissionSelectionLoadoutHandler.instance.MissionSelectionDataDictionary.TryGetValue(LevelTransition.instance.SelectedLevel, out mission))
		{
			foreach (Transform entry in transform)
			{
				NGUITools.SetActive(entry.gameObject, mission.Outfits.Contains((AgentEnum)Enum.Parse(typeof(AgentEnum), entry.name)));
			}
			if (outfitsLevel != LevelTransition.instance.SelectedLevel || !mission.Outfits.Contains(SelectedOutFit))
			{
				SelectedOutFit = mission.Outfits[0];
			}
			outfitsLevel = LevelTransition.instance.SelectedLevel;
		}
	}

	// The click on an outfit's entry.
	public void SelectOutfit()
	{
		SelectedOutFit = (AgentEnum)Enum.Parse(typeof(AgentEnum), UIButton.current.name);
	}
}
