/*
 * Brings agent characters into the scene over Photon and switches cameras to match. The owning
 * client calls InitAgent, which freezes the character's rigidbodies, runs its Init methods,
 * activates the agent camera, and turns off the mission controller camera. That camera switch also
 * refreshes the level's camera effects through InfoLevel.Init, after which InitAgent sets up radar
 * and inventory and asks all clients to register the object with Auditor. On the hacker's side,
 * Start gives a remote agent the same freeze and camera refresh, without the agent camera.
 */
using UnityEngine;

#pragma warning disable 0618
public class AgentInit : Photon.MonoBehaviour
{

	#region InitAgents
	/// <summary>
	/// Read only by IsLowProfile here.
	/// </summary>
	public AgentEnum outfitType;

	// Initializes remote agents when playing as the hacker in a multiplayer game
	void Start ()
	{
        if (GameInfo.gameRole == GameRole.MC && !photonView.isMine && GameInfo.IsMulti())
        {
            InitAgentInHacker();
        }
	}
	/// <summary>
	/// Virtual function that is overridden by derived agent classes such as AlnevanInit.
	/// </summary>
    public virtual void InitAgent(string weaponType, bool silencer)
	{
        // Only the owning client runs this setup; other clients get just the buffered Auditor RPC,
        // and a hacker also runs the path in Start.
        if (photonView.isMine)
        {
            CallAgentInitsAndSetCamera();
            AgentRadarManager.instance.Init();
            GetComponent<Inventory>().AssignWeaponAndInventory(weaponType, silencer, false);

            // AllBuffered also delivers the call to players who join later, so every client
            // registers this object with Auditor once it exists there.
            photonView.RPC("InitAgentAuditor", PhotonTargets.AllBuffered, new object[] { });
        }
	}
	
	[RPC]
	protected void InitAgentAuditor()
	{
		Auditor.SetupWithObject(gameObject);
	}

    #region Only Init when in hacker mode
    void InitAgentInHacker()
    {
        Rigidbody[] rigbodies = this.GetComponentsInChildren<Rigidbody>();

        for (int i = 0; i < rigbodies.Length; i++)
        {
            rigbodies[i].isKinematic = true;
            rigbodies[i].detectCollisions = false;
        }

        // The hacker's own camera stays on unless the game is in Alnevan mode.
        SetMissionControllerCamActive(!GameInfo.IsAlnevan);

        GameObject.FindGameObjectWithTag("GameConnectionManager").GetComponent<MissionFlowManager>().SpawnAfterPlayerInGame();
        ConversationBindNames.RegisterBindName(tag, transform);
    }
    #endregion
	void CallAgentInitsAndSetCamera()
	{
		// Child rigidbodies go kinematic with collisions off, so physics neither moves them nor
		// collides with them.
		Rigidbody[] rigbodies = this.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody body in rigbodies)
        {
            body.isKinematic = true;
            body.detectCollisions = false;
            continue;
        }

		MiscUtils.CallInits(gameObject);
		CameraInitFunctions();
		SetMissionControllerCamActive(false);

        GameObject.FindGameObjectWithTag ("GameConnectionManager").GetComponent<MissionFlowManager> ().SpawnAfterPlayerInGame ();

    }

	public static void CameraInitFunctions()
	{
		GameObject agentCam = AgentCameraController.instance.gameObject;
		agentCam.SetActive(true);

		InitializeAgentCameraComponents ();
	}

	public static void InitializeAgentCameraComponents()
	{
		GameObject agentCam = AgentCameraController.instance.gameObject;
		agentCam.GetComponent<AgentCameraController>().Init();
	}

	protected void SetMissionControllerCamActive(bool isActive)
	{
		ActivateDeactivateMissionControllerCamera(isActive);
        // InfoLevel.Init runs on every camera switch and re-copies the level's effects for the
        // current role.
        GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<InfoLevel>().Init();
	}

	protected static void ActivateDeactivateMissionControllerCamera(bool isActive)
	{
		GameObject missionControllerCamera = GameObject.FindGameObjectWithTag("MissionControllerCamera");
		// A scene without the tagged camera is skipped quietly; only the Camera component is
		// toggled, not its GameObject.
		if (missionControllerCamera != null)
		{
			missionControllerCamera.gameObject.GetComponent<Camera>().enabled = isActive;
		}
	}

    #region RPC functions for all agents
	[RPC]
	public void SpawnSetupRPC()
	{
		GetComponent<Joints>().ReferenceJoints();
		HitBoxCreator.GenerateHitBoxesForRig(gameObject.transform, false);
	}
	#endregion

	public bool IsLowProfile()
	{
		// True only for the listed Katya outfits; every other outfit counts as not low profile.
		if( outfitType == AgentEnum.KatyaLowProfileWarm ||
			outfitType == AgentEnum.KatyaHeadquarters ||
			outfitType == AgentEnum.KatyaHeadquartersBuzzcut ||
			outfitType == AgentEnum.KatyaLowProfileWarmBuzzcut ||
			outfitType == AgentEnum.KatyaParty ||
			outfitType == AgentEnum.KatyaHeadquarters )
		{
			return true;
		}

		return false;
	}
	#endregion
}
#pragma warning restore 0618
