using UnityEngine;

/// <summary>
/// This is the class that is reponsible for saving and loading the player data to the MissionSaveData file
/// </summary>
public class PlayerSaveLoadData : MonoBehaviour, ISaveMissionData
{
    private PlayerHealth playerHealth;
    private AgentLocomotionController agentLocomotionController;

    void Awake()
    {
        playerHealth = this.GetComponent<PlayerHealth>();
        agentLocomotionController = this.GetComponent<AgentLocomotionController>();
    }

    /// <summary>
    /// Saves the data about the player in the dataObject given
    /// </summary>
    /// <param name="data"></param>
    public void SaveData(ref MissionSaveData data)
    {
        data.playerHealth = playerHealth.health;

        Vector3 playerPos = this.transform.position;
        data.playerPos = SaveSerialization.EncodeVec3(playerPos);

        Quaternion playerRot = this.transform.rotation;
        data.playerRot = SaveSerialization.EncodeQuaternion(playerRot);

        data.agentOutfit = this.GetComponent<AgentInit>().outfitType.ToString();

        data.isCrouching = agentLocomotionController.isCrouching.ToString();
    }

    /// <summary>
    /// Loads the data about the player in to the player prefab
    /// </summary>
    /// <param name="data"></param>
    public void LoadData(MissionSaveData data)
    {
        // Health is applied and sent on to the MC even during a level transition.
        playerHealth.SethHealthAndReplicateToMC(data.playerHealth);

        // If you are coming from a level it will be loaded on the transition so this isn't needed
        if (MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition)
        {
            this.transform.position = SaveSerialization.DecodeVec3(data.playerPos);
            this.transform.rotation = SaveSerialization.DecodeQuaternion(data.playerRot);
            // The camera yaw is set from the restored rotation so the view faces where the player
            // faces.
            AgentCameraController.instance.OverrideCameraXRotation(this.transform.eulerAngles.y);
        }
        // Saves from before game version 42 have no crouch value, so the default crouch state is
        // kept.
        if ((int)GameVersionUtil.StringToGV(data.gameVersion) >= 42)
        {
                agentLocomotionController.isCrouching = bool.Parse(data.isCrouching);
        }
    }
}
