/*
 * Carries the loadout chosen before a mission into the level that gets loaded next. SetGear runs
 * first, while the loadout screen is still open. It copies the weapon type, one magazine per ammo
 * entry, the gadget types, the outfit and the mission type into fields, because the carrier
 * survives the scene change. LoadGear runs later on the player's gun. It turns the stored
 * magazines into the loaded magazine and the spare magazines, fills the HUD ammo sliders,
 * reapplies the attachments and adds the gadgets to the inventory. The static instance always
 * points at the carrier created most recently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lda.Common;
using UnityEngine;

public class MissionInfoCarrier : MonoBehaviour
{

    private Weapon		_selectedWeapon;
    
	/// <summary>
	/// Holds one magazine per ammo entry, in list order. In LoadGear the first one becomes the
	/// loaded magazine and the rest become spares.
	/// </summary>
	private List<Magazine>		_magazineList = new List<Magazine>();
	private List<GadgetType>	_gadgetList = new List<GadgetType>();
	/// <summary>
	/// After SetGear this refers to the same list object as
	/// WeaponsAddonManager.instance.AttachmentsList, not to a copy. Later edits to the manager's
	/// list therefore show up here too.
	/// </summary>
	private List<Attachment.AttachmentTypes> _attachmentList = new List<Attachment.AttachmentTypes>();
    
	private AgentEnum _katyaAgentEnum;
    
	public static  MissionInfoCarrier 	instance;
    
    WeaponType									weaponType;
    /// <summary>
    /// Decides which branch LoadGear takes, and LoadGear returns it as its result.
    /// </summary>
    private bool								hasWeapon = true;
	private Objective.MissionType _missionType;

    public Objective.MissionType MissionType
    {
        get
        {
            return _missionType;
        }
    }

    void Awake()
    {
		// Each carrier is made for the coming mission and must outlive the level load; the newest
		// one is the instance.
		instance = this;
		DontDestroyOnLoad(this);
    }
  
    public AgentEnum GetAgentEnumOutfit()
    {
        return _katyaAgentEnum;
    }
	
	/// <summary>
	/// Every stored list is replaced with a new one, so calling this again never keeps entries from
	/// an earlier loadout. Only the first weapon entry is read. The ammo, weapon and gadget entries
	/// are cast with 'as' to AmmoEntry, WeaponEntry and GadgetEntry before their fields are read.
	/// </summary>
	public void SetGear(List<ItemEntry> listweapons, List<ItemEntry> listammo, List<ItemEntry> listgadgets, AgentEnum agentoutfit, Objective.MissionType missionType)
	{
		_missionType = missionType;
		_katyaAgentEnum = agentoutfit;
		// This is a global flag on GameInfo, set here together with the gear.
		GameInfo.IsLoadingFromKBE = true;
		
		_magazineList = new List<Magazine>();
		_attachmentList = new List<Attachment.AttachmentTypes>();
		
		_gadgetList = new List<GadgetType>();
      
        // hasWeapon is set on each call, so an empty weapon list turns the weapon path off for
        // this loadout only.
        if (listweapons.Count == 0)
        {
            hasWeapon = false;
        }
		else
		{
			hasWeapon = true;
			weaponType = (listweapons[0] as WeaponEntry).weaponType;
            
		}
       
        if(hasWeapon)
        {
            // This silencer rule writes into the shared manager list itself. The Contains check
            // stops a second Silencer being added when SetGear runs again.
            if (weaponType == WeaponType.RugerMKII && !WeaponsAddonManager.instance.AttachmentsList.Contains(Attachment.AttachmentTypes.Silencer))
            {
                WeaponsAddonManager.instance.AttachmentsList.Add(Attachment.AttachmentTypes.Silencer);
            }

            _attachmentList = WeaponsAddonManager.instance.AttachmentsList;
            
            //store ammotypes
            for (int i = 0; i < listammo.Count; i++)
            {
                // The magazine is created with no UI slider. LoadGear binds the sliders later.
                // Example: three ammo entries give three magazines here.
                _magazineList.Add(new Magazine((listammo[i] as AmmoEntry).ammoType, weaponType, null));
            }
        }
       
		for (int i = 0; i < listgadgets.Count; i++)
		{
			_gadgetList.Add((listgadgets[i] as GadgetEntry).gadgetType);
		}
	}
    
    /// <summary>
    /// Expects the passed object to carry a Weapon component. With a weapon, at least one magazine
    /// must be stored, because index 0 is read. At most five may remain after it, because each
    /// remaining magazine takes the matching slider of the five. Example: three stored magazines
    /// give one loaded magazine and two spares, shown on sliderMag01 and sliderMag02.
    /// </summary>
    public bool LoadGear(GameObject gun)
    {       
        Weapon weapon = gun.GetComponent<Weapon>();

        List<GameObject> magSliders = new List<GameObject> {AgentHUDManager.instance.sliderMag01.gameObject, AgentHUDManager.instance.sliderMag02.gameObject, AgentHUDManager.instance.sliderMag03.gameObject, AgentHUDManager.instance.sliderMag04.gameObject, AgentHUDManager.instance.sliderMag05.gameObject};
        
        if(hasWeapon)
        {   
            weapon.weaponType = weaponType;

            // The loaded magazine is rebuilt from the stored ammo type and linked to the HUD
            // slider for the loaded magazine. It is then removed from the list, so the indexes
            // that follow cover only the spares.
            weapon.currentMagazine = new Magazine(_magazineList[0].ammoType, weapon.weaponType, AgentHUDManager.instance.sliderCurrentLoaded.gameObject);
            _magazineList.RemoveAt(0);
			// Each spare is added to the inventory as a new Magazine built from the stored one.
			_magazineList.ForEach(item => Inventory.instance.SpareMagazines.Add(new Magazine(item)));

            //set empty sprites to all
            for (int i = 0; i < magSliders.Count; i++)
            {
                UISprite[] sprites = magSliders[i].gameObject.GetComponentsInChildren<UISprite>(true);
                for (int j = 0; j < sprites.Length; j++)
                {
                    if(sprites[j].gameObject.name == "Background")
                    {
                        sprites[j].spriteName = "";
                    }
                    else
                    {
                        sprites[j].spriteName = "";
                    }
                }
            }

            for(int i=0; i < _magazineList.Count; i++)
            {
                _magazineList[i].magazineUISlider = magSliders[i];       
				// The spare in the inventory at the same index gets the same slider. This relies
				// on SpareMagazines holding only the spares added just above, in the same order.
				Inventory.instance.SpareMagazines[i].magazineUISlider = magSliders[i];   
                UISprite[] sprites = _magazineList[i].GetUISlider().gameObject.GetComponentsInChildren<UISprite>(true);
                
				for (int j = 0; j < sprites.Length; j++)
				{
					if (sprites[j].gameObject.name == "Background")
					{
						// The child named Background gets the sprite name ending in Empty. Every
						// other child sprite gets the plain ammo icon.
						sprites[j].spriteName = "IconAmmo" + _magazineList[i].ammoType + "Empty";
						sprites[j].MakePixelPerfect();
					}
					else
					{
						sprites[j].spriteName = "IconAmmo" + _magazineList[i].ammoType;
						sprites[j].MakePixelPerfect();
					}
				}
			}
            
           
			UISprite[] spritesCurrent = weapon.currentMagazine.GetUISlider().gameObject.GetComponentsInChildren<UISprite>(true);
            for (int j = 0; j < spritesCurrent.Length; j++)
            {
                if (spritesCurrent[j].gameObject.name == "Background")
                {
                    spritesCurrent[j].spriteName = "IconAmmo" + weapon.currentMagazine.ammoType + "Empty";
                    spritesCurrent[j].MakePixelPerfect();
                }
                else
                {
                    spritesCurrent[j].spriteName = "IconAmmo" + weapon.currentMagazine.ammoType;
                    spritesCurrent[j].MakePixelPerfect();
                }
            }
          
            // SetStats runs once the weapon type and the loaded magazine are set.
            weapon.SetStats();

            //clear all the attachments and set the new ones that carry over from prev gear selection
            weapon.RemoveAllAttachments();
            for (int i = 0; i < _attachmentList.Count; i++)
            {
                // The attachments are added back in the order stored in the list.
                weapon.AddAttachment(_attachmentList[i]);
            }
        }
        else
        {
            //we need to set all the mag sliders emptys and disable the current loaded slider
            for (int i = 0; i < magSliders.Count; i++)
            {
                UISprite[] sprites = magSliders[i].gameObject.GetComponentsInChildren<UISprite>(true);
                for (int j = 0; j < sprites.Length; j++)
                {
                    if(sprites[j].gameObject.name == "Background")
                    {
                        sprites[j].spriteName = "";
                    }
                    else
                    {
                        sprites[j].spriteName = "";
                    }
                }
            }


            // With no weapon, the slider for the loaded magazine and all five spare sliders are
            // hidden.
            AgentHUDManager.instance.sliderCurrentLoaded.gameObject.SetActive(false);
            
            for(int i=0; i < magSliders.Count; i++)
            {
				NGUITools.SetActive(magSliders[i], false);
            }
        }

        // Every hotbar slot is reset to GadgetType.None before the gadgets are counted.
        // UpdateHotbar at the end then rebuilds the bar from the inventory.
        for (int i = 0; i < HotbarManager.instance.slotsDictionary.Count; i++)
        {
            HotbarManager.instance.slotsDictionary[i].GadgetType = GadgetType.None;
        }
		for (int i = 0; i < _gadgetList.Count; i++)
		{
			// Each entry adds one to the count for its type, so listing a gadget twice gives a
			// count of two. The dictionary must already hold a key for every gadget type, because
			// the indexer throws on a key it lacks.
			Inventory.instance.PlayerGadgetsDictionary[_gadgetList[i]]++;
		}

        //hack to give both banhees to player
        if (Inventory.instance.PlayerGadgetsDictionary.ContainsKey(GadgetType.GadgetBanshee) && Inventory.instance.PlayerGadgetsDictionary[GadgetType.GadgetBanshee] > 0)
        {
            Inventory.instance.AddBanseeCharges(3);
        }

        // The hotbar is refreshed whether or not there is a weapon.
        HotbarManager.instance.UpdateHotbar(false);
        return hasWeapon;
    }
}
