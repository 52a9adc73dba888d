/*
 * Owns an AI's single weapon: spawning it or receiving it over Photon, attaching it to the holster
 * or hand joints, firing it at the known target in timed bursts, and dropping, destroying, saving
 * or restoring it. The master client sends the spawned gun's view id through a buffered RPC, and
 * other peers resolve it in FindWeaponRPC. Init on the owner equips the gun locally and asks other
 * peers to equip it too. Firing runs only on the server, in FixedUpdate, which checks animation
 * state and target threat before calling AttemptFire; AttemptFire can refuse a shot without using
 * up the burst.
 */
using System;
using UnityEngine;

public class AIWeaponController : Photon.MonoBehaviour {
	public Weapon currentWeapon {
		get;
		private set;
	}

	private Joints joints;

	private AIAnimationController animationController;

	private AIHealth health;

	private AIKnowledge knowledge;

	private Transform cameraTransform;

	private AISensors sensors;

	private BarkController barkController;

	private AILocomotionController locomotionController;

	/// <summary>
	/// Shots left in the current semi-automatic burst. AttemptFire clamps it to one while standing,
	/// so a standing AI waits for burstTimer after every shot.
	/// </summary>
	private int semiAutoBurst;

	private int fullAutoBurst;

	private LogicTimer shootTimer;

	private LogicTimer burstTimer;

	public GameObject HolsteredGunModel;

	/// <summary>
	/// True while the weapon is parented to the holster joint, as EquipWeapon leaves it;
	/// UnholsterEvent moves it to the right hand, which makes this false.
	/// </summary>
	public bool IsHolstered => currentWeapon.transform.parent == joints.holster;

	public bool dropWeaponWhenDead;

	private void Awake() {
		joints = GetComponent<Joints>();

		// Multiplayer clients (other than the IsAlnevan case) skip timers and component lookups,
		// so FixedUpdate and firing must never run there; it is guarded by GameInfo.isServer.
		if ( GameInfo.isClient && GameInfo.IsMulti() && GameInfo.IsAlnevan == false ) return;

		semiAutoBurst = UnityEngine.Random.Range(2, 3);
		shootTimer = new LogicTimer(0.2f, 0.3f);
		burstTimer = new LogicTimer(0.5f, 1.0f);
		animationController = GetComponent<AIAnimationController>();
		health = GetComponent<AIHealth>();
		knowledge = GetComponent<AIKnowledge>();
		sensors = GetComponent<AISensors>();
		barkController = GetComponent<BarkController>();
		locomotionController = GetComponent<AILocomotionController>();
	}

	public void InitializeWeapon( Weapon waepon ) {
		// The buffered RPC also reaches players who join later. The type is sent as its enum name,
		// and FindWeaponRPC parses it back. This overload does not assign currentWeapon, so
		// callers set it themselves.
		if ( GameInfo.IsMulti() && PhotonNetwork.isMasterClient ) {
			int waeponViewId = waepon.gameObject.GetPhotonView().viewID;
			photonView.RPC("FindWeaponRPC", PhotonTargets.OthersBuffered, waeponViewId, waepon.weaponType.ToString());
		}

		waepon.InitInventoryWeapon(string.Empty);
	}

	public void InitializeWeapon( WeaponType weaponType, bool hasSilencer = false, bool hasLAM = false, bool hasExtendedMagazine = false, bool hasHairTrigger = false, bool hasErgonomicGrip = false, bool hasBarrelWeight = false ) {
		currentWeapon = GunSpawner.SpawnGun(Vector3.zero, Quaternion.identity, weaponType, hasSilencer, hasLAM, hasExtendedMagazine, hasHairTrigger, hasErgonomicGrip, hasBarrelWeight, AmmunitionType.None).GetComponent<Weapon>();
		InitializeWeapon(currentWeapon);
	}

