/*
 * Tracks an AI character's health and consciousness, and turns bullets, grenades, gas, stuns,
 * blinding and environmental hazards into damage, knockouts or deaths. Damage entry points change
 * health and then go through Kill or KnockOut. Those report noise and a visual event to the AI
 * coordinator, record footprints, and update analytics and achievement stats. They then send
 * KnockOutRPC over Photon so every peer marks the AI unconscious and releases its weapon. Update
 * skips clients and counts down stun time, and save/load round-trips health and consciousness.
 * Init reads the knowledge component that Awake fetches, so it must run after Awake.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Text;
using System.Globalization;
using EnumOptimization.Generics;
using Analytics;

public class AIHealth : HealthBase {
	/// <summary>
	/// Both armor flags start off, so BulletDamage applies no armor reduction until something sets
	/// BodyArmor.
	/// </summary>
	public AIHealth()
	{
		BodyArmor = false;
		HeadArmor = false;
	}
	public delegate void AIKIlledHandler();
	/// <summary>
	/// The names of these members are used as the keys in SaveData and LoadData.
	/// </summary>
	enum SavedAIHealthData {
		health,
		isConscious,
	}

	// Same sound distance on takedowns and deaths
	const float noiseDeath = 5.0f;
	const float noiseKnockout = 5.0f;
	/// <summary>
	/// Seconds DelayedTransformerRagdoll waits before ragdolling a transformer victim.
	/// </summary>
	const float ragdollDelay = 0.2f;
	public Material bloodSpatterMaterial;
	/// <summary>
	/// Scales bullet damage only, and a higher value means the enemy dies faster. For example, a
	/// base damage of 40 becomes 60 on Easy and 24 on Insane.
	/// </summary>
	private float difficultyDamageMultiplier {
		get {
			switch (GameOptions.instance.DifficultyOptions.EnemyHealth.Value) {
			case DifficultyLevel.Easy:
				return 1.5f;
			case DifficultyLevel.Normal:
				return 1f;
			case DifficultyLevel.Hard:
				return 0.8f;
			case DifficultyLevel.Insane:
				return 0.6f;
			default:
				Debug.LogError("This should never happen");
				return 1f;
			}
		}
	}
	/// <summary>
	/// Only one gas effect can be active at a time, because LethalGassed and NonLethalGassed both
	/// return early once either flag is set.
	/// </summary>
	private bool isLethalGassed;
	private bool isNonLethalGassed;
	public bool BodyArmor { get; set; }
	public bool HeadArmor { get; set; }
	
	AICoordinator	aiCoordinator;
	AIWeaponController aiWeaponController;
	AISensors sensors;
	AIAnimationController animationController;
	AIKnowledge knowledge;
	BehaviourController behaviourController;
	BarkController barkController;
	
	
	/// <summary>
	/// Set by SteamPipeDamage and TransformerDamage.
	/// </summary>
	public bool isAccidentVictim = false;
	/// <summary>
	/// Counted down by Update while isStunned is true; Stun, Blind and both gas methods set it.
	/// </summary>
	public float stunDuration = 0.0f;
	public bool isStunned = false;
	/// <summary>
	/// Set in Init when a TantalusSpawnController is present; it halves bullet damage and makes the
	/// AI ignore both kinds of gas.
	/// </summary>
	public bool isTantalus = false;
	// Achievements
	SteamStatsAndAchievements steamStats;
	bool hasIncreasedHeadShotCount = false;
	
	protected override void Awake()
	{
		base.Awake();
		// Only the server looks up the coordinator by tag; KnockOut later calls RemoveAI on it in
		// single player or on the server.
		if(GameInfo.isServer) {
			aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
		}		
		aiWeaponController = GetComponent<AIWeaponController>();
		animationController = GetComponent<AIAnimationController>();
		sensors = GetComponent<AISensors>();
		knowledge = GetComponent<AIKnowledge>();
		behaviourController = GetComponent<BehaviourController>();
		barkController = GetComponent<BarkController>();
	}
	
	public void Init()
	{
		isTantalus = GetComponent<TantalusSpawnController>() != null;
		// Civilians get 1 health, so nearly any non-headshot bullet takes them to zero and they
		// die.
		if(knowledge.aiType == AIType.Civilian) {
			health = 1.0f;
		}
		
		steamStats = FindObjectOfType<SteamStatsAndAchievements>();
	}
	
	void Update()
	{
		if (!MissionFlowManager.gameHasStarted) return;
		if (GameInfo.isClient) return;
		if(isConscious == false) return;
		
		if(isStunned == true) {
			if(stunDuration > 0) {
				stunDuration -= Time.deltaTime;
			}
			else {
				// A non-lethally gassed AI stays stunned after its timer runs out; Update keeps
				// returning here every frame.
				if (isNonLethalGassed) return;
				
				isStunned = false;
				if (isLethalGassed) {
					// When the lethal gas stun ends, the death goes through the nerve gas path,
					// which ragdolls from the head and kills the AI.
					GrenadeDamage(GadgetType.GrenadeNerveGas, Vector3.zero, 0.0f, joints.chest, joints.chest.position);
				}
				else
				{
					Debug.Log(knowledge.prefix + "Stop stun");
					// Plain stuns and blinds end by asking the coordinator for an investigation of
					// what caused them.
					AICoordinator.instance.RequestPostStunInvestigation(gameObject);
				}
			}
		}
	}
	
	
	
	public override void Kill(IncapacitationType incapacitationType)
	{
		base.Kill(incapacitationType);
		// Killed is knocked out, same behaviour
		KnockOut(incapacitationType, true);
	}

	/// <summary>
	/// Same as Kill, except the footprint manager is told not to register a dead event.
	/// </summary>
	public void KilledFromMissionScript(IncapacitationType incapacitationType) {
		base.Kill(incapacitationType);
		KnockOut(incapacitationType, true, false);
	}

	/// <summary>
	/// Shared end point for every knockout and death. The isKilled flag picks the death noise over
	/// the knockout noise and AiDead over AiUnconscious. Stats only count for enemies; takedowns
	/// and airfoil knockouts count whether or not the target dies.
	/// </summary>
	public void KnockOut(IncapacitationType incapacitationType, bool isKilled = false, bool registerDeadEvent = true)
	{	
		Analytics.ClandestineAnalytics.SendOneShotEvent(AnalyticsEvent.AINeutralised, incapacitationType);
		AICoordinator.instance.ReportVisualEvent(VisualEventContext.PersonKilled, gameObject);	
		if(isKilled) {
			AICoordinator.instance.ReportNoise(transform.position, gameObject, noiseDeath, NoiseType.Alarming);
		}
		else
		{
			AICoordinator.instance.ReportNoise(transform.position, gameObject, noiseKnockout, NoiseType.Alarming);
		}

		if (MissionFlowManager.gameHasStarted)
		{
			if (isKilled)
			{
				FootprintManager.instance.AiDead(this.gameObject, incapacitationType, registerDeadEvent);
			}
			else
			{
				FootprintManager.instance.AiUnconscious(this.gameObject, incapacitationType);
			}
		}

		// Computed on the calling peer and passed in the RPC, so every receiver releases the
		// weapon the same way.
		bool dropWeaponWhenDeadPassed = (aiWeaponController != null && aiWeaponController.dropWeaponWhenDead) ? true : false;
		// AllBuffered keeps the call so players who join later also see this AI knocked out.
		photonView.RPC("KnockOutRPC", PhotonTargets.AllBuffered, dropWeaponWhenDeadPassed);
		
		// Remove AI from list. 
		// Normally we shoul let the AI stay to store a dead AI variable,
		// but removing for server now until we know that we need some stored variables.
		// We don't want the coniousness to "stack up" when we add more and more deaths.
		if (GameInfo.IsSingle() || GameInfo.isServer)
		{
			aiCoordinator.RemoveAI(gameObject);
		}
		if (SteamManager.Initialized && steamStats != null && knowledge.aiType == AIType.Enemy) {
			if (isKilled) {
				steamStats.IncreaseEnemiesKilledStat();
			}
			switch(incapacitationType) {
			case IncapacitationType.LethalTakedown:
			case IncapacitationType.NonlethalTakedown:
				steamStats.IncreaseMeleeTakedownsStat();
				break;
			case IncapacitationType.ShotUnconscious:
				steamStats.IncreaseAirfoilKnockoutsStat();
				break;
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Searches face mesh names in a fixed order and adds the blood material as one extra slot. For
	/// example, a face with two materials gets a three-slot array with blood at index 2. It does
	/// nothing when blood effects are turned off.
	/// </summary>
	void ApplyBloodOnFace() {
		if(!GameOptions.instance.GameplayOptions.BloodEffects.Value) {
			return;
		}
		Transform facePart = MiscUtils.SearchHierarchyForBone(transform, "Skin");
		// The face mesh is named differently on some characters
		if (facePart == null) {
			facePart = MiscUtils.SearchHierarchyForBone(transform, "Skin02");
			if (facePart == null) {
				facePart = MiscUtils.SearchHierarchyForBone(transform, "Skin3");
				if (facePart == null) {
					facePart = MiscUtils.SearchHierarchyForBone(transform, "Balaclava");
				}
			}
		}
		if(facePart != null) {
			Material[] newFaceMaterialArray = new Material[facePart.renderer.materials.Length + 1];
			for(int i = 0; i < facePart.renderer.materials.Length; ++i) {
				newFaceMaterialArray[i] = facePart.renderer.materials[i];
			}
			newFaceMaterialArray[newFaceMaterialArray.Length - 1] = bloodSpatterMaterial;
			facePart.renderer.materials = newFaceMaterialArray;
		}
	}
	
	[RPC]
	void KnockOutRPC(
		bool dropWeaponWhenDeadPassed)
	{
		SetConsciousness(false);
		if(aiWeaponController != null) {
			aiWeaponController.ReleaseWeapon(dropWeaponWhenDeadPassed);
		}

	}
	
	
	/// <summary>
	/// An unconscious AI loses its NavMeshAgent. Only the server forwards the change to others, so
	/// receivers calling this again do not re-broadcast.
	/// </summary>
	public override void SetConsciousness(bool newIsConscious)
	{
		base.SetConsciousness(newIsConscious);
		if(!newIsConscious){
			GetComponent<NavMeshAgent>().enabled = false;
		}
		if(GameInfo.isServer) {
			photonView.RPC("SetConsciousnessOnMC", PhotonTargets.Others, newIsConscious);
		}
	}
	
	[RPC]
	void SetConsciousnessOnMC(bool state)
	{
		SetConsciousness(state);
	}
	
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// Brings a newly joined player up to date, but only when this AI is unconscious.
		if(isConscious == false)
			photonView.RPC("SetConsciousnessOnMC", newPlayer, isConscious);
	}
	
	// Hit reactions
	
	public void GrenadeDamage(GadgetType gadgetType, Vector3 direction, float distance, Transform hitBox, Vector3 impactPoint)
	{
		// Friendly civilians ignore all grenades; any gadget type not listed is ignored as well.
		if(knowledge.aiType == AIType.Civilian && knowledge.civType == AICivilianType.Friendly) {
			return;
		}
		
		switch(gadgetType)
		{
		case (GadgetType.GrenadeFragmentation):
			FragGrenadeDamage(direction, distance, hitBox, impactPoint);
			break;
		case (GadgetType.GrenadeNerveGas):
			NerveGasGrenadeDamage();
			break;
		case (GadgetType.GrenadeKnockoutGas):
			KnockoutGrenadeDamage();
			break;
		default:
			break;
		}
		
	}
	
	void KnockoutGrenadeDamage()
	{
		ActivateRagdoll(joints.head.gameObject.name, Vector3.zero);
		KnockOut(IncapacitationType.KnockoutGasGrenade, false);
	}
	
	void NerveGasGrenadeDamage()
	{		
		ActivateRagdoll(joints.head.gameObject.name, Vector3.zero);
		Kill(IncapacitationType.NerveGasGrenade);
	}
	
	/// <summary>
	/// Deals a flat 100 regardless of distance. isDead is read before the subtraction, so an
	/// already dead body still bleeds and ragdolls but is not killed again.
	/// </summary>
	void FragGrenadeDamage(Vector3 direction, float distance, Transform hitBox, Vector3 impactPoint)
	{
		bool isDead = (health <= 0);
		SpawnBlood(impactPoint, direction, false);
		float damage = 100.0f;
		CheckForNetworkRagdollActivationGrenade(direction, hitBox, 250.0f, 500.0f);
		health -= damage;
		if (!isDead)
		{
			if (health <= 0)
			{
				Kill(IncapacitationType.FragGrenade);
			}
			else
			{
				ImpactAnimation(direction);
			}
		}
	}
	
	public override void BulletDamage(WeaponType weaponType, AmmunitionType ammoType, Vector3 direction, Transform hitBox, Vector3 impactPoint, GameObject shooter)
	{
		if(knowledge.aiType == AIType.Civilian && knowledge.civType == AICivilianType.Friendly) {
			return;
		}
		
		// Shots from one AI at another AI are ignored entirely, including blood and sensor
		// notification.
		if (shooter.CompareTag("AI") && gameObject.CompareTag("AI")) {
			return;
		}
		bool isAirfoil = ammoType == AmmunitionType.Airfoil;
		// Helmet hits draw no blood, for airfoil and lethal rounds alike.
		if(!hitBox.CompareTag("Helmet")) {
			SpawnBlood(impactPoint, direction, isAirfoil);
		}
		bool isDead = (health <= 0);
		if(!isDead && isConscious)
		{
			// Airfoil rounds never reduce health. A head hit knocks out anyone, any hit knocks out
			// a civilian, and other targets only flinch, barking in surprise if they are not yet
			// in combat.
			if (isAirfoil)
			{
				if (hitBox.CompareTag("Head"))
				{
					KnockOut(IncapacitationType.ShotUnconscious, false, true);
					Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.HitsHeadshot);
				}
				else if (knowledge.aiType == AIType.Civilian)
				{
					KnockOut(IncapacitationType.ShotUnconscious, false);
				}
				else
				{
					if (!knowledge.IsInCombat() && barkController != null)
					{
						barkController.Bark(CName.AISurprised);
					}
					ImpactAnimation(direction);
				}
			}
			else
			{
				float damage;
				float reduction;
				AmmoInfo weaponAmmoInfo = WeaponsInfo.instance.GetAmmoStats(weaponType);
				// Ammo types not listed fall back to ball damage and ball penetration.
				switch(ammoType)
				{
					case AmmunitionType.AP:
						damage = weaponAmmoInfo.apDamage;
						reduction = weaponAmmoInfo.apPenetration;
						break;
					case AmmunitionType.Salvo:
						damage = weaponAmmoInfo.salvoDamage;
						reduction = weaponAmmoInfo.salvoPenetration;
						break;
					case AmmunitionType.Uranium:
						damage = weaponAmmoInfo.uraniumDamage;
						reduction = weaponAmmoInfo.uraniumPenetration;
						break;
					default:
						damage = weaponAmmoInfo.ballDamage;
						reduction = weaponAmmoInfo.ballPenetration;
						break;
				}
				// Worked example: a base of 40 on Hard becomes 32, a Tantalus target halves that
				// to 16, and a leg hit halves it again to 8.
				damage *= difficultyDamageMultiplier;
				if (isTantalus)
				{
					damage *= 0.5f;
				}
				if (barkController != null)
				{
					barkController.Bark(CName.AIDamage);
				}
				if (hitBox.CompareTag("Head"))
				{
					// A headshot replaces the scaled damage with a flat 100, so difficulty and
					// Tantalus scaling have no effect.
					damage = 100.0f;
					ApplyBloodOnFace();
					Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.HitsHeadshot);
					hasIncreasedHeadShotCount = true;
					if(!!steamStats) {
						steamStats.IncreaseEnemiesKilledHeadShotStat();
					}
				}
				else if (hitBox.CompareTag("Helmet"))
				{
					damage = 0.0f;
				}
				else if (hitBox.CompareTag("Torso") || hitBox.CompareTag("Arm"))
				{
					if (BodyArmor) {
						// The penetration value of the ammo is used as a multiplier, and only when
						// BodyArmor is set.
						damage *= reduction;
					}
				}
				else if (hitBox.CompareTag("Leg"))
				{
					damage *= 0.5f;
				}
				else
                {
					// An untagged hitbox still takes the full scaled damage.
					Debug.LogError("HitBox not tagged for \"" + hitBox.name + "\"");
				}
				health -= damage;
				ImpactAnimation(direction);
				Analytics.ClandestineAnalytics.UpdateParameter(Analytics.AnalyticsParameter.HitsDamage, Mathf.RoundToInt(damage));
			}
		}			

		// Kills only when this hit crosses zero, so later hits on a corpse do not kill it again.
		if (!isDead && health <= 0)
		{
			Kill(IncapacitationType.ShotDead);
		}
		// Also runs right after a kill in this same call, so the killing shot ragdolls the body.
		if(!isConscious) {
			CheckForNetworkRagdollActivation(direction, hitBox);
		}
		sensors.OnImpact(shooter);
	}
	
	/// <summary>
	/// Any type other than ShotUnconscious is treated as lethal, and the body is then ragdolled
	/// from the head at 500 times the direction.
	/// </summary>
	public void ShotInDialog(IncapacitationType incapacitationType, Vector3 direction)
	{
		if(incapacitationType == IncapacitationType.ShotUnconscious) {
			KnockOut(incapacitationType, false);
		}
		else {
			Kill(incapacitationType);
		}
		Vector3 impulse = direction*500.0f;
		ActivateRagdoll(joints.head.gameObject.name, impulse);
	}

	public void KnockedOutInDialogue(IncapacitationType incapacitationType, Vector3 direction)
	{		
		KnockOut(incapacitationType, false);		
		Vector3 impulse = direction*500.0f;
		ActivateRagdoll(joints.head.gameObject.name, impulse);
	}
	
	public override void SteamPipeDamage(Vector3 dir)
	{
		if(knowledge.aiType == AIType.Civilian && knowledge.civType == AICivilianType.Friendly) {
			return;
		}
		
		// Health is zeroed before Kill, so later bullet hits see the AI as already dead.
		health = 0;
		Kill(IncapacitationType.Steampipe);
		ActivateRagdoll(joints.hip.gameObject.name, dir.normalized*5000);
		isAccidentVictim = true;
	}
	
	public override void TransformerDamage(Vector3 dir)
	{
		if(knowledge.aiType == AIType.Civilian && knowledge.civType == AICivilianType.Friendly) {
			return;
		}
		
		KnockOut(IncapacitationType.Transformer, false, true);
		// The coroutine is started by its name string, so renaming DelayedTransformerRagdoll would
		// silently break it.
		StartCoroutine("DelayedTransformerRagdoll", dir);
		isAccidentVictim = true;
	}
	
	private IEnumerator DelayedTransformerRagdoll(Vector3 dir)
	{
		yield return new WaitForSeconds(ragdollDelay);
		ActivateRagdoll(joints.hip.gameObject.name, dir.normalized*5000);
	}
	
	
	
	/// <summary>
	/// Non-civilians that are not in combat play the combat-entry flinch; civilians and AIs already
	/// in combat play the plain impact.
	/// </summary>
	void ImpactAnimation(Vector3 direction)
	{
		if(isConscious == false) return;
		if(knowledge.aiType != AIType.Civilian && !knowledge.IsInCombat()) {
			animationController.EnterCombatImpact( direction );
		}
		else {
			animationController.Impact( direction );
		}
	}        

	void CheckForNetworkRagdollActivation(Vector3 direction, Transform hitBox)
	{
		// A random push of 500 to 1000 times the direction, applied at the bone named after the
		// hitbox.
		Vector3 impulse = (direction * UnityEngine.Random.Range(500.0f, 1000.0f));
		ActivateRagdoll(hitBox.gameObject.name, impulse);
	}
	
	void CheckForNetworkRagdollActivationGrenade(Vector3 direction, Transform hitBox, float minForce, float maxForce)
	{		
		Vector3 impulse = (direction * UnityEngine.Random.Range(minForce, maxForce));
		ActivateRagdoll(hitBox.gameObject.name, impulse);
	}

	/// <summary>
	/// Sets health locally and, in multiplayer, buffers the value to other peers so late joiners
	/// receive it too.
	/// </summary>
	public void SetHealthFromLoad(float newHealth)
	{
		SetHealth(newHealth);
		if (GameInfo.IsMulti()) {
			photonView.RPC("SetHealth", PhotonTargets.OthersBuffered, newHealth);
		}
	}

	[RPC]
	private void SetHealth(float newHealth)
	{
		health = newHealth;
	}
	
	
	
	/// <summary>
	/// Interrupts the current behaviour; Update counts the timer down and then triggers the
	/// post-stun investigation.
	/// </summary>
	public void Stun(float duration)
	{		
		behaviourController.ManualInterrupt();
		stunDuration = duration;
		isStunned = true;
		animationController.Stun(duration);
	}
	
	public void LethalGassed(float duration)
	{	
		if (isTantalus)
		{
			return;
		}
		if (IsGassed())
		{
			return;
		}

		// Stun state starts at once, but the animation waits a random 0.5 to 1.5 seconds in
		// StartLethalGassed.
		isLethalGassed = true;
		stunDuration = duration;
		isStunned = true;
		behaviourController.ManualInterrupt();
		StartCoroutine("StartLethalGassed", duration);
	}

	private bool IsGassed()
	{
		return isLethalGassed || isNonLethalGassed;
	}

	private IEnumerator StartLethalGassed(float duration)
	{
		float randomStartingTime = UnityEngine.Random.Range(0.5f, 1.5f);
		yield return new WaitForSeconds(randomStartingTime);
		animationController.LethalGassed(duration);
	}

	public void NonLethalGassed(float duration)
	{
		if (isTantalus)
		{
			return;
		}
		if (IsGassed())
		{
			return;
		}

		isNonLethalGassed = true;
		stunDuration = duration;
		isStunned = true;
		behaviourController.ManualInterrupt();
		StartCoroutine("StartNonLethalGassed", duration);
	}

	private IEnumerator StartNonLethalGassed(float duration)
	{
		// Non-lethal gas shows its animation later than lethal gas, after 1.5 to 3 seconds.
		float randomStartingTime = UnityEngine.Random.Range(1.5f, 3.0f);
		yield return new WaitForSeconds(randomStartingTime);
		animationController.NonLethalGassed(duration);
	}
	
	/// <summary>
	/// Uses the same stun timer as Stun, so it ends the same way in Update.
	/// </summary>
	public void Blind(float duration)
	{
		behaviourController.ManualInterrupt();
		stunDuration = duration;
		isStunned = true;
		animationController.Blind(duration);
		if (barkController != null)
		{
			barkController.Bark(CName.AIBlinded);
		}
	}

	public void SaveData(ref MissionSaveData dataObject)
	{
		StringBuilder savedData = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append(ref savedData, Enum<SavedAIHealthData>.ToString(SavedAIHealthData.health), health);
		SaveSerialization.Append(ref savedData, Enum<SavedAIHealthData>.ToString(SavedAIHealthData.isConscious), isConscious);
		SaveManager.instance.AppendToLastAI(ref dataObject, savedData.ToString());
	}

	/// <summary>
	/// data[0] holds the string that SaveData produced. Health is parsed with the invariant culture
	/// so the decimal separator does not depend on locale. Consciousness is applied before health
	/// is re-synced.
	/// </summary>
	public void LoadData(params object[] data)
	{
		SaveDictionary savedData = SaveSerialization.DecodeSaveData(data[0]);
		health = float.Parse(savedData[Enum<SavedAIHealthData>.ToString(SavedAIHealthData.health)], CultureInfo.InvariantCulture);
		isConscious = Boolean.Parse(savedData[Enum<SavedAIHealthData>.ToString(SavedAIHealthData.isConscious)]);
		SetConsciousness(isConscious);
		SetHealthFromLoad(health);
	}
}
