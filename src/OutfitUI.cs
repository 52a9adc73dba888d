using UnityEngine;

/// <summary>
/// The outfit picked in the loadout menu.
/// </summary>
public class OutfitUI : MonoBehaviour
{
	public AgentEnum SelectedOutFit;
}
