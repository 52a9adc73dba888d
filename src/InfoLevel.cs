/*
 * Holds per-level settings and runs the level's clock from one scene object, which other code
 * reaches through the static instance set in Awake. AgentInit calls Init whenever the mission
 * controller camera is toggled. Depending on role, Init copies the level object's color,
 * tone-mapping, fog and depth-of-field effects onto the agent camera, or only the fog onto the
 * mission controller camera; it then fills location, date and a time string from the mission
 * selection CSV. Update counts gameplay time, FixedUpdate advances the in-world clock and date,
 * and SaveData and LoadData carry both across saves. Admin state and mission type travel over
 * Photon RPCs so that clients agree.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

#pragma warning disable 0618
[RequireComponent(typeof(PhotonView))]
public class InfoLevel : Photon.MonoBehaviour 
{
	public enum DialogueName
	{
		HQMission01,
		HQMission02,
		HQMission03,
		HQMission04,
		HQMission05,
		HQMission06,
		HQMission07,
		HQMission08,
		HQMission09,
		HQMission10,
		Mission00,
		Mission01,
		Mission02,
		Mission03,
		Mission04,
		Mission05,
		Mission06,
		Mission07,
		Mission08,
		Mission09,
		Mission10,
		ChallengeMap
	}

	/// <summary>
	/// Set locally by SetMissionType and, on coop clients other than the master, by the
	/// SetMissionTypeMC RPC.
	/// </summary>
	public Objective.MissionType missionType;
	
	[Tooltip("Name of the folder that contains the dialogues for this level")]
	public DialogueName dialogueFolder;

	
	// Level Information
	public string missionLocation;
	/// <summary>
	/// Overwritten by Init from the CSV record and by LoadData, and advanced one day at a time by
	/// IncrementDate.
	/// </summary>
	public string missionDate;
	[Tooltip("Time of mission start given in hours, minutes, and seconds")]
	public Vector3 missionTime;
	/// <summary>
	/// Filled by Init from the CSV record's time field; unlike missionTime, nothing here advances
	/// it.
	/// </summary>
	public string missionTimeCVSFile;
	public int CollectibleIntelCount { get; set; }
	public int CollectibleIntelInScene { get; set; }
	public int collectibleIntelValue;
	// ---
	
	public bool hasGlobalFog;
	/// <summary>
	/// When false, Init disables any DepthOfField34 on the agent camera instead of setting up the
	/// scatter effect.
	/// </summary>
	public bool hasDof;
	public DepthOfFieldDTO DepthOfFieldData { get; private set; }

	[Tooltip("Show or disable the gizmos for Interactable Objects")]
	public bool showGizmos = true;
	
	public SecurityLevel ambientSecurityLevel;

	[SerializeField]
	[Tooltip("Time it takes to get the blitz achievement in minutes and seconds")]
	private Vector2 blitzTime = new Vector2(15, 0);
	public Vector2 BlitzTime { get { return blitzTime; } }

	[SerializeField]
	private bool disableAdmin;
	/// <summary>
	/// Setting this updates the local eye sprite and, in multiplayer, pushes the new value to the
	/// other clients through SetAdminActiveOnMC; the field keeps the new value even if the sprite
	/// update throws, because the exception is only logged.
	/// </summary>
	public bool DisableAdmin
	{
		get { return disableAdmin; }
		set
		{
			disableAdmin = value;
			
			try // GameObject that contains the script is sometimes destroyed at this point, which causes an error to be thrown
			{ 
				DisableAdminEyeSprite();
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
			if( GameInfo.IsMulti() )
			{
				SyncAdminState();
			}
		}
	}
	
	/// <summary>
	/// Acts only when admin is disabled, the current level is not Mission00_Mexico and an
	/// AdminMovementManager exists; with disableAdmin false it does nothing.
	/// </summary>
	private void DisableAdminEyeSprite()
	{
		if(disableAdmin && GameInfo.GetLevelName() != GameLevels.Mission00_Mexico.ToString() && AdminMovementManager.instance)
		{
	        AdminMovementManager.instance.DisableEyeSprite();
		}
	}
	public bool debugDialogCamera;

    public float MissionGameplayTime
    {
        get { return missionGameplayTime; }
    }
    /// <summary>
    /// Static, so the value outlives this component and the scene. Awake zeroes it unless the
    /// mission is loading from a save, Update adds to it, and LoadData may restore it.
    /// </summary>
    private static float missionGameplayTime = 0;

	public TerrainSurfaceMapping TerrainSurfaceMapping;

	/// <summary>
	/// Registers this as the static instance; the latest InfoLevel to wake replaces any earlier
	/// one.
	/// </summary>
	private void Awake()
	{
		if (!MissionFlowManager.IsLoadingFromSave)
		{
			missionGameplayTime = 0f;
		}

		instance = this;
	}
	
	// Use this for initialization
	public void Init () 
	{
        // Looked up once and reused in both branches; when it is missing, the problem is logged
        // rather than thrown.
        GameObject missionControllerCamera = GameObject.FindGameObjectWithTag ("MissionControllerCamera");

		// Agents, Alnevan and the hacker in dialogue view through the agent camera, so the level's
		// effects are copied there; other roles only get fog on the mission controller camera.
		if (GameInfo.gameRole == GameRole.Agent ||
           (GameInfo.IsAlnevan || GameInfo.IsHackerInDialogue))
		{
            #region Get post processing effects from attached GameObject
            // The level object itself carries the reference effects. Each one must exist on it,
            // since its fields are read without a null check, while any missing on the agent
            // camera is added first.
            GameObject agentCam = AgentCameraController.instance.gameObject;

            if (agentCam != null)
            {
                #region Add channel mixer
                if (agentCam.GetComponent<CC_ChannelMixer>() == null)
                {
                    agentCam.AddComponent(typeof(CC_ChannelMixer));
                }
                // Values are copied field by field, so later changes on the level object reach the
                // camera only when Init runs again.
                agentCam.GetComponent<CC_ChannelMixer>().blueB = GetComponent<CC_ChannelMixer>().blueB;
                agentCam.GetComponent<CC_ChannelMixer>().blueG = GetComponent<CC_ChannelMixer>().blueG;
                agentCam.GetComponent<CC_ChannelMixer>().blueR = GetComponent<CC_ChannelMixer>().blueR;
                agentCam.GetComponent<CC_ChannelMixer>().constantB = GetComponent<CC_ChannelMixer>().constantB;
                agentCam.GetComponent<CC_ChannelMixer>().constantG = GetComponent<CC_ChannelMixer>().constantG;
                agentCam.GetComponent<CC_ChannelMixer>().constantR = GetComponent<CC_ChannelMixer>().constantR;
                agentCam.GetComponent<CC_ChannelMixer>().greenB = GetComponent<CC_ChannelMixer>().greenB;
                agentCam.GetComponent<CC_ChannelMixer>().greenG = GetComponent<CC_ChannelMixer>().greenG;
                agentCam.GetComponent<CC_ChannelMixer>().greenR = GetComponent<CC_ChannelMixer>().greenR;
                agentCam.GetComponent<CC_ChannelMixer>().redB = GetComponent<CC_ChannelMixer>().redB;
                agentCam.GetComponent<CC_ChannelMixer>().redG = GetComponent<CC_ChannelMixer>().redG;
                agentCam.GetComponent<CC_ChannelMixer>().redR = GetComponent<CC_ChannelMixer>().redR;
                agentCam.GetComponent<CC_ChannelMixer>().shader = GetComponent<CC_ChannelMixer>().shader;
                #endregion
                #region Add levels
                if (agentCam.GetComponent<CC_Levels>() == null)
                {
                    agentCam.AddComponent(typeof(CC_Levels));
                }
                agentCam.GetComponent<CC_Levels>().inputGammaB = GetComponent<CC_Levels>().inputGammaB;
                agentCam.GetComponent<CC_Levels>().inputGammaG = GetComponent<CC_Levels>().inputGammaG;
                agentCam.GetComponent<CC_Levels>().inputGammaL = GetComponent<CC_Levels>().inputGammaL;
                agentCam.GetComponent<CC_Levels>().inputGammaR = GetComponent<CC_Levels>().inputGammaR;
                agentCam.GetComponent<CC_Levels>().inputMaxB = GetComponent<CC_Levels>().inputMaxB;
                agentCam.GetComponent<CC_Levels>().inputMaxG = GetComponent<CC_Levels>().inputMaxG;
                agentCam.GetComponent<CC_Levels>().inputMaxL = GetComponent<CC_Levels>().inputMaxL;
                agentCam.GetComponent<CC_Levels>().inputMaxR = GetComponent<CC_Levels>().inputMaxR;
                agentCam.GetComponent<CC_Levels>().inputMinB = GetComponent<CC_Levels>().inputMinB;
                agentCam.GetComponent<CC_Levels>().inputMinG = GetComponent<CC_Levels>().inputMinG;
                agentCam.GetComponent<CC_Levels>().inputMinL = GetComponent<CC_Levels>().inputMinL;
                agentCam.GetComponent<CC_Levels>().inputMinR = GetComponent<CC_Levels>().inputMinR;
                agentCam.GetComponent<CC_Levels>().mode = GetComponent<CC_Levels>().mode;
                agentCam.GetComponent<CC_Levels>().outputMaxB = GetComponent<CC_Levels>().outputMaxB;
                agentCam.GetComponent<CC_Levels>().outputMaxG = GetComponent<CC_Levels>().outputMaxG;
                agentCam.GetComponent<CC_Levels>().outputMaxL = GetComponent<CC_Levels>().outputMaxL;
                agentCam.GetComponent<CC_Levels>().outputMaxR = GetComponent<CC_Levels>().outputMaxR;
                agentCam.GetComponent<CC_Levels>().outputMinB = GetComponent<CC_Levels>().outputMinB;
                agentCam.GetComponent<CC_Levels>().outputMinG = GetComponent<CC_Levels>().outputMinG;
                agentCam.GetComponent<CC_Levels>().outputMinL = GetComponent<CC_Levels>().outputMinL;
                agentCam.GetComponent<CC_Levels>().outputMinR = GetComponent<CC_Levels>().outputMinR;
                agentCam.GetComponent<CC_Levels>().shader = GetComponent<CC_Levels>().shader;
                #endregion
                #region Add tone mapping
                if (agentCam.GetComponent<Tonemapping>() == null)
                {
                    agentCam.AddComponent(typeof(Tonemapping));
                }
                agentCam.GetComponent<Tonemapping>().adaptionSpeed = GetComponent<Tonemapping>().adaptionSpeed;
                agentCam.GetComponent<Tonemapping>().adaptiveTextureSize = GetComponent<Tonemapping>().adaptiveTextureSize;
                agentCam.GetComponent<Tonemapping>().exposureAdjustment = GetComponent<Tonemapping>().exposureAdjustment;
                agentCam.GetComponent<Tonemapping>().middleGrey = GetComponent<Tonemapping>().middleGrey;
                agentCam.GetComponent<Tonemapping>().remapCurve = GetComponent<Tonemapping>().remapCurve;
                agentCam.GetComponent<Tonemapping>().tonemapper = GetComponent<Tonemapping>().tonemapper;
                agentCam.GetComponent<Tonemapping>().type = GetComponent<Tonemapping>().type;
                agentCam.GetComponent<Tonemapping>().validRenderTextureFormat = GetComponent<Tonemapping>().validRenderTextureFormat;
                agentCam.GetComponent<Tonemapping>().white = GetComponent<Tonemapping>().white;
                #endregion
            }
            else
            {
                Debug.LogError("Agent Camera or Secondary camera not found");
            }
            #endregion
            #region Add global fog
            // Fog is copied only when the level asks for it; otherwise a GlobalFog already on the
            // camera is disabled rather than removed.
            if (hasGlobalFog)
			{
				if(agentCam.GetComponent<GlobalFog>() == null)
				{
					agentCam.AddComponent(typeof(GlobalFog));
				}
				agentCam.GetComponent<GlobalFog>().fogMode = GetComponent<GlobalFog>().fogMode;
				agentCam.GetComponent<GlobalFog>().fogShader = GetComponent<GlobalFog>().fogShader;
				agentCam.GetComponent<GlobalFog>().globalDensity = GetComponent<GlobalFog>().globalDensity;
				agentCam.GetComponent<GlobalFog>().globalFogColor = GetComponent<GlobalFog>().globalFogColor;
				agentCam.GetComponent<GlobalFog>().height = GetComponent<GlobalFog>().height;
				agentCam.GetComponent<GlobalFog>().heightScale = GetComponent<GlobalFog>().heightScale;
				agentCam.GetComponent<GlobalFog>().startDistance = GetComponent<GlobalFog>().startDistance;
			}
			else if(agentCam.GetComponent<GlobalFog>() != null)
			{
				agentCam.GetComponent<GlobalFog>().enabled = false;
			}
			#endregion
				
            
			// The on case goes through InitDepthOfFieldScatter, which uses DepthOfFieldScatter,
			// while the off case disables DepthOfField34, a different component.
			if(hasDof)
			{
				InitDepthOfFieldScatter();
			}
			else if(agentCam.GetComponent<DepthOfField34>() != null)
			{
				agentCam.GetComponent<DepthOfField34>().enabled = false;
			}

			#region Copy global fog to mission controller's camera
			// Only single player also gives the mission controller camera the level's fog; this
			// depends on the level having a GlobalFog, not on hasGlobalFog.
			if (GameInfo.gameMode == GameMode.Single && GetComponent<GlobalFog>() != null)
			{
				if (missionControllerCamera != null)
				{
					if (missionControllerCamera.GetComponent<GlobalFog>() == null)
					{
						missionControllerCamera.AddComponent(typeof(GlobalFog));
					}
					missionControllerCamera.GetComponent<GlobalFog>().fogMode = GetComponent<GlobalFog>().fogMode;
					missionControllerCamera.GetComponent<GlobalFog>().fogShader = GetComponent<GlobalFog>().fogShader;
					missionControllerCamera.GetComponent<GlobalFog>().globalDensity = GetComponent<GlobalFog>().globalDensity;
					missionControllerCamera.GetComponent<GlobalFog>().globalFogColor = GetComponent<GlobalFog>().globalFogColor;
					missionControllerCamera.GetComponent<GlobalFog>().height = GetComponent<GlobalFog>().height;
					missionControllerCamera.GetComponent<GlobalFog>().heightScale = GetComponent<GlobalFog>().heightScale;
					missionControllerCamera.GetComponent<GlobalFog>().startDistance = GetComponent<GlobalFog>().startDistance;
				}
				else
				{
					Debug.LogError("Mission Controller Camera not found");
				}
			}
			#endregion
		}
		else
		{
			// Other roles get only fog, and only on the mission controller camera; a level without
			// GlobalFog leaves that camera unchanged and logs nothing.
			if (missionControllerCamera != null && GetComponent<GlobalFog>() != null)
			{
				#region Copy global fog 
				if (missionControllerCamera.GetComponent<GlobalFog>() == null)
				{
					missionControllerCamera.AddComponent(typeof(GlobalFog));
				}
				missionControllerCamera.GetComponent<GlobalFog>().fogMode = GetComponent<GlobalFog>().fogMode;
				missionControllerCamera.GetComponent<GlobalFog>().fogShader = GetComponent<GlobalFog>().fogShader;
				missionControllerCamera.GetComponent<GlobalFog>().globalDensity = GetComponent<GlobalFog>().globalDensity;
				missionControllerCamera.GetComponent<GlobalFog>().globalFogColor = GetComponent<GlobalFog>().globalFogColor;
				missionControllerCamera.GetComponent<GlobalFog>().height = GetComponent<GlobalFog>().height;
				missionControllerCamera.GetComponent<GlobalFog>().heightScale = GetComponent<GlobalFog>().heightScale;
				missionControllerCamera.GetComponent<GlobalFog>().startDistance = GetComponent<GlobalFog>().startDistance;
				#endregion
			}
			else if (missionControllerCamera == null)
			{
				Debug.LogError("Mission Controller Camera not found");
			}
		}
		
		#region Parse CVS file and setup missionLocation, missionDate, missionTimeCVSFile
		// Each line is split on ';'. Field 0 names a GameLevels value, field 3 is a
		// comma-separated AgentEnum list, and fields 1 to 8 feed MissionSelectionData, whose
		// Location, Date and Time are kept.
		CsvReader reader = new CsvReader();
		List<String> missionSelectionDataList = reader.ParsedFile("MissionSelectionData",true);
		List<string[]> missionInformationList = new List<string[]>();
		for (int i = 0; i < missionSelectionDataList.Count; i++)
		{
			missionInformationList.Add(missionSelectionDataList[i].Split(';'));
		}
		for (int i = 0; i < missionInformationList.Count; i++)
		{
			string[] dataRecord = missionInformationList[i];
			// Each record has its own try, so a record with an unknown level or agent name, or
			// with too few fields, is logged and the loop goes on to the next one.
			try
			{
				GameLevels level = (GameLevels)Enum.Parse(typeof(GameLevels),dataRecord[0]);
                GameLevels currentLevel;
                GameInfo.TryGetCurrentLevel(out currentLevel);

                // Only records for the current level apply; if several match, the last one's
                // values win.
                if (level != currentLevel)
                {
					continue;
				}

				// Set agent informations
				string[] agentList = dataRecord[3].Split(',');
				List<AgentEnum> agentListEnum = new List<AgentEnum>();
				for (int agent = 0; agent < agentList.Length; agent++)
				{
					AgentEnum agent_ = (AgentEnum)Enum.Parse(typeof(AgentEnum),agentList[agent]);
					agentListEnum.Add(agent_);
				}
				// ---
				MissionSelectionData data = new MissionSelectionData(dataRecord[1], dataRecord[2], agentListEnum, dataRecord[4], dataRecord[5], dataRecord[6], dataRecord[7], dataRecord[8]);
				
				missionLocation = data.Location;
				missionDate = data.Date;
				missionTimeCVSFile = data.Time;
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
		}
		#endregion
	}

    /// <summary>
    /// Gameplay time counts frame time only after the game has started and while the conversation
    /// HUD is not showing dialog, so time spent in dialog is left out.
    /// </summary>
    private void Update()
    {
        if (MissionFlowManager.gameHasStarted && ConversationHUDManager.instance.CurrentHUDState != ConversationHUDManager.HUDState.Dialog)
        {
            missionGameplayTime += Time.deltaTime;
        }
    }

	/// <summary>
	/// Advances the in-world clock by the physics step, carrying seconds into minutes and minutes
	/// into hours. Example: at 23:59 with z just past 60, z resets and y goes to 60, which exceeds
	/// 59. So x becomes 24, which exceeds 23, wraps to 0 and calls IncrementDate.
	/// </summary>
	private void FixedUpdate()
	{
		missionTime.z += Time.fixedDeltaTime;

		if (missionTime.z > 60f)
		{
			missionTime.y++;
			missionTime.z = 0f;
			
			if (missionTime.y > 59f)
			{
				missionTime.x++;
				missionTime.y = 0f;

				if (missionTime.x > 23f)
				{
					missionTime.x = 0f;
					IncrementDate();
				}
			}
		}
	}

	/// <summary>
	/// Adds one day through DateTime, so month and year ends carry over. The result is written
	/// without zero padding, so single-digit months and days come back as one digit. A missing or
	/// malformed date is logged and left unchanged.
	/// </summary>
	void IncrementDate()
	{
		try
		{
			// Dates are delimited by / and written as YYYY/MM/DD
			string[] splitDate = missionDate.Split('/');
			DateTime date = new DateTime(int.Parse(splitDate[0]), int.Parse(splitDate[1]), int.Parse(splitDate[2]));

			date = date.AddDays(1);

			missionDate = date.Year + "/" + date.Month + "/" + date.Day;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}
	
	// Levels should set their missionType at start to be the proper type - we default it to story but it should be set anyway
	public void SetMissionType(Objective.MissionType missionType)
	{
		try	// level objects sometimes destroyed before this is called
		{ 
			// Tutorials always end up as Story, whatever was passed in.
			if (GameInfo.IsTutorial())
			{
				Debug.Log("Tutorial level");
				missionType = Objective.MissionType.Story;
			}
			
			this.missionType = missionType;
			// Only the coop master client sends the value, by enum name and buffered, so clients
			// that join later also receive it; everyone else just keeps it locally.
			if (GameInfo.gameMode == GameMode.MultiCoop && PhotonNetwork.isMasterClient)
			{
				photonView.RPC("SetMissionTypeMC", PhotonTargets.OthersBuffered, new object[]{missionType.ToString()});
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}
	
	[RPC]
	public void SetMissionTypeMC(string missionType)
	{
		// Turns the name back into the enum; a name this client's enum lacks makes Enum.Parse
		// throw.
		this.missionType = (Objective.MissionType)Enum.Parse(typeof(Objective.MissionType),missionType);	
	}
	
	/// <summary>
	/// Photon calls this on each client when a player joins. Only the master sends its current
	/// disableAdmin, and only to the newcomer, since SyncAdminState reaches only players already
	/// present.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SetAdminActiveOnMC", newPlayer, new object[] { disableAdmin });
		}
	}

	/// <summary>
	/// Syncs admin state for all open clients
	/// </summary>
	public void SyncAdminState()
	{
		// Sent to Others without buffering, so players who join later get the value through
		// OnPhotonPlayerConnected instead.
		photonView.RPC("SetAdminActiveOnMC", PhotonTargets.Others, new object[] { disableAdmin });
	}

	[RPC] 
	public void SetAdminActiveOnMC(bool disableAdmin)
	{
		// Writes the field directly instead of through DisableAdmin, so receiving the value does
		// not send it back out.
		this.disableAdmin = disableAdmin;
		
		try // GameObject that contains the script is sometimes destroyed at this point, which causes an error to be thrown
		{ 
			DisableAdminEyeSprite();
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}

    /// <summary>
    /// Copies the level's DepthOfFieldScatter settings into a DepthOfFieldDTO and applies them to
    /// the agent camera's scatter, adding that component when it is missing. With no scatter on the
    /// level, the camera still gets the component, but its settings stay as they were.
    /// </summary>
    private void InitDepthOfFieldScatter()
    {
		DepthOfFieldDTO data = null;

		var levelScatter = GetComponent<DepthOfFieldScatter>();
		if (levelScatter != null)
		{
			data = new DepthOfFieldDTO(levelScatter);
		}

		var actualScatter = AgentCameraController.instance.GetComponent<DepthOfFieldScatter>();
		if (actualScatter == null)
		{
			actualScatter = AgentCameraController.instance.gameObject.AddComponent<DepthOfFieldScatter>();
		}

	    if (data != null)
	    {
		    data.ApplyTo(actualScatter);
	    }
    }

	/// <summary>
	/// Writes the static gameplay time along with the current date string and the clock, with the
	/// clock encoded through SaveSerialization.
	/// </summary>
	public void SaveData(ref MissionSaveData data)
	{
	    data.gameplayTime = missionGameplayTime;
		data.missionDate = missionDate;
		data.missionTime = SaveSerialization.EncodeVec3(missionTime);
	}

	/// <summary>
	/// Gameplay time is restored only when coming from the lobby and the save is v30 or later; date
	/// and clock need v45 or later. Older saves leave whatever Awake and Init set, such as the date
	/// read from the CSV.
	/// </summary>
	public void LoadData(MissionSaveData data)
	{
	    if (MissionFlowManager.instance.IsGoingFromLobby && GameVersionUtil.StringToGV(data.gameVersion) >= GameVersion.v30)
		{
            missionGameplayTime = data.gameplayTime;
		}
		if (GameVersionUtil.StringToGV(data.gameVersion) >= GameVersion.v45)
		{
			this.missionDate = data.missionDate;
			this.missionTime = SaveSerialization.DecodeVec3(data.missionTime);
		}
	}
	
	/// <summary>
	/// Set in Awake; AgentInit finds the level object by its InfoLevel tag instead.
	/// </summary>
	public static InfoLevel instance;
}									 
#pragma warning restore 0618
