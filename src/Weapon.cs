using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using EnumOptimization.Generics;
using UnityEngine;

/// <summary>
/// A gun instance ("Items/Weapons/Gunprefab"): its magazine, chamber and attachments, firing,
/// reloading, dropping and saving. One prefab serves every WeaponType: SetStats takes the type's
/// stats from WeaponsInfo and shows that type's model (CurrentWeaponController), whose
/// GunAttachments holds the gun model, the attachment models and the pickable part.
/// The magazine count does not include the round in the chamber.
/// </summary>
public class Weapon : Photon.MonoBehaviour
{
	/// <summary>
	/// These names are the keys in the save data, so renaming one breaks existing saves.
	/// Attachments are stored as attachment0, attachment1 ... up to attachmentCount.
	/// </summary>
	public enum WeaponData
	{
		weaponType,
		attachmentCount,
		attachment,
		chamberedRound
	}

	/// <summary>
	/// Bullets reach no further than this.
	/// </summary>
	private const float maxRange = 500f;

	public WeaponType weaponType;
	[HideInInspector]
	public Magazine currentMagazine;
	public List<Attachment.AttachmentTypes> equippedAttachments = new List<Attachment.AttachmentTypes>();

	/// <summary>
	/// One model per WeaponType, in the enum's order; each carries a GunAttachments.
	/// </summary>
	public GameObject[] weaponControllers;
	public Transform handAttachmentJoint;
	public Transform barrelEndJoint;
	public GameObject bulletTracerPrefab;
	public ParticleSystem muzzleFlash;
	public float noiseRange = 40f;
	public float silencedNoiseRange = 8f;

	/// <summary>
	/// The model of the current weapon type.
	/// </summary>
	public GameObject CurrentWeaponController
	{
		get { return weaponControllers[(int)weaponType]; }
	}

	public AmmunitionType chamberedRound { get; private set; }
	public bool SlideOpen { get; private set; }
	public bool Automatic { get; private set; }
	public bool concealable { get; private set; }
	public float MinInaccuracy { get; private set; }
	public float MaxInaccuracy { get; private set; }
	public float modifiedRecoil { get; private set; }
	public float modifiedHandling { get; private set; }

	/// <summary>
	/// The HUD sprites are "IconGun" + this name, so it is the weapon type's name.
	/// </summary>
	public string WeaponName
	{
		get { return weaponType.ToString(); }
	}

	private float recoil;
	private float handling;
	private float fireInterval;
	private float nextFireTime;
	private BulletHoleDecalManager bulletHoleDecalManager;

	#region Setup

	/// <summary>
	/// weaponType must be set first. Shows the type's model and applies its stats, modified by the
	/// equipped attachments.
	/// </summary>
	public void SetStats()
	{
		WeaponsInfo.WeaponStats stats = WeaponsInfo.instance.GetWeaponStats(weaponType);
		Automatic = stats.automatic;
		concealable = stats.concealable;
		fireInterval = stats.fireInterval;
		MinInaccuracy = stats.minInaccuracy;
		MaxInaccuracy = stats.maxInaccuracy;
		recoil = stats.recoil;
		handling = stats.handling;

		for (int i = 0; i < weaponControllers.Length; i++)
		{
			weaponControllers[i].SetActive(i == (int)weaponType);
		}

		GunAttachments gunAttachments = CurrentWeaponController.GetComponent<GunAttachments>();
		for (int i = 0; i < equippedAttachments.Count; i++)
		{
			gunAttachments.AddAttachment(equippedAttachments[i]);
		}
		ApplyAttachmentModifiers();
	}

	/// <summary>
	/// Makes the weapon one a character carries rather than a pickup. Every caller passes an empty
	/// string, which changes nothing.
	/// </summary>
	public void InitInventoryWeapon(string weaponName)
	{
		SetStats();
		MakeNonInteractive();
	}

	/// <summary>
	/// Saves and loads the weapon as a dynamic pickup, not as the scene object it was spawned by.
	/// </summary>
	public void MakeGuidDynamic()
	{
		WeaponPickableIObject[] pickables = GetComponentsInChildren<WeaponPickableIObject>(true);
		for (int i = 0; i < pickables.Length; i++)
		{
			if (SaveManager.GetGuidLink(pickables[i]) == null)
			{
				SaveManager.instance.GuidLinks.Add(new SaveManager.GuidLink { comp = pickables[i], guid = InteractableObject.DYNAMIC_GUID });
			}
			else
			{
				SaveManager.SetGuid(pickables[i], InteractableObject.DYNAMIC_GUID);
			}
		}
	}

