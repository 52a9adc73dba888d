/*
 * Play style that is lost the first time the player holds a current or holstered weapon after the
 * game has started. A gun given by the mission script does not count.
 */
using UnityEngine;

public class PlayStyleMacGyver : MonoBehaviour, IPlayStyle
{
    private bool hadWeapon;

    public void Update()
    {
        // Once hadWeapon is set, the check stops for the rest of the mission.
        if (!hadWeapon && MissionFlowManager.gameHasStarted)
        {
            if (AgentWeaponController.instance.currentWeapon != null
                || Inventory.instance.holster != null)
            {
                if (!Inventory.instance.GunGivenByMissionScript)
                {
                    hadWeapon = true;
                    PlayStyleTracker.ReportChange("[ff7777]MacGyver[-] aborted, you have a weapon. Inventory.instance.GunGivenByMissionScript =" + Inventory.instance.GunGivenByMissionScript);
                }
            }
        }
    }

    public bool HasSucceeded()
    {
        return !hadWeapon;
    }

    public bool IsStillValid()
    {
        return HasSucceeded();
    }
}
