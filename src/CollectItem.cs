/*
 * Handles the player walking into a dead drop trigger. The trigger is tagged DeadDrop, and its
 * parent's DeadDropItem type chooses between an ammo refill and a health refill. The health refill
 * goes through PlayerHealth, which also syncs the value to other clients.
 */
using UnityEngine;

public class CollectItem : Photon.MonoBehaviour
{

    //When other object is within the Triggercollider (Trigger)!!! 
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "DeadDrop")
        {
            Transform parentDeadDropCont = other.transform.parent;
            if (parentDeadDropCont.GetComponent<DeadDropItem>() != null)
            {
                switch (parentDeadDropCont.GetComponent<DeadDropItem>().deadDropType)
                {

                    case DeadDropType.Ammo:
                        Debug.LogError("Replenish ammo");
                        // Called directly, so the refill runs only on this client even though the
                        // method is marked RPC.
                        ReplenishAmmo();
                        break;

                    case DeadDropType.Health:
                        GetComponent<PlayerHealth>().ReplenishHealth(); //this updates health locally and on remote
                        break;
                    default:
                        break;

                }
            }
            else
            {
                Debug.LogError("DeadDrop does not have DeadDropItem Attached");
            }
            // Runs after the switch for every DeadDrop hit, so the drop is used up even if its
            // type is unknown or DeadDropItem is missing.
            Destroy(parentDeadDropCont.gameObject);
        }

    }

    [RPC]
    void ReplenishAmmo()
    {

        //Refill ammo for current weapon and Holster
        if (GetComponent<AgentWeaponController>().currentWeapon != null)
        {
            // The magazine of the weapon in hand comes first. The holstered weapon is refilled
            // only when nothing is in hand.
            GetComponent<AgentWeaponController>().currentWeapon.GetComponent<Weapon>().currentMagazine.currentBulletCount = GetComponent<AgentWeaponController>().currentWeapon.GetComponent<Weapon>().currentMagazine.maxBulletCount;
            // A slider value of 1 shows a full magazine in the UI.
            GetComponent<AgentWeaponController>().currentWeapon.GetComponent<Weapon>().currentMagazine.GetUISlider().value = 1f;
            GetComponent<AgentWeaponController>().currentWeapon.GetComponent<Weapon>().currentMagazine.ResetMagazineColor();
        }
        else if (Inventory.instance.holster.GetComponent<Weapon>() != null)
        {
            Inventory.instance.holster.GetComponent<Weapon>().currentMagazine.currentBulletCount = Inventory.instance.holster.GetComponent<Weapon>().currentMagazine.maxBulletCount;
            Inventory.instance.holster.GetComponent<Weapon>().currentMagazine.GetUISlider().value = 1f;
            Inventory.instance.holster.GetComponent<Weapon>().currentMagazine.ResetMagazineColor();
        }

        // Every spare magazine is topped up, whichever weapon branch ran above.
        for (int i = 0; i < Inventory.instance.SpareMagazines.Count; i++)
        {
            Magazine magazine = Inventory.instance.SpareMagazines[i];
            magazine.currentBulletCount = magazine.maxBulletCount;
            magazine.GetUISlider().value = 1f;
            magazine.ResetMagazineColor();
        }

    }

}
