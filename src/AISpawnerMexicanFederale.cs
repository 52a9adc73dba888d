/*
 * Configures a Mexican federale enemy spawner. Inspector fields choose armor, a randomisation
 * setting, phenotype and individual clothing and grooming pieces. ConstructAIData packs these,
 * together with the inherited patrol and weapon settings, into a MexicanFederaleAIData stored in
 * aiData.
 */
using UnityEngine;

public class AISpawnerMexicanFederale : AISpawnerEnemy
{

	[Space(20)]
	[Tooltip("Does the character have body armor or not")]
	public Armor armor;


	[Tooltip("The overall setting used to determine what clothes is viable for randomisation")]
	public RandomSetting randomSetting;

	[Tooltip("Phenotype is overridden if the Armor is set to Body Armor")]
	public Phenotype phenotype;

	[Space(20)]
	public Mustache mustache;
	public Cap cap;
	public LowerBody lowerBody;
	public UpperBody upperBody;
	public FederaleHair hair;
	public FederaleSkin skin;

	public static int voiceSetCounter = 0;

	protected override void ConstructAIData()
	{
		// Only the default bind name gets the VoiceSetSuffix(2) result appended, so a custom bind
		// name set in the inspector is passed on unchanged.
		if (bindName == "PoliceMexican")
		{
			bindName += VoiceSetSuffix(2);
		}

		aiData = new MexicanFederaleAIData(transform.position,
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
