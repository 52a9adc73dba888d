/*
 * Builds PartyGuardAIData from the inherited enemy settings plus the equipment, hair, beard and
 * hair colour chosen in the inspector, and stores it in aiData.
 */
using UnityEngine;

public class AISpawnerPartyGuard : AISpawnerEnemy
{

	[Space(20)]
	public PartyGuardEquipment equipment;

	[Space(20)]
	public PartyGuardHair hair;
	public PartyGuardBeard beard;

	[Tooltip("Hair color is overridden if Party Guard Hair is set to anything other than Full")]
	public PartyGuardHairColor hairColor;

	protected override void ConstructAIData()
	{
		// The suffix is appended only for the default "PartyGuard" bind name; any other name
		// reaches the AI data as written.
		if (bindName == "PartyGuard")
		{
			bindName += VoiceSetSuffix(2);

		}

		aiData = new PartyGuardAIData(transform.position,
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
			equipment,
			hair,
			beard,
			hairColor);
	}
}
