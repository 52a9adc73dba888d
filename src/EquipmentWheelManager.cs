/*
 * Drives the equipment selection wheel. It holds the magazine, weapon and gadget slot objects and
 * builds parallel lists of their UI components in Awake. A clicked item goes to a per-category
 * helper (MagazineType, Gun or Gadget) that applies the choice. Opening the wheel shows the tagged
 * selection object and asks each helper to refresh its icons; closing it hides the object and
 * clears equipment prompts. Gadget slots are rebuilt from the inventory's gadget counts, one slot
 * per unit, and the HUD label shows the selected gadget's count and localized name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EquipmentWheelManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the Gun and Gadget helpers reach the slot lists and current icons through it.
	/// </summary>
	public static EquipmentWheelManager instance;

	/// <summary>
	/// The numbers passed to these constructors are only initial capacities; the real slot counts
	/// come from what is assigned in the scene.
	/// </summary>
	public List<GameObject> magazineSlotList = new List<GameObject>(6);
	public List<GameObject> weaponSlotList = new List<GameObject>(3);
	public List<GameObject> gadgetSlotList = new List<GameObject>(6);

	public GameObject currentMagazineGO;
	public GameObject currentGadgetGrenadeGO;
	public GameObject currentGunGO;

	private GameObject equipmentSelectionGO;
	private bool isEquipmentWheelVisible;

	private GameObject latestPromptSender;
	private string hoveredMagazineWeapon;

	private List<UISlider> listMagazines;
	private List<UISprite> listWeaponIcons;
	private List<UISprite> listGadgetIcons;

	/// <summary>
	/// One helper per category; SetNewItem and ActivateEquipmentWheel hand each helper the
	/// component list built for its category.
	/// </summary>
	private readonly MagazineType<UISlider> magazine = new MagazineType<UISlider>();
	private readonly Gun<UISprite> gun = new Gun<UISprite>();
	private readonly Gadget<UISprite> gadget = new Gadget<UISprite>();

	public bool IsVisible
	{
		get
		{
			return isEquipmentWheelVisible;
		}
	}

	public string HoveredMagazineWeapon
	{
		get
		{
			return hoveredMagazineWeapon;
		}
	}


	private void Awake()
	{
		instance = this;
		// The component lists must exist before SetNewItem or ActivateEquipmentWheel pass them to
		// the helpers.
		FillEquimentWheelListIcons();
		// Unity's tag lookup only finds active objects, so the selection object has to be active
		// in the scene when Awake runs; it is hidden right after, so the wheel starts closed.
		equipmentSelectionGO = GameObject.FindGameObjectWithTag("EquipmentSelection");
		equipmentSelectionGO.SetActive(false);
	}

	public void SetNewItem(GameObject selectedGO, EquipmentType itemType)
	{
		switch(itemType)
		{
			case EquipmentType.Magazine:
                   magazine.SetNewItem(listMagazines, selectedGO);
                break;
			case EquipmentType.Attachment_Gun:
                   gun.SetNewItem(listWeaponIcons, selectedGO);
                break;
			case EquipmentType.Gadget:
                // The label is refreshed from the inventory before the helper switches
                // GadgetController to the chosen type and closes the wheel.
                AgentHUDManager.instance.IconSelectedGadget.enabled = true;
                UpdateGadgetNumber(selectedGO.GetComponent<NGUIButtonGadget>().gadgetType);
                gadget.SetNewItem(listGadgetIcons, selectedGO);
                break;
			default:
				break;
		}

	}

	public void UpdateGadgetNumber(GadgetType type, bool removeFromEquipWheel = false)
	{
		int amount = Inventory.instance.PlayerGadgetsDictionary[type];
        AgentHUDManager.instance.labelItemAmount.text = amount.ToString();
        // A count of zero turns the number red, and any other count turns it white.
        if (amount == 0)
        {
            AgentHUDManager.instance.labelItemAmount.color = Color.red;
        }
        else
        {
            AgentHUDManager.instance.labelItemAmount.color = Color.white;
        }
        AgentHUDManager.instance.labelItemName.text = LocalizationGUI.instance.Localized_Data[type.ToString()];
	}

	public void UpdateGadgetsInEquipmentWheel()
	{
		List<GadgetType> keys = Inventory.instance.PlayerGadgetsDictionary.Keys.ToList();
        // Every slot is cleared and hidden first, so slots filled from an earlier, larger
        // inventory do not linger.
        for (int i = 0; i < gadgetSlotList.Count; i++ )
        {
            gadgetSlotList[i].transform.parent.GetComponent<NGUIButtonGadget>().gadgetType = GadgetType.None;
            gadgetSlotList[i].GetComponent<UISprite>().spriteName = string.Empty;
            NGUITools.SetActive(gadgetSlotList[i].transform.parent.gameObject, false);
        }
        int j = 0;
        // Keys are walked in reverse of the dictionary's enumeration order, and each gadget takes
        // one slot per unit it holds; with counts A=2 then B=1, slot 0 gets B and slots 1 and 2
        // get A.
        keys.Reverse();
        for (int i = 0; i < keys.Count; i++ )
        {
			int numberOfGadgets = Inventory.instance.PlayerGadgetsDictionary[keys[i]];
			// Gadgets with no units get no slot, and neither does the remote modem.
			if (numberOfGadgets == 0)
			{
				continue;
			}	
			
			if(keys[i] == GadgetType.GadgetRemoteModem) // exception for the modem
			{
				continue;
			}

			while(numberOfGadgets > 0)
			{
				NGUITools.SetActive(gadgetSlotList[j].transform.parent.gameObject, true);
            	gadgetSlotList[j].transform.parent.GetComponent<NGUIButtonGadget>().gadgetType = keys[i];
				gadgetSlotList[j].GetComponent<UISprite>().spriteName = "Icon" + keys[i];
            	gadgetSlotList[j].GetComponent<UISprite>().MakePixelPerfect();
				numberOfGadgets--;
            	j++;
				MiscUtils.RegisterWhileLoop(this);
			}
        }
	}

    public void RemoveAllGadgets()
    {
        // The inventory is reset before the rebuild, so the slots reflect the reset counts.
        Inventory.instance.ResetGadgetsNumber();
        UpdateGadgetsInEquipmentWheel();
    }

	public void RemoveAllMagazines()
	{
		// Hides the current magazine icon and every magazine slot; the inventory is not touched.
		NGUITools.SetActive(currentMagazineGO, false);

		for(int i = 0; i < magazineSlotList.Count; i++)
		{
            NGUITools.SetActive(magazineSlotList[i], false);
		}
	} 

	public void ActivateEquipmentWheel()
	{
		equipmentSelectionGO.gameObject.SetActive(true);
		isEquipmentWheelVisible = true;

        // Icons are refreshed on every opening, so they match weapons, attachments and gadgets
        // that changed while the wheel was closed.
        magazine.UpdateEquipmentTextures(listMagazines);
        gun.UpdateEquipmentTextures(listWeaponIcons);
        gadget.UpdateEquipmentTextures(listGadgetIcons);
	}

	public void DeactivateEquipmentWheel()
	{
		equipmentSelectionGO.gameObject.SetActive(false);
		isEquipmentWheelVisible = false;

		// The sender recorded by ShowPromptMessage has its equipment prompt reset and removed;
		// with no sender recorded, all previous prompts are reset.
		if(latestPromptSender != null)
		{
			RemoveAndResetPreviousPromptMessage(latestPromptSender);
		}
		else
		{
			PromptManager.instance.ResetPreviousPrompts();
		}
	}

	public void ShowPromptMessage(GameObject sender)
	{
		// DeactivateEquipmentWheel later uses this recorded sender to clear its prompt.
		latestPromptSender = sender;

		switch(sender.GetComponent<EquipmentButtonClick>().itemtype)
		{
			case EquipmentType.Magazine:	
				
				int i = 0;
				for(i = 0; i < listMagazines.Count; i++)
				{
					if(listMagazines[i].transform.parent.gameObject.name == sender.name)
					{
						break;
					}
				}
				i++;
				break;
			case EquipmentType.Attachment_Gun:

				if(sender.GetComponent<Attachment>() == null)
				{
					break;
				}

				bool doesAttachmentWeaponMatch = false;

				if(AgentWeaponController.instance.currentWeapon != null)
				{
					doesAttachmentWeaponMatch = !AgentWeaponController.instance.currentWeapon.equippedAttachments.Contains(sender.GetComponent<Attachment>().attachmentType);
				}
				else if(Inventory.instance.holster != null)
				{
					// With no weapon drawn, the holster's weapon is checked instead; this assumes
					// the holster has a Weapon.
					doesAttachmentWeaponMatch = !Inventory.instance.holster.GetComponent<Weapon>().equippedAttachments.Contains(sender.GetComponent<Attachment>().attachmentType);
				}

				break;
		}
	}

	public void RemovePromptMessage(GameObject sender)
	{
		PromptManager.instance.DequeuePrompt(sender, false, true);
	}

	public void RemoveAndResetPreviousPromptMessage(GameObject sender)
	{
		PromptManager.instance.ResetAndRemovePreviousEquipmentPrompt(sender);
	}

	public void ClickedButtonSidearm()
	{
		Debug.Log("ClickedButtonSidearm()");
		AgentAnimationController anim = GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>();
		// With both a holstered and a drawn weapon the weapons are swapped; with exactly one of
		// them the weapon is unholstered; with neither, nothing happens.
		if(Inventory.instance.holster != null && AgentWeaponController.instance.currentWeapon != null)
		{
			anim.StartSwitchWeapons();
		}
		else if(Inventory.instance.holster != null || AgentWeaponController.instance.currentWeapon != null)
		{
			anim.StartUnholster();
		}
	}

	public void FillEquimentWheelListIcons()
	{
		// Each list is index-aligned with its slot list: entry i holds slot i's component, taken
		// from the slot's children for magazines and from the slot itself for weapons and gadgets.
		listMagazines = new List<UISlider>();
        for (int i = 0; i < magazineSlotList.Count; i++)
        {
            listMagazines.Add(magazineSlotList[i].GetComponentInChildren<UISlider>());
        }

        listWeaponIcons = new List<UISprite>();
        for (int i = 0; i < weaponSlotList.Count; i++)
        {
            listWeaponIcons.Add(weaponSlotList[i].GetComponent<UISprite>());
        }

        listGadgetIcons = new List<UISprite>();
        for (int i = 0; i < gadgetSlotList.Count; i++)
        {
            listGadgetIcons.Add(gadgetSlotList[i].GetComponent<UISprite>());
        }
	}
}
