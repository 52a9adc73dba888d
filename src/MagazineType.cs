/*
 * Handles magazine entries on the equipment wheel, which are NGUI sliders. SetNewItem finds the
 * slider whose parent name matches the selected object, maps it to an inventory magazine, and
 * starts a reload when that magazine fits the gun. UpdateEquipmentTextures takes the drawn weapon
 * or, failing that, the holstered one. It copies the loaded magazine's fill value and sprites to
 * the wheel's current-magazine slider, then copies each spare magazine's value, sprites and
 * colours onto the slider at the same index.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagazineType<T> :
	Equipment<T>
	where T : UISlider
{
	public override void SetNewItem(List<T> listMagazines, GameObject selectedGO)
	{
		// Stays 0 when no name matches, so the increment below then picks magazine 1.
		int currentmagindex = 0;
		for (int i = 0; i < listMagazines.Count; i++)
		{
			if (listMagazines[i].transform.parent.gameObject.name == selectedGO.name)
			{
				currentmagindex = i;
				break;
			}
		}
		// Slider index i maps to AllMagazines[i + 1], e.g. a match at slider 2 selects
		// AllMagazines[3].
		currentmagindex++;

		if (AgentHUDManager.instance.IsMagazineCompatibleWithGun(Inventory.instance.AllMagazines[currentmagindex]))
		{
			// With no weapon drawn, the gun is unholstered and reloaded; otherwise only the reload
			// animation plays.
			if (AgentWeaponController.instance.currentWeapon == null)
			{
				AgentWeaponController.instance.StartUnholsteringAndReloadingAnimations();
			}
			else
			{
				AgentWeaponController.instance.StartReloadingAnimation();
			}

			AgentWeaponController.instance.currentMagazineIndex = currentmagindex;
			AgentHUDManager.instance.ChangeMagazine();
			EquipmentWheelManager.instance.DeactivateEquipmentWheel();
		}
		Debug.LogError("Magazine type");
	}

	public override void UpdateEquipmentTextures(List<T> listMagazines)
	{
		// These values are passed by value, and UpdateSprites assigns to its own copies.
		string currentnameForeground = string.Empty;
		string currentnameBackground = string.Empty;
		
		// The drawn weapon takes priority over the holster. Either branch returns without changes
		// when the weapon has no magazine.
		if (AgentWeaponController.instance.currentWeapon != null)
		{			
			Weapon currentweapon = AgentWeaponController.instance.currentWeapon;
			if (currentweapon.currentMagazine == null) return;
			
			UISprite[] loadedMagazineSlider = AgentWeaponController.instance.currentWeapon.currentMagazine.GetUISlider().GetComponentsInChildren<UISprite>();
			UpdateSprites(listMagazines, loadedMagazineSlider, currentnameForeground, currentnameBackground, currentweapon);
		} else if (Inventory.instance.holster != null)
		{
			Weapon currentweapon = Inventory.instance.holster.GetComponent<Weapon>();
			if (currentweapon.currentMagazine == null) return;
			UISprite[] loadedMagazineSlider = Inventory.instance.holster.GetComponent<Weapon>().currentMagazine.GetUISlider().GetComponentsInChildren<UISprite>();
			UpdateSprites(listMagazines, loadedMagazineSlider, currentnameForeground, currentnameBackground, currentweapon);
		}		
	}

	static private void UpdateSprites(List<T> listMagazines, UISprite[] loadedMagazineSlider, string currentnameForeground, string currentnameBackground, Weapon currentweapon)
	{
		for (int i = 0; i < loadedMagazineSlider.Length; i++)
		{
			// Child sprites are identified only by the GameObject names "Foreground" and
			// "Background"; if one is missing, its name stays empty.
			if (loadedMagazineSlider[i].gameObject.name == "Foreground")
			{
				currentnameForeground = loadedMagazineSlider[i].spriteName;
			}
			else if (loadedMagazineSlider[i].gameObject.name == "Background")
			{
				currentnameBackground = loadedMagazineSlider[i].spriteName;
			}
		}

		UISprite[] magazineSlider = EquipmentWheelManager.instance.currentMagazineGO.GetComponentInChildren<UISlider>().GetComponentsInChildren<UISprite>();

		// The wheel's current-magazine slider shows the same fill value as the weapon's loaded
		// magazine.
		EquipmentWheelManager.instance.currentMagazineGO.GetComponentInChildren<UISlider>().value = currentweapon.currentMagazine.GetUISlider().value;

		for (int j = 0; j < magazineSlider.Length; j++)
		{
			string currentname = magazineSlider[j].gameObject.name;

			if (currentname == "Foreground")
			{
				magazineSlider[j].spriteName = currentnameForeground;
			}
			else if (currentname == "Background")
			{
				magazineSlider[j].spriteName = currentnameBackground;
			}
		}
		
		// Spare magazine i is written to listMagazines[i], so the list needs at least as many
		// entries as there are spare magazines.
		for (int i = 0; i < Inventory.instance.SpareMagazines.Count; i++)
		{
			string nameforeground = string.Empty;
			string namebackground = string.Empty;
			// A default Color is all zeros and stays that way when no matching sprite is found.
			Color foregroundcolor = new Color();
			Color backgroundcolor = new Color();
			float infovalue = Inventory.instance.SpareMagazines[i].GetUISlider().value;
			for (int j = 0; j < Inventory.instance.SpareMagazines[i].GetUISlider().GetComponentsInChildren<UISprite>().Length; j++)
			{
				UISprite temp = Inventory.instance.SpareMagazines[i].GetUISlider().GetComponentsInChildren<UISprite>()[j];
				if (temp.gameObject.name == "Foreground")
				{
					nameforeground = temp.spriteName;
					foregroundcolor = temp.color;
				}
				else if (temp.gameObject.name == "Background")
				{
					namebackground = temp.spriteName;
					backgroundcolor = temp.color;
				}
			}

			listMagazines[i].value = infovalue;

			for (int j = 0; j < listMagazines[i].GetComponentsInChildren<UISprite>().Length; j++)
			{
				UISprite temp = listMagazines[i].GetComponentsInChildren<UISprite>()[j];
				if (temp.gameObject.name == "Foreground")
				{
					temp.spriteName = nameforeground;
					temp.color = foregroundcolor;
					// Resizes the sprite to fit its newly assigned image.
					temp.MakePixelPerfect();
				}
				else if (temp.gameObject.name == "Background")
				{
					temp.spriteName = namebackground;
					temp.color = backgroundcolor;
					temp.MakePixelPerfect();
				}
			}
		}

	}
}
