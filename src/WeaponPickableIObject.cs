/*
 * Pickup part of a weapon object. Awake finds the Weapon component above it and takes its
 * grandparent as IORoot. Action starts the pickup of the weapon root, holstering a current weapon
 * first when needed, and SaveData writes that Weapon's own save data. Prompts are keyed to this
 * object or, when it has no collider, to its parent.
 */
using UnityEngine;

public class WeaponPickableIObject : PickableIObject
{
    public GameObject weaponRootGameObject;
    public Weapon weapon;
    
    protected override void Awake()
    {
		base.Awake();

        weapon = GetComponentInParent<Weapon>();
        InitializePickableObject();

        // Requires this object to sit at least two levels below another object; without that, this
        // line throws a NullReferenceException.
        IORoot = transform.parent.parent.gameObject;
    }

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();

        pickableType = PickableObjectType.Weapon;
    }

    public override void Action(int aiViewID = -1000)
    {
        RemovePromptMessage();

        // Without an explicit weaponRootGameObject, the top of this hierarchy is the object picked
        // up.
        GameObject obj = weaponRootGameObject != null ? weaponRootGameObject : transform.root.gameObject;
        PickupWeapon(obj);

        MarkSelected(false);
    }

    public override void SendPromptMessage()
    {
        // Enqueue and dequeue choose the target the same way, so a prompt is removed from the same
        // object it was added to.
        GameObject go = collider == null ? transform.parent.gameObject : gameObject;
        PromptManager.instance.EnqueuePrompt(go, GamePrompts.PickableWeapon, false);
    }

    public override void RemovePromptMessage()
    {
        GameObject go = collider == null ? transform.parent.gameObject : gameObject;
        PromptManager.instance.DequeuePrompt(go);
    }

    private void PickupWeapon(GameObject weaponBeingPickedUp)
    {

        if (weaponBeingPickedUp == null)
        {
            Debug.Log("weaponBeingPickedUp is NULL");
        }

        // Returns for the MC role before any animation or inventory call.
        if (GameInfo.gameRole == GameRole.MC) return;

        AgentAnimationController agentAnimationController = GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>();
        AgentInit avatarInit = GameInfoHelper.GetMyAvatar().GetComponent<AgentInit>();

        Inventory.instance.ExpectPickupEvent(weaponBeingPickedUp);

        // With a weapon drawn and an empty holster, a concealable weapon or a non-low-profile
        // avatar holsters first and picks up afterwards. A non-concealable weapon in low profile
        // goes straight to the pickup animation.
        if (AgentWeaponController.instance.currentWeapon != null && Inventory.instance.holster == null)
        {
            if (AgentWeaponController.instance.currentWeapon.concealable || !avatarInit.IsLowProfile())
            {
                AgentWeaponController.instance.IsPickingupAfterHolster = true;
                agentAnimationController.StartHolster();
            }
            else
            {
                agentAnimationController.PickUpItem(transform.position);
            }
        }
        else
        {
            agentAnimationController.PickUpItem(transform.position);
        }
    }

	public override void SaveData(ref MissionSaveData data) {
		base.SaveData(ref data);

		if (weapon != null) {
			SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, weapon.GetSaveData());
		}
		else {
			Debug.Log("So either there is a disabled weapon or a pickable weapon without a Weapon component");
		}
	}
}
