/*
 * Keeps a static reference to itself and tracks the most recently reached CheckPoint. It turns off
 * the previous one's collider when a new one is set, so only the latest can still be entered. It
 * can also spawn checkpoint prefabs at the player's avatar.
 */
using UnityEngine;

public class CheckPointManager : MonoBehaviour
{
    
    public CheckPoint latestCheckPoint; 

    public GameObject[] Checkpoints
    {
        get { return checkpoints;}
    }
    private GameObject[] checkpoints;


    private void Awake()
    {
        // This is only a snapshot taken at Awake, so checkpoints spawned later are not in the
        // array.
        checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
        // Code that reads instance before this Awake has run sees whatever value was there before.
        instance = this;
    }

    public static CheckPointManager instance;

    public bool HasCheckPoint()
    {
        if (latestCheckPoint != null)
        {
            return true;
        }
        return false;
    }

    public void SetLastCheckPoint(CheckPoint cp)
    {
        if (HasCheckPoint())
        {
            latestCheckPoint.collider.enabled = false;         
        }
        latestCheckPoint = cp;
    }

    public void CreateNewCheckPointAfterObjective(string nameObjective)
    {
        // Loads the prefab from Resources and places it at the avatar's current position and
        // rotation.
        GameObject checkpoint =  
            Instantiate(Resources.Load("Prefabs/Checkpoint", typeof(GameObject)),GameInfoHelper.GetMyAvatar().transform.position, GameInfoHelper.GetMyAvatar().transform.rotation) as GameObject;
        // For example, "Initial" gives the name "CheckpointObjective_Initial".
        checkpoint.name = "CheckpointObjective_" + nameObjective;
        checkpoint.transform.parent = transform;
    }

    /// <summary>
    /// Spawns a new checkpoint as a child of the empty Checkpoints gameobject. It is located at the spawn location of the player.
    /// </summary>
    public void SpawnInitialCheckpoint()
    {
        CreateNewCheckPointAfterObjective("Initial");
    }
}
