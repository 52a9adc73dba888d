/*
 * Tracks objective progress for the Cleaner, Exfiltrate and SmashAndGrab mission types. StartLevel
 * prepares the level's mission type by counting targets, posting the first goal text, enabling or
 * disabling exfil triggers and placing markers. After that, OnPickedUpObject counts intel pickups
 * and Timer polls the footprint manager's defeated-AI counts. The HasReachedExfilLocation methods
 * close the mission when an exfil trigger is reached. These methods share the counters, the
 * hasCollectedObjectives flag and the parent-to-marker map, so StartLevel must run before pickups
 * or timer ticks are handled.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorLibrary;
using UnityEngine;

public class ObjectivesCM : ObjectivesScript
{
	protected string triggerTag = "ExfilTrigger";
	/// <summary>
	/// These strings equal the names of the exfil methods below and are compared with the function
	/// a trigger's MissionScriptFunction has selected.
	/// </summary>
	protected string functionExfilTrigger = "HasReachedExfilLocation_Exfiltrate";
	protected string functionSmashAndGrabExfilTrigger = "HasReachedExfilLocation_SmashAndGrab";
	protected string functionAllmissionsTrigger = "HasReachedExfilLocation_AllMissions";
	public static string objectiveCleaner = "fe8f06bb-37fb-45d4-a09d-9b15f4b4b733";
	public static string objectiveSmashAndGrab = "f9b421b6-69ae-4052-8599-e66248636558";
	public static string objectiveSmashAndGrabExfil = "3355555-7d3c-45ca-8cd1-d36a917ff656";
	public static string objectiveExfil = "33bc1701-7d3c-45ca-8cd1-d36a917ff656";
	public InfoLevel infoLevel;
	public int numberAIsInLevel;
	private int numberIntelObjectivesInLevel;
	private int countPickedIntel;
	/// <summary>
	/// Starts at -1 so the first Timer tick normally sees a different count and writes the initial
	/// Cleaner goal text.
	/// </summary>
	public int previousCounter = -1;
	private bool hasCollectedObjectives;
	/// <summary>
	/// Maps each marked object to the marker created for it, so a marker can be removed later from
	/// its parent object alone.
	/// </summary>
	private Dictionary<GameObject, GameObject> dictParent_Marker;
	private string eventTagToCheck = "ObjectiveItem";
	private string textSmashGrab;
	private string textCleaner;
	private string textExfil;
	
	/// <summary>
	/// Reacts only while intel is still outstanding and only if the mission objective table holds
	/// the smash-and-grab objective.
	/// </summary>
	protected override void OnPickedUpObject (PickableIObject picked)
	{
		if (!hasCollectedObjectives && MissionObjectiveManager.instance.MissionObjectivesDict.ContainsKey(objectiveSmashAndGrab))
		{
			// A pickup counts only if it is Intel, carries the objective tag, and the total has
			// not been reached. With 3 intel, the second pickup sets the goal to the name plus "
			// 2/3".
			if (picked.pickableType == PickableObjectType.Intel && picked.tag == eventTagToCheck && numberIntelObjectivesInLevel != countPickedIntel)
			{
				// StartLevel normally fills this with localized text, so the objective's own name
				// is used only when that text is empty.
				if (string.IsNullOrEmpty(textSmashGrab))
				{
					textSmashGrab = MissionObjectiveManager.instance.MissionObjectivesDict[objectiveSmashAndGrab].name;
				}
				countPickedIntel ++;
				string text = " " + countPickedIntel+"/"+numberIntelObjectivesInLevel;
				string name = textSmashGrab;
				UpdateGoal(objectiveSmashAndGrab, name+text, Objective.Status.Active);
				
				RemoveObjectiveMarker(picked.gameObject);
				
			}
			
			// Before StartLevel sets the intel count, both values are zero, which would satisfy
			// this at once. The count must therefore be taken first.
			if (numberIntelObjectivesInLevel == countPickedIntel)
			{
				hasCollectedObjectives = true;
				ObjectiveAchieved(objectiveSmashAndGrab, true);
				// Once all intel is held, enables and marks the tagged exfil triggers assigned to
				// the smash-and-grab exfil function or to the all-missions function, then
				// activates the exfil objective.
				List<InteractableObject> allTriggers = MiscUtils.GetInteractableObjectByType(typeof(MissionObjectiveTrigger));
				for (int i = 0; i < allTriggers.Count; i ++)
				{
					MissionObjectiveTrigger missionTrigger = allTriggers[i] as MissionObjectiveTrigger;
					MissionScriptFunction script = missionTrigger.GetComponent<MissionScriptFunction>();
					string function = script.GetSelectedFunction();
					if (missionTrigger.tag == triggerTag)
					{
						if (function == functionSmashAndGrabExfilTrigger || function == functionAllmissionsTrigger)
						{
							allTriggers[i].collider.enabled = true;
							AddObjectiveMarker(missionTrigger.gameObject, MarkerHandler.ObjectiveType.Primary, string.Empty, objectiveSmashAndGrab);
						}
					}
				}
				
				MissionObjectiveManager.instance.SwitchObjectiveState(objectiveSmashAndGrabExfil, Objective.Status.Active, true);
				
				MissionObjectiveManager.RefreshObjectivesHUD();
			}

		}
	}
	
	public ObjectivesCM()
	{
		objectivesAccomplished = new HashSet<string>();
		dictParent_Marker = new Dictionary<GameObject, GameObject>();
		// Requires an object tagged InfoLevel in the scene; its missionType selects every branch
		// in this class.
		infoLevel = GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<InfoLevel>();
	}
	
	public override void ExitLevel ()
	{
		base.ExitLevel ();
		// The achievement unlocks only when all four story flags are set.
		if (GlobalStoryDictionary.instance.GetBool("CM_Loft_Done") && GlobalStoryDictionary.instance.GetBool("CM_Interpol_Done") && GlobalStoryDictionary.instance.GetBool("CM_Corporate_Done") && GlobalStoryDictionary.instance.GetBool("CM_ConstructionSite_Done") )
		{
			UnlockAchievement(SteamStatsAndAchievements.Achievement.Sidetracked);
		}
		switch (infoLevel.missionType)
		{
		case Objective.MissionType.Cleaner:
			break;
		case Objective.MissionType.Exfiltrate:
			break;
		case Objective.MissionType.SmashAndGrab:
			break;
		case Objective.MissionType.Overwatch:
			break;
		case Objective.MissionType.Survivor:
			break;
		}
	}
	
	public override void StartLevel()
	{
		base.StartLevel();
		switch (infoLevel.missionType)
		{
		case Objective.MissionType.Cleaner:
			// The target counts tagged AI still present plus those already purged, e.g. 8 tagged
			// plus 2 purged gives 10.
			numberAIsInLevel = GameObject.FindGameObjectsWithTag("AI").Length + FootprintManager.instance.AiPurgeCount;
			break;
		case Objective.MissionType.Exfiltrate:
			// Setup runs only for the agent role or in co-op multiplayer, and the same gate
			// appears in the SmashAndGrab case and in Timer.
			if (GameInfo.gameRole == GameRole.Agent || GameInfo.gameMode == GameMode.MultiCoop)
			{
				List<InteractableObject> allTriggers = MiscUtils.GetInteractableObjectByType(typeof(MissionObjectiveTrigger));
				for (int i = 0; i < allTriggers.Count; i ++)
				{
					string function = allTriggers[i].GetComponent<MissionScriptFunction>().GetSelectedFunction();
						
					MissionObjectiveTrigger missionTrigger = allTriggers[i] as MissionObjectiveTrigger;
					if (missionTrigger.tag == triggerTag)
					{
						if (function.Equals(functionExfilTrigger) || function.Equals(functionAllmissionsTrigger))
						{
							allTriggers[i].collider.enabled = true;
							AddObjectiveMarker(allTriggers[i].gameObject, MarkerHandler.ObjectiveType.Primary, string.Empty, objectiveExfil);
						}
					}
				}
				
				// Exfiltrate levels force every security zone to high security.
				SecurityZoneManager.OverrideSecurityLevels(SecurityLevel.HighSecurity);
				
				textExfil = MissionObjectiveManager.instance.MissionObjectivesDict[objectiveExfil].name;
				UpdateGoal(objectiveExfil, textExfil, Objective.Status.Active);
			}
			break;
		case Objective.MissionType.SmashAndGrab:
			textSmashGrab = LocalizationGUI.instance.GetLocalizedText("SmashAndGrabObjective");
			if (GameInfo.gameRole == GameRole.Agent || GameInfo.gameMode == GameMode.MultiCoop)
			{
				// Every tagged pickable found here becomes one unit of the intel total and gets a
				// primary marker.
				List<InteractableObject> allPickables = MiscUtils.GetInteractableObjectByTagName(eventTagToCheck);
				numberIntelObjectivesInLevel = allPickables.Count;
				string text = " " + countPickedIntel+"/"+numberIntelObjectivesInLevel;
				string name = textSmashGrab;		
				UpdateGoal(objectiveSmashAndGrab, name+text, Objective.Status.Active);
				
				List<InteractableObject> allTriggers = MiscUtils.GetInteractableObjectByType(typeof(MissionObjectiveTrigger));
				for (int i = 0; i < allTriggers.Count; i++)
				{
					MissionObjectiveTrigger missionTrigger = allTriggers[i] as MissionObjectiveTrigger;
					// Exfil triggers stay disabled until OnPickedUpObject re-enables them after
					// the last intel is taken.
					if (missionTrigger.tag == triggerTag)
					{
						allTriggers[i].collider.enabled = false;
					}
				}
				
				for (int i = 0; i < allPickables.Count; i ++)
				{
					AddObjectiveMarker(allPickables[i].gameObject, MarkerHandler.ObjectiveType.Primary, string.Empty, objectiveSmashAndGrab);
				}
				
				
			}
			break;
			case Objective.MissionType.Overwatch:
			break;
		case Objective.MissionType.Survivor:
			break;
		}
		
		// Start intro if not loading a save...
		if (!MissionFlowManager.IsLoadingFromSave)
		{
			CNodeStructure structure = CLocalData.Instance.GetNodeStructure("RadioMessages");
			if (structure != null)
			{
				// If a starting radio node is tagged "Insertion", the insertion radio message
				// plays; if not, or if there is no radio structure, the mission intro fades in
				// instead.
				if (structure.Meta.StartingNodes.FirstOrDefault(n => n.GetParameter(CName.Tag, false).StringValue == "Insertion") != null)
				{
					RadioMessageTrigger.PlayRadioMessage("Insertion");
				}
				else
				{
					MissionIntro.instance.FadeIn();
				}
			}
			else
			{
				MissionIntro.instance.FadeIn();
			}
		}
	}
	
	/// <summary>
	/// Dictionary.Add throws if the same parent is registered twice, so each object can carry only
	/// one tracked marker.
	/// </summary>
	public void AddObjectiveMarker(GameObject markerParent, MarkerHandler.ObjectiveType type, string tooltip, string objectiveId)
	{
		GameObject marker = MissionObjectiveManager.instance.AddObjectiveMarker(markerParent, type, tooltip, objectiveId, false, Vector3.zero);
		dictParent_Marker.Add(markerParent, marker);
	}
		
	/// <summary>
	/// The parent must have been registered through AddObjectiveMarker, because the dictionary
	/// indexer throws on an unknown key.
	/// </summary>
	public void RemoveObjectiveMarker(GameObject markerParent)
	{
		MissionObjectiveManager.instance.RemoveObjectiveMarker(dictParent_Marker[markerParent]);
		dictParent_Marker.Remove(markerParent);
	}
	
	public override void Timer()
	{
		base.Timer();
		if (!GameInfo.IsTutorial())
		{
			switch (infoLevel.missionType)
			{
			case Objective.MissionType.Cleaner:
				if (string.IsNullOrEmpty(textCleaner))
				{
					textCleaner = LocalizationGUI.instance.GetLocalizedText("CleanerObjective");
				}
				if (GameInfo.gameRole == GameRole.Agent || GameInfo.gameMode == GameMode.MultiCoop)
				{
					// Progress is dead plus unconscious non-reinforcement AI plus purged AI,
					// compared with the total fixed in StartLevel.
					int count = FootprintManager.instance.DeadCountNonReinforcements + FootprintManager.instance.UnconciousCountNonReinforcements + FootprintManager.instance.AiPurgeCount;
					// The goal text is rewritten only when the count changes, e.g. from " 3/10" to
					// " 4/10".
					if (count != previousCounter)
					{
						previousCounter = count;
						string text = " " + previousCounter+"/"+numberAIsInLevel;
						string name = textCleaner;
						UpdateGoal(objectiveCleaner, name+text, Objective.Status.Active);
						
					}
					
					if (count == numberAIsInLevel)
					{
						ObjectiveAchieved(objectiveCleaner, true);
						ExitLevel();
					}
				}
				break;
		case Objective.MissionType.Exfiltrate:
			break;
		case Objective.MissionType.SmashAndGrab:
			break;
		case Objective.MissionType.Overwatch:
			break;
		case Objective.MissionType.Survivor:
			break;
		}
		}
	}
	
	/// <summary>
	/// Dispatches to the Exfiltrate or SmashAndGrab handler for the level's mission type; other
	/// types do nothing.
	/// </summary>
	public void HasReachedExfilLocation_AllMissions(MissionObjectiveTrigger objectiveTrigger)
	{
		switch (infoLevel.missionType)
		{
		case Objective.MissionType.Cleaner:
			break;
		case Objective.MissionType.Exfiltrate:
		HasReachedExfilLocation_Exfiltrate(objectiveTrigger);
			break;
		case Objective.MissionType.SmashAndGrab:
			HasReachedExfilLocation_SmashAndGrab(objectiveTrigger);
			break;
		case Objective.MissionType.Overwatch:
			break;
		case Objective.MissionType.Survivor:
			break;
		}
	}
	
	public void HasReachedExfilLocation_Cleaner(MissionObjectiveTrigger objectiveTrigger)
	{
		switch (infoLevel.missionType)
		{
		case Objective.MissionType.Cleaner:
			ObjectiveAchieved(objectiveCleaner, true);
			ExitLevel();
			break;
		}
	}
	
	/// <summary>
	/// Completes only on Exfiltrate levels, so a trigger assigned to this function does nothing on
	/// other mission types.
	/// </summary>
	public void HasReachedExfilLocation_Exfiltrate(MissionObjectiveTrigger objectiveTrigger)
	{
		switch (infoLevel.missionType)
		{
		case Objective.MissionType.Exfiltrate:
			ObjectiveAchieved(objectiveExfil, true);
			ExitLevel();
			break;
		}
	}
	
	public void HasReachedExfilLocation_SmashAndGrab(MissionObjectiveTrigger objectiveTrigger)
	{
		switch (infoLevel.missionType)
		{
		case Objective.MissionType.SmashAndGrab:
			// Reaching exfil before all intel is collected does nothing.
			if (hasCollectedObjectives)
			{
				ObjectiveAchieved(objectiveSmashAndGrabExfil, true);
				// Detaches the pickup handler so pickups made after exfil no longer change the
				// counters.
				footprintManager.PickedupIObjectEvent -= OnPickedUpObject;
				ExitLevel();
			}
			break;
		}
	}
	
	public void HasReachedExfilLocation_SmashAndGrab_Overwatch(MissionObjectiveTrigger objectiveTrigger)
	{
		switch (infoLevel.missionType)
		{
		case Objective.MissionType.Overwatch:
			break;
		}
	}
	
	public void HasReachedExfilLocation_SmashAndGrab_Survivor(MissionObjectiveTrigger objectiveTrigger)
	{
		switch (infoLevel.missionType)
		{
		case Objective.MissionType.Survivor:
			break;
		}
	}
}
