/*
 * Runs a grenade's detonation. Each public entry point starts its own coroutine, which waits
 * startAfterSec and then acts, so entry points started together fire together. One path spawns the
 * particle prefab (mirrored to other clients by RPC), plays the sound, reports noise to the AI and
 * fades a child light. The other path applies the PlayerGrenade's effect to AI within
 * explosionRadius, breaks objects, or enables the local camera blind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrenadeExplosion : Photon.MonoBehaviour {
	
	public string particleEffectPath;
	public SECTR_AudioCue explosionSound;
	public GameObject renderers;
	public float explosionLightTime;
	public float startAfterSec = 5f;
	public bool showExplosionRadius = true;

	private float maxDuration;
	private float explosionRadius;
	private float noiseRange;
	/// <summary>
	/// FixedUpdate only advances this while it is non-negative, so the starting value of -1 keeps
	/// it idle.
	/// </summary>
	private float effectProgress = -1;
	private AICoordinator aiCoordinator;
	private GameObject particleEffect;

	public float ExplosionRadius {
		get { return explosionRadius; }
		set { explosionRadius = value; }
	}

	public float NoiseRange {
		get { return noiseRange; }
		set { noiseRange = value; }
	}

	public PlayerGadget GrenadeFuntionality { get; set; }

	public void Start() {
		this.aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
	}

	void FixedUpdate() {
		if(effectProgress >= 0) {
			effectProgress += Time.fixedDeltaTime;
		}
	}

	[RPC]
	private void Emit() {
		this.particleEffect = Instantiate(
			Resources.Load(particleEffectPath), 
			this.transform.position, 
			Quaternion.Euler(-90f, 0, 0) ) as GameObject;
		// Only the owning client forwards the call, and receivers run Emit with isMine false, so
		// the RPC is not echoed back.
		if(this.photonView.isMine && GameInfo.IsMulti()) {
			this.photonView.RPC ("Emit", PhotonTargets.Others);
		}
	}

	private void PlaySound() {
		JallaTec.Factory.NewWithHighestPriority(explosionSound, this.transform.position, null)
						.SetAudioBus(AudioBusManager.GetLevelSFXBus())
						.InstantiateAndPlay(null);

		if(PlayerInExplosionRadius()) {
			GameModeAudioController.ActivateGrenadeExplosionBusConfiguration();
		}
		// Noise goes to the AI only in single player or when this client plays the Agent role.
		if(GameInfo.gameMode == GameMode.Single || GameInfo.gameRole == GameRole.Agent) {
			this.aiCoordinator.ReportNoise(this.transform.position, GameInfoHelper.GetMyAgent(), this.noiseRange, NoiseType.Alarming);
		}
	}

	public IEnumerator PlaySoundAndParticles() {
		yield return new WaitForSeconds(this.startAfterSec);
		this.Emit();
		this.PlaySound();
		EmitLight();

		this.GetComponent<Rigidbody>().isKinematic = true;
	}

	public IEnumerator Explode() {
		yield return new WaitForSeconds(this.startAfterSec);
		this.Emit();
		this.PlaySound();
		EmitLight();

		Destroy (this.renderers);

		yield return new WaitForSeconds( this.maxDuration + 0.2f );

		// Only the owner calls PhotonNetwork.Destroy, which removes the object on every client.
		if(photonView.isMine) {
			PhotonNetwork.Destroy(this.gameObject);
		}
	}

	private void EmitLight() {
		Light explosionBlast = GetComponentInChildren<Light>();
		if( explosionBlast != null ) {		
			explosionBlast.enabled = true;
			// onupdate names changeLightIntensity by string, so renaming that method breaks the
			// fade without a compile error. The light object itself is destroyed after 1.5 s.
			Hashtable parameters = iTween.Hash( "from", 1.0f, "to", 0.0f, "time", 
			                                   explosionLightTime, "onupdate", "changeLightIntensity" );
			iTween.ValueTo (this.gameObject, parameters);
			Destroy( explosionBlast.gameObject, 1.5f );
		}
	}
	
	private void changeLightIntensity( float value ) {
		Light explosionBlast = GetComponentInChildren<Light>();
		explosionBlast.intensity = value;
	}

	IEnumerator DoCameraEffect() {
		yield return new WaitForSeconds(this.startAfterSec);
		if(PlayerInExplosionRadius()) {
			// Enabling a disabled component runs its OnEnable, which restarts the blind from full
			// intensity.
			GameInfoHelper.GetAgentCamera().GetComponent<GrenadeCameraEffect>().enabled = true;
		}
		yield return null;
	}

	public void GrenadeCameraEffect() {
		StartCoroutine(DoCameraEffect());
	}

	private bool PlayerInExplosionRadius() {
		Vector3 playerPos = GameInfoHelper.GetMyAvatar().transform.position;
		Vector3 explosionOrigin = this.transform.position;
		float distFromExplosionCenter = Vector3.Distance(playerPos, explosionOrigin);
		// Only half of explosionRadius counts here, with a strict comparison: with a radius of 10
		// the player must be under 5 units away.
		if(distFromExplosionCenter < explosionRadius * 0.5f) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Returns true when something blocks the line from grenade to enemy. Hits on the HitBox and AI
	/// layers are ignored. Any other hit blocks unless it carries ObjectProperties with penetrable
	/// set, so objects without that component always block. Red debug lines mark a blocker and
	/// green a clear path, each shown for 5 seconds.
	/// </summary>
	public bool CheckForObstacles(Transform enemy, Transform grenade) {
		Vector3 dir = (enemy.position - grenade.position).normalized;
		RaycastHit[] hits = Physics.RaycastAll(grenade.position, dir, (enemy.position - grenade.position).magnitude);
		foreach(RaycastHit hit in hits) {
			if(hit.transform.gameObject.layer != LayerMask.NameToLayer("HitBox") && hit.transform.gameObject.layer != LayerMask.NameToLayer("AI")) {
				ObjectProperties prop = hit.transform.gameObject.GetComponent<ObjectProperties>();
				if(prop != null) {
					if(!prop.penetrable) {
						Debug.DrawLine(hit.point, grenade.position, Color.red, 5);
						return true; // objects in between
					}
				} else {
						Debug.DrawLine(hit.point, grenade.position, Color.red, 5);
						return true; // object without penetrable tag in between
				}
			}
		}
		Debug.DrawLine(enemy.position, grenade.position, Color.green, 5);
		return false;
	}

	public void CheckForNearbyEnemies(PlayerGrenade playerGrenade) {
		switch(playerGrenade.gadgetType) {
		case GadgetType.GrenadeKnockoutGas:
		case GadgetType.GrenadeNerveGas:
			// Coroutines are started by name, which lets them be stopped by name. Gas grenades
			// take the repeated area path; every other type gets a single overlap check.
			StartCoroutine("AffectEnemiesWithGas", playerGrenade);
			break;
		default:
			StartCoroutine("WaitAndCheckForNearbyEnemies", playerGrenade);
			break;
		}

	}

	private IEnumerator AffectEnemiesWithGas(PlayerGrenade grenade) {
		yield return new WaitForSeconds(this.startAfterSec);
		if(grenade == null) {
			Debug.LogError("grenade is null");
		}
		int counter = 0;
		// Three passes run one second apart, at startAfterSec, +1 s and +2 s, so an AI that stays
		// in range receives GadgetEffect up to three times.
		while(counter < 3) {
			foreach(GameObject ai in AICoordinator.instance.GetAIInArea(this.transform.position, explosionRadius)) {
				// Skips AI more than one unit below the grenade; AI above it at any height are
				// still affected.
				if(ai.transform.position.y - this.transform.position.y < -1) {
					Debug.Log ((ai.transform.gameObject.name + " did not get affected by gas grenade as it is one meter below of it"));
					continue;
				}
				AIKnowledge ai_knowledge = ai.GetComponent<AIKnowledge>();
				if(ai_knowledge.aiType == AIType.Civilian && ai_knowledge.civType == AICivilianType.Friendly) {
					Debug.Log(ai.name + " is a friendly civilian and therefore does not get affected by grenades");
					continue;
				}
				grenade.GadgetEffect(ai);
			}
			yield return new WaitForSeconds(1f);
			counter++;
		}
	}

	private IEnumerator WaitAndCheckForNearbyEnemies(PlayerGrenade grenade) {
		Debug.Log ("WaitAndCheckForNearbyEnemies()");
		yield return new WaitForSeconds(this.startAfterSec);
		if(grenade == null) {
			Debug.LogError("grenade is null");
			yield return null;
		}
		// GadgetEffect runs once per collider whose root is tagged AI, so an AI with several
		// colliders in the sphere is passed several times.
		Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, this.explosionRadius);
		for(int i = 0; i < hitColliders.Length; i++) {
			if(hitColliders[i].transform.root.CompareTag("AI")) {
				grenade.GadgetEffect(hitColliders[i].transform.root.gameObject);
				Debug.Log ("Hit on " + hitColliders[i].transform.root.gameObject);
			}
		} 
		yield return null;
	}

	private bool IsGasGrenade(GadgetType type) {
		return (type == GadgetType.GrenadeKnockoutGas || type == GadgetType.GrenadeNerveGas);
	}

	public void DestroyBreakableObjects(bool glassOnly = false) {
		StartCoroutine(WaitAndDestroyBreakableObjects(glassOnly));
	}

	private IEnumerator WaitAndDestroyBreakableObjects(bool glassOnly) {
		yield return new WaitForSeconds(this.startAfterSec);
		Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, this.explosionRadius);
		for(int i = 0; i < hitColliders.Length; i++) {
			DestroyableIObject destroyable = hitColliders[i].GetComponent<DestroyableIObject>();
			if(destroyable != null) {
				// glassOnly limits DestroyableIObject hits to Glass material. Colliders without
				// that component fall back to BreakableGlassIObject, which breaks whether or not
				// glassOnly is set.
				if(glassOnly) {
					ObjectProperties materialProperties = hitColliders[i].GetComponent<ObjectProperties>();
					if(materialProperties != null && materialProperties.materialType == ObjectProperties.MaterialTypes.Glass) {
						destroyable.HasBeenShot();
					}
				} else {
					destroyable.HasBeenShot();
				}
			} else {
				BreakableGlassIObject glass = hitColliders[i].GetComponent<BreakableGlassIObject>();
				if(glass != null) {
					glass.HasBeenShot();
				}
			}
			MiscUtils.RegisterWhileLoop(this);
		}
		yield return null;
	}

	void OnDrawGizmos() {
		if(showExplosionRadius) {
		}
	}
}
