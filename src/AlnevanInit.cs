using UnityEngine;

/// <summary>
/// Alnevan variant that skips the radar, the inventory and the spawn call that the base InitAgent
/// makes, and hides the ammo and equipment HUD.
/// </summary>
public class AlnevanInit : AgentInit 
{
	#region InitAgents
    public override void InitAgent(string weaponType, bool silencer)
	{
        // Only the owning client sets itself up; the auditor RPC is buffered so every client,
        // including later joiners, runs it.
        if (photonView.isMine)
        {
            CallAgentInitsAndSetCamera();
            photonView.RPC("InitAgentAuditor", PhotonTargets.AllBuffered, new object[] { });
        }
	}
	
	void CallAgentInitsAndSetCamera()
	{
		Rigidbody[] rigbodies = this.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody body in rigbodies)
        {
            body.isKinematic = true;
            body.detectCollisions = false;
            continue;
        }

		MiscUtils.CallInits(gameObject);
		AgentInit.CameraInitFunctions();
		SetMissionControllerCamActive(false);
		AgentHUDManager.instance.DisableMagazineHUD();
		AgentHUDManager.instance.DisableEquipmentHotbar();
    }
	#endregion
}
