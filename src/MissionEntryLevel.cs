/*
 * Level entry that reads its availability from the loadout handler each time it is enabled. It
 * greys itself out when its level is locked, and unlocks when the all-levels cheat is active or
 * fires.
 */
using UnityEngine;

public class MissionEntryLevel : MissionEntry
{

    public override void SelectEntry(bool isdefaultEntry = false)
    {
        base.SelectEntry(isdefaultEntry);

        if (MissionSelectionManager.instance.CurrentSelectedMission != this)
        {
            MissionSelectionManager.instance.SelectedMission(this);
        }
    }

    private void OnClick()
    {
        if (isEnabled == false || isAvailable == false)
        {
            return;
        }

        if (MissionSelectionManager.instance.CurrentSelectedMission != this)
        {
            MissionSelectionManager.instance.SelectedMission(this);
            SendMessage("MenuButtonSelected");
        }
    }

    private void OnEnable()
    {
        // The selector's scene name must match a GameLevels member exactly, otherwise Enum.Parse
        // throws.
        GameLevels levelName = (GameLevels)System.Enum.Parse(typeof(GameLevels), this.GetComponent<LevelSelector>().GetSelectedSceneName());
        if ((MissionSelectionLoadoutHandler.instance) && (MissionSelectionLoadoutHandler.instance.IsLevelAvailable(levelName) == false))
        {
            // Only the flags change here, not the collider, so OnClick's flag check is what
            // rejects clicks. Update then leaves the grey colour in place.
            isEnabled = false;
            isAvailable = false;
            GetComponent<UILabel>().color = new Color(129.0f/255.0f, 125.0f/255.0f, 125.0f/255.0f, 1.0f);
            DisableSoundEffects();
        }

        if (MissionSelectionLoadoutHandler.instance && MissionSelectionLoadoutHandler.instance.AllLevelsAvailableCheat)
        {
            UnlockLevel();
        }
    }

    private void DisableSoundEffects()
    {
        SendMessage("MenuButtonSoundDisable");
    }

    private void EnableSoundEffects()
    {
        SendMessage("MenuButtonSoundEnable");
    }

    protected override void UnlockLevel()
    {
        // Restoring isAvailable lets Update resume driving the label, which overwrites the colour
        // set below on the next frame.
        isEnabled = true;
        isAvailable = true;
        this.collider.enabled = true;
        GetComponent<UILabel>().color = new Color(0.7008547f, 0.49800798f, 125f / 255f, 1.0f);
        EnableSoundEffects();
    }

}
