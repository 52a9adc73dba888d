/*
 * Singleton that gathers every SecurityZone at Awake and answers static queries about the player.
 * GetSecurityLevel resolves a level in this order: exfiltration missions first, then the override,
 * then the zone containing the character, then the level's ambient value. GetClearance maps that
 * level and the player's outfit to Ignore, Arrest or Engage. The override flag and level are set
 * through static calls and written to and read from save data as strings.
 */
using System;
using UnityEngine;
using EnumOptimization.Generics;

public class SecurityZoneManager : MonoBehaviour {
	public static SecurityZoneManager instance;
	
	[HideInInspector]
	private SecurityZone[] sectors;
	private bool useOverrideSecurityLevel;
	private SecurityLevel overrideSecurityLevel;
	
	private GameObject player;
	
	/// <summary>
	/// These names become save keys through ToString, so renaming them stops existing saves from
	/// loading.
	/// </summary>
	private enum SavedSecZoneData {
		useOverrideSecurityLevel,
		overrideSecurityLevel
	}
	
	void Awake()
	{ instance = this;
		
		// Zones are captured once; any SecurityZone created after Awake is never checked.
		sectors = Array.ConvertAll(FindObjectsOfType(typeof(SecurityZone)), item => item as SecurityZone);
	}
	
	void OnGUI()
	{	if(!MissionFlowManager.gameHasStarted || !CheatManager.instance.debuggingMode) return;
		// Runs only while the game has started and debugging is on, and looks up the player on
		// every GUI call.
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		
		var playerProfile = player.GetComponent<AgentInit>().IsLowProfile();
		//this is for debugging
		var text = "Player "+(PlayerHasClearance()?"cleared":"NOT cleared")+" / Outfit: "+(playerProfile?"low profile":"covert ops")+" / SecLVL: "+GetSecurityLevel(player);
		
		var position = new GUIContent(text);
		var size = GUIStyles.Debugging.CalcSize(position);
		
		GUI.Label(new Rect(Screen.width / 2f - size.x / 2, 40, size.x, 18), position, GUIStyles.Debugging);
	}
	
	/// <summary>
	/// AI always gets Ignore. For the player, low profile in LowSecurity gives Arrest, while covert
	/// ops in Public gives Arrest. Any other tag falls through to the exception.
	/// </summary>
	public static Clearance GetClearance(GameObject character)
	{	if(character.CompareTag("AI")) return Clearance.Ignore;
		
		if(character.CompareTag("Player"))
		{	SecurityLevel securityLvl = SecurityZoneManager.GetSecurityLevel(character);
			bool playerLowProfileOutfit = (character.GetComponent<AgentInit>()).IsLowProfile();
			
			//If the player tries to enter a more secure zone with his low profile outfit, he gets arrested
			if(playerLowProfileOutfit)
			{	switch(securityLvl)
				{	case SecurityLevel.Public:
						return Clearance.Ignore;
					case SecurityLevel.LowSecurity:
						return Clearance.Arrest;
					case SecurityLevel.HighSecurity:
						return Clearance.Engage;
				}
			}
			//If a player has the covert ops outfit he gets arrested when he blows his cover (triggers an alarm) in the public sector
			else
			{	switch(securityLvl)
				{	case SecurityLevel.Public:
						return Clearance.Arrest;
					case SecurityLevel.LowSecurity:
						return Clearance.Engage;
					case SecurityLevel.HighSecurity:
						return Clearance.Engage;
				}
			}  
		}
		
		throw new Exception("Couldn't get clearance level.");
	}
	
	public static bool PlayerHasClearance()
	{	if(instance.player == null) instance.player = GameObject.FindGameObjectWithTag("Player");
		
		return SecurityZoneManager.GetClearance(instance.player) == Clearance.Ignore;
	}
	
	public static SecurityLevel GetSecurityLevel(GameObject character)
	{	//If the mission is an exfiltration, it's a high security
		// Precedence: a HighSecurity override applies everywhere, while a LowSecurity override
		// only raises Public zones. For example, with a LowSecurity override, a Public zone gives
		// LowSecurity, a HighSecurity zone keeps HighSecurity, and outside all zones the ambient
		// level is returned.
		if(InfoLevel.instance.missionType == Objective.MissionType.Exfiltrate) return SecurityLevel.HighSecurity;
		
		//Check if the security level is overriden
		if(instance.useOverrideSecurityLevel && instance.overrideSecurityLevel == SecurityLevel.HighSecurity)
		{	return instance.overrideSecurityLevel;
		}
		
		//Check the security zone we're in and return its security level if we should
		for(int i = 0; i < instance.sectors.Length; i++)
		{	if(instance.sectors[i].Contains(character))
			{	if(instance.useOverrideSecurityLevel && instance.overrideSecurityLevel == SecurityLevel.LowSecurity && instance.sectors[i].securityLevel == SecurityLevel.Public)
				{	return instance.overrideSecurityLevel;
				}else return instance.sectors[i].securityLevel;
			}
		}
		
		return InfoLevel.instance.ambientSecurityLevel;
	}
	
	public static void OverrideSecurityLevels(SecurityLevel securityLevel)
	{	instance.useOverrideSecurityLevel = true;
		instance.overrideSecurityLevel = securityLevel;
	}
	
	public static void ResetOriginalSecurityLevels()
	{	instance.useOverrideSecurityLevel = false;
	}
	
	public void SaveData(ref MissionSaveData data)
	{	var serializer = SaveSerialization.GetNewSerializer();
		
		SaveSerialization.Append(ref serializer, SavedSecZoneData.useOverrideSecurityLevel.ToString(), useOverrideSecurityLevel);
		SaveSerialization.Append(ref serializer, SavedSecZoneData.overrideSecurityLevel.ToString(), (System.Enum)overrideSecurityLevel);
		
		data.secZoneManager = serializer.ToString();
	}
	
	public void LoadData(SaveDictionary saveDict)
	{	useOverrideSecurityLevel = bool.Parse(saveDict[SavedSecZoneData.useOverrideSecurityLevel.ToString()]);
		overrideSecurityLevel = Enum<SecurityLevel>.Parse(saveDict[SavedSecZoneData.overrideSecurityLevel.ToString()], false, true);
	}
}
