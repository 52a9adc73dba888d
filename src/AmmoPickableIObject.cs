/*
 * Ammo pickup that refills ammunition when the local player interacts with it, then runs its base
 * class's shared pickup flow. TriggerAction and Action both lead to ReplenishAmmo. Only a true
 * result lets the footprint and player message, prompt removal, pick-up animation and base-class
 * destruction run. Prompts are queued and dequeued per GameObject through the prompt manager.
 */
using UnityEngine;
using System;

public class AmmoPickableIObject : PickableIObject
{
    void Start()
    {
        FirstStart();
    }

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();
        pickableType = PickableObjectType.Ammo;
    }

    public override void Action(int aiViewID = -1000)
    {
        // A false result leaves the pickup in the world and its prompt in place.
        bool res = ReplenishAmmo();
        if (res)
        {
            FootprintAndPlayerMessage();
            RemovePromptMessage();
            AgentAnimationController characterAnimations = GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>();
            characterAnimations.PickUpItem(transform.position);

            // We have to destroy the pickable (done by base class method)
            base.Action();
        }
    }

    /// <summary>
    /// RPC entry that destroys this pickable's GameObject on the receiving client.
    /// </summary>
    [RPC]
    private void DestroyPickableObject()
    {
        DestroyObject(gameObject);
    }

    /*
     * Replenishes all the ammo of every weapon - holstered and in hand.
     */
    private bool ReplenishAmmo()
    {
        // Refills happen only for the Agent role. Any other role skips the whole block and still
        // returns true, so Action goes on to pick the item up.
        if (GameInfo.gameRole == GameRole.Agent)
        {
            Weapon pWeapon = GameInfoHelper.GetMyAvatar().GetComponent<AgentWeaponController>().currentWeapon;
            if (pWeapon)
            {
                // Weapon in hand
                pWeapon.currentMagazine.currentBulletCount = pWeapon.currentMagazine.maxBulletCount;
                pWeapon.currentMagazine.SetSliderValue(1f);
            }

            if (Inventory.instance.holster)
            {
                // Weapon in holster
                Weapon holsteredWeapon = Inventory.instance.holster.GetComponent<Weapon>();
                if (holsteredWeapon != null)
                {
                    holsteredWeapon.currentMagazine.currentBulletCount = holsteredWeapon.currentMagazine.maxBulletCount;
                    holsteredWeapon.currentMagazine.SetSliderValue(1f);
                }
            }

            // Check if we have any weapons on us at all
            if (!pWeapon && !Inventory.instance.holster && !CanRefillAmmo())
            {
                // Reached when there is no weapon in hand, no holster object and no spare magazine
                // below its maximum (for example an empty spare list). Returning false keeps the
                // pickup in the world.
                AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_YouHaveNoWeaponsToReplesnish");
                return false;
            }

            // Spare ammo
            for (int i = 0; i < Inventory.instance.SpareMagazines.Count; i++)
            {
                Magazine pSpareMag = Inventory.instance.SpareMagazines[i];
                pSpareMag.currentBulletCount = pSpareMag.maxBulletCount;
                pSpareMag.SetSliderValue(1f);
            }

            // Every magazine has now been set to its maximum and its slider to 1, so the HUD
            // magazine display is refreshed.
            AgentHUDManager.instance.UpdateMagazinesUI();
        }

        return true;
    }

    /**
     *  Check for any magazine which is not full, and therefore can be refilled by this ammo pickup
     */
    private bool CanRefillAmmo()
    {
        // Scans every spare magazine without stopping early. One magazine at 20 of 30 bullets is
        // enough to return true, while an empty list returns false.
        bool canRefill = false;

        for (int i = 0; i < Inventory.instance.SpareMagazines.Count; i++)
        {
            Magazine pMag = Inventory.instance.SpareMagazines[i];
            if (pMag.currentBulletCount < pMag.maxBulletCount)
            {
                canRefill = true;
            }
        }

        return canRefill;
    }

    /// <summary>
    /// A tap and a hold both go straight to Action.
    /// </summary>
    public override void TriggerAction(bool isholding = false)
    {
        Action();
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PickableAmmo);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }
}
