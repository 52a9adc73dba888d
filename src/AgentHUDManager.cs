using UnityEngine;
using System.Text;

public class AgentHUDManager : MonoBehaviour
{
	
	public enum UIPromptPosition
	{
		Left,
		Center,
		Right
	}
	
	public static AgentHUDManager	instance;
	/// <summary>
	/// The icon weapon.
	/// </summary>
	public UISprite             iconWeapon;
	/// <summary>
	/// The icon of the selected gadget.
	/// </summary>
	public UISprite             IconSelectedGadget;
	/// <summary>
	/// The icon chambered round.
	/// </summary>
	public UISprite             iconChamberedRound;
	/// <summary>
	/// The label weapon.
	/// </summary>
	public UILabel              labelWeapon;
	
	/// <summary>
	/// The label item amount.
	/// </summary>
	public UILabel              labelItemAmount;
	/// <summary>
	/// The label item name.
	/// </summary>
	public UILabel              labelItemName;
	/// <summary>
	/// The current loaded magazine slider.
	/// </summary>
	public UISlider             sliderCurrentLoaded;
	/// <summary>
	/// The first magazine slider.
	/// </summary>
	public UISlider             sliderMag01;
	/// <summary>
	/// The second magazine slider.
	/// </summary>
	public UISlider             sliderMag02;
	/// <summary>
	/// The third magazine slider.
	/// </summary>
	public UISlider             sliderMag03;
	/// <summary>
	/// The fourth magazine slider.
	/// </summary>
	public UISlider             sliderMag04;
	/// <summary>
	/// The fifth magazine slider.
	/// </summary>
	public UISlider             sliderMag05;
	/// <summary>
	/// The magazine HUD game object.
	/// </summary>
	public GameObject MagazineHUDGameObject;
	/// <summary>
	/// The agent hud camera.
	/// </summary>
	public Camera AgentHUDCamera;

	/// <summary>
	/// The color of the translucent.
	/// </summary>
	Color translucent = new Color(1f,1f,1f, 0.25f);

	[SerializeField]
	private FuckUpMessagesController fuckUpMessages;

	public FuckUpMessagesController FuckUpMessages { get { return fuckUpMessages; } }
	
	// Use this for initialization
	void Awake ()
	{
		// Awake both sets the singleton and hides the hotbar, so HotbarManager.instance must
		// already exist at this point.
		instance = this;

		// At start the equipment hot bar should be hidden.
		DisableEquipmentHotbar();

		//Set Sliders invisible to alpha = 0
		sliderCurrentLoaded.foregroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag01.foregroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag02.foregroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag02.foregroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag03.foregroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag04.foregroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag05.foregroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);

