/*
 * Handles the weapon part of the equipment wheel. It toggles an attachment on the drawn weapon, or
 * on the holstered one when none is drawn, and rebuilds gun sprite names as IconGun plus the
 * weapon name plus attachment suffixes. Attachment icons in the slot list are tinted white when
 * fitted and half-transparent when removed. After each toggle the HUD weapon icon copies the
 * wheel's gun icon. Refreshing the wheel fills the three weapon slots and the current gun icon
 * from the drawn and holstered weapons.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gun<T> : Equipment<T> where T : UISprite
{
	/// <summary>
	/// Full white at half alpha; marks an attachment icon whose attachment has just been removed.
	/// </summary>
	private Color translucent = new Color(1.0f, 1.0f, 1.0f, 0.5f);

	public override void SetNewItem(List<T> listMagazines, GameObject selectedGO)
	{
		// Objects without an Attachment change nothing, but the wheel still closes.
		if(selectedGO.GetComponent<Attachment>() != null)
		{
			AddRemoveAttachment(selectedGO, listMagazines, EquipmentWheelManager.instance.currentGunGO);
		}

		EquipmentWheelManager.instance.DeactivateEquipmentWheel();
	}

	public override void UpdateEquipmentTextures(List<T> iconList)
	{
		// add the attachments icon into the gun icon
		UISprite gunSprite = EquipmentWheelManager.instance.currentGunGO.GetComponent<UISprite>();

		List<GameObject> weaponListGO = EquipmentWheelManager.instance.weaponSlotList;

		// The three slots are filled only when the first slot's parent carries an Attachment. Slot
		// 0 then shows the drawn weapon's suppressor icon and slot 2 its LAM icon, so a weapon
		// named Pistol gives IconGunPistolSuppressor and IconGunPistolLAM.
		if(weaponListGO[0].transform.parent.GetComponent<Attachment>() != null)
		{
			//equipped weapons has priority on the inventory equipped weapons in EquipmentWheel
			if(AgentWeaponController.instance.currentWeapon != null)
			{
				string iconString = "IconGun" + AgentWeaponController.instance.currentWeapon.WeaponName;
				
				weaponListGO[0].GetComponent<UISprite>().spriteName = iconString + "Suppressor";
				weaponListGO[0].GetComponent<UISprite>().MakePixelPerfect();
				weaponListGO[0].GetComponent<UISprite>().enabled = true;
				
				weaponListGO[2].GetComponent<UISprite>().spriteName = iconString + "LAM";
				weaponListGO[2].GetComponent<UISprite>().MakePixelPerfect();
				weaponListGO[2].GetComponent<UISprite>().enabled = true;
			}
			else
			{
				weaponListGO[0].GetComponent<UISprite>().enabled = false;
				weaponListGO[2].GetComponent<UISprite>().enabled = false;
			}
			
			// The middle slot prefers the holstered weapon, falls back to the drawn one, and is
			// hidden when there is neither.
			if(Inventory.instance.holster != null)
			{
				weaponListGO[1].GetComponent<UISprite>().spriteName = "IconGun" + Inventory.instance.holster.GetComponent<Weapon>().WeaponName;
				weaponListGO[1].GetComponent<UISprite>().MakePixelPerfect();
				weaponListGO[1].GetComponent<UISprite>().enabled = true;
			}
			else if(AgentWeaponController.instance.currentWeapon != null)
			{
				weaponListGO[1].GetComponent<UISprite>().spriteName = "IconGun" + AgentWeaponController.instance.currentWeapon.WeaponName;
				weaponListGO[1].GetComponent<UISprite>().MakePixelPerfect();
				weaponListGO[1].GetComponent<UISprite>().enabled = true;
			}
			else
			{
				weaponListGO[1].GetComponent<UISprite>().enabled = false;
			}
		}

		// The main gun icon uses the plain weapon name without attachment suffixes, and is shown
		// only for a drawn weapon.
		if(AgentWeaponController.instance.currentWeapon != null)
        {
            gunSprite.spriteName = "IconGun" + AgentWeaponController.instance.currentWeapon.WeaponName;
        	gunSprite.MakePixelPerfect();
			gunSprite.enabled = true;
        }
        else
        {
            gunSprite.enabled = false;
        }
	}

	private void AddRemoveAttachment(GameObject selectedGO, List<T> weaponIconList, GameObject currentGunGO)
	{
		UISprite gunSprite = currentGunGO.GetComponent<UISprite>();
		Attachment.AttachmentTypes attachmentType = selectedGO.GetComponent<Attachment>().attachmentType;
		// if+else to check if there is any weapon in the scene
		if(AgentWeaponController.instance.currentWeapon != null)
		{
			Weapon currentWeapon = AgentWeaponController.instance.currentWeapon;

			// The click toggles: an attachment not yet fitted is added and its icon turned white,
			// while a fitted one is removed and its icon made translucent.
			if(!currentWeapon.equippedAttachments.Contains(attachmentType))
			{
				SetColorToWeaponIconList(selectedGO, Color.white, weaponIconList);
                // we can change props right away when there is a weapon in the scene
				AgentWeaponController.instance.currentWeapon.AddAttachment(attachmentType);
				string attachmentsString = GetAttachmentString(currentWeapon.equippedAttachments);
				gunSprite.spriteName = "IconGun" + currentWeapon.WeaponName + attachmentsString;
				gunSprite.MakePixelPerfect();
			}
			else
			{
				SetColorToWeaponIconList(selectedGO, translucent, weaponIconList);
                // we can change props right away when there is a weapon in the scene
				currentWeapon.RemoveAttachment(attachmentType);
				// Removal rebuilds the name from the remaining attachments, so the suffixes match
				// the ones GetAttachmentString uses.
				gunSprite.spriteName = "IconGun" + currentWeapon.WeaponName + GetAttachmentString(currentWeapon.equippedAttachments);
				gunSprite.MakePixelPerfect();
			}
		}
		else if(Inventory.instance.holster != null && Inventory.instance.holster.GetComponent<Weapon>() != null) // there is no weapon in the scene, can happen when equipping before gamestart or after disableholster event
		{
			Weapon holsterWeapon = Inventory.instance.holster.GetComponent<Weapon>();

			if(!holsterWeapon.equippedAttachments.Contains(attachmentType))
			{
				SetColorToWeaponIconList(selectedGO, Color.white, weaponIconList);
				Inventory.instance.holster.GetComponent<Weapon>().AddAttachment(attachmentType);
				string attachmentsString = GetAttachmentString(holsterWeapon.equippedAttachments);
                gunSprite.spriteName = "IconGun" + holsterWeapon.WeaponName + attachmentsString;
                gunSprite.MakePixelPerfect();

				// Changing the holstered weapon also starts the unholster and reload animations,
				// whether the attachment was added or removed.
				AgentWeaponController.instance.StartUnholsteringAndReloadingAnimations();
			}
			else
			{
				SetColorToWeaponIconList(selectedGO, translucent, weaponIconList);
				holsterWeapon.RemoveAttachment(attachmentType);
				gunSprite.spriteName = "IconGun" + holsterWeapon.WeaponName + GetAttachmentString(holsterWeapon.equippedAttachments);
                gunSprite.MakePixelPerfect();

				AgentWeaponController.instance.StartUnholsteringAndReloadingAnimations();
			}
		}

		// This runs after either branch; with no drawn or holstered weapon, the HUD icon just
		// copies the gun icon's existing name.
		UISprite hudSprite = GameObject.FindGameObjectWithTag("IconWeaponHUD").GetComponentInChildren<UISprite>();
		hudSprite.spriteName = gunSprite.spriteName;
		hudSprite.MakePixelPerfect();
	}

	private void SetColorToWeaponIconList(GameObject selectedGO, Color color, List<T> weaponIconList)
	{
		for(int i = 0; i < weaponIconList.Count; i++)
		{
			// Icons are matched by their parent's name against the clicked object's name, and only
			// the first match is tinted.
			if(weaponIconList[i].transform.parent.name == selectedGO.name)
			{
				weaponIconList[i].color = color;
				break;
			}
		}
	}
	
	private string GetAttachmentString(List<Attachment.AttachmentTypes> attachments)
	{
		string attachmentsString = string.Empty;
		
		// Suffix order is fixed, LAM before Suppressor, whatever order attachments were added in:
		// both give LAMSuppressor, only a silencer gives Suppressor, and none gives an empty
		// string.
		if(attachments.Contains(Attachment.AttachmentTypes.LAM))
		{
			attachmentsString += "LAM";
		}
		if(attachments.Contains(Attachment.AttachmentTypes.Silencer))
		{
			attachmentsString += "Suppressor";
		}	
		
		return attachmentsString;
	}
}
