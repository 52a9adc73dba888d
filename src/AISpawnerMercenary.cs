/*
 * Inspector configuration for a mercenary enemy. ConstructAIData hands the transform, the shared
 * spawner and enemy settings, the mercenary type and the appearance choices to a MercenaryAIData
 * unchanged. Per the tooltips, some appearance fields only matter for certain types.
 */
using UnityEngine;

// Prefix removed because AISpawner was causing bugs everywhere!
public class AISpawnerMercenary : AISpawnerEnemy
{
	[Space(20)] public MercenaryType type;
	[Space(20)] public Face face;
	[Tooltip("Hat only applies to Medium mercenaries")] public Hat hat;
	[Tooltip("Medium mercenaries only have shades - if this is set to any kind of goggles, it will result in shades")] public Glasses glasses;
	[Tooltip("Haircut only applies to Medium mercenaries and is overridden if Face is set to Balaclava")] public Haircut haircut;
	[Tooltip("Helmet Strap only applies to Heavy mercenaries")] public HelmetStrap helmetStrap;

	protected override void ConstructAIData()
	{
		// Appends a letter from A to D, taken from the static counter modulo 4. Police spawners
		// advance the same counter, so a mercenary built when the counter is 5 becomes MercenaryB.
		if (bindName == "Mercenary")
		{
			bindName += VoiceSetSuffix(4);
		}

		aiData = new MercenaryAIData(
			transform.position,
			transform.rotation,
			firstWaypoint,
			waitingForConversation,
			bindName,
			DisableIdleBarks, takedownable,
			initialWeapon,
			weaponSilenced,
			dropWeaponWhenDead,
			agitatedPatrol, 
			ignoreCuriousInvestigations,
			hasMarker,
			type,
			face,
			hat,
			glasses,
			haircut,
			helmetStrap);
	}
}
