using System;
using System.Collections.Generic;
using UnityEngine;

public class Mission05_California : ObjectivesStory
{
	private DoorSecurity ctoOfficeDoor;

	public override void StartLevel()
	{
		base.StartLevel();
		GameInfoHelper.GetMyAvatar().GetComponent<TakedownController>().TakeDownOverEvent += OnTakeDownOver;
		// Objectives, markers and guard changes are set up only on a fresh start or a level
		// transition. When loading a save, they come back from the saved state instead and would
		// be duplicated if rebuilt here.
		if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
		{
			if (GameInfo.GetLevelName() == "Mission05_CeruleanOffices")
			{
				// Security Zone
				SecurityZoneVisualisation[] SecurityZoneVisualisations = UnityEngine.Object.FindObjectsOfType<SecurityZoneVisualisation>();
				for (int i = 0; i < SecurityZoneVisualisations.Length; i++)
				{
					if (SecurityZoneVisualisations[i].gameObject.name != "Security Zone Visualiser Public Initial")
					{
						SecurityZoneVisualisations[i].IsDeactivated = true;
					}
				}
				// Big Guys
				if (GlobalStoryDictionary.instance.GetInt("MissionFootprint_London") >= 300)
				{
					GameObject[] SecurityGuards = GameObject.FindGameObjectsWithTag("AI");
					for (int i = 0; i < SecurityGuards.Length; ++i)
					{
						Transform UndershirtTransform = MiscUtils.SearchHierarchyForBone(SecurityGuards[i].transform, "UpprBodyArmor");
						// Guards without an armour bone can't be upgraded. Guards whose armour is
						// already showing are left as they are, so the upgrade is applied at most
						// once per guard.
						if (UndershirtTransform == null) continue;
						if (UndershirtTransform.gameObject.activeSelf) continue;
						// BIG GUY
						UndershirtTransform.gameObject.SetActive(true);
						SecurityGuards[i].GetComponent<AIHealth>().BodyArmor = true;
						SecurityGuardSpawnController sData = SecurityGuards[i].GetComponent<SecurityGuardSpawnController>();
						sData.Armor = Armor.BodyArmor;
						sData.UpperBody = UpperBody.Armor;
						// Only the first upper-body garment found is destroyed, checked in the
						// order jacket, longsleeve, pullover, short sleeve, vest, so the armour is
						// not drawn under clothing.
						Transform JacketTransform = MiscUtils.SearchHierarchyForBone(SecurityGuards[i].transform, "UpprBodyJacket");
						if (JacketTransform != null)
						{
							GameObject.Destroy(JacketTransform.gameObject);
							continue;
						}
						Transform LongsleeveTransform = MiscUtils.SearchHierarchyForBone(SecurityGuards[i].transform, "UpprBodyLongsleeve");
						if (LongsleeveTransform != null)
						{
							GameObject.Destroy(LongsleeveTransform.gameObject);
							continue;
						}
						Transform PulloverTransform = MiscUtils.SearchHierarchyForBone(SecurityGuards[i].transform, "UpprBodyPullover");
						if (PulloverTransform != null)
						{
							GameObject.Destroy(PulloverTransform.gameObject);
							continue;
						}
						Transform ShortSleeveTransform = MiscUtils.SearchHierarchyForBone(SecurityGuards[i].transform, "UpprBodyShortSleeve");
						if (ShortSleeveTransform != null)
						{
							GameObject.Destroy(ShortSleeveTransform.gameObject);
							continue;
						}
						Transform VestTransform = MiscUtils.SearchHierarchyForBone(SecurityGuards[i].transform, "UpprBodyVest");
						if (VestTransform != null)
						{
							GameObject.Destroy(VestTransform.gameObject);
						}
					}
				}
				// Get Elizabeth
				LocalStoryDictionary.instance.SetVariable("CharacterRandomiser", UnityEngine.Random.Range(1, 4));
				LocalStoryDictionary.instance.SetVariable("EmailRandomiser", UnityEngine.Random.Range(1, 5));
				LocalStoryDictionary.instance.SetVariable("ElizabethConversationEnabled", true);
				ObjectivesScript.AddGoal("QuestionElizabethAlix", LocalizationGUI.instance.GetLocalizedText("CaliforniaQuestionElizabethAlix"), Objective.Status.Active, Objective.Owner.Agent, false, 10000);
				AddObjectiveMarker(1, "QuestionElizabethAlix", ConversationBindNames.Instance.GetParticipantFromBindName("ElizabethAlix").GameObject, MarkerHandler.ObjectiveType.Primary);
				// The receptionist bypass and social engineering are offered only when the agent
				// starts low profile.
				if (GameInfoHelper.GetMyAvatar().GetComponent<AgentInit>().IsLowProfile())
				{
					ObjectivesScript.AddGoal("BypassReceptionist", LocalizationGUI.instance.GetLocalizedText("CaliforniaBypassReceptionist"), Objective.Status.Active, Objective.Owner.Agent, true);
					AddObjectiveMarker(4, "BypassReceptionist", ConversationBindNames.Instance.GetParticipantFromBindName("Receptionist").GameObject, MarkerHandler.ObjectiveType.Secondary);
					LocalStoryDictionary.instance.SetVariable("CaliforniaSocialEngineeringAvailable", true);
				}
				RadioMessageTrigger.PlayRadioMessage("Insertion");
			}
			else if (GameInfo.GetLevelName() == "Mission05_Spectrum")
			{
				UpdateGoal("InfiltrateSpectrum", Objective.Status.Completed);
				// Reaching the second level without the download fails that side goal, and
				// SocialEngineeringFailed closes the bypass goal if it is still open.
				if (!LocalStoryDictionary.instance.GetBool("GotMetamapper"))
				{
					UpdateGoal("DownloadMetamapper", Objective.Status.Failed);
				}
				SocialEngineeringFailed();
				ObjectivesScript.AddGoal("ConfrontWenZhi", LocalizationGUI.instance.GetLocalizedText("CaliforniaConfrontWenZhi"), Objective.Status.Active, Objective.Owner.Agent, false, 5000);
				AddObjectiveMarker(1, "ConfrontWenZhi", ConversationBindNames.Instance.GetParticipantFromBindName("WenZhi").GameObject, MarkerHandler.ObjectiveType.Primary);
				RadioMessageTrigger.PlayRadioMessage("EnterSpectrum");
				MissionIntro.instance.FadeIn();
			}
		}
	}

