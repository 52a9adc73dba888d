/*
 * Displays one hotbar slot: its gadget icon, normal and hover backgrounds, and hot key number
 * label. Each slot listens to HotbarManager.SelectedItemEvent and shows the hover background when
 * the selected number equals its HotKeyNumber. It raises the static OnHotbarSlotSelected once each
 * time it becomes selected. HotbarManager sets GadgetType, then calls UpdateGadgetUISprite to show
 * or hide the slot.
 */
using System;
using UnityEngine;

public class HotbarSlot : MonoBehaviour
{
	/// <summary>
	/// Raised only on the change from unselected to selected, not again while the same slot stays
	/// selected.
	/// </summary>
	public static Action<HotbarSlot> OnHotbarSlotSelected;

    public UISprite BackgroundSprite;
    public UISprite BackgroundSpriteHover;
    public UISprite GadgetSprite;
    public UILabel HotKeyNumberLabel;

	/// <summary>
	/// Compared with the event value, which is the manager's index plus 2, so the six slots are
	/// expected to hold 2 to 7.
	/// </summary>
	public int HotKeyNumber;
    public GadgetType GadgetType;
	private bool _wasSelected;

	private void Start () {
		// Subscribing in Start relies on HotbarManager.Awake having already set the instance,
		// since Unity runs Awake on scene objects before any Start.
		HotbarManager.instance.SelectedItemEvent += OnSelectedItemEvent;
		NGUITools.SetActive(BackgroundSprite.gameObject, true);
		NGUITools.SetActive(BackgroundSpriteHover.gameObject, false);
	}

	private void OnSelectedItemEvent (int itemSelected) {

		if(itemSelected == HotKeyNumber){
			NGUITools.SetActive(BackgroundSprite.gameObject, false);
			NGUITools.SetActive(BackgroundSpriteHover.gameObject, true);
			if(OnHotbarSlotSelected != null && !this._wasSelected){
				OnHotbarSlotSelected(this);
			}
			_wasSelected = true;
		}else{
			NGUITools.SetActive(BackgroundSprite.gameObject, true);
			NGUITools.SetActive(BackgroundSpriteHover.gameObject, false);
			_wasSelected = false;
		}
	}

	public GadgetType GetSlotGadget()
	{
		return GadgetType;
	}

    public void UpdateGadgetUISprite()
    {
		// Dimmed color for a Banshee slot whose count is zero.
		Color emptyGadgetColor = new Color(70f/255f, 90f/255f, 108f/255f);
        if (GadgetType != GadgetType.None)
        {
            EnableSlot();
			GadgetSprite.color = Color.white;
			// Both branches use the HotbarIcon prefix; only a Banshee with zero units differs,
			// being drawn in the dimmed color instead of white.
			if(GadgetType == GadgetType.GadgetBanshee && Inventory.instance.PlayerGadgetsDictionary.ContainsKey(GadgetType.GadgetBanshee) && Inventory.instance.PlayerGadgetsDictionary[GadgetType] == 0)
			{
				GadgetSprite.spriteName = "HotbarIcon" + GadgetType;
				GadgetSprite.color = emptyGadgetColor;
			}
			else{
            	GadgetSprite.spriteName = "HotbarIcon" + GadgetType;
			}
            GadgetSprite.MakePixelPerfect();
        	GadgetSprite.enabled = true;
        }
        else
        {
            DisableSlot();
        }
    }

    public void DisableSlot()
    {
        // A disabled slot hides all of its sprites and blanks the hot key label; EnableSlot
        // restores them and the number.
        GadgetSprite.enabled = false;
        BackgroundSprite.enabled = false;
        BackgroundSpriteHover.enabled = false;
        HotKeyNumberLabel.text = string.Empty;
    }

    public void EnableSlot()
    {
        GadgetSprite.enabled = true;
        BackgroundSprite.enabled = true;
        BackgroundSpriteHover.enabled = true;
        HotKeyNumberLabel.text = HotKeyNumber.ToString();
    }
}
