/*
 * Inspector configuration for a French mercenary. ConstructAIData passes the shared enemy settings
 * plus face, hat, a plain on/off glasses flag and haircut to a MercenaryFrenchAIData.
 */
using UnityEngine;

// Prefix removed because AISpawner was causing bugs everywhere!
public class AISpawnerMercenaryFrench : AISpawnerEnemy
{
	[Space(20)] public Face face;
    public Hat hat;
    public bool glasses;
    [Tooltip("Haircut is overridden if Face is set to Balaclava")] public Haircut haircut;
		
	protected override void ConstructAIData()
	{
        // Same A to D voice-set suffix as the other mercenary spawner, drawn from the shared
        // counter.
        if (bindName == "Mercenary")
        {
            bindName += VoiceSetSuffix(4);
        }

        aiData = new MercenaryFrenchAIData(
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
			face,
            hat,
            glasses,
            haircut);
	}
}
