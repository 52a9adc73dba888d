/*
 * Flashbang grenade. The constructor loads its prefab and reads radius, blind duration range and
 * noise from the scene's gadget stats. On activation it plays the explosion, runs the camera
 * effect and configures the GrenadeExplosion's radius and noise. On the agent it also hands itself
 * to CheckForNearbyEnemies and destroys breakable objects.
 */
using UnityEngine;

public class GrenadeFlashbang : PlayerGrenade
{
	GameObject flashbangPrefab;
	GameObject flashbangGO;
	int radius;
	int stunnedDurationMin;
	int stunnedDurationMax;
	int noise;

	public GrenadeFlashbang()
	{
		gadgetType = GadgetType.GrenadeFlashbang;
		flashbangPrefab = Resources.Load(PlayerGadget.GetPrefabString (gadgetType)) as GameObject;
		GadgetInfo gadgetInfo = GameObject.FindGameObjectWithTag ("ItemsInfo").GetComponent<GadgetsInfo> ().GetGadgetStats (gadgetType);
		radius = gadgetInfo.radius;
		stunnedDurationMin = gadgetInfo.durationMin;
		stunnedDurationMax = gadgetInfo.durationMax;
		noise = gadgetInfo.noise;

	}

	public override void ActivateAction(GameObject gadget)
	{
		base.ActivateAction(gadget);

		// The whole activation is skipped with an error if the prefab failed to load in the
		// constructor.
		if (flashbangPrefab != null) {
			ParticleEffect (gadget);
			BlindingEffect (gadget);

			GrenadeExplosion ge = gadget.GetComponent<GrenadeExplosion>();
			ge.ExplosionRadius = radius;
			ge.NoiseRange = noise;

			if (GameInfo.gameRole == GameRole.Agent) {
				ge.CheckForNearbyEnemies (this);
				ge.DestroyBreakableObjects(true);

            }
		} else {
			Debug.LogError ("Flashbang null ");
		}
	}

	public override void GadgetEffect(GameObject enemy)
	{
		// The blind time is drawn uniformly between the stat bounds; with a minimum of 2 and a
		// maximum of 5, any value from 2 to 5 is possible.
		float blindedDuration = Random.Range ((float)stunnedDurationMin, (float)stunnedDurationMax);
		enemy.GetComponent<AIHealth> ().Blind (blindedDuration);
	}

	void BlindingEffect(GameObject gadgetInstance)
	{
		GrenadeExplosion grenadeExplosion = gadgetInstance.GetComponent<GrenadeExplosion> ();
		grenadeExplosion.GrenadeCameraEffect ();
	}

}
