using UnityEngine;

// Prefix removed because AISpawner was causing bugs everywhere!
public abstract class AISpawner : SpawnerBase
{
    [Space(20)] [Tooltip("The name used by the conversation system to find the character's dialogue")] public string bindName;
    [Tooltip("Disable Idle Barks for this AI")] public bool DisableIdleBarks = false;
    [Tooltip("How close the player has to be to trigger any proximity-triggered conversation")] protected float convTriggerRadius = 4f;
    [Tooltip("The first waypoint the character will go to after it spawns")] public GameObject firstWaypoint;
    
    public bool takedownable = true;
    public bool waitingForConversation { get { return initialBehaviour == InitialBehaviour.Wait; } } // For the passive behaviours
    //Marker stuff
    public bool hasMarker = true;
    //End of marker stuff
    public InitialBehaviour initialBehaviour;

    protected AIData aiData;
    private InfoLevel infoLevel;

    protected virtual void Awake()
    {
        // The first child is hidden at runtime, so the hierarchy must always have at least one
        // child.
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public override GameObject Spawn()
    {
        // We delay this so the derived classes can set the variables in the inspector right
        ConstructAIData();

        return aiData.Spawn();
    }

    /// <summary>
    /// Cleans up/finishes stuff in the aiData, then discards it so it can't be used to cause havoc
    /// </summary>
    public override void Init()
    {
        // Init must come after Spawn, because the data is released and Init cannot run twice
        // without another Spawn.
        aiData.Init();
        aiData = null;
    }

    /// <summary>
    /// Constructs AIData object from the info set in this script
    /// </summary>
    protected abstract void ConstructAIData();

    /// <summary>
    /// Draws a line to the first waypoint in edit mode only, and only when InfoLevel has gizmos
    /// enabled.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (Application.isPlaying) return;
        if (firstWaypoint == null) return;
        if (infoLevel == null)
        {
            GameObject infoLevelObject = GameObject.FindGameObjectWithTag("InfoLevel");
            if (infoLevelObject != null) infoLevel = infoLevelObject.GetComponent<InfoLevel>();
        }
        if (infoLevel == null) return;
        if (!infoLevel.showGizmos) return;
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position + (Vector3.up * 0.5f), firstWaypoint.transform.position + (Vector3.up * 0.5f));
    }
}