	public override void ModemConnectedEvent(string nodeTag)
	{
		if (nodeTag == "LaptopSideMission")
		{
			// The flag keeps a second connection to the same laptop from re-adding the goal,
			// marker and node, and from saving again.
			if (!LocalStoryDictionary.instance.GetBool("ModemConnectedToCray"))
			{
				LocalStoryDictionary.instance.SetVariable("ModemConnectedToCray", true);
				UpdateGoal("ConnectToCray", Objective.Status.Completed);
				RemoveGoalMarker(2);
				ObjectivesScript.AddGoal("DownloadMetamapper", LocalizationGUI.instance.GetLocalizedText("CaliforniaDownloadMetamapper"), Objective.Status.Active, Objective.Owner.Hacker, true, 2500);
				AddHackerGoalMarker(2, "DownloadMetamapper", "RDCray", MarkerHandler.ObjectiveType.Secondary);
				EnableServerNode("RDCray");
				SaveManager.instance.SaveMissionData(false);
			}
		}
		else if (nodeTag == "LaptopWen01")
		{
			UpdateGoal("ConnectToWensLaptop", Objective.Status.Completed);
			RemoveGoalMarker(1);
			ObjectivesScript.AddGoal("SearchWensLaptop", LocalizationGUI.instance.GetLocalizedText("CaliforniaSearchWensLaptop"), Objective.Status.Active, Objective.Owner.Hacker, false, 8000);
			AddHackerGoalMarker(1, "SearchWensLaptop", "LaptopWen01", MarkerHandler.ObjectiveType.Primary);
		}
	}

	public override void NodeHackedEvent(NetworkViewIconInfo node)
	{
		if (node.tag == "RDCray")
		{
			// Download length is 6 seconds. Completion is handled in OnFinishedFileTransfer under
			// the same id.
			StartFileTransfer(6.0f, FileTransferTool.FileTransferType.Downloading, "CaliforniaMetamapperDownload");
		}
	}

	public override void OnFinishedFileTransfer(FileTransferTool.FileTransferType fileTransferType, string id)
	{
		if (id == "CaliforniaMetamapperDownload")
		{
			DisableServerNode("RDCray");
			LocalStoryDictionary.instance.SetVariable("GotMetamapper", true);
			UpdateGoal("DownloadMetamapper", Objective.Status.Completed);
			RemoveGoalMarker(2);
			// The radio line plays on one machine only: the host for this download and the client
			// for the files below, so each player hears it once.
			if (!GameInfo.isClient)
			{
				RadioMessageTrigger.PlayRadioMessage("GotMetaMapper");
			}
		}
		else if (id == "M05Email30")
		{
			LocalStoryDictionary.instance.SetVariable("HasWensFiles", true);
			UpdateGoal("SearchWensLaptop", Objective.Status.Completed);
			RemoveGoalMarker(1);
			ObjectivesScript.AddGoal("Exfiltrate", LocalizationGUI.instance.GetLocalizedText("CaliforniaExfiltrate"), Objective.Status.Active, Objective.Owner.Agent, false, 2000);
			AddObjectiveMarker(1, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("ExfilTrigger").gameObject, MarkerHandler.ObjectiveType.Primary);
			if (GameInfo.isClient)
			{
				RadioMessageTrigger.PlayRadioMessage("GotWensFiles");
			}
		}
		else if (id == "M05Email12")
		{
			HackerController.instance.AddLocalAsset(LocalAssetType.Bribe, 0);
		}
		else if (id == "M05Email31")
		{
			HackerController.instance.AddLocalAsset(LocalAssetType.SocialEngineer, 0);
		}
	}

