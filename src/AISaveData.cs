using System.Text;
using UnityEngine;

/// <summary>
/// Used to save the current data about the AI that is attached to this game object
/// </summary>
public class AISaveData : MonoBehaviour
{
    /// <summary>
    /// The enum names are used as keys in the saved string, so renaming one breaks older saves.
    /// </summary>
    public enum SavedAIData
    {
        position,
        rotation
    }

    /// <summary>
    /// Saves the data to the given MissionSaveData data object as a string
    /// </summary>
    /// <param name="dataObject">Reference to the MissionSaveData object where it saves the data</param>
    public void SaveData(ref MissionSaveData dataObject)
    {
        // This saves the transform and then each AI component in a fixed order. Health, knowledge,
        // sensors, waypoint and locomotion are required; the weapon and heat-map components are
        // optional.
        StringBuilder saveData = SaveSerialization.GetNewSerializer();
        SaveSerialization.AppendVec3(ref saveData, SavedAIData.position.ToString(), transform.position);
        SaveSerialization.AppendQuaternion(ref saveData, SavedAIData.rotation.ToString(), transform.rotation);
        SaveManager.instance.SaveEnemyInformation(ref dataObject, saveData.ToString());
        this.GetComponent<AIHealth>().SaveData(ref dataObject);
        this.GetComponent<AIKnowledge>().SaveData(ref dataObject);
        this.GetComponent<AISensors>().SaveData(ref dataObject);
        this.GetComponent<WaypointController>().SaveData(ref dataObject);
        this.GetComponent<AILocomotionController>().SaveData(ref dataObject);
        AIWeaponController weapConComponent = this.GetComponent<AIWeaponController>();
        if (weapConComponent != null)
        {
            (weapConComponent as AIWeaponController).SaveData(ref dataObject);
        }
        PersonalHeatMapController personalHeatMapController = this.GetComponent<PersonalHeatMapController>();
        if (personalHeatMapController != null)
        {
            (personalHeatMapController as PersonalHeatMapController).SaveData(ref dataObject);
        }
    }

    /// <summary>
    /// Loads the data to the AI components in the prefab that has been instantiated
    /// </summary>
    /// <param name="data"></param>
    public void LoadData(params object[] data)
    {
        // Every component reads from the same data array. data[0] holds this object's transform
        // entry.
        SaveDictionary saveDictionary = SaveSerialization.DecodeSaveData(data[0]);
        transform.position = SaveSerialization.ParseVec3(saveDictionary, SavedAIData.position.ToString());
        transform.rotation = SaveSerialization.ParseQuaternion(saveDictionary, SavedAIData.rotation.ToString());
        this.GetComponent<AIHealth>().LoadData(data);
        this.GetComponent<AIKnowledge>().LoadData(data);
        this.GetComponent<AISensors>().LoadData(data);
        this.GetComponent<WaypointController>().LoadData(data);
        this.GetComponent<AILocomotionController>().LoadData(data);
        AIWeaponController weapConComponent = this.GetComponent<AIWeaponController>();
        if (weapConComponent != null)
        {
            this.GetComponent<AIWeaponController>().LoadData(data);
        }
        PersonalHeatMapController personalHeatMapController = this.GetComponent<PersonalHeatMapController>();
        if (personalHeatMapController != null)
        {
            this.GetComponent<PersonalHeatMapController>().LoadData(data);
        }
    }
}
