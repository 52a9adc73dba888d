using UnityEngine;

/// <summary>
/// The live state of one character (the agent or an AI), refreshed every frame. An AI that sees
/// the character copies it into its CharacterMemory (AISensors.ProcessCharacterMemory).
/// </summary>
public class CharacterDataController : MonoBehaviour
{
	[HideInInspector] public Vector3 lastKnownPosition;
	[HideInInspector] public Vector3 velocity;
	[HideInInspector] public float timeLastSeen;
	[HideInInspector] public Faction faction;
	[HideInInspector] public bool isArmed;
	[HideInInspector] public bool isAiming;
	[HideInInspector] public bool isInCombat;
	[HideInInspector] public bool isConscious = true;
	[HideInInspector] public bool trespassing;
	[HideInInspector] public bool lockpicking;

	private HealthBase health;
	private AIKnowledge knowledge;
	private AIWeaponController aiWeaponController;
	private AILocomotionController aiLocomotionController;
	private AgentWeaponController agentWeaponController;

	void Awake()
	{
		health = GetComponent<HealthBase>();
		knowledge = GetComponent<AIKnowledge>();
		aiWeaponController = GetComponent<AIWeaponController>();
		aiLocomotionController = GetComponent<AILocomotionController>();
		agentWeaponController = GetComponent<AgentWeaponController>();

		lastKnownPosition = transform.position;
	}

	void Update()
	{
		if (Time.deltaTime > 0f)
			velocity = (transform.position - lastKnownPosition) / Time.deltaTime;
		lastKnownPosition = transform.position;
		timeLastSeen = Time.time;

		if (health != null)
			isConscious = health.IsConscious();

		if (knowledge != null)
		{
			// An AI: its own faction and fight; armed while its gun is drawn.
			faction = knowledge.faction;
			isInCombat = knowledge.IsInCombat();
			isArmed = aiWeaponController != null && aiWeaponController.currentWeapon != null && !aiWeaponController.IsHolstered;
			isAiming = aiLocomotionController != null && aiLocomotionController.isAiming;
		}
		else
		{
			// The agent: trespassing wherever the security zone gives no clearance.
			faction = Faction.Player;
			isArmed = agentWeaponController != null && agentWeaponController.isArmed;
			isAiming = agentWeaponController != null && agentWeaponController.isAiming;
			trespassing = !SecurityZoneManager.PlayerHasClearance();
			lockpicking = LockPickingHUD.instance.IsVisible;
		}
	}
}
