/*
 * Runs the six-slot gadget hotbar. It maps indices 0 to 5 onto the slot components, fills them
 * from the inventory's gadget counts, and tracks which index is selected. Every selection, from
 * the next/previous keys in Update or from other callers, goes through SelectedItem. SelectedItem
 * checks the slot's gadget, raises SelectedItemEvent so the slots can highlight themselves, then
 * switches GadgetController and the HUD label to that gadget. DisableEquipmentHotbar blocks
 * selection until EnableEquipmentHotbar clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HotbarManager : MonoBehaviour
{
	/// <summary>
	/// Number of hotbar slots; Update wraps the selected index modulo this value.
	/// </summary>
	public static int EquipmentCapacity = 6;

	public static HotbarManager instance;

	public HotbarSlot slot2Hotbar;
    public HotbarSlot slot3Hotbar;
    public HotbarSlot slot4Hotbar;
    public HotbarSlot slot5Hotbar;
    public HotbarSlot slot6Hotbar;
    public HotbarSlot slot7Hotbar;

	/// <summary>
	/// Slots that currently hold a gadget with units left; UpdateHotbar rebuilds it, and Update and
	/// SelectGadgetAfterThrow read its count.
	/// </summary>
	private List<HotbarSlot> activeSlotsList;
	/// <summary>
	/// Keys 0 to 5 hold slot2Hotbar through slot7Hotbar in order; all selection indices refer to
	/// these keys.
	/// </summary>
	public Dictionary<int, HotbarSlot> slotsDictionary;
    private GadgetType selectedGadget;
	private bool ishotbarDisabled;

	public delegate void SelectedItemHandler(int itemSelected);
	public event SelectedItemHandler SelectedItemEvent;
	
	/// <summary>
	/// -1 means nothing is selected yet, and UpdateHotbar then selects index 0.
	/// </summary>
	private int selectedItemIndex = -1;

	void Awake()
    {
        instance = this;

        slotsDictionary = new Dictionary<int, HotbarSlot>();
        activeSlotsList = new List<HotbarSlot>();

        slotsDictionary.Add(0, slot2Hotbar);
        slotsDictionary.Add(1, slot3Hotbar);
        slotsDictionary.Add(2, slot4Hotbar);
        slotsDictionary.Add(3, slot5Hotbar);
        slotsDictionary.Add(4, slot6Hotbar);
        slotsDictionary.Add(5, slot7Hotbar);
    }

	public void UpdateHotbar(bool refreshSelectedItem = false)
	{
        AgentHUDManager.instance.EnableEquipmentHotbar();

		activeSlotsList = slotsDictionary.Values.ToList();
		List<GadgetType> keys = Inventory.instance.PlayerGadgetsDictionary.Keys.ToList();

        // Every slot is cleared before refilling so earlier assignments do not remain.
        foreach (int i in slotsDictionary.Keys)
        {
            slotsDictionary[i].GadgetType = GadgetType.None;
            slotsDictionary[i].UpdateGadgetUISprite();
        }

        int j = 0;

        // As in the equipment wheel, keys are walked in reverse enumeration order, and each unit
        // takes the next slot.
        keys.Reverse();
        for (int i = 0; i < keys.Count; i++)
        {
			int numberOfGadgets = Inventory.instance.PlayerGadgetsDictionary[keys[i]];
			// When the inventory reports a Banshee, it always gets one slot, even at a count of
			// zero; the break below keeps it to one slot at any count.
			if(Inventory.instance.HasBanshee && keys[i] == GadgetType.GadgetBanshee)
			{
				numberOfGadgets = 1;
			}
			
			if(numberOfGadgets == 0)
			{
				continue;
			}	
			while(numberOfGadgets > 0)
			{
				slotsDictionary[j].GadgetType = keys[i];
            	slotsDictionary[j].UpdateGadgetUISprite();

				numberOfGadgets--;
            	j++;
				MiscUtils.RegisterWhileLoop(this);

				if(keys[i] == GadgetType.GadgetBanshee) // Dirty Hack for Banshee
					break;
			}
        }

 		// Walking backwards keeps RemoveAt from shifting entries not yet checked. Empty slots and
 		// slots whose gadget count is zero drop out, a zero-count Banshee slot included.
 		for(int i = activeSlotsList.Count - 1; i >= 0; i--)
		{
			if(activeSlotsList[i].GadgetType == GadgetType.None || (Inventory.instance.PlayerGadgetsDictionary.ContainsKey(activeSlotsList[i].GadgetType) && Inventory.instance.PlayerGadgetsDictionary[activeSlotsList[i].GadgetType] == 0))
			{
				activeSlotsList.RemoveAt(i);
			}
		}
		
		// Reselecting the stored index refreshes the label and icon without posting the empty-slot
		// message.
		if(refreshSelectedItem)
		{
			SelectedItem(selectedItemIndex, false);
		}

		if(selectedItemIndex == -1)
		{
			SelectedItem(0, false);
		}
	}

	public void SelectedItem(int newItemSelected, bool postFuckUpMsg = true)
	{
		// Rejections leave selectedItemIndex unchanged: a disabled hotbar, an index outside 0 to
		// 5, or a slot whose gadget has zero units (a Banshee can still be selected at zero). The
		// empty-slot message is posted only when postFuckUpMsg is true.
		if(ishotbarDisabled)
		{
			Debug.LogWarning("Hotbar is disabled you cannot select an item");
			return;
		}else if(slotsDictionary.ContainsKey(newItemSelected)){
			selectedGadget = slotsDictionary[newItemSelected].GetSlotGadget();
			if(Inventory.instance.GetAmountGadget(selectedGadget) == 0 && selectedGadget != GadgetType.GadgetBanshee){
				if(postFuckUpMsg)
				{
					AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_EmptyGadgetSlot");
				}
				
				return;
			}
		}else{
			if(postFuckUpMsg)
			{
				AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_EmptyGadgetSlot");
			}
			
			return;
		}
		
		selectedItemIndex = newItemSelected;

		if(SelectedItemEvent != null){
			// +2 because the first 2 items are not part of the hotbar but in the equipment
			SelectedItemEvent(newItemSelected + 2); 
		}

		SetNewGadget(selectedGadget);
	}

    private void Update()
    {
		// dont do anything if the game hasnt started yet or no slots are active or hud is visible
		if(!MissionFlowManager.gameHasStarted || activeSlotsList.Count == 0 || ( PlayerControls.instance && PlayerControls.instance.IsHUDVisible())) 
		{
			return;	
		}

		// Cycling is ignored while reload is held or the use-gadget key is down.
		if(!PlayerControls.instance.IsReloadPressed && !LAInput.GetKey(Controls.Spy.UseGadget)){
			if(LAInput.GetKeyDown(Controls.Spy.NextMagazine))
			{
				// When HasGadgets is true, at least one slot passes IsNotSelectable, which is what
				// lets the skip loop below end.
				if(!HasGadgets())
				{
					return;
				}

				selectedItemIndex++;
				// From 5 the index wraps to 0; from -1, the unselected state, it becomes 0.
				selectedItemIndex = selectedItemIndex % EquipmentCapacity;
				if(IsNotSelectable())
				{
					while(IsNotSelectable())
					{
						selectedItemIndex++;
						selectedItemIndex = selectedItemIndex % EquipmentCapacity;

						MiscUtils.RegisterWhileLoop(this);
					}
				}
				SelectedItem(selectedItemIndex);
			}
			else if(LAInput.GetKeyDown(Controls.Spy.PreviousMagazine))
			{
				if(!HasGadgets())
				{
					return;
				}

				selectedItemIndex--;
				// C# keeps the sign in %, so 0 - 1 gives -1 % 6 = -1, which the check below turns
				// into 5.
				selectedItemIndex = selectedItemIndex % EquipmentCapacity;
				if(selectedItemIndex < 0)
				{
					selectedItemIndex = 5;
				}

				if(IsNotSelectable())
				{
					while(IsNotSelectable())
					{
						selectedItemIndex--;
						selectedItemIndex = selectedItemIndex % EquipmentCapacity;
						if(selectedItemIndex < 0)
						{
							selectedItemIndex = 5;
						}

						MiscUtils.RegisterWhileLoop(this);
					}
				}
				SelectedItem(selectedItemIndex);
			}
			
		}
    }

	/// <summary>
	/// A slot is skipped when it is empty or holds a Banshee with no units.
	/// </summary>
	protected virtual bool IsNotSelectable()
	{
		return slotsDictionary[selectedItemIndex].GadgetType == GadgetType.None || (slotsDictionary[selectedItemIndex].GadgetType == GadgetType.GadgetBanshee && Inventory.instance.PlayerGadgetsDictionary[GadgetType.GadgetBanshee] == 0);
	}

	private bool HasGadgets()
	{
		bool hasGadgets = false;
		foreach(HotbarSlot slot in slotsDictionary.Values)
		{
			// Banshee slots count only when units remain, matching IsNotSelectable.
			if((slot.GadgetType != GadgetType.None && slot.GadgetType != GadgetType.GadgetBanshee) || (slot.GadgetType == GadgetType.GadgetBanshee && Inventory.instance.PlayerGadgetsDictionary[GadgetType.GadgetBanshee] > 0))
			{
				hasGadgets = true;
				break;
			}
		}
		return hasGadgets;
	}

	public void SetNewGadget(GadgetType gadgetType)
	{
		GadgetController.instance.SetGadgetType(gadgetType);
		UISprite gadgetSprite = AgentHUDManager.instance.IconSelectedGadget;
		
		UpdateGadgetNumber(gadgetType);
		gadgetSprite.enabled = true;
		// The HUD icon uses the Icon prefix, while hotbar slots use HotbarIcon.
		gadgetSprite.spriteName = "Icon" + gadgetType;
		gadgetSprite.MakePixelPerfect();
		gadgetSprite.enabled = true;
	}

	public void UpdateGadgetNumber(GadgetType type)
	{
		int amount = Inventory.instance.GetAmountGadget(type);
		AgentHUDManager.instance.labelItemAmount.text = amount.ToString();
		if(amount == 0)
		{
			AgentHUDManager.instance.labelItemAmount.color = Color.red;
		}
		else
		{
			AgentHUDManager.instance.labelItemAmount.color = Color.white;
		}
		AgentHUDManager.instance.labelItemName.text = LocalizationGUI.instance.GetLocalizedText(type.ToString());
	}

	public void SelectGadgetAfterThrow()
	{
		//when you are in slot 6 and there are 2 gadgets left, then you dont have slot 6 anymore, but there are still gadgets, so the itemselection "snaps" to the last one with gadgets
		if(selectedItemIndex != -1 && activeSlotsList.Count > 0) 
		{
			// An index past the number of active slots resets to 0, posting the empty-slot message
			// if that slot is rejected; otherwise the same index is reselected silently so the
			// count label updates after a throw.
			if(selectedItemIndex >= activeSlotsList.Count)
			{
				selectedItemIndex = 0;
				SelectedItem(selectedItemIndex);
			}
			else
			{
				SelectedItem(selectedItemIndex, false);
			}
		}
	}

	public void EnableEquipmentHotbar()
	{
		// Acts only when disabled, so repeated calls do nothing.
		if(ishotbarDisabled)
        {
            NGUITools.SetActive(HotBarGameObject, true);
			ishotbarDisabled = false;
        }
	}

    public void DisableEquipmentHotbar()
    {
		// SelectedItem checks this flag and refuses every selection while it is set.
		ishotbarDisabled = true;
        NGUITools.SetActive(HotBarGameObject, false);
    }
	
    public GameObject HotBarGameObject;
}