	#endregion

	#region Attachments

	public void AddAttachment(Attachment.AttachmentTypes attachmentType)
	{
		if (!equippedAttachments.Contains(attachmentType))
		{
			equippedAttachments.Add(attachmentType);
		}
		CurrentWeaponController.GetComponent<GunAttachments>().AddAttachment(attachmentType);
		ApplyAttachmentModifiers();
	}

	public void RemoveAttachment(Attachment.AttachmentTypes attachmentType)
	{
		equippedAttachments.Remove(attachmentType);
		CurrentWeaponController.GetComponent<GunAttachments>().RemoveAttachment(attachmentType);
		ApplyAttachmentModifiers();
	}

	public void RemoveAllAttachments()
	{
		for (int i = equippedAttachments.Count - 1; i >= 0; i--)
		{
			RemoveAttachment(equippedAttachments[i]);
		}
	}

	public bool HasAttachment(Attachment.AttachmentTypes attachmentType)
	{
		return equippedAttachments.Contains(attachmentType);
	}

	/// <summary>
	/// A barrel weight lowers the recoil, an ergonomic grip quickens the handling.
	/// </summary>
	private void ApplyAttachmentModifiers()
	{
		modifiedRecoil = HasAttachment(Attachment.AttachmentTypes.BarrelWeight) ? recoil * 0.75f : recoil;
		modifiedHandling = HasAttachment(Attachment.AttachmentTypes.ErgonomicGrip) ? handling * 1.25f : handling;
	}

	#endregion

	#region Firing

	/// <summary>
	/// A round in the chamber or in the magazine.
	/// </summary>
	public bool HasAmmoToFire()
	{
		return IsRound(chamberedRound) || currentMagazine.currentBulletCount > 0;
	}

	/// <summary>
	/// Has ammo and the time between two shots has passed.
	/// </summary>
	public bool CanFire()
	{
		return HasAmmoToFire() && Time.time >= nextFireTime;
	}

