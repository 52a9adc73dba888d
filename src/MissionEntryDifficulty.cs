/*
 * Difficulty entry that hands its selection to the difficulty controller, and asks for
 * confirmation before discarding a custom difficulty value.
 */
using UnityEngine;

public class MissionEntryDifficulty : MissionEntry
{
	public bool IsCustomDifficulty { get; set; }

	public DifficultyLevel DifficultyLevel { get; set; }

    public override void SelectEntry(bool isdefaultEntry = false)
    {
        base.SelectEntry(isdefaultEntry);

        // Skipping the call when this entry is already current avoids repeating the same
        // selection.
        if (MissionSelectionManager.instance.DifficultyController.CurrentEntryDifficulty != this)
        {
            MissionSelectionManager.instance.DifficultyController.SelectedDifficultyLevel(this);
        }
    }

    private void OnClick()
    {
        if (isEnabled == false || isAvailable == false || MissionSelectionManager.instance.DifficultyController.CurrentEntryDifficulty == this)
        {
            return;
        }

        // When a custom value is set, selection waits for the popup's first button.
        // FirstButtonPressedEvent then clears the value and refreshes the names before selecting.
        if (MissionSelectionManager.instance.DifficultyController.HasCustomDifficultyValue())
        {
            LocalizationGUI localGui = LocalizationGUI.instance;
            Popup.CreatePopup(PopupButton.Two, localGui.GetLocalizedText("OptionsNameDifficultyCancelCustomPopup"), PopupBlock.Tinted, null, FirstButtonPressedEvent, true, null, null, null, false, false);

        }
        else
        {
            MissionSelectionManager.instance.DifficultyController.SelectedDifficultyLevel(this);
        }
        
        // This is sent in both branches, so the selection message goes out even while the popup is
        // still open.
        SendMessage("MenuButtonSelected");
    }

    private void FirstButtonPressedEvent()
    {
        MissionSelectionManager.instance.DifficultyController.ClearCustomValue();
        MissionSelectionManager.instance.DifficultyController.UpdateDifficultyNames();
        MissionSelectionManager.instance.DifficultyController.SelectedDifficultyLevel(this);
    }

}
