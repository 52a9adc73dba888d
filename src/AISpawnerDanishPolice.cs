/*
 * Inspector configuration for a Danish police enemy. When the spawn flow calls ConstructAIData, it
 * packs the transform, the inherited spawner and enemy settings, and its own armor and clothing
 * choices into a DanishPoliceAIData.
 */
using UnityEngine;

// Prefix removed because AISpawner was causing bugs everywhere!
public class AISpawnerDanishPolice : AISpawnerEnemy
{
    [Space(20)][Tooltip("The overall setting used to determine what clothes is viable for randomisation")] public RandomSetting randomSetting;

    [Tooltip("Does the character have body armor or not")] public Armor armor;
    [Tooltip("Phenotype is overridden if the Armor is set to Body Armor")] public Phenotype phenotype;

    [Space(20)] public Mustache mustache;
    public Cap cap;
    public LowerBody lowerBody;
    public UpperBody upperBody;
    public Hair hair;
    public Skin skin;

    protected override void ConstructAIData()
    {
        // Only the generic name gets a voice-set letter. The shared static counter cycles over
        // three sets, so 65 + counter % 3 gives A, B or C. bindName is rewritten in place, for
        // example to PoliceDanishB, so on a later call the equality check fails and no second
        // letter is appended.
        if (bindName == "PoliceDanish")
        {
            bindName += VoiceSetSuffix(3);
        }

        aiData = new DanishPoliceAIData(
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
            randomSetting,
            phenotype,
            armor,
            mustache,
            cap,
            lowerBody,
            upperBody,
            hair,
            skin);
    }
}