	public override void OnAIDied(GameObject sender)
	{
		base.OnAIDied(sender);
		// Every AI passed to these handlers must carry AIConversationInfo, or this lookup throws.
		if (sender.GetComponent<AIConversationInfo>().BindName == "ElizabethAlix")
		{
			// Killing Elizabeth before she has opened the Spectrum door ends the mission in
			// failure. Once SpectrumUnlocked is set, her death no longer matters.
			if (!LocalStoryDictionary.instance.GetBool("SpectrumUnlocked"))
			{
				MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
				MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KilledVIP);
			}
		}
		else if (sender.GetComponent<AIConversationInfo>().BindName == "WenZhi")
		{
			LocalStoryDictionary.instance.SetVariable("Dead_WenZhi", true);
			FootprintManager.instance.PurgeAIFromFootprint(sender);
			// If Wen Zhi is taken out before his conversation has begun, a fallback conversation
			// is played instead.
			if (!LocalStoryDictionary.instance.GetBool("WenZhi_DialogueStarted"))
			{
				GameObject.Find("ConversationTrigger WenZhiNeutralisedPrematurely").GetComponent<ConversationSceneTrigger>().TriggerConversation();
			}
		}
		else if (sender.GetComponent<AIConversationInfo>().BindName == "Receptionist")
		{
			SocialEngineeringFailed();
		}
		else if (sender.GetComponent<AIConversationInfo>().BindName.StartsWith("SecurityGuardResponder") && !GameInfoHelper.GetMyAvatar().GetComponent<TakedownController>().inTakedown)
		{
			ResponderNeutralised();
		}
	}

	public override void OnAIKnockedDown(GameObject sender)
	{
		base.OnAIKnockedDown(sender);
		if (sender.GetComponent<AIConversationInfo>().BindName.StartsWith("SecurityGuardResponder"))
		{
			if (!GameInfoHelper.GetMyAvatar().GetComponent<TakedownController>().inTakedown)
			{
				ResponderNeutralised();
			}
		}
		else if (sender.GetComponent<AIConversationInfo>().BindName == "ElizabethAlix")
		{
			if (!LocalStoryDictionary.instance.GetBool("SpectrumUnlocked") && !GameInfoHelper.GetMyAvatar().GetComponent<TakedownController>().inTakedown)
			{
				MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
				MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KilledVIP);
			}
		}
		else if (sender.GetComponent<AIConversationInfo>().BindName == "WenZhi")
		{
			FootprintManager.instance.PurgeAIFromFootprint(sender);
			if (!LocalStoryDictionary.instance.GetBool("WenZhi_DialogueStarted"))
			{
				GameObject.Find("ConversationTrigger WenZhiNeutralisedPrematurely").GetComponent<ConversationSceneTrigger>().TriggerConversation();
			}
		}
	}

	private void OnTakeDownOver(GameObject victim)
	{
		if (victim.GetComponent<AIConversationInfo>().BindName.StartsWith("SecurityGuardResponder"))
		{
			ResponderNeutralised();
		}
		else if (victim.GetComponent<AIConversationInfo>().BindName == "ElizabethAlix")
		{
			if (!GameInfoHelper.GetMyAvatar().GetComponent<TakedownController>().inTakedown && !LocalStoryDictionary.instance.GetBool("SpectrumUnlocked"))
			{
				MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
				MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KilledVIP);
			}
		}
		else if (victim.GetComponent<AIConversationInfo>().BindName == "WenZhi")
		{
			FootprintManager.instance.PurgeAIFromFootprint(victim);
			if (!LocalStoryDictionary.instance.GetBool("WenZhi_DialogueStarted"))
			{
				GameObject.Find("ConversationTrigger WenZhiNeutralisedPrematurely").GetComponent<ConversationSceneTrigger>().TriggerConversation();
			}
		}
	}

	private void ResponderNeutralised()
	{
		// The counter reaches 3 to complete the goal and re-enable Elizabeth's conversation. Any
		// other count only refreshes the "n/3" text, so a count past 3 never completes it.
		LocalStoryDictionary.instance.SetVariable("RespondersNeutralised", LocalStoryDictionary.instance.GetInt("RespondersNeutralised") + 1);
		if (LocalStoryDictionary.instance.GetInt("RespondersNeutralised") == 3)
		{
			LocalStoryDictionary.instance.SetVariable("ElizabethConversationEnabled", true);
			UpdateGoal("NeutraliseResponseTeam", Objective.Status.Completed);
		}
		else
		{
			UpdateGoal("NeutraliseResponseTeam", LocalizationGUI.instance.GetLocalizedText("CaliforniaNeutraliseResponseTeam") + LocalStoryDictionary.instance.GetInt("RespondersNeutralised") + "/3");
		}
	}

	public override void CoverBlown()
	{
		SocialEngineeringFailed();
	}

	public void TriggerMetalDetector(MissionObjectiveTrigger objectiveTrigger)
	{
		LocalStoryDictionary.instance.SetVariable("LobbyTurnedHostile", true);
		ConversationSceneTrigger[] conversationTriggers = UnityEngine.Object.FindObjectsOfType<ConversationSceneTrigger>();
		for (int i = 0; i < conversationTriggers.Length; i++)
		{
			if (conversationTriggers[i].gameObject.name == "ConversationTrigger Receptionist")
			{
				// Aborting the receptionist's running conversation keeps her dialogue from
				// continuing once the lobby turns hostile. The loop stops at the first trigger
				// with that name.
				CPlaybackContext playback = conversationTriggers[i].ConversationObject.CurrentPlaybackContext;
				if (playback != null)
				{
					playback.Abort();
				}
				break;
			}
		}
		// Security Level
		SecurityZone[] securityZones = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(SecurityZone)), item => item as SecurityZone);
		for (int i = 0; i < securityZones.Length; i++)
		{
			if (securityZones[i].name == "Security Zone Public Initial")
			{
				securityZones[i].securityLevel = SecurityLevel.LowSecurity;
			}
		}
		// Security Zone
		SecurityZoneVisualisation[] SecurityZoneVisualisations = UnityEngine.Object.FindObjectsOfType<SecurityZoneVisualisation>();
		for (int i = 0; i < SecurityZoneVisualisations.Length; i++)
		{
			if (SecurityZoneVisualisations[i].gameObject.name == "Security Zone Visualiser Public Initial")
			{
				SecurityZoneVisualisations[i].IsDeactivated = true;
			}
		}
		// The trigger is removed so the metal detector fires only once.
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger);
	}

	public void ReceptionistIDGoalAdd()
	{
		ObjectivesScript.AddGoal("IdentifyQALead", LocalizationGUI.instance.GetLocalizedText("CaliforniaIdentifyQALead"), Objective.Status.Active, Objective.Owner.Hacker, true);
		// The QA lead's mails are placed on one of four PCs chosen at level start. A value outside
		// 1 to 4 adds the goal with no marker.
		switch (LocalStoryDictionary.instance.GetInt("EmailRandomiser"))
		{
			case 1:
				AddHackerGoalMarker(5, "IdentifyQALead", "PCRD08", MarkerHandler.ObjectiveType.Secondary);
				HighlightNode("PCRD08");
				break;
			case 2:
				AddHackerGoalMarker(5, "IdentifyQALead", "PCDev13", MarkerHandler.ObjectiveType.Secondary);
				HighlightNode("PCDev13");
				break;
			case 3:
				AddHackerGoalMarker(5, "IdentifyQALead", "PCFirmware16", MarkerHandler.ObjectiveType.Secondary);
				HighlightNode("PCFirmware16");
				break;
			case 4:
				AddHackerGoalMarker(5, "IdentifyQALead", "PCFirmware06", MarkerHandler.ObjectiveType.Secondary);
				HighlightNode("PCFirmware06");
				break;
		}
		LocalStoryDictionary.instance.SetVariable("IdentifyQALead_Active", true);
	}

	public void ReceptionistIDGoalComplete()
	{
		UpdateGoal("IdentifyQALead", Objective.Status.Completed);
		RemoveGoalMarker(5);
	}

	public void ReceptionistIDGoalFail()
	{
		LocalStoryDictionary.instance.SetVariable("CaliforniaSocialEngineeringAvailable", false);
		UpdateGoal("IdentifyQALead", Objective.Status.Failed);
		RemoveGoalMarker(5);
		SocialEngineeringFailed();
	}

	public void ReceptionistInterceptGoalAdd()
	{
		ObjectivesScript.AddGoal("InterceptReceptionistPhoneCall", LocalizationGUI.instance.GetLocalizedText("CaliforniaInterceptReceptionistPhoneCall"), Objective.Status.Active, Objective.Owner.Hacker, true);
		AddHackerGoalMarker(5, "InterceptReceptionistPhoneCall", "IPPhoneServer", MarkerHandler.ObjectiveType.Secondary);
		HighlightNode("IPPhoneServer");
	}

	public void ReceptionistInterceptGoalComplete()
	{
		// The success is written both globally and locally. The global value feeds the achievement
		// check and later missions; the local one blocks SocialEngineeringFailed from failing the
		// bypass goal afterwards.
		GlobalStoryDictionary.instance.SetVariable("Mission05_California" + SteamStatsAndAchievements.SOCIALENGINEER_SUFIX, true);
		GlobalStoryDictionary.instance.SetVariable("CaliforniaSocialEngineeringSuccess", true);
		LocalStoryDictionary.instance.SetVariable("CaliforniaSocialEngineeringSuccess", true);
		LocalStoryDictionary.instance.SetVariable("CaliforniaSocialEngineeringAvailable", false);
		UpdateGoal("InterceptReceptionistPhoneCall", Objective.Status.Completed);
		RemoveGoalMarker(5);
		UpdateGoal("BypassReceptionist", Objective.Status.Completed);
		RemoveGoalMarker(4);
		// Security Level
		SecurityZone[] securityZones = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(SecurityZone)), item => item as SecurityZone);
		// Every zone except the public lobby becomes public and its visualiser is shown, so the
		// agent can walk the offices without being flagged.
		for (int i = 0; i < securityZones.Length; i++)
		{
			if (securityZones[i].name != "Security Zone Public Initial")
			{
				securityZones[i].securityLevel = SecurityLevel.Public;
			}
		}
		// Security Zone
		SecurityZoneVisualisation[] SecurityZoneVisualisations = UnityEngine.Object.FindObjectsOfType<SecurityZoneVisualisation>();
		for (int i = 0; i < SecurityZoneVisualisations.Length; i++)
		{
			if (SecurityZoneVisualisations[i].gameObject.name != "Security Zone Visualiser Public Initial")
			{
				SecurityZoneVisualisations[i].IsDeactivated = false;
			}
		}
		Debug.Log("Social Engineering Sequence completed Mission 05");
		ProdLog.Log("Social Engineering Sequence Mission 05");
		if (SteamManager.Initialized)
		{
			GameAchievements.instance.CheckAchievementSocialEngineering();
		}
		if (HasCompletedSocialEngineering())
			Debug.Log("All social engineering secuences completed");
	}

	public bool HasCompletedSocialEngineering()
	{
		// Copenhagen and California accept either of two flag names. London and Warsaw accept only
		// their own key.
		if ((GlobalStoryDictionary.instance.GetBool("Mission01_CopenhagenSocialEngineering") || GlobalStoryDictionary.instance.GetBool("CopenhagenSocialEngineeringSuccess")) &&
			GlobalStoryDictionary.instance.GetBool("Mission02_LondonSocialEngineering") &&
			GlobalStoryDictionary.instance.GetBool("Mission03_WarsawSocialEngineering") &&
			(GlobalStoryDictionary.instance.GetBool("Mission05_CaliforniaSocialEngineering") || GlobalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringSuccess")))
			return true;
		return false;
	}

	public void ReceptionistInterceptGoalFail()
	{
		LocalStoryDictionary.instance.SetVariable("CaliforniaSocialEngineeringAvailable", false);
		UpdateGoal("InterceptReceptionistPhoneCall", Objective.Status.Failed);
		RemoveGoalMarker(5);
		SocialEngineeringFailed();
	}

	public void SocialEngineeringFailed()
	{
		// The bypass goal fails only while it is still open and not already won. That lets the
		// many callers run this without checking first.
		if (LocalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringAvailable") && !LocalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringSuccess"))
		{
			UpdateGoal("BypassReceptionist", Objective.Status.Failed);
			RemoveGoalMarker(4);
		}
	}

	public void AddSecondaryGoal()
	{
		ObjectivesScript.AddGoal("ConnectToCray", LocalizationGUI.instance.GetLocalizedText("CaliforniaConnectToCray"), Objective.Status.Active, Objective.Owner.Agent, true, 2000);
		AddObjectiveMarker(2, "ConnectToCray", MiscUtils.GetFirstInteractableObjectByTag("LaptopSideMission").gameObject, MarkerHandler.ObjectiveType.Secondary);
	}

	public void ElizabethIncerceptGoalAdd()
	{
		ObjectivesScript.AddGoal("InterceptElizabethPhoneCall", LocalizationGUI.instance.GetLocalizedText("CaliforniaInterceptElizabethPhoneCall"), Objective.Status.Active, Objective.Owner.Hacker, true);
		AddHackerGoalMarker(6, "InterceptElizabethPhoneCall", "SecurityServer", MarkerHandler.ObjectiveType.Secondary);
	}

	public void ElizabethIncerceptGoalComplete()
	{
		UpdateGoal("InterceptElizabethPhoneCall", Objective.Status.Completed);
		RemoveGoalMarker(6);
	}

	public void ElizabethIncerceptGoalFail()
	{
		UpdateGoal("InterceptElizabethPhoneCall", Objective.Status.Failed);
		RemoveGoalMarker(6);
	}

	public void CheckLeaveBessConscious(MissionObjectiveTrigger objectiveTrigger)
	{
		// When Elizabeth may escape, the radio warning plays and the trigger is removed for good.
		// Otherwise the trigger is removed with false, which keeps it for a later check.
		if (LocalStoryDictionary.instance.GetBool("ElizabethAlix_EscapeRisk"))
		{
			RadioMessageTrigger.PlayRadioMessage("LeaveBessConscious");
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger);
		}
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}

	public void AddGoalLockUpAlix()
	{
		ObjectivesScript.AddGoal("LockUpAlix", LocalizationGUI.instance.GetLocalizedText("CaliforniaLockUpAlix"), Objective.Status.Active, Objective.Owner.Hacker, true, 500);
		AddHackerGoalMarker(3, "LockUpAlix", "CTOOfficeDoor", MarkerHandler.ObjectiveType.Secondary);
	}

	public void CheckSecurityRoomPopulation()
	{
		// The security room counts as clear only when both named guards are unconscious.
		if (ConversationBindNames.Instance.GetParticipantFromBindName("SecurityGuard01").AIHealth.IsConscious() || ConversationBindNames.Instance.GetParticipantFromBindName("SecurityGuard02").AIHealth.IsConscious())
		{
			LocalStoryDictionary.instance.SetVariable("SecurityRoomClear", false);
		}
		else
		{
			LocalStoryDictionary.instance.SetVariable("SecurityRoomClear", true);
		}
	}

	public void CallReinforcementsToCTOOffice()
	{
		// Elizabeth's conversation is disabled until ResponderNeutralised counts three responders.
		LocalStoryDictionary.instance.SetVariable("ElizabethConversationEnabled", false);
		List<GameObject> spawnedList = new List<GameObject>();
		var spawners = AICoordinator.OnMissionEventSpawners();
		for (int i = 0; i < spawners.Length; i++)
		{
			// All spawns happen before any targeting, so every spawner is initialised before the
			// new guards are aimed at the local avatar.
			spawnedList.Add(spawners[i].Spawn());
			spawners[i].Init();
		}
		for (int i = 0; i < spawnedList.Count; i++)
		{
			spawnedList[i].GetComponent<AISensors>().ForceTarget(GameInfoHelper.GetMyAvatar(), true);
		}
		ObjectivesScript.AddGoal("NeutraliseResponseTeam", LocalizationGUI.instance.GetLocalizedText("CaliforniaNeutraliseResponseTeam") + "0/3", Objective.Status.Active, Objective.Owner.Both, false, 0, false);
	}

	public void AddGoalSpectrum()
	{
		InteractableObject iObject = MiscUtils.GetFirstInteractableObjectByTag("SecDoorCeruleanCheckpointSpectrum");
		(iObject as DoorSecurity).securityKeyPad.UnlockSecurityDoor();
		UpdateGoal("QuestionElizabethAlix", Objective.Status.Completed);
		RemoveGoalMarker(1);
		ObjectivesScript.AddGoal("InfiltrateSpectrum", LocalizationGUI.instance.GetLocalizedText("CaliforniaInfiltrateSpectrum"), Objective.Status.Active, Objective.Owner.Agent, false, 8000);
		AddObjectiveMarker(1, "InfiltrateSpectrum", iObject.gameObject, MarkerHandler.ObjectiveType.Primary);
		LocalStoryDictionary.instance.SetVariable("SpectrumUnlocked", true);
	}

	public void CheckElizabethEscape(MissionObjectiveTrigger objectiveTrigger)
	{
		// The escape check runs only while she is flagged as an escape risk and still conscious.
		// Otherwise the trigger is kept for a later pass.
		if (LocalStoryDictionary.instance.GetBool("ElizabethAlix_EscapeRisk") && ConversationBindNames.Instance.GetParticipantFromBindName("ElizabethAlix").AIHealth.IsConscious())
		{
			if (ctoOfficeDoor == null)
			{
				ctoOfficeDoor = MiscUtils.GetFirstInteractableObjectByTag("SecDoorCTOOffice").gameObject.GetComponent<DoorSecurity>();
			}
			// If the office door is locked or left open, she escapes. She is despawned, the alarm
			// sounds, and all zones go to low security. The flag is then cleared and the game
			// saved, so the escape happens only once.
			if (ctoOfficeDoor.currentDoorSecurityState == DoorSecurityState.Locked || ctoOfficeDoor.CurrentDoorState == DoorState.Opened)
			{
				UpdateGoal("LockUpAlix", Objective.Status.Failed);
				MiscUtils.GetFirstInteractableObjectByTag("AlarmCerulean4thFloorSecretary").TriggerAction();
				ConversationBindNames.Instance.GetParticipantFromBindName("ElizabethAlix").Despawn();
				SecurityZoneManager.OverrideSecurityLevels(SecurityLevel.LowSecurity);
				SecurityZoneVisualisation[] securityZoneVisualisations = UnityEngine.Object.FindObjectsOfType<SecurityZoneVisualisation>();
				for (int i = 0; i < securityZoneVisualisations.Length; i++)
				{
					securityZoneVisualisations[i].IsDeactivated = true;
				}
				LocalStoryDictionary.instance.SetVariable("ElizabethAlix_EscapeRisk", false);
				SaveManager.instance.SaveMissionData(false);
			}
			else
			{
				UpdateGoal("LockUpAlix", Objective.Status.Completed);
			}
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger);
		}
		else
		{
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
		}
	}

	public void AIDisengageAll()
	{
		AICoordinator.instance.DisengageAll();
	}

	public void AddGoalConnectToWensLaptop()
	{
		UpdateGoal("ConfrontWenZhi", Objective.Status.Completed);
		RemoveGoalMarker(1);
		ObjectivesScript.AddGoal("ConnectToWensLaptop", LocalizationGUI.instance.GetLocalizedText("CaliforniaConnectToWensLaptop"), Objective.Status.Active, Objective.Owner.Agent, false, 2000);
		AddObjectiveMarker(1, "ConnectToWensLaptop", MiscUtils.GetFirstInteractableObjectByTag("LaptopWen01").gameObject, MarkerHandler.ObjectiveType.Primary);
	}

	public void ReachedExfil(MissionObjectiveTrigger objectiveTrigger)
	{
		// Without Wen's files, the exfil trigger does nothing.
		if (LocalStoryDictionary.instance.GetBool("HasWensFiles"))
		{
			UpdateGoal("Exfiltrate", Objective.Status.Completed);
			RemoveGoalMarker(1);
			ExitLevel();
		}
	}

	public override void Timer()
	{
		base.Timer();
		// The goal text is filled in with the QA lead's name once, the first time any of the three
		// goal emails is read.
		if (!LocalStoryDictionary.instance.GetBool("IdentifyQALead_Updated") && LocalStoryDictionary.instance.GetBool("IdentifyQALead_Active"))
		{
			if (LocalStoryDictionary.instance.GetBool("M05EmailGoal01_Read") || LocalStoryDictionary.instance.GetBool("M05EmailGoal02_Read") || LocalStoryDictionary.instance.GetBool("M05EmailGoal03_Read"))
			{
				LocalStoryDictionary.instance.SetVariable("IdentifyQALead_Updated", true);
				switch (LocalStoryDictionary.instance.GetInt("CharacterRandomiser"))
				{
					case 1:
						UpdateGoal("IdentifyQALead", LocalizationGUI.instance.GetLocalizedText("CaliforniaGiveQALeadName1"));
						break;
					case 2:
						UpdateGoal("IdentifyQALead", LocalizationGUI.instance.GetLocalizedText("CaliforniaGiveQALeadName2"));
						break;
					case 3:
						UpdateGoal("IdentifyQALead", LocalizationGUI.instance.GetLocalizedText("CaliforniaGiveQALeadName3"));
						break;
				}
			}
		}
		// While the lock-up goal is active, its text and marker switch each time the office door
		// changes between unlocked-and-closed and any other state. AlixLockedUp records the
		// current side so the switch happens only on a change.
		if (MissionObjectiveManager.instance.IsObjectiveActive("LockUpAlix"))
		{
			if (ctoOfficeDoor == null)
			{
				ctoOfficeDoor = MiscUtils.GetFirstInteractableObjectByTag("SecDoorCTOOffice").gameObject.GetComponent<DoorSecurity>();
			}
			if (ctoOfficeDoor.currentDoorSecurityState == DoorSecurityState.Unlocked && ctoOfficeDoor.CurrentDoorState == DoorState.Closed)
			{
				if (!LocalStoryDictionary.instance.GetBool("AlixLockedUp"))
				{
					UpdateGoal("LockUpAlix", LocalizationGUI.instance.GetLocalizedText("CaliforniaKeepAlixLockedUp"));
					RemoveGoalMarker(3);
					LocalStoryDictionary.instance.SetVariable("AlixLockedUp", true);
				}
			}
			else
			{
				if (LocalStoryDictionary.instance.GetBool("AlixLockedUp"))
				{
					UpdateGoal("LockUpAlix", LocalizationGUI.instance.GetLocalizedText("CaliforniaLockUpAlix"));
					AddHackerGoalMarker(3, "LockUpAlix", "CTOOfficeDoor", MarkerHandler.ObjectiveType.Secondary);
					LocalStoryDictionary.instance.SetVariable("AlixLockedUp", false);
				}
			}
		}
		// Each autosave flag makes that story-beat save happen once. The receptionist save is
		// skipped if the lobby has already turned hostile.
		if (LocalStoryDictionary.instance.GetBool("Receptionist_Played") && !LocalStoryDictionary.instance.GetBool("LobbyTurnedHostile") && !LocalStoryDictionary.instance.GetBool("AutosavedAfterReceptionist"))
		{
			LocalStoryDictionary.instance.SetVariable("AutosavedAfterReceptionist", true);
			SaveManager.instance.SaveMissionData(false);
		}
		if (LocalStoryDictionary.instance.GetBool("ElizabethAlix_Played") && LocalStoryDictionary.instance.GetBool("SpectrumUnlocked") && !LocalStoryDictionary.instance.GetBool("AutosavedAfterAlix"))
		{
			LocalStoryDictionary.instance.SetVariable("AutosavedAfterAlix", true);
			SaveManager.instance.SaveMissionData(false);
		}
		if (LocalStoryDictionary.instance.GetBool("WenZhi_Played") && !LocalStoryDictionary.instance.GetBool("AutosavedAfterWenZhi"))
		{
			LocalStoryDictionary.instance.SetVariable("AutosavedAfterWenZhi", true);
			SaveManager.instance.SaveMissionData(false);
		}
	}

	public override void ExitLevel()
	{
		// Mission results and the running totals are recorded only on the first completion. A
		// replay adds nothing more to PlayerKills, PlayerFootprint or KatyaPTSD.
		if (!GlobalStoryDictionary.instance.GetBool("Mission05_Done"))
		{
			GlobalStoryDictionary.instance.SetVariable("Mission05_Done", true);
			GlobalStoryDictionary.instance.SetVariable("MissionKills_California", LocalStoryDictionary.instance.GetInt("MissionKills"));
			GlobalStoryDictionary.instance.SetVariable("MissionFootprint_California", FootprintManager.instance.TotalFootprintValue);
			GlobalStoryDictionary.instance.SetVariable("Dead_WenZhi", LocalStoryDictionary.instance.GetBool("Dead_WenZhi"));
			GlobalStoryDictionary.instance.SetVariable("WenZhi_Witness", LocalStoryDictionary.instance.GetBool("WenZhi_Witness"));
			GlobalStoryDictionary.instance.SetVariable("GotMetamapper", LocalStoryDictionary.instance.GetBool("GotMetamapper"));
			GlobalStoryDictionary.instance.SetVariable("CaliforniaSocialEngineeringSuccess", LocalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringSuccess"));
			GlobalStoryDictionary.instance.SetVariable("PlayerKills", GlobalStoryDictionary.instance.GetInt("PlayerKills") + LocalStoryDictionary.instance.GetInt("MissionKills"));
			GlobalStoryDictionary.instance.SetVariable("PlayerFootprint", GlobalStoryDictionary.instance.GetInt("PlayerFootprint") + FootprintManager.instance.TotalFootprintValue);
			GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + LocalStoryDictionary.instance.GetInt("MissionKills"));
		}
		// A social engineering success on a replay is still carried into the global dictionary,
		// even though the block above is skipped once Mission05_Done is set.
		if (!GlobalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringSuccess") && LocalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringSuccess"))
		{
			GlobalStoryDictionary.instance.SetVariable("CaliforniaSocialEngineeringSuccess", true);
		}
		if (GlobalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringSuccess") || GlobalStoryDictionary.instance.GetBool("Mission05_California" + SteamStatsAndAchievements.SOCIALENGINEER_SUFIX))
		{
			ProdLog.Log("CaliforniaSocialEngineeringSuccess True");
		}
		// Integer percentage of collectible intel found, truncated: 7 of 9 items gives 7 * 100 / 9
		// = 77. The multiply comes first so small counts are not truncated to zero.
		int intelPC = FootprintManager.instance.IntelObtained * 100 / InfoLevel.instance.CollectibleIntelCount;
		// Only a better intel percentage overwrites the stored one, so replaying with less intel
		// keeps the earlier best.
		if (intelPC > GlobalStoryDictionary.instance.GetInt("Mission05_Intel"))
		{
			GlobalStoryDictionary.instance.SetVariable("Mission05_Intel", intelPC);
		}
		base.ExitLevel();
	}
}
