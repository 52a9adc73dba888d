using UnityEngine;

/// <summary>
/// An item that can be picked in the loadout menu: a WeaponEntry, AmmoEntry or GadgetEntry.
/// </summary>
public class ItemEntry : MonoBehaviour
{
	private bool isSelected;

	// A click chooses the entry; a click on a chosen one drops it.
	private void OnClick()
	{
		isSelected = !isSelected;
		if (isSelected)
		{
			MissionSelectionLoadoutHandler.instance.itemselectionManager.AddItem(this);
		}
		else
		{
			MissionSelectionLoadoutHandler.instance.itemselectionManager.RemoveItem(this);
		}
	}
}