		sliderCurrentLoaded.backgroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag01.backgroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag02.backgroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag02.backgroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag03.backgroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag04.backgroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
		sliderMag05.backgroundWidget.GetComponent<UISprite>().color = new Color(1f,1f,1f,0f);
	}
	public void Init()
	{
		// Set this back to english.
		LocalizationManager.instance.ToggleLanguage(GameLanguage.English);
		
		// Weapon data
		UpdateWeaponInfoPanel();
		labelItemAmount.text = string.Empty;

		// In the KBEHQ levels the magazine HUD is hidden and no hacker-view handler is attached,
		// so the hotbar never comes back here.
		if(GameInfo.IsKBEHQ() || GameInfo.GetLevelName() == GameLevels.KBEHQSub.ToString())
		{
			DisableMagazineHUD();
		}
		else
		{
			// Control if the weapon panel should be visible or not. This should not be visible when coming from the security cams.
			PlayerControls.instance.HackerSideSwitched += delegate(bool viewActive) 
			{
				if(viewActive)
				{
					DisableEquipmentHotbar();
				}
				else
				{
					// Leaving the hacker view during dialogue keeps the hotbar hidden.
					if(!ConversationHandler.IsInDialog())
					{
						EnableEquipmentHotbar();
					}
				}
			};
		}
	}

	public void ToggleAgentHUDCamera()
	{
		AgentHUDCamera.enabled = !AgentHUDCamera.enabled;
	}

	/// <summary>
	/// Try to update weapon info panel.
	/// </summary>
	private void UpdateWeaponInfoPanel()
	{
		labelWeapon.text = string.Empty;
		Weapon weapon;
		//check for agent weapon controller to see if a gun is picked up and equiped.
		if(AgentWeaponController.instance.currentWeapon != null)
		{
			weapon = AgentWeaponController.instance.currentWeapon;
			ChangeChamberedRound(weapon.chamberedRound);
		}
		//else if holster is != null and holds a gun
		else if(Inventory.instance.holster != null && Inventory.instance.holster.GetComponent<Weapon>() != null)
		{
			weapon = Inventory.instance.holster.GetComponent<Weapon>();
			ChangeChamberedRound(weapon.chamberedRound);
		}
		else
		{
			iconWeapon.enabled = false;
			iconChamberedRound.enabled = false;
			labelWeapon.text = "NO WEAPON";
			return;
		}
		if(weapon.currentMagazine != null)
		{
			weapon.currentMagazine.UpdateMagazineIcon();
		}
		
		iconWeapon.enabled = true;
		// The sprite name is built from the enum name, for example "IconGun" + type, then "LAM"
		// and "Suppressor" are appended. A sprite for every combination must exist in the atlas.
		string icon = "IconGun" + weapon.weaponType;
		// Overwritten at 885. Only the final composed name is shown.
		iconWeapon.spriteName = icon;

		StringBuilder temp = new StringBuilder(icon);
		if(weapon.HasAttachment(Attachment.AttachmentTypes.LAM))
			temp.Append("LAM");
		// There is no sprite for Ruger+Silencer.
		if(weapon.HasAttachment(Attachment.AttachmentTypes.Silencer) && weapon.weaponType != WeaponType.RugerMKII)
			temp.Append("Suppressor");

		iconWeapon.spriteName = temp.ToString();
		iconWeapon.MakePixelPerfect();
		labelWeapon.text = weapon.WeaponName;
		
		//ammo amount
		if(weapon.currentMagazine != null)
		{
			InitializedAmmo(weapon, weapon.currentMagazine.currentBulletCount);
		}
		
		// handle magazines
		UpdateMagazinesUI();
	}


	/// <summary>
	/// Updates the magazines user interface.
	/// </summary>
	public void UpdateMagazinesUI()
	{
		//If a gun is equipped
		if(AgentWeaponController.instance.currentWeapon != null)
		{
			//update current round magazine colors
			if(AgentWeaponController.instance.currentWeapon.currentMagazine != null)
			{
				AgentWeaponController.instance.currentWeapon.currentMagazine.GetUISlider().foregroundWidget.GetComponent<UISprite>().color = Color.white;
				AgentWeaponController.instance.currentWeapon.currentMagazine.GetUISlider().backgroundWidget.GetComponent<UISprite>().color = Color.white;
			}

			// Magazines of other weapon types are dimmed to 25% alpha, not hidden.
			for(int i = 0; i < Inventory.instance.AllMagazines.Count; i++)
			{
				Inventory.instance.AllMagazines[i].UpdateMagazineIcon();
				//if the weapon type == magazine type
				if(Inventory.instance.AllMagazines[i].weaponType == AgentWeaponController.instance.currentWeapon.weaponType)
				{
					// Re-applies the slider's current value, which lets the magazine restore its
					// own display for a matching type.
					Inventory.instance.AllMagazines[i].SetSliderValue(Inventory.instance.AllMagazines[i].GetUISlider().value);
				}
				else
				{
					//set color to translucent(will be used when a weapon without a reserve magazine is selected from the hotbar)
					Inventory.instance.AllMagazines[i].GetUISlider().foregroundWidget.GetComponent<UISprite>().color = translucent;
				}
			}
		}
		//if a weapon is not equipped, but one is holstered.
		else if(Inventory.instance.holster != null)
		{
			for (int i = 0; i < Inventory.instance.AllMagazines.Count; i++)
			{
				if (Inventory.instance.AllMagazines[i] != null)
				{
					Inventory.instance.AllMagazines[i].UpdateMagazineIcon();
					// Assumes the holster object has a Weapon component. Unlike
					// UpdateWeaponInfoPanel, this branch does not check for one.
					if(Inventory.instance.AllMagazines[i].weaponType == Inventory.instance.holster.GetComponent<Weapon>().weaponType)
					{
						Inventory.instance.AllMagazines[i].SetSliderValue(Inventory.instance.AllMagazines[i].GetUISlider().value);
					}
					else
					{
						//set color to translucent(will be used when a weapon without a reserve magazine is selected from the hotbar)
						Inventory.instance.AllMagazines[i].GetUISlider().foregroundWidget.GetComponent<UISprite>().color = translucent;
					}
				}
			}
		}
		//else - no gun equipped, no gun in holster.
		else 
		{
			for (int i = 0; i < Inventory.instance.AllMagazines.Count; i++) 
			{
				Inventory.instance.AllMagazines[i].GetUISlider().foregroundWidget.GetComponent<UISprite>().color = translucent;
			}
		}
	}


	/// <summary>
	/// Returns false if nothing is equipped and the holster holds no gun, or if the gun's type
	/// does not match the magazine.
	/// </summary>
	public bool IsMagazineCompatibleWithGun(Magazine magazine)
	{
		//if a weapon is equipped
		if(AgentWeaponController.instance.currentWeapon != null)
		{
			//check magazine type
			if(AgentWeaponController.instance.currentWeapon.weaponType == magazine.weaponType)
				return true;
		}
		//no weapon equipped, but is magazine compatible with holstered weapon.
		else if(Inventory.instance.holster != null && Inventory.instance.holster.GetComponent<Weapon>() != null &&
			Inventory.instance.holster.GetComponent<Weapon>().weaponType == magazine.weaponType)
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Change the magazine.
	/// </summary>
	public void ChangeMagazine()
	{
		// Slot 0 of AllMagazines is always the loaded magazine. Picking slot i swaps it into slot
		// 0 and tweens the two sliders into each other's positions.
		for(int i = 0; i < Inventory.instance.AllMagazines.Count; i++)
		{
			Inventory.instance.AllMagazines[i].GetUISlider().backgroundWidget.GetComponent<UISprite>().color = Color.white;

			// Only update current magazine selected.
			if (AgentWeaponController.instance.currentMagazineIndex == i)
			{
				Inventory.instance.AllMagazines[i].GetUISlider().transform.localScale = new Vector3(1f, 1f, 1f);
				// Positions are read before any tween starts, so each slider moves to the other's
				// old spot.
				Vector3 endPosition = Inventory.instance.AllMagazines[i].GetUISlider().transform.localPosition;
				Vector3 startPosition = Inventory.instance.AllMagazines[0].GetUISlider().transform.localPosition;
				
				TweenPosition.Begin(Inventory.instance.AllMagazines[i].GetUISlider().gameObject, 0.25f, startPosition);
				TweenPosition.Begin(Inventory.instance.AllMagazines[0].GetUISlider().gameObject, 0.25f, endPosition);

				if(AgentWeaponController.instance.currentWeapon == null)
				{
					// Set current magazine to the selected one.
					Inventory.instance.holster.GetComponent<Weapon>().currentMagazine = Inventory.instance.AllMagazines[i];
				}
				else
				{
					// Set current magazine to the selected one.
					AgentWeaponController.instance.currentWeapon.currentMagazine = Inventory.instance.AllMagazines[i];
				}


				Magazine temp = Inventory.instance.AllMagazines[i];
				Inventory.instance.AllMagazines[i] = Inventory.instance.AllMagazines[0];
				Inventory.instance.AllMagazines[0] = temp;
				
				// Update spare magazine list.
				for(int j = 0; j < Inventory.instance.SpareMagazines.Count; j++)
				{
					// SpareMagazines mirrors AllMagazines shifted by one. It must have exactly one
					// fewer entry than AllMagazines, or this goes out of range.
					Inventory.instance.SpareMagazines[j] = Inventory.instance.AllMagazines[j + 1];
				}
				
				// The selection is now in slot 0. Later passes through the loop compare against 0,
				// so they never match again.
				AgentWeaponController.instance.currentMagazineIndex = 0;
				
			}
			else
			{
				Inventory.instance.AllMagazines[i].GetUISlider().transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}

	public void ResetMagazinesAfterSwitchingGun()
	{
	}
	
	/// <summary>
	/// Changes the chambered round.
	/// </summary>
	/// <param name="ammoType">Ammo type. It's enough to pass the type since this is just a GFX.</param>
	public void ChangeChamberedRound(AmmunitionType ammoType)
	{
		//set sprite
		if(ammoType == AmmunitionType.Empty)
		{
			iconChamberedRound.enabled = false;
		}
		else
		{
			string icon = "Icon" + ammoType;
			iconChamberedRound.spriteName = new StringBuilder(icon).ToString();
			iconChamberedRound.enabled = true;
		}
	}
	
	/// <summary>
	/// Plaies the sound selection magazine.
	/// </summary>
	public void PlaySoundSelectionMagazine()
	{
		UISounds.Instance.PlayMagazineSelectionHover();
	}
	
	/// <summary>
	/// Highlights the magazine.
	/// </summary>
	/// <param name="selectedMagazine">Selected magazine.</param>
	public void HighlightMagazine(int selectedMagazine)
	{
		for(int i = 0; i < Inventory.instance.AllMagazines.Count; i++)
		{
			// Both branches apply the same scaling. The selected slot grows to 1.1 and all others
			// return to 1.
			if (AgentWeaponController.instance.currentMagazineIndex == i)
			{
				if(selectedMagazine == i)
				{
					Inventory.instance.AllMagazines[i].GetUISlider().transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
				}
				else
				{
					Inventory.instance.AllMagazines[i].GetUISlider().transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
			else
			{
				if(selectedMagazine == i)
				{
					Inventory.instance.AllMagazines[i].GetUISlider().transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
				}
				else
				{
					Inventory.instance.AllMagazines[i].GetUISlider().transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
		}
	}
	
	/// <summary>
	/// Stops the highlight magazine.
	/// </summary>
	/// <param name="selectedMagazine">Selected magazine.</param>
	public void StopHighlightMagazine(int selectedMagazine)
	{
		for(int i = 0; i < Inventory.instance.AllMagazines.Count; i++)
		{
			// The current magazine slot is reset only when it is the one passed in. Every other
			// slot is always reset.
			if (AgentWeaponController.instance.currentMagazineIndex == i)
			{
				if(selectedMagazine == i)
				{
					Inventory.instance.AllMagazines[i].GetUISlider().transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
			else
			{
				Inventory.instance.AllMagazines[i].GetUISlider().transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}
	
	/// <summary>
	/// Initializeds the ammo.
	/// </summary>
	/// <param name="weapon">Weapon.</param>
	/// <param name="newAmmoAmount">New ammo amount.</param>
	public void InitializedAmmo(Weapon weapon, int newAmmoAmount)
	{
		// Shows the fill fraction, for example 7 of 15 rounds gives about 0.47. The newAmmoAmount
		// argument is not used, and a maxBulletCount of 0 gives NaN or infinity.
		float value = (float)weapon.currentMagazine.currentBulletCount / (float)weapon.currentMagazine.maxBulletCount;
		weapon.currentMagazine.SetSliderValue(value);
	}
	
	/// <summary>
	/// Spends the ammo.
	/// </summary>
	/// <param name="newAmmoAmount">New ammo amount.</param>
	public void SpendAmmo(int newAmmoAmount)
	{
		// Uses the equipped weapon's magazine, so it needs a weapon in hand.
		float value = (float)AgentWeaponController.instance.currentWeapon.currentMagazine.currentBulletCount / (float)AgentWeaponController.instance.currentWeapon.currentMagazine.maxBulletCount;
		AgentWeaponController.instance.currentWeapon.currentMagazine.SetSliderValue(value);
	}
	
	public void UpdateEquipmentDock()
	{
		// Weapon data
		UpdateWeaponInfoPanel();
	}
	
	public void DisableMagazineHUD()
	{
		NGUITools.SetActive(MagazineHUDGameObject, false);
	}
	
	public void EnsableMagazineHUD()
	{
		NGUITools.SetActive(MagazineHUDGameObject, true);
	}
	
	public void DisableEquipmentHotbar()
	{
		DisableMagazineHUD();
		HotbarManager.instance.DisableEquipmentHotbar();
	}
	
	public void EnableEquipmentHotbar()
	{
		// The hotbar is never shown for the hacker, in the KBEHQ levels, or while the cheat
		// HUD-off flag is set.
		if(GameInfo.gameRole == GameRole.MC || GameInfo.IsKBEHQ() || GameInfo.GetLevelName() == GameLevels.KBEHQSub.ToString() ||
			(CheatManager.instance && CheatManager.instance.IsHUDDisabled))
		{
			return;
		}
		
		EnsableMagazineHUD();
		HotbarManager.instance.EnableEquipmentHotbar();
	}
}
