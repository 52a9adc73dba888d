/*
 * Makes a trigger volume into a save point. When the player enters it as an Agent and it is not
 * already the latest checkpoint, it can disable itself and disables its listed predecessors. It
 * then registers with CheckPointManager and saves mission data at its own pose. Its disabled flag
 * is written and restored through the save interface, so disabled checkpoints stay off after
 * loading.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class CheckPoint : MonoBehaviour, ISaveGenericGuidBased
{
    /// <summary>
    /// The member names are used through ToString() as keys in the save data.
    /// </summary>
    public enum SavedCheckpointDict
    {
        guid,
        hasBeenDisabled
    }

    [SerializeField,HideInInspector,Obsolete("Used in the old GUID system, only kept here for potential backward compatibility if such reason arises")]
    private string guid;
    public bool disableOnSave;
    private bool hasBeenDisabled;

    public CheckPoint[] previousCheckPoints;

    public Color checkpointColor = new Color(Color.yellow.r,Color.yellow.g,Color.yellow.b,0.3f);
    private void OnTriggerEnter(Collider col)
    {
        // The latestCheckPoint test keeps a second entry into the current checkpoint from saving
        // again.
        if (col.transform.tag == "Player" && GameInfo.gameRole == GameRole.Agent && CheckPointManager.instance.latestCheckPoint != this)
        {

            if (disableOnSave)
            {
                Disable();
            }
            
            foreach (var previousCheckPoint in previousCheckPoints)
            {
                previousCheckPoint.Disable();
            }

            // This runs after the disabling, and SetLastCheckPoint also turns off the collider of
            // the previous latest checkpoint.
            CheckPointManager.instance.SetLastCheckPoint(this);
            SaveManager.instance.SaveMissionData(transform.position, transform.rotation);
        }
    }

    public void Disable()
    {
        hasBeenDisabled = true;
        gameObject.SetActive(false);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = checkpointColor;
        Gizmos.DrawCube(transform.position, collider.bounds.size);
    }

    public StringBuilder GetSaveData()
    {
        StringBuilder builder = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref builder, SavedCheckpointDict.hasBeenDisabled.ToString(), hasBeenDisabled);
        return builder;
    }

    public void LoadData(SaveDictionary saveDictionary, GameVersion version)
    {
        // bool.Parse throws if the stored text is not "True" or "False" in any letter case.
        hasBeenDisabled = bool.Parse(saveDictionary[SavedCheckpointDict.hasBeenDisabled.ToString()]);
        if (hasBeenDisabled)
        {
            Disable();
        }
    }
}
