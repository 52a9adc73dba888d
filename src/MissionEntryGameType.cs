/*
 * Game-type entry that reports itself to MissionSelectionManager as the selected game type when it
 * is clicked or selected, unless it is already the current one.
 */
using UnityEngine;

public class MissionEntryGameType : MissionEntry
{
	public Objective.MissionType MissionType;

    public override void SelectEntry(bool isdefaultEntry = false)
    {
        base.SelectEntry(isdefaultEntry);

        if (MissionSelectionManager.instance.CurrentSelectedEntryGameType != this)
        {
            MissionSelectionManager.instance.SelectedGameType(this);
        }
    }

    private void OnClick()
    {
        // Disabled or unavailable entries ignore clicks.
        if (isEnabled == false || isAvailable == false)
        {
            return;
        }

        if (MissionSelectionManager.instance.CurrentSelectedEntryGameType != this)
        {
            MissionSelectionManager.instance.SelectedGameType(this);
            SendMessage("MenuButtonSelected");
        }
    }
}
