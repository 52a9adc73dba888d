/*
 * Spawner for Tantalus enemies that adds night vision and helmet strap choices to the inherited
 * settings; the bind name is passed through with no suffix.
 */
using UnityEngine;

public class AISpawnerTantalus : AISpawnerEnemy
{
    [Space(20)]

    public Nightvision nightVision;
    public HelmetStrap helmetStrap;


	protected override void ConstructAIData()
	{
		aiData = new TantalusAIData(transform.position,
			transform.rotation,
			firstWaypoint,
			waitingForConversation,
			bindName,
			DisableIdleBarks,
			takedownable,
			initialWeapon,
			weaponSilenced,
			dropWeaponWhenDead,
			agitatedPatrol,
			ignoreCuriousInvestigations,
			hasMarker,
			nightVision,
			helmetStrap);

	}
}