	/// <summary>
	/// Fires the chambered round along the ray, deviated randomly by up to inaccuracy degrees, and
	/// chambers the next one; with the magazine empty the chamber stays empty and the slide open.
	/// The bullet passes penetrable objects and stops at the first other object or hit box; the
	/// shooter's own colliders are ignored.
	/// </summary>
	public void Fire(Ray ray, float inaccuracy, Transform shooter)
	{
		if (!IsRound(chamberedRound))
		{
			ChamberRound();
		}
		AmmunitionType firedRound = chamberedRound;
		nextFireTime = Time.time + fireInterval;
		ChamberRound();
		SlideOpen = chamberedRound == AmmunitionType.Empty;

		Vector3 direction = Deviate(ray.direction, inaccuracy);
		StartLocalFireVA(direction);
		if (GameInfo.IsMulti())
		{
			photonView.RPC("StartLocalFireVA", PhotonTargets.Others, direction);
		}

		bool playerShot = shooter.CompareTag("Player");
		GunSoundEffects soundEffects = GetComponentInChildren<GunSoundEffects>();
		int hitBoxLayer = LayerMask.NameToLayer(GameLayer.HitBox);
		int mask = ~MiscUtils.MakeLayerMask(GameLayer.IgnoreRaycast, GameLayer.Player, GameLayer.PlayerModel, GameLayer.AI);
		Vector3 endPoint = ray.origin + direction * maxRange;

		RaycastHit[] hits = Physics.RaycastAll(ray.origin, direction, maxRange, mask);
		Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		for (int i = 0; i < hits.Length; i++)
		{
			RaycastHit hit = hits[i];
			if (hit.collider.isTrigger || hit.transform.root == shooter.root)
			{
				continue;
			}
			endPoint = hit.point;

			HealthBase health = hit.collider.GetComponentInParent<HealthBase>();
			if (hit.collider.gameObject.layer == hitBoxLayer && health != null)
			{
				health.BulletDamage(weaponType, firedRound, direction, hit.collider.transform, hit.point, shooter.gameObject);
				if (soundEffects != null)
				{
					soundEffects.PlayImpactSFX(hit.point);
				}
				if (playerShot)
				{
					Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.HitsOnCharacter);
				}
				break;
			}

			// "HasBeenShot" breaks lights, cameras, glass and other destroyable objects.
			ObjectProperties properties = hit.collider.GetComponent<ObjectProperties>();
			ObjectProperties.MaterialTypes material = properties != null ? properties.materialType : ObjectProperties.MaterialTypes.Stone;
			hit.collider.SendMessage("HasBeenShot", SendMessageOptions.DontRequireReceiver);
			if (bulletHoleDecalManager == null)
			{
				bulletHoleDecalManager = FindObjectOfType<BulletHoleDecalManager>();
			}
			if (bulletHoleDecalManager != null)
			{
				bulletHoleDecalManager.SpawnBulletHole(hit.transform.root.tag, hit.point, hit.normal, material, hit.transform);
			}
			if (soundEffects != null)
			{
				soundEffects.PlayImpactSFX(material.ToString(), hit.point);
			}
			if (playerShot)
			{
				Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.HitsOnObject);
			}
			if (properties == null || !properties.penetrable)
			{
				break;
			}
		}

		if (bulletTracerPrefab != null)
		{
			BulletTracer.InstantiateBulletTracer(bulletTracerPrefab, barrelEndJoint.position, endPoint);
		}

		if (AICoordinator.instance != null)
		{
			float range = HasAttachment(Attachment.AttachmentTypes.Silencer) ? silencedNoiseRange : noiseRange;
			AICoordinator.instance.ReportNoise(barrelEndJoint.position, shooter.gameObject, range, NoiseType.Alarming);
			if (playerShot)
			{
				AICoordinator.instance.ReportVisualEvent(VisualEventContext.PlayerShoot, shooter.gameObject);
			}
		}
	}

	/// <summary>
	/// The shot's flash and sound on this machine only; the bullet is not simulated.
	/// </summary>
	[RPC]
	public void StartLocalFireVA(Vector3 direction)
	{
		if (muzzleFlash != null)
		{
			muzzleFlash.transform.rotation = Quaternion.LookRotation(direction);
			muzzleFlash.Play();
		}
		GunSoundEffects soundEffects = GetComponentInChildren<GunSoundEffects>();
		if (soundEffects != null)
		{
			soundEffects.PlayFireSFX();
		}
	}

	/// <summary>
	/// The direction turned by a random angle of up to maxAngle degrees, around a random axis.
	/// </summary>
	private static Vector3 Deviate(Vector3 direction, float maxAngle)
	{
		Vector3 axis = Vector3.Cross(direction, Vector3.up);
		if (axis.sqrMagnitude < 0.0001f)
		{
			axis = Vector3.Cross(direction, Vector3.right);
		}
		Vector3 tilted = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, maxAngle), axis) * direction;
		return (Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), direction) * tilted).normalized;
	}

	#endregion

	#region Chamber and reloading

	private static bool IsRound(AmmunitionType ammoType)
	{
		return ammoType != AmmunitionType.None && ammoType != AmmunitionType.Empty;
	}

	/// <summary>
	/// Moves one round from the magazine into the chamber; with the magazine empty the chamber is
	/// left Empty.
	/// </summary>
	public void ChamberRound()
	{
		if (currentMagazine.currentBulletCount > 0)
		{
			currentMagazine.currentBulletCount--;
			chamberedRound = currentMagazine.ammoType;
		}
		else
		{
			chamberedRound = AmmunitionType.Empty;
		}
		UpdateHUD();
	}

	/// <summary>
	/// Ejects the chambered round. The chamber is then None, so the next UpdateChamberRound loads
	/// a round from the magazine, or Empty when the magazine has none.
	/// </summary>
	public void RemoveChamberRound()
	{
		chamberedRound = currentMagazine.currentBulletCount > 0 ? AmmunitionType.None : AmmunitionType.Empty;
	}

	/// <summary>
	/// Lets the slide forward; it chambers a round when the chamber is empty.
	/// </summary>
	public void ReleaseSlide()
	{
		SlideOpen = false;
		if (!IsRound(chamberedRound))
		{
			ChamberRound();
		}
	}

	/// <summary>
	/// Racks the slide at the end of a reload. A round already chambered stays there, so it can be
	/// of another type than the new magazine's.
	/// </summary>
	public void PullSlide()
	{
		GunSoundEffects soundEffects = GetComponentInChildren<GunSoundEffects>();
		if (soundEffects != null)
		{
			soundEffects.PlaySlideActionSFX();
		}
		ReleaseSlide();
	}

	public void ReleaseMagazine()
	{
		GunSoundEffects soundEffects = GetComponentInChildren<GunSoundEffects>();
		if (soundEffects != null)
		{
			soundEffects.PlayMagReleaseSFX();
		}
	}

	public void InsertMagazine()
	{
		GunSoundEffects soundEffects = GetComponentInChildren<GunSoundEffects>();
		if (soundEffects != null)
		{
			soundEffects.PlayMagInsertSFX();
		}
	}

	/// <summary>
	/// The reload is over: the magazine holds these bullets of this type, here and on the other
	/// players' copies.
	/// </summary>
	public void FinishReloading(int bullets, AmmunitionType ammoType)
	{
		SetReloadedMagazine(bullets, (int)ammoType);
		if (GameInfo.IsMulti())
		{
			photonView.RPC("SetReloadedMagazine", PhotonTargets.Others, bullets, (int)ammoType);
		}
	}

	[RPC]
	private void SetReloadedMagazine(int bullets, int ammoType)
	{
		currentMagazine.currentBulletCount = bullets;
		currentMagazine.ammoType = (AmmunitionType)ammoType;
		UpdateHUD();
	}

	/// <summary>
	/// Only the local agent's weapon in hand is shown on the HUD.
	/// </summary>
	private void UpdateHUD()
	{
		if (GameInfo.gameRole != GameRole.Agent || AgentWeaponController.instance == null || AgentWeaponController.instance.currentWeapon != this)
		{
			return;
		}
		AgentHUDManager.instance.ChangeChamberedRound(chamberedRound);
		AgentHUDManager.instance.SpendAmmo(currentMagazine.currentBulletCount);
	}

	#endregion

	#region Display and pickup

	public void DisableEnableGunModel(bool enable)
	{
		CurrentWeaponController.GetComponent<GunAttachments>().gunModel.SetActive(enable);
	}

	/// <summary>
	/// The gun falls to the ground point over a short time and can then be picked up. A later call
	/// replaces an earlier one.
	/// </summary>
	public void DropDownAnimation(Vector3 groundPosition)
	{
		StopAllCoroutines();
		StartCoroutine(DropDown(groundPosition));
	}

	private IEnumerator DropDown(Vector3 groundPosition)
	{
		const float dropTime = 0.3f;
		Vector3 startPosition = transform.position;
		float time = 0f;
		while (time < dropTime)
		{
			time += Time.deltaTime;
			transform.position = Vector3.Lerp(startPosition, groundPosition, time / dropTime);
			yield return null;
		}
		MakeInteractive();
	}

	/// <summary>
	/// Shows the pickable part, so the gun lying in the world can be picked up (and is saved as a
	/// pickup).
	/// </summary>
	public void MakeInteractive()
	{
		CurrentWeaponController.GetComponent<GunAttachments>().pickableGun.SetActive(true);
	}

	public void MakeNonInteractive()
	{
		CurrentWeaponController.GetComponent<GunAttachments>().pickableGun.SetActive(false);
	}

	#endregion

	#region Save data

	/// <summary>
	/// A fresh builder, not SaveSerialization's shared one: the callers append this into theirs.
	/// </summary>
	public string GetSaveData()
	{
		StringBuilder builder = new StringBuilder();
		SaveSerialization.Append(ref builder, Enum<WeaponData>.ToString(WeaponData.weaponType), weaponType);
		SaveSerialization.Append(ref builder, Enum<WeaponData>.ToString(WeaponData.attachmentCount), equippedAttachments.Count);
		for (int i = 0; i < equippedAttachments.Count; i++)
		{
			SaveSerialization.Append(ref builder, Enum<WeaponData>.ToString(WeaponData.attachment) + i, equippedAttachments[i]);
		}
		SaveSerialization.Append(ref builder, Enum<WeaponData>.ToString(WeaponData.chamberedRound), chamberedRound);
		builder.Append(currentMagazine.GetSaveData());
		return builder.ToString();
	}

	/// <summary>
	/// The weapon has been spawned with the saved type; this restores its attachments, chamber and
	/// magazine.
	/// </summary>
	public void LoadDecodedData(SaveDictionary data)
	{
		RemoveAllAttachments();
		int attachmentCount = int.Parse(data[Enum<WeaponData>.ToString(WeaponData.attachmentCount)]);
		for (int i = 0; i < attachmentCount; i++)
		{
			AddAttachment((Attachment.AttachmentTypes)Enum.Parse(typeof(Attachment.AttachmentTypes), data[Enum<WeaponData>.ToString(WeaponData.attachment) + i]));
		}
		chamberedRound = Enum<AmmunitionType>.Parse(data[Enum<WeaponData>.ToString(WeaponData.chamberedRound)], false, true);
		currentMagazine.LoadData(data);
	}

	#endregion
}
