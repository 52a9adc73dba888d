/*
 * Creates networked guns and configures them. The full SpawnGun instantiates the gun prefab
 * through Photon, applies the weapon type's stats, fits a new magazine of the requested ammo (Ball
 * by default), adds each flagged attachment and makes the guid dynamic. The list overload and
 * SpawnFromLoad build on it, with SpawnFromLoad reading the type, attachments and magazine state
 * from saved data. Spawn does the same using this spawner's inspector fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class GunSpawner : SpawnerBase 
{
	public WeaponType weaponType;
	public AmmunitionType ammoType;
	public bool hasSilencer;
	public bool hasLAM;
	public bool hasExtendedMagazine;
	public bool hasHairTrigger;
	public bool hasErgonomicGrip;
	public bool hasBarrelWeight;
	public bool hasFlaredMagazineWell;
		
	public override GameObject Spawn ()
	{
		spawnedObject = SpawnGun(transform.position, transform.rotation, weaponType, hasSilencer, hasLAM, hasExtendedMagazine, hasHairTrigger, hasErgonomicGrip, hasBarrelWeight, ammoType);
		spawnedObject.GetComponent<Weapon>().MakeGuidDynamic();
		
		return spawnedObject;
	}
	
	public override void Init ()
	{
	}
	
	public static GameObject SpawnGun(Vector3 position, Quaternion rotation, WeaponType weaponType, bool hasSilencer = false, bool hasLAM = false, bool hasExtendedMagazine = false, bool hasHairTrigger = false, 
								  bool hasErgonomicGrip = false, bool hasBarrelWeight = false, AmmunitionType ammoType = AmmunitionType.None)
	{
		GameObject gunGO = PhotonNetwork.Instantiate("Items/Weapons/Gunprefab", position, rotation, 0);
		Weapon gunScript = gunGO.GetComponent<Weapon>();
		gunScript.weaponType = weaponType;
		// SetStats is called only after weaponType is assigned, so the stats it applies come from
		// the requested type.
		gunScript.SetStats();
		
		// Apply ammo type & magazine settings
		if (ammoType != AmmunitionType.None)
		{
			gunScript.currentMagazine = new Magazine(ammoType, weaponType, null);
		}
		else
		{
			gunScript.currentMagazine = new Magazine(AmmunitionType.Ball, weaponType, null);	// Default to ball ammo
		}
		
		// Apply attachments
		if (hasSilencer)
		{
			gunScript.AddAttachment(Attachment.AttachmentTypes.Silencer);
		}
		if (hasLAM)
		{
			gunScript.AddAttachment(Attachment.AttachmentTypes.LAM);
		}
		if (hasExtendedMagazine)
		{
			gunScript.AddAttachment(Attachment.AttachmentTypes.ExtendedMagazine);
		}
		if (hasHairTrigger)
		{
			gunScript.AddAttachment(Attachment.AttachmentTypes.HairTrigger);
		}
		if (hasErgonomicGrip)
		{
			gunScript.AddAttachment(Attachment.AttachmentTypes.ErgonomicGrip);
		}
		if (hasBarrelWeight)
		{
			gunScript.AddAttachment(Attachment.AttachmentTypes.BarrelWeight);
		}	
		
		gunScript.MakeGuidDynamic();
		
		return gunGO;
	}
	
	public static GameObject SpawnGun(Vector3 position, Quaternion rotation, WeaponType weaponType, List<Attachment.AttachmentTypes> attachments, AmmunitionType ammoType = AmmunitionType.None)
	{
		// All flags are false, so only the listed attachments are added. A type that appears twice
		// in the list is passed to AddAttachment twice.
		GameObject newGun = SpawnGun(position, rotation, weaponType, false, false, false, false, false, false, ammoType);
		
		Weapon weapon = newGun.GetComponent<Weapon>();
		for (int i = 0; i < attachments.Count; i++)
		{
			weapon.AddAttachment(attachments[i]);		
		}
		
		return newGun;
	}
	
	public static void SpawnFromLoad(Vector3 position, Quaternion rotation, SaveDictionary infoWeapon)
	{
		WeaponType type = EnumOptimization.Generics.Enum<WeaponType>.Parse(infoWeapon[EnumOptimization.Generics.Enum<Weapon.WeaponData>.ToString(Weapon.WeaponData.weaponType)], false, true);
		
		int numAttachments = int.Parse(infoWeapon[EnumOptimization.Generics.Enum<Weapon.WeaponData>.ToString(Weapon.WeaponData.attachmentCount)]);
		List<Attachment.AttachmentTypes> attachments = new List<Attachment.AttachmentTypes>();
		// With an attachment count of 3, the indices 0, 1 and 2 are appended to the attachment
		// key. Each stored value is parsed as an AttachmentTypes name, and an unknown name makes
		// Enum.Parse throw.
		for (int n = 0; n < numAttachments; n++)
		{
			attachments.Add((Attachment.AttachmentTypes)System.Enum.Parse(typeof(Attachment.AttachmentTypes), infoWeapon[EnumOptimization.Generics.Enum<Weapon.WeaponData>.ToString(Weapon.WeaponData.attachment) + n]));
		}
		
		GameObject newWeapon = SpawnGun(position, rotation, type, attachments);
		Weapon weapon = newWeapon.GetComponent<Weapon>();
		// No ammo type is passed above, so SpawnGun built a Ball magazine; the saved data is then
		// loaded into that magazine.
		weapon.currentMagazine.LoadData(infoWeapon);
		weapon.MakeGuidDynamic();
	}
}