	[RPC]
	private void FindWeaponRPC( int viewId, string weaponType ) {
		currentWeapon = PhotonView.Find(viewId).gameObject.GetComponent<Weapon>();

		WeaponType _weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), weaponType);
		currentWeapon.weaponType = _weaponType;
		currentWeapon.SetStats();
        currentWeapon.InitInventoryWeapon(string.Empty);
        currentWeapon.currentMagazine = new Magazine(AmmunitionType.Ball, currentWeapon.weaponType, null);

		// The owner equips through Init instead; only the other peers equip here.
		if ( !photonView.isMine ) {
			EquipWeapon();
		}
	}

	public void Init() {
		// Only the owning peer equips and broadcasts. Both branches equip locally, and multiplayer
		// additionally sends a buffered EquipWeapon RPC.
		if ( photonView.isMine == false ) return;
		cameraTransform = GameObject.FindGameObjectWithTag("AgentCamera").transform;

		if ( GameInfo.IsSingle() ) {
			EquipWeapon();
		} else {
			EquipWeapon();
			photonView.RPC("EquipWeapon", PhotonTargets.OthersBuffered);
		}
	}



	private void FixedUpdate() {
		if ( !GameInfo.isServer || !MissionFlowManager.gameHasStarted || !health.IsConscious() ) return;

		// Need reloading
		if ( currentWeapon.currentMagazine.currentBulletCount == 0 && !animationController.InReloadState() && !animationController.IsInTransition(0) && !animationController.IsInTransition(3) ) {
			animationController.Reload();
			barkController.Bark(CName.AIReloading);
		}

		// Target not visible anymore
		if ( knowledge.target != null && !knowledge.target.isVisible ) {
			// Resetting both timers makes the AI wait out a fresh delay once the target is visible
			// again.
			shootTimer.Reset();
			burstTimer.Reset();
		}

		// Can't fire, so why bother.
		if ( !animationController.InAimState() || animationController.InReloadState() ) return;

		// Target not a hostile
		if ( knowledge.target == null || knowledge.target.threatLevel != ThreatLevel.Hostile ) return;

		if ( currentWeapon.Automatic ) {
			// Trace: the refill gives 5 and each successful shot takes one, at most one per tick.
			// The fifth shot leaves 0 and resets burstTimer; the next tick refills to 5, but
			// burstTimer.Check blocks until it elapses.
			if ( fullAutoBurst == 0 ) fullAutoBurst = 5;
			if ( !burstTimer.Check() || fullAutoBurst <= 0 ) return;
			if ( !AttemptFire() ) return;
			fullAutoBurst--;

			if ( fullAutoBurst == 0 ) {
				burstTimer.Reset();
			}
		} else {
			if ( !burstTimer.Check() ) return;
			if ( !shootTimer.Check() ) return;
			if ( !AttemptFire() ) return;

			semiAutoBurst--;
			shootTimer.Reset();

			if ( semiAutoBurst < 1 ) {
				semiAutoBurst = locomotionController.IsMoving() ? UnityEngine.Random.Range(2, 3) : 1;
				burstTimer.Reset();
			}
		}
	}

	public void UnholsterEvent() {
		if ( HolsteredGunModel != null ) {
			HolsteredGunModel.SetActive(false);
		}

		currentWeapon.DisableEnableGunModel(true);

		// Rotation is set before position because the offset from handAttachmentJoint to the
		// weapon origin depends on the new rotation. The subtraction then puts that joint exactly
		// on the hand.
		currentWeapon.transform.rotation = joints.rightHand.rotation;
		currentWeapon.transform.position = joints.rightHand.position - (currentWeapon.handAttachmentJoint.position - currentWeapon.transform.position);
		currentWeapon.transform.parent = joints.rightHand;
	}

	public void HolsterWeaponModelOnArrest() {
		if ( HolsteredGunModel != null ) {
			HolsteredGunModel.SetActive(true);
		}
		// Only the visible models are swapped; the weapon keeps its parent, so IsHolstered does
		// not change.
		currentWeapon.DisableEnableGunModel(false);
	}

	private bool AttemptFire() {
		if ( knowledge.target != null && knowledge.target.isVisible && currentWeapon.CanFire() ) {
			// lint:ignore LAA1002
			var targetPoint = GetTargetPoint();
			var dirToTarget = MiscUtils.NormalizeXZ(targetPoint - joints.chest.position);
			// A target 60 degrees off the body's forward gets no shot and returns false, so the
			// caller's counters and timers stay untouched.
			if ( Vector3.Angle(transform.forward, dirToTarget) < 45f ) {
				var gunEndpoint = currentWeapon.barrelEndJoint.transform.position;
				var bulletStartPoint = gunEndpoint + (transform.forward * .5f);
				var ray = new Ray(bulletStartPoint, (targetPoint - bulletStartPoint).normalized);

				Debug.DrawLine(bulletStartPoint, targetPoint, Color.white, 1.0f);
				bool movementFiring = locomotionController.IsMoving();
				var inaccuracy = movementFiring ? currentWeapon.MaxInaccuracy : currentWeapon.MinInaccuracy;

				if ( !movementFiring && semiAutoBurst > 1 ) {
					semiAutoBurst = 1;
				}

				currentWeapon.Fire(ray, inaccuracy, transform);
				animationController.Shoot();
				return true;
			}
		}
		return false;
	}

	private Vector3 GetTargetPoint() {
		// Adds the chest joint's position in the target's local space to the last known position.
		// For an aiming player whose chest fails CheckVision while the agent camera passes it, the
		// camera position is returned instead.
		var targetPoint = knowledge.target.lastKnownPosition + knowledge.target.transform.InverseTransformPoint(knowledge.target.joints.chest.position);
		if ( knowledge.target.gameObject.CompareTag("Player") && knowledge.target.isAiming && !sensors.CheckVision(targetPoint, 60f) && sensors.CheckVision(cameraTransform.position, 60f) ) {
			return cameraTransform.position;
		}
		return targetPoint;
	}

	public void Drop() {
        if (currentWeapon != null)
		{
            currentWeapon.transform.parent = null;
            RaycastHit hitInfo;

            Vector3 curTransform = transform.position;

            // Casts down from one unit in front of the AI; if nothing is hit, the drop animation
            // targets the AI's own position.
            if(Physics.Raycast(curTransform + transform.forward, -Vector3.up, out hitInfo))
            {
                Vector3 col = hitInfo.point;

                currentWeapon.DropDownAnimation(col);
            }
            else
            {
                currentWeapon.DropDownAnimation(transform.position);
            }

            currentWeapon = null;
        } else
		{
			Debug.LogError("currentWeapon is null");
		}
	}

	public void DestroyWeapon() {
		if ( !photonView.isMine ) return;

		if ( currentWeapon != null ) {
			PhotonNetwork.Destroy(currentWeapon.gameObject);
			currentWeapon = null;
		} else {
			Debug.LogError("currentWeapon is null");
		}
	}

	[RPC]
	private void EquipWeapon() {
		// Each equip loads a fresh Ball magazine. Only the owner chambers a round; other peers
		// only place the model.
		currentWeapon.currentMagazine = new Magazine(AmmunitionType.Ball, currentWeapon.weaponType, null);

        if (joints.holster == null) {
			Debug.LogError("Holster was null");
			Debug.Break();
		} else {
			currentWeapon.transform.rotation = joints.holster.rotation;
			currentWeapon.transform.position = joints.holster.position - (currentWeapon.handAttachmentJoint.position - currentWeapon.transform.position);
			currentWeapon.transform.parent = joints.holster;
			currentWeapon.DisableEnableGunModel(false);
		}

		if ( photonView.isMine ) {
			currentWeapon.ChamberRound();
		}
	}

	public void ReleaseMagazineEvent() {
	}

	public void MagazineInsertEvent() {
	}

	public void SlideActionEvent() {
		currentWeapon.currentMagazine = new Magazine(AmmunitionType.Ball, currentWeapon.weaponType, null);
	}

	public void ReleaseWeapon( bool dropWeaponWhenDeadPassed ) {
		if ( dropWeaponWhenDeadPassed ) {
			Drop();
		} else {
			DestroyWeapon();
		}
	}

	public void SaveData( ref MissionSaveData dataObject ) {
		System.Text.StringBuilder serializer = SaveSerialization.GetNewSerializer();

		if ( currentWeapon == null ) {
			// With no weapon, only the weaponType key is written, holding the text "null", which
			// LoadData tests for.
			SaveSerialization.Append(ref serializer, EnumOptimization.Generics.Enum<Weapon.WeaponData>.ToString(Weapon.WeaponData.weaponType), "null");
		} else {
			serializer.Append(currentWeapon.GetSaveData());
		}

		SaveManager.instance.AppendToLastAI(ref dataObject, serializer.ToString());
	}

	public void LoadData( params object[] data ) {
		SaveDictionary saveData = SaveSerialization.DecodeSaveData(data[0]);

		string weaponTypeName = saveData[EnumOptimization.Generics.Enum<Weapon.WeaponData>.ToString(Weapon.WeaponData.weaponType)];

		// The old weapon is destroyed over the network before any replacement is spawned; a saved
		// "null" spawns nothing.
		if ( currentWeapon != null ) {
			PhotonNetwork.Destroy(currentWeapon.gameObject);
		}

		if ( weaponTypeName != "null" ) {
			var weaponType = EnumOptimization.Generics.Enum<WeaponType>.Parse(weaponTypeName, false, true);
			GameObject weaponObj = GunSpawner.SpawnGun(Vector3.zero, Quaternion.identity, weaponType, false, false, false, false, false, false, AmmunitionType.None);
			Weapon weapon = weaponObj.GetComponent<Weapon>();
			weapon.LoadDecodedData(saveData);
			currentWeapon = weapon;
			// This broadcasts the view id to other peers, and Init then equips the weapon on the
			// owner.
			InitializeWeapon(weapon);
			Init(); // Needed somehow!
		}
	}
}
