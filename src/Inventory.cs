/*
 * Tracks the local agent's gadget counts, its spare and combined magazine lists and the holstered
 * sidearm, and writes them to and restores them from mission saves. Awake sets a zero count for
 * every gadget type. Init then adds one per hotbar slot holding a gadget, and
 * AssignWeaponAndInventory spawns the starting gun, fills the spare magazines and hands the gun to
 * AssignSidearm, which the two multiplayer modes also send to other clients as a buffered RPC.
 * SaveData writes four strings, and LoadData decodes them as gadgets, then holster, then
 * magazines, because LoadMagazineData reads the holster that LoadHolster has just rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using EnumOptimization;
using UnityEngine;
using System.Text;

public class Inventory : Photon.MonoBehaviour, ISaveMissionData
{
	/// <summary>
	/// Charge count Init stores for the Banshee when any hotbar slot holds one; it replaces the
	/// per-slot count instead of adding to it.
	/// </summary>
	public const int BansheeCharges = 3;
	/// <summary>
	/// Key names for the save strings; the per-gadget keys get the entry index appended, e.g.
	/// gadgetType0 and gadgetNumber0 for the first dictionary entry.
	/// </summary>
	public enum SavedInventoryData
	{
		hasBanshee,
		numberOfGadgets,
		gadgetType,
		gadgetNumber,
		numberOfMagazines,
		ammoType,
		magWeaponType,
		currentBulletCount,
		maxBulletCount,
		uiPos,
		uiSlider,
		weaponType,
	}

	private AgentInit agentInit; // To handle low profile
	private HashSet<GadgetType> gadgetsUsed;

	/// <summary>
	/// Holstered weapon object, or null when nothing is holstered; GetHolsterSave writes the text
	/// null in that case and LoadHolster checks for it.
	/// </summary>
	public GameObject holster;
	/// <summary>
	/// Set by ExpectPickupEvent and cleared by the parameterless Pickup only after a weapon was
	/// actually picked up.
	/// </summary>
	public GameObject PickedUpItem;
	public GameObject combinedGunMesh;
	/// <summary>
	/// The in-hand or holstered weapon's current magazine at index 0, then the spares; built by
	/// AssignWeaponAndInventory or LoadMagazineData and searched by HasAmmoForWeaponType.
	/// </summary>
	public List<Magazine> allMagazines = new List<Magazine> ();

	/// <summary>
	/// Init replaces this with a new empty list, so Init must run before AssignWeaponAndInventory
	/// adds magazines to it.
	/// </summary>
	private List<Magazine> spareMagazines;
	public List<Magazine> SpareMagazines {
		get { return spareMagazines; }
		set { spareMagazines = value; }
	}

	/// <summary>
	/// Looks the avatar up on every access and yields null when there is no local avatar, so
	/// callers must check the result.
	/// </summary>
	public static Inventory instance {
		get
		{
			GameObject avatar = GameInfoHelper.GetMyAvatar();
			return avatar != null ? GameInfoHelper.GetMyAvatar().GetComponent<Inventory>() : null;
		}
	}

	public List<Magazine> AllMagazines {
		get { return allMagazines; }
	}

	public HashSet<GadgetType> GadgetsUsed {
		get { return gadgetsUsed; }
	}

	private Joints joints;

	/// <summary>
	/// Count per gadget type; for the Banshee the value holds charges rather than items, which
	/// IsGadgetInventoryFull corrects for.
	/// </summary>
	public Dictionary<GadgetType, int> PlayerGadgetsDictionary;

	public bool HasBanshee = false;
	public bool GunGivenByMissionScript = false;

//////////////////////////////////////////////// /////////////////////////////
//		Monobehaviour Messages					///
////////////////////////////////////////////// /////////////////////////////
	void Awake()
	{
		joints = GetComponent<Joints>();
		agentInit = GetComponent<AgentInit>();

		// Created here and filled by ResetGadgetsNumber so every non-None key exists, since the ++
		// and -- below index the dictionary directly and throw KeyNotFoundException on a missing
		// key.
		PlayerGadgetsDictionary = new Dictionary<GadgetType, int>();
		gadgetsUsed = new HashSet<GadgetType>();
		ResetGadgetsNumber();
	}

	public void ResetGadgetsNumber()
	{
		// None is skipped so it never gets a key and never counts toward the sum in
		// IsGadgetInventoryFull.
		foreach (GadgetType gadgetType in Enum.GetValues(typeof(GadgetType)))
		{
			if (gadgetType != GadgetType.None)
			{
				PlayerGadgetsDictionary[gadgetType] = 0;
			}
		}
	}

	public void Init()
	{
		spareMagazines = new List<Magazine>();
		// Counts come from the hotbar only on a fresh mission start; when loading from a save,
		// from KBE or in the tutorial or HQ levels the counts are left as they are.
		if (!MissionFlowManager.IsLoadingFromSave && !GameInfo.IsLoadingFromKBE
		&& !GameInfo.IsTutorial() && !GameInfo.IsKBEHQ() && GameInfo.GetLevelName() != GameLevels.KBEHQSub.ToString())
		{
			// Reads slots by keys 0 to Count-1; two slots holding the same gadget give that gadget
			// a count of 2.
			for (int i = 0; i < HotbarManager.instance.slotsDictionary.Count; i++)
			{
				GadgetType type = HotbarManager.instance.slotsDictionary[i].GadgetType;
				if (type != GadgetType.None)
				{
					PlayerGadgetsDictionary[type]++;
				}
			}

			// E.g. one Banshee slot first counts 1, then AddBanseeCharges overwrites it with 3.
			if (PlayerGadgetsDictionary.ContainsKey(GadgetType.GadgetBanshee) && PlayerGadgetsDictionary[GadgetType.GadgetBanshee] > 0)
			{
				// Bansee charges treated seperately
				AddBanseeCharges(BansheeCharges);
			}
			else
			{
				HasBanshee = false;
			}

			HotbarManager.instance.UpdateHotbar(false);
		}
	}

	/// <summary>
	/// Sets rather than adds, and a count of 0 also clears HasBanshee.
	/// </summary>
	public void AddBanseeCharges(int chargeCount)
	{
		PlayerGadgetsDictionary[GadgetType.GadgetBanshee] = chargeCount;
		HasBanshee = chargeCount > 0;
	}

	public void AssignWeaponAndInventory(string weaponType, bool silencer, bool forceHasWeapon = false)
	{
		// Only the owning client spawns and equips; Enum.Parse throws ArgumentException if
		// weaponType is not a WeaponType name.
		if (photonView.isMine)
		{
			//Prepare the weapon
			GameObject gun = GunSpawner.SpawnGun(
						Vector3.zero,
						Quaternion.identity,
						(WeaponType)Enum.Parse(typeof(WeaponType), weaponType),
						silencer,
						false,
						false,
						false,
						false,
						false,
						AmmunitionType.None);

			//Prepare ammunition
			if (!GameInfo.IsLoadingFromKBE &&
				!GameInfo.IsTutorial() &&
				!GameInfo.IsKBEHQ() &&
				GameInfo.GetLevelName() != GameLevels.KBEHQSub.ToString() &&
				!MissionFlowManager.IsLoadingFromSave)
			{
				// An agent gets two Ball and three Airfoil magazines, each bound to its own HUD
				// slider; any other role gets five Ball magazines with no slider.
				if (GameInfo.gameRole == GameRole.Agent)
				{
					spareMagazines.Add(new Magazine(AmmunitionType.Ball, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), AgentHUDManager.instance.sliderMag01.gameObject));
					spareMagazines.Add(new Magazine(AmmunitionType.Ball, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), AgentHUDManager.instance.sliderMag02.gameObject));
					spareMagazines.Add(new Magazine(AmmunitionType.Airfoil, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), AgentHUDManager.instance.sliderMag03.gameObject));
					spareMagazines.Add(new Magazine(AmmunitionType.Airfoil, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), AgentHUDManager.instance.sliderMag04.gameObject));
					spareMagazines.Add(new Magazine(AmmunitionType.Airfoil, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), AgentHUDManager.instance.sliderMag05.gameObject));
				}
				else
				{
					spareMagazines.Add(new Magazine(AmmunitionType.Ball, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), null));
					spareMagazines.Add(new Magazine(AmmunitionType.Ball, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), null));
					spareMagazines.Add(new Magazine(AmmunitionType.Ball, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), null));
					spareMagazines.Add(new Magazine(AmmunitionType.Ball, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), null));
					spareMagazines.Add(new Magazine(AmmunitionType.Ball, ((WeaponType)(Enum.Parse(typeof(WeaponType), weaponType))), null));
				}
			}

			//Handle special starting conditions
			bool hasWeapon = false;
			// A normal mission always starts armed; in KBE, tutorial or HQ levels the result of
			// LoadGear decides, and it stays false when no MissionInfoCarrier-tagged object
			// exists.
			if (!GameInfo.IsLoadingFromKBE &&
				!GameInfo.IsTutorial() &&
				!GameInfo.IsKBEHQ() &&
				GameInfo.GetLevelName() != GameLevels.KBEHQSub.ToString()
			)
			{
				hasWeapon = true;
			}
			else
			{
				GameObject missionInfoCarrier = GameObject.FindGameObjectWithTag("MissionInfoCarrier");
				if (missionInfoCarrier != null)
				{
					hasWeapon = GameObject.FindGameObjectWithTag("MissionInfoCarrier").GetComponent<MissionInfoCarrier>().LoadGear(gun);
				}
			}

			if (forceHasWeapon && !hasWeapon)
			{
				hasWeapon = true;
			}

			Debug.Log("hasWeapon: " + hasWeapon);

			// When loading from a save, the spawned gun is not used even if hasWeapon is true,
			// because LoadHolster spawns the saved one.
			if (hasWeapon && !MissionFlowManager.IsLoadingFromSave)
			{
				AssignSidearm(gun.GetPhotonView().viewID);

				if (GameInfo.gameMode == GameMode.MultiCoop ||
					GameInfo.gameMode == GameMode.MultiVersus)
				{
					photonView.RPC("AssignSidearm", PhotonTargets.OthersBuffered, gun.GetPhotonView().viewID);
				}
			}
			// The unused gun is destroyed through PhotonNetwork so every client drops it, not just
			// this one.
			if (!hasWeapon || MissionFlowManager.IsLoadingFromSave)
			{
				PhotonNetwork.Destroy(gun);
				AgentHUDManager.instance.Init();
			}
			else
			{
				// AssignSidearm ran above, so holster is the new gun and its current magazine
				// becomes allMagazines[0], followed by the spares in order.
				AgentHUDManager.instance.Init();
				ProdLog.Log("Update magazine icon");
				allMagazines.Add(holster.GetComponent<Weapon>().currentMagazine);
				for (int i = 0; i < spareMagazines.Count; i++)
				{
					allMagazines.Add(spareMagazines[i]);
				}
			}
			AgentHUDManager.instance.UpdateEquipmentDock();
		}
	}


	/// <summary>
	/// Gathers every skinned-mesh child of the gun and adds them to the PlayerMeshBaker object,
	/// then applies the bake; GameObject.Find returns null if that object is absent, which makes
	/// GetComponent throw.
	/// </summary>
	private void ApplyCombinedSkinMeshRenderer(GameObject gun)
	{
		SkinnedMeshRenderer[] gunSkinnedRenderers = gun.GetComponentsInChildren<SkinnedMeshRenderer>();
		GameObject[] gunSkinnedGameObjects = new GameObject[gunSkinnedRenderers.Length];
		for (int i = 0; i < gunSkinnedRenderers.Length; i++)
		{
			gunSkinnedGameObjects[i] = gunSkinnedRenderers[i].gameObject;
		}
		combinedGunMesh = GameObject.Find("CombinedMesh-PlayerGun");

		MB2_MeshBaker meshBaker = GameObject.Find("PlayerMeshBaker").GetComponent<MB2_MeshBaker>();
		meshBaker.AddDeleteGameObjects(gunSkinnedGameObjects, null);
		meshBaker.Apply();
	}

	[RPC]
	public void AssignSidearm(int viewID)
	{
		// Resolves the gun by its network view ID, so the same call works locally and when it
		// arrives as a buffered RPC on another client.
		holster = PhotonView.Find(viewID).gameObject;
		HolsterWeapon(holster);
		Weapon tempWeapon = holster.GetComponent<Weapon>();
		tempWeapon.InitInventoryWeapon(string.Empty);

		// A local agent not loading from a save gets a fresh Ball magazine bound to the
		// current-loaded slider, except when loading from KBE outside the tutorial; an agent
		// loading from a save keeps the magazine already on the weapon.
		if (!MissionFlowManager.IsLoadingFromSave && GameInfo.gameRole == GameRole.Agent)
		{
			if (!GameInfo.IsLoadingFromKBE || GameInfo.IsTutorial())
			{
				tempWeapon.currentMagazine = new Magazine(AmmunitionType.Ball, tempWeapon.weaponType, AgentHUDManager.instance.sliderCurrentLoaded.gameObject);
			}
			// If loading from save, the loaded magazine is assigned in LoadMagazineData()
		}
		else if(GameInfo.gameRole != GameRole.Agent)
		{
			// Non-agent roles always get a fresh Ball magazine with no slider, even when loading
			// from a save.
			tempWeapon.currentMagazine = new Magazine(AmmunitionType.Ball, tempWeapon.weaponType, null);
		}
	}

//////////////////////////////////////////////// /////////////////////////////
//		Weapon management						///
////////////////////////////////////////////// /////////////////////////////


	public void HolsterWeapon(GameObject currentWeapon)
	{
		// Moves the weapon onto the holster joint and makes it non-interactive; with low profile
		// it is also hidden.
		holster = currentWeapon;

		if (agentInit.IsLowProfile())
		{
			holster.SetActive(false);
		}

		Transform hand = holster.GetComponent<Weapon>().handAttachmentJoint;
		holster.GetComponent<Weapon>().MakeNonInteractive();
		holster.transform.parent = joints.holster;
		holster.transform.rotation = joints.holster.rotation;
		// Rotation is set first so the hand offset is measured in the new orientation; subtracting
		// that offset from the joint position puts the hand attachment joint exactly on the
		// holster joint.
		holster.transform.position = joints.holster.position - (hand.position - holster.transform.position);
	}

	/// <summary>
	/// Throws if nothing is holstered; in low profile the weapon is shown again before being handed
	/// over and the holster is emptied.
	/// </summary>
	public Weapon UnholsterSidearm()
	{
		if (agentInit.IsLowProfile())
		{
			holster.SetActive(true);
		}
		GameObject tempWeapon = holster;
		holster = null;
		return tempWeapon.GetComponent<Weapon>();
	}

	/// <summary>
	/// Puts the in-hand weapon on the holster joint and returns the weapon that was holstered; in
	/// low profile the newly holstered one is hidden and the returned one shown.
	/// </summary>
	public Weapon SwitchWeapons(Weapon currentWeapon)
	{
		GameObject tempSidearm = holster;

		holster = currentWeapon.gameObject;

		if (agentInit.IsLowProfile())
		{
			holster.SetActive(false);
		}

		if (agentInit.IsLowProfile())
		{
			tempSidearm.SetActive(true);
		}

		Transform hand = holster.GetComponent<Weapon>().handAttachmentJoint;
		holster.transform.parent = joints.holster;
		holster.transform.rotation = joints.holster.rotation;
		holster.transform.position = joints.holster.position - (hand.position - holster.transform.position);

		return tempSidearm.GetComponent<Weapon>();
	}


	/// <summary>
	/// Skips the spare whose index equals the controller's currentMagazineIndex and only counts
	/// spares for the current weapon's type; an empty list gives true.
	/// </summary>
	public bool AreTheRestMagazinesEmpty()
	{
		AgentWeaponController awc = AgentWeaponController.instance;
		for (int i = 0; i < spareMagazines.Count; i++)
		{
			if (awc.currentMagazineIndex == i) continue;

			if (spareMagazines[i].currentBulletCount > 0 && spareMagazines[i].weaponType == awc.currentWeapon.weaponType)
			{
				return false;
			}
		}
		return true;
	}

	public void ExpectPickupEvent(GameObject pickup)
	{
		PickedUpItem = pickup;
	}

	/// <summary>
	/// Items without a Weapon component are ignored and PickedUpItem stays set.
	/// </summary>
	public void Pickup()
	{
		if (PickedUpItem == null ||
		    PickedUpItem.GetComponent<Weapon>() == null)
		{
			return;
		}
		GetComponent<AgentWeaponController>().PickupWeapon(PickedUpItem);
		AgentHUDManager.instance.UpdateEquipmentDock();
		PickedUpItem = null;
	}

	public void Pickup(GameObject otherPickedUpItem)
	{
		if (otherPickedUpItem == null ||
		    otherPickedUpItem.GetComponent<Weapon>() == null)
		{
			return;
		}

		GetComponent<AgentWeaponController>().PickupWeapon(otherPickedUpItem);
		AgentHUDManager.instance.UpdateEquipmentDock();
	}

	/// <summary>
	/// Unlike AreTheRestMagazinesEmpty, this checks every spare, including the one at
	/// currentMagazineIndex.
	/// </summary>
	public bool AreAllMagazinesAvailableDepleted()
	{
		for (int i = 0; i < spareMagazines.Count; i++)
		{
			if (spareMagazines[i].currentBulletCount > 0 && spareMagazines[i].weaponType == AgentWeaponController.instance.currentWeapon.weaponType)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns 0 for types missing from the dictionary, which LoadGadgets can leave out since it
	/// rebuilds from the saved entries only.
	/// </summary>
	public int GetAmountGadget(GadgetType type)
	{
		return PlayerGadgetsDictionary.ContainsKey(type) ? PlayerGadgetsDictionary[type] : 0;
	}

	/// <summary>
	/// Full with the Banshee selected posts an error and refuses; full with another gadget selected
	/// allows a swap; full with nothing selected refuses; not full always allows.
	/// </summary>
	public bool CanPickupGadget()
	{
		PlayerGadget currentGadget = GadgetController.instance.CurrentGadget;
		if (IsGadgetInventoryFull() && (currentGadget != null &&
			currentGadget.gadgetType == GadgetType.GadgetBanshee))
		{
			AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_SwappingBanshee");
			return false;
		}

		return (!IsGadgetInventoryFull() ||
			(IsGadgetInventoryFull() &&
				(currentGadget != null &&
				currentGadget.gadgetType != GadgetType.GadgetBanshee)));
	}

	public void AddOrSwapGadget(GadgetType type, Transform pickedupItem = null)
	{
		// With no item transform the remote modem uses the avatar's transform, so a full inventory
		// still swaps instead of doing nothing.
		if (type == GadgetType.GadgetRemoteModem && !pickedupItem)
		{
			pickedupItem = GameInfoHelper.GetMyAvatar().transform; // When this is called via a feature, the own avatar is the carrier
		}

		// Inventory not full, increment gadget count
		if (!IsGadgetInventoryFull())
		{
			// Throws KeyNotFoundException if type has no entry, e.g. after LoadGadgets loaded a
			// save without it.
			PlayerGadgetsDictionary[type]++;
		}
		else if (IsGadgetInventoryFull() && pickedupItem) // swap for enemy gadget, drop gadget
		{
			// A full inventory with no item transform falls through both branches and changes
			// nothing.
			PlayerGadget currentGadget = GadgetController.instance.CurrentGadget;
			if (currentGadget != null)
			{
				String gadgetPrefabName = currentGadget.GetCurrentPrefabString();
				if (gadgetPrefabName != null)
				{
					// The current gadget is dropped at the picked-up item's position and rotation;
					// counts change only if its prefab name is not null.
					GameObject newGadget = GadgetController.InstantiateGadget(currentGadget.GetCurrentPrefabString(), pickedupItem.position, pickedupItem.rotation);
					InteractableObject interactableObject = newGadget.GetComponentInChildren<InteractableObject>();
					if (interactableObject)
					{
						interactableObject.EnableTrigger();
					}
					PlayerGadgetsDictionary[currentGadget.gadgetType]--;
					PlayerGadgetsDictionary[type]++;
				}
			}
		}
	}

	/// <summary>
	/// Decrements without a lower bound, then refreshes that gadget's hotbar number and the hotbar
	/// layout.
	/// </summary>
	public void RemoveGadget(GadgetType type)
	{
		PlayerGadgetsDictionary[type]--;
		UpdateEquipmentHUD(type);
	}

	public bool IsGadgetInventoryFull()
	{
		int sum = PlayerGadgetsDictionary.Values.Sum();

		// The Banshee takes one slot however many charges it has: with 3 charges and another
		// gadget at 2, the sum is 5 - 3 + 1 = 3, compared against EquipmentCapacity.
		if (HasBanshee)
		{
			// we reserve the space for banshee, substract it from the total used gadgets
			sum = sum - PlayerGadgetsDictionary[GadgetType.GadgetBanshee] + 1;
		}

		return sum >= HotbarManager.EquipmentCapacity;
	}

//////////////////////////////////////////////// /////////////////////////////
//		Serialization							///
////////////////////////////////////////////// /////////////////////////////
	public void SaveData(ref MissionSaveData data)
	{
		// Writes four separate strings, one per MissionSaveData field; LoadData decodes each one
		// on its own.
		var inventorySB = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append(ref inventorySB, EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.hasBanshee), HasBanshee);
		data.inventoryHasBanshee = inventorySB.ToString();

		data.inventoryGadgetInfo = GetGadgetsSave();
		data.inventoryHolsterInfo = GetHolsterSave();
		data.inventorySliderMagazineInfo = GetMagazineData();
	}

	string GetGadgetsSave()
	{
		var gadgetsSB = SaveSerialization.GetNewSerializer();
		// Writes the entry count and then indexed type and count pairs; LoadGadgets reads indices
		// 0 to count-1, so the dictionary's enumeration order does not matter.
		SaveSerialization.Append(ref gadgetsSB, EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.numberOfGadgets), PlayerGadgetsDictionary.Count);
		int i = 0;
		foreach (KeyValuePair<GadgetType, int> gadget in PlayerGadgetsDictionary)
		{
			SaveSerialization.Append(ref gadgetsSB, EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.gadgetType) + i, (Enum)gadget.Key);
			SaveSerialization.Append(ref gadgetsSB, EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.gadgetNumber) + i, gadget.Value);
			i++;
		}
		return gadgetsSB.ToString();
	}

	string GetHolsterSave()
	{
		var holsterSB = SaveSerialization.GetNewSerializer();
		// The literal text null stands for an empty holster and is what LoadHolster compares
		// against.
		if (holster == null)
		{
			SaveSerialization.Append(ref holsterSB, EnumOptimization.Generics.Enum<Weapon.WeaponData>.ToString(Weapon.WeaponData.weaponType), "null");
		}
		else 
		{
			Weapon holsteredWeapon = holster.GetComponent<Weapon>();
			holsterSB.Append(holsteredWeapon.GetSaveData());
		}
		return holsterSB.ToString();
	}

	string GetMagazineData()
	{
		var magWeaponttSB = new StringBuilder();
		if (spareMagazines == null)
		{
			Debug.LogError("ERROR: spareMagazines in GetMagazineData() is null");
		}
		SaveSerialization.Append(ref magWeaponttSB, EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.numberOfMagazines), spareMagazines.Count);
		for (int i = 0; i < spareMagazines.Count; i++)
		{
			if (spareMagazines[i] == null)
			{
				Debug.LogError("ERROR: spareMagazines with index: " + i + " in GetMagazineData() is null");
			}
			// Indices are formatted with the invariant culture so the keys match those
			// LoadMagazineData builds with i.ToString(CultureInfo.InvariantCulture).
			magWeaponttSB.Append(spareMagazines[i].GetSaveData(string.Empty, i.ToString(CultureInfo.InvariantCulture)));
		}
		
		return magWeaponttSB.ToString();
	}

	public void LoadData(MissionSaveData data)
	{
		// Only saves whose version converts to 45 or more carry the hasBanshee entry; for older
		// ones HasBanshee keeps its current value, and bool.Parse throws on anything but true or
		// false.
		if ((int)GameVersionUtil.StringToGV(data.gameVersion) >= 45)
		{
			SaveDictionary hasBanshee = SaveSerialization.DecodeSaveData(data.inventoryHasBanshee);
			HasBanshee = bool.Parse(hasBanshee[EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.hasBanshee)]);
		}

		var gadgetInfo = SaveSerialization.DecodeSaveData(data.inventoryGadgetInfo);
		var holsterInfo = SaveSerialization.DecodeSaveData(data.inventoryHolsterInfo);
		var magazineInfo = SaveSerialization.DecodeSaveData(data.inventorySliderMagazineInfo);

		LoadGadgets(gadgetInfo);
		LoadHolster(holsterInfo);
		LoadMagazineData(magazineInfo);

		AgentHUDManager.instance.UpdateEquipmentDock();
	}

	void LoadGadgets(SaveDictionary gadgetInfo)
	{
		// Clearing first means types absent from the save have no key afterwards, and Add throws
		// if the save lists a type twice.
		PlayerGadgetsDictionary.Clear();
		
		int count = int.Parse(gadgetInfo[EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.numberOfGadgets)]);
		for (int i = 0; i < count; i++)
		{
			GadgetType gadgetType = EnumOptimization.Generics.Enum<GadgetType>.Parse(gadgetInfo[EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.gadgetType) + i], false, true);
			int number = int.Parse(gadgetInfo[EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.gadgetNumber) + i]);
			PlayerGadgetsDictionary.Add(gadgetType, number);
		}
	}

	void LoadHolster(SaveDictionary holsterInfo)
	{
		string weaponType = holsterInfo[EnumOptimization.Generics.Enum<Weapon.WeaponData>.ToString(Weapon.WeaponData.weaponType)];

		// The existing holstered gun is destroyed on every client before the saved one is spawned,
		// so two guns never share the holster.
		if (holster != null)
		{
			PhotonNetwork.Destroy(holster.gameObject);
			holster = null;
		}
		 
		if (weaponType != "null")
		{
			WeaponType weapon = EnumOptimization.Generics.Enum<WeaponType>.Parse(weaponType, false, true);
			
			GameObject gun = GunSpawner.SpawnGun(Vector3.zero, Quaternion.identity, weapon, false, false, false, false, false, false, AmmunitionType.None);
			Weapon holsterGun = gun.GetComponent<Weapon>();
			// Saved weapon data is applied before AssignSidearm; for an agent loading from a save
			// AssignSidearm keeps that magazine, while other roles get a fresh Ball magazine.
			holsterGun.LoadDecodedData(holsterInfo);
			AssignSidearm(holsterGun.photonView.viewID);

			if (GameInfo.gameMode == GameMode.MultiCoop ||
				GameInfo.gameMode == GameMode.MultiVersus)
			{
				photonView.RPC("AssignSidearm", PhotonTargets.OthersBuffered, holsterGun.photonView.viewID);
			}
		}
	}
	
	void LoadMagazineData(SaveDictionary magazineInfo, string prefix = "") 
	{
		// When loading from a save, we do recreate spareMagazines and allMagazines, so that allMagazines[0] is the holstered weapon,
		// and allMagazines[1..5] are the spare magazines
		allMagazines.Clear();

		// The default empty prefix matches the unprefixed keys GetMagazineData writes; e.g. 5
		// saved magazines give 5 spares and, with a weapon, 6 entries in allMagazines.
		var magazineCount = int.Parse(magazineInfo[prefix + EnumOptimization.Generics.Enum<SavedInventoryData>.ToString(SavedInventoryData.numberOfMagazines)]);
		for (int i = 0; i < magazineCount; i++)
		{
			Magazine magazine = new Magazine();
			magazine.LoadData(magazineInfo, prefix, i.ToString(CultureInfo.InvariantCulture));
			allMagazines.Add(magazine);
		}

		spareMagazines = new List<Magazine>(allMagazines);

		// if we are holding a weapon in our hands, insert its current magazine at position [0]
		if (AgentWeaponController.instance.currentWeapon != null)
		{
			// The in-hand weapon's magazine takes precedence over the holstered one when both
			// exist.
			allMagazines.Insert(0, AgentWeaponController.instance.currentWeapon.currentMagazine);
		}
		// otherwise take the magazine from the holstered weapon
		else if (holster != null)		
		{
			allMagazines.Insert(0, holster.GetComponent<Weapon>().currentMagazine);
		}

		//Update UI with allMagazines[0 .. 5], slotCount
		List<GameObject> magUiSlots = new List<GameObject>();
		magUiSlots.Add(AgentHUDManager.instance.sliderMag01.gameObject);
		magUiSlots.Add(AgentHUDManager.instance.sliderMag02.gameObject);
		magUiSlots.Add(AgentHUDManager.instance.sliderMag03.gameObject);
		magUiSlots.Add(AgentHUDManager.instance.sliderMag04.gameObject);
		magUiSlots.Add(AgentHUDManager.instance.sliderMag05.gameObject);
		
		// case A) having a weapon
		if (PlayerHasWeapon())
		{
			// blank out all magazine slots in the HUD, so that we can activily redraw these later
			for (int i = 0; i < magUiSlots.Count; i++)
			{
				// Child sprites are cleared in both branches, so slots without a spare stay blank.
				UISprite[] elements = magUiSlots[i].gameObject.GetComponentsInChildren<UISprite>(true);
				for (int j = 0; j < elements.Length; j++)
				{
					if (elements[j].gameObject.name == "Background")
					{
						elements[j].spriteName = string.Empty;
					}
					else
					{
						elements[j].spriteName = string.Empty;
					}

				}
			}

			// Spare i is bound to HUD slot i, so there can be at most five spares or this indexes
			// past magUiSlots and throws.
			for (int i = 0; i < spareMagazines.Count; i++)
			{
				spareMagazines[i].magazineUISlider = magUiSlots[i];

				UISprite[] elements = spareMagazines[i].GetUISlider().gameObject.GetComponentsInChildren<UISprite>(true);
				for (int j = 0; j < elements.Length; j++)
				{
					if (elements[j].gameObject.name == "Background")
					{
						// Sprite names are built from the ammo type: Ball gives IconAmmoBallEmpty
						// on the Background child and IconAmmoBall on the others.
						elements[j].spriteName = "IconAmmo" + spareMagazines[i].ammoType.ToString() + "Empty";
						elements[j].MakePixelPerfect();
					}
					else
					{
						elements[j].spriteName = "IconAmmo" + spareMagazines[i].ammoType.ToString();
						elements[j].MakePixelPerfect();
					}

				}
			}

			// assign the current magazine UI element to the currently equipped magazine
			allMagazines[0].magazineUISlider = AgentHUDManager.instance.sliderCurrentLoaded.gameObject;

			UISprite[] magElements = allMagazines[0].GetUISlider().gameObject.GetComponentsInChildren<UISprite>(true);
			for (int i = 0; i < magElements.Length; i++)
			{
				if (magElements[i].gameObject.name == "Background")
				{
					magElements[i].spriteName = "IconAmmo" + allMagazines[0].ammoType.ToString() + "Empty";
					magElements[i].MakePixelPerfect();
				}
				else
				{
					magElements[i].spriteName = "IconAmmo" + allMagazines[0].ammoType.ToString();
					magElements[i].MakePixelPerfect();
				}
			}

			// assign the current magazine slider to the weapon in hand as well
			Weapon awcCurrentWeapon = AgentWeaponController.instance.currentWeapon;
			// The in-hand magazine is made to share the slider of allMagazines[0] so both drive
			// the same HUD element.
			if (awcCurrentWeapon != null && awcCurrentWeapon.currentMagazine != null)
			{
				awcCurrentWeapon.currentMagazine.magazineUISlider = allMagazines[0].magazineUISlider;
			}
		}
		// case B) not having a weapon
		else
		{
			// In order to have a slot that is filled with "nothing", we have to insert one empty magazine at the beginning of the
			// allMagazines structure, so that the inserted weapon has to fill it, and the loaded mags will fill the subsequent slots.
			allMagazines.Insert(0, new Magazine());

			// if we have at least one magazine available, the one we have to load in the firearm will be on the first sluiderUI and the others on the following
			if (magazineCount > 0)
			{
				// assign the first magazine to the first UI element
				allMagazines[0].magazineUISlider = AgentHUDManager.instance.sliderCurrentLoaded.gameObject;

				// assign all other magazines
				for (int i = 0; i < spareMagazines.Count; i++)
				{
					// Binds spare magazine i to HUD slot i, as in the armed case.
					spareMagazines[i].magazineUISlider = magUiSlots[i];

					UISprite[] elements = spareMagazines[i].GetUISlider().gameObject.GetComponentsInChildren<UISprite>(true);
					for (int j = 0; j < elements.Length; j++)
					{
						if (elements[j].gameObject.name == "Background")
						{
							elements[j].spriteName = "IconAmmo" + spareMagazines[i].ammoType.ToString() + "Empty";
							elements[j].MakePixelPerfect();
						}
						else
						{
							elements[j].spriteName = "IconAmmo" + spareMagazines[i].ammoType.ToString();
							elements[j].MakePixelPerfect();
						}
					}
				}
			}
			// if we don't have an available magazine, we don't show the first magazineUI
			else
			{
				// make sure that sidearm Magazine ucis don't get index out of range exceptions
				allMagazines[0].magazineUISlider = AgentHUDManager.instance.sliderCurrentLoaded.gameObject;


				// blank out sprites in every slot of the main magazine window
				for (int i = 0; i < magUiSlots.Count; i++)
				{
					// No magazines and no weapon: every slot is blanked, then the current-loaded
					// slider and all five spare sliders are deactivated.
					UISprite[] elements = magUiSlots[i].gameObject.GetComponentsInChildren<UISprite>(true);
					for (int j = 0; j < elements.Length; j++)
					{
						if (elements[j].gameObject.name == "Background")
						{
							elements[j].spriteName = string.Empty;
						}
						else
						{
							elements[j].spriteName = string.Empty;
						}
					}
				}

				AgentHUDManager.instance.sliderCurrentLoaded.gameObject.SetActive(false);
				for (int i = 0; i < magUiSlots.Count; i++)
				{
					NGUITools.SetActive(magUiSlots[i], false);
				}
			}
		}

		// update the shape and icon of all loaded spare magazines
		for (int i = 0; i < spareMagazines.Count; i++)
		{
			// Runs in every case so each spare's icon reflects its loaded bullet count and type.
			spareMagazines[i].UpdateMagazineIcon();
		}
	}

	public void UpdateEquipmentHUD(GadgetType gadgetType, bool refreshSelectedItem = false)
	{
		HotbarManager.instance.UpdateGadgetNumber(gadgetType);
		HotbarManager.instance.UpdateHotbar(refreshSelectedItem);
	}

	/// <summary>
	/// True when a weapon is either in hand or holstered.
	/// </summary>
	public bool PlayerHasWeapon()
	{
		return AgentWeaponController.instance.currentWeapon != null || holster != null;
	}

	public bool HasAmmoForWeaponType(WeaponType weaponType)
	{
		// Looks at allMagazines, the current magazine included, and returns false when the list is
		// empty.
		return allMagazines.Any(mag => mag.currentBulletCount != 0 && mag.weaponType == weaponType);
	}
}
