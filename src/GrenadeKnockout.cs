/*
 * Knockout gas grenade, and the base for GrenadeNerveGas, which is why its fields are protected.
 * The constructor reads the radius and stun range from the scene's gadget stats. It also loads the
 * flashbang prefab, which ActivateAction only tests for null. On the agent, activation hands the
 * grenade to CheckForNearbyEnemies, but unlike the other grenades it does not destroy breakable
 * objects.
 */
using UnityEngine;

public class GrenadeKnockout : PlayerGrenade
{
	protected GameObject flashbangPrefab;
	protected GameObject flashbangGO;
	protected int stunnedDurationMin;
	protected int stunnedDurationMax;
	protected int radius;
	protected int noise;
	protected GrenadeExplosion grenadeExplosion;

	public GrenadeKnockout()
	{
		gadgetType = GadgetType.GrenadeKnockoutGas;
		flashbangPrefab = Resources.Load("Items/Gadgets/GrenadeFlashbang") as GameObject;
		GadgetInfo gadgetInfo = GameObject.FindGameObjectWithTag ("ItemsInfo").GetComponent<GadgetsInfo> ().GetGadgetStats (gadgetType);
		radius = gadgetInfo.radius;
		stunnedDurationMin = gadgetInfo.durationMin;
		stunnedDurationMax = gadgetInfo.durationMax;
		// Noise is fixed at 0 instead of being read from the stats, so the explosion's NoiseRange
		// is 0.
		noise = 0;
	}
	
	public override void ActivateAction(GameObject gadget)
	{
		base.ActivateAction(gadget);
		
		if (flashbangPrefab != null) {
			ParticleEffect(gadget);			
			grenadeExplosion = gadget.GetComponent<GrenadeExplosion> ();
			grenadeExplosion.ExplosionRadius = radius;
			grenadeExplosion.NoiseRange = noise;

			if (GameInfo.gameRole == GameRole.Agent) {
				grenadeExplosion.CheckForNearbyEnemies (this);
			}
		} else {
			Debug.LogError ("Flashbang null ");
		}
	}
	
	/// <summary>
	/// The constructor copies the durations from the gadget stats, and the stun lasts a
	/// random time between them.
	/// </summary>
	public override void GadgetEffect(GameObject enemy)
	{
		float stunnedDuration = Random.Range ((float)stunnedDurationMin, (float)stunnedDurationMax);
		enemy.GetComponent<AIHealth>().NonLethalGassed(stunnedDuration);
	}

	/// <summary>
	/// Replaces PlayerGrenade's Explode with the PlaySoundAndParticles coroutine. The coroutine is
	/// started on the GrenadeExplosion component, so it runs only while that component's object
	/// stays active.
	/// </summary>
	protected override void ParticleEffect(GameObject gadgetInstance)
	{
		GrenadeExplosion ge = gadgetInstance.GetComponent<GrenadeExplosion>();
		ge.StartCoroutine (ge.PlaySoundAndParticles ());
	}
}
