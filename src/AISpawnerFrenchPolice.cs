using UnityEngine;

public class AISpawnerFrenchPolice : AISpawnerEnemy
{
    [Space(20)]
    [Tooltip("The overall setting used to determine what clothes is viable for randomisation")]
    public RandomSetting randomSetting;
    [Tooltip("Does the character have body armor or not")]
    public Armor armor;
    [Tooltip("Phenotype is overridden if the Armor is set to Body Armor")]
    public Phenotype phenotype;
    
    [Space(20)] public Mustache mustache;
    public Cap cap;
    public LowerBody lowerBody;
    public Hair hair;
    public Skin skin;

    protected override void ConstructAIData()
    {
        // fix to allow civil french police to wear the law enforcer hat
        // fix is only necessary because the cap enum is shared between the french and danish police
        // we considered splitting the enums into seperate enums instead but this would require structural and breaking changes to the serialization database
        if (cap == Cap.Cap2)
        {
            cap = Cap.Cap1;
        }

        // The upper body is always Jacket, whatever the spawner's settings.
        aiData = new FrenchPoliceAIData(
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
            UpperBody.Jacket,
            hair,
            skin);
    }
}
