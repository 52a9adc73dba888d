using UnityEngine;

// Prefix removed because AISpawner was causing bugs everywhere!
public class AISpawnerCivilian : AISpawner
{
    // The prefab used for this civilian (auto-populated by accompanying editor script)
    [Space(20)] public GameObject prefab;
    public AIGender gender;
    public AICivilianType civType;

    // Only used after ConstructAIData has been called once
    protected override void ConstructAIData()
    {
        // prefab must be assigned in the inspector, because its name is read here.
        aiData = new CivilianAIData(
            transform.position,
            transform.rotation,
            firstWaypoint,
            waitingForConversation,
            bindName,
            DisableIdleBarks,
            takedownable,
            prefab.name,
            gender,
            civType,
            hasMarker);
    }
}
