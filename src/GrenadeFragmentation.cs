/*
 * Fragmentation grenade. The constructor reads its radius and noise from the scene's gadget stats.
 * Activation plays the explosion and configures the GrenadeExplosion, and on the agent it hands
 * itself to CheckForNearbyEnemies. GadgetEffect then checks the enemy's line to the blast and
 * applies damage scaled by distance.
 */
using UnityEngine;

public class GrenadeFragmentation : PlayerGrenade
{
	/// <summary>
	/// Stored by ActivateAction and read by GadgetEffect, so GadgetEffect only works after
	/// activation has set it.
	/// </summary>
	GrenadeExplosion grenadeExplosion;
	GameObject fragmentationPrefab;
	int radius;
	int noise;

	public GrenadeFragmentation()
	{
		gadgetType = GadgetType.GrenadeFragmentation;
		fragmentationPrefab = Resources.Load(PlayerGadget.GetPrefabString (gadgetType)) as GameObject;
		GadgetInfo gadgetInfo = GameObject.FindGameObjectWithTag ("ItemsInfo").GetComponent<GadgetsInfo> ().GetGadgetStats (gadgetType);
		radius = gadgetInfo.radius;
		noise = gadgetInfo.noise;
	}

	public override void ActivateAction(GameObject gadget)
	{
		base.ActivateAction(gadget);
		ParticleEffect (gadget);

		grenadeExplosion = gadget.GetComponent<GrenadeExplosion> ();
		grenadeExplosion.ExplosionRadius = radius;
		grenadeExplosion.NoiseRange = noise;

		if (GameInfo.gameRole == GameRole.Agent) {
			grenadeExplosion.CheckForNearbyEnemies(this);
			grenadeExplosion.DestroyBreakableObjects(false);
		}
	}

	
	public override void GadgetEffect(GameObject enemy)
	{
		Transform enemyTorso = MiscUtils.SearchHierachyForTag (enemy.transform, "Torso");
		// Checks the head, hip, right foot and left foot in turn. Each next check runs only while
		// the previous one returned true, so the enemy is damaged if any single check returns
		// false.
		bool obstacle = grenadeExplosion.CheckForObstacles (enemy.GetComponent<Joints>().head, grenadeExplosion.gameObject.transform); 
		if (obstacle) {
			obstacle = grenadeExplosion.CheckForObstacles (enemy.GetComponent<Joints>().hip, grenadeExplosion.gameObject.transform);
		}
		if (obstacle) {
			obstacle = grenadeExplosion.CheckForObstacles (enemy.GetComponent<Joints>().rightFoot, grenadeExplosion.gameObject.transform);
		}
		if (obstacle) {
			obstacle = grenadeExplosion.CheckForObstacles (enemy.GetComponent<Joints>().leftFoot, grenadeExplosion.gameObject.transform);
		}

		Debug.Log ("GadgetEffect() " + enemy + (obstacle ? " has obstacle" : string.Empty));

		// The factor is the torso's distance divided by the radius; 2 units away with a radius of
		// 8 gives 0.25.
		float factor = Vector3.Distance (enemyTorso.position, grenadeExplosion.gameObject.transform.position) / radius;

		// The attack direction points from the grenade to the enemy's torso.
		Vector3 attackDir = (enemyTorso.position - grenadeExplosion.gameObject.transform.position).normalized;

		if (!obstacle) {
			enemy.GetComponent<AIHealth> ().GrenadeDamage (gadgetType, attackDir, factor, enemyTorso, enemyTorso.position);
		}
	}
}
