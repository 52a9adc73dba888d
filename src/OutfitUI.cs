using System;
using UnityEngine;

/// <summary>
/// The outfit picked in the loadout menu, from its entries (named after the outfits): it offers
/// the selected mission's outfits, its first picked until the player clicks another.
/// </summary>
public class OutfitUI : MonoBehaviour
{
	public AgentEnum SelectedOutFit;

	void OnEnable()
	{
		MissionSelectionData mission;
		if (MissionSelectionLoadoutHandler.instance && MissionSelectionLoadoutHandler.instance.MissionSelectionDataDictionary.TryGetValue(LevelTransition.instance.SelectedLevel, out mission))
		{
			foreach (Transform entry in transform)
			{
				NGUITools.SetActive(entry.gameObject, mission.Outfits.Contains((AgentEnum)Enum.Parse(typeof(AgentEnum), entry.name)));
			}
			SelectedOutFit = mission.Outfits[0];
		}
	}

	// The click on an outfit's entry.
	public void SelectOutfit()
	{
		SelectedOutFit = (AgentEnum)Enum.Parse(typeof(AgentEnum), UIButton.current.name);
	}
}
