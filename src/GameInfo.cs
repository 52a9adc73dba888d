/*
 * Holds process-wide game state in static fields and answers questions about it: mode, role,
 * player names, the loaded scene, and pause or chat status. Most helpers read
 * Application.loadedLevelName or the gameMode and gameRole fields, so their answers change as soon
 * as those values change. GameVersionUtil turns version strings into GameVersion values by trying,
 * in turn, the exact enum name, a table of older names and a rewritten form. IntFlag pairs a name
 * with an integer and is stored in flagDic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct IntFlag
{
	public string flagName;

	public int flagValue;

	public IntFlag(string flagName, int flagValue)
	{
		this.flagName = flagName;
		this.flagValue = flagValue;
	}
}

public static class GameVersionUtil
{
    /// <summary>
    /// Names that do not match an enum member directly; they are looked up only after a direct
    /// parse fails.
    /// </summary>
    public static Dictionary<string, GameVersion> obsoleteAndOddities = new Dictionary<string, GameVersion>()
    {
        { "Version 0.7", GameVersion.v07 },
        { "Version 0.7.1c2", GameVersion.v07p1 },
        { "Version 0.8", GameVersion.v08 },
        { "Version 0.8pb3", GameVersion.v08pb3 },
        { "Version 0.8pb4", GameVersion.v08pb4 }
    };

    public static GameVersion StringToGV(string gameVersionName) 
    {
        GameVersion gameVersion;
        if (EnumOptimization.Generics.Enum<GameVersion>.TryParse(gameVersionName, out gameVersion))
        {
            return gameVersion;
		}
        else if (obsoleteAndOddities.TryGetValue(gameVersionName, out gameVersion))
        {
            return gameVersion;
        }
        else if (EnumOptimization.Generics.Enum<GameVersion>.TryParse("Version " + gameVersionName.Substring(1), out gameVersion))
        {
            return gameVersion;
        }
        else
        {
            Debug.LogError("Can't parse " + gameVersionName + " the game version and neither it seems to be one of older game version names. Returning the latest gameversion!");
            // Enum.GetValues sorts members by underlying value, so the last element is the member
            // with the largest value.
            var gameVersions = (GameVersion[])Enum.GetValues(typeof(GameVersion));
            return gameVersions[gameVersions.Length - 1];
        }
    }
}

public class GameInfo : MonoBehaviour
{
	public const string LobbyLevelName = "Lobby";

	public static bool isNetworkSetup;

	public static GameMode gameMode = GameMode.Single;

	public static GameRole gameRole = GameRole.Agent;

	public static GameRoleID gameRoleID = GameRoleID.AgentOne;

	public static bool isServer = false;

	public static bool isClient = false;

	public static string currentName = "Me";

	public static string otherName = "Other";

	public static GameLanguage currentLanguage = GameLanguage.English;

	/// <summary>
	/// A List, so the same flag name can appear more than once.
	/// </summary>
	public static List<IntFlag> flagDic = new List<IntFlag>();

	public static string KBEHQName = "KBEHQ";

	public static string SafehouseName = "HotelSafehouse";

	/// <summary>
	/// Read by IsAlnevan and IsHackerInDialogue.
	/// </summary>
	public static MCView MCGameView = MCView.Normal;

	public static bool IsLoadingFromKBE;

	public static LobbyCoopMenu.GameType LobbyGameType;

	public static LobbyCoopMenu.MissionType LobbyMissionType;

	public static bool QuitGame;

	public static GameVersion GameVersion = global::GameVersion.v1061;

	public static int buildNumber = 0;

	public static bool hasJoinedGameDirectlyFromSteam;

	private static bool hasLoadedLevel;

	public static bool IsPaused
	{
		get
		{
			// Counts as paused only when the time scale is exactly zero; slow motion does not
			// count.
			return Time.timeScale == 0f;
		}
	}

	public static bool IsChatOpened
	{
		get
		{
			return (AgentTextChatManager.instance != null && AgentTextChatManager.instance.IsEnabled) || (HackerTextChatManager.instance != null && HackerTextChatManager.instance.IsEnabled);
		}
	}

	public static bool IsOnlyPlayerInCoop
	{
		get
		{
			// Also true in versus mode, since IsMulti includes MultiVersus; it requires this
			// client to be the master client and alone in the room.
			return IsMulti() && PhotonNetwork.isMasterClient && PhotonNetwork.room != null && PhotonNetwork.room.playerCount == 1;
		}
	}

	public static bool IsAlnevan
	{
		get
		{
			return MCGameView == MCView.Alnevan3rdPerson;
		}
	}

	public static bool IsHackerInDialogue
	{
		get
		{
			return MCGameView == MCView.Dialogue;
		}
	}

	public static bool IsTutorial()
	{
		return Application.loadedLevelName == "Mission00_Mexico";
	}

	public static bool IsKBEHQ()
	{
		// Both the headquarters scene name and the safehouse scene name count.
		if (GetLevelName().Equals(KBEHQName) || GetLevelName().Equals(SafehouseName))
		{
			return true;
		}
		return false;
	}

	public static bool IsMulti()
	{
		if (gameMode == GameMode.MultiCoop || gameMode == GameMode.MultiVersus)
        {
			return true;
		}
		return false;
	}

	public static bool IsSingle()
	{
		if (gameMode == GameMode.Single)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// In single player the local name is the agent's name; in multiplayer it is the agent's name
	/// only when the local role is Agent, and otherwise otherName is returned.
	/// </summary>
	public static string GetAgentName()
	{
		if (gameMode == GameMode.Single)
		{
			return currentName;
		}
		if (gameRole == GameRole.Agent)
		{
			return currentName;
		}
		return otherName;
	}

	/// <summary>
	/// Mirrors GetAgentName: the MC name is the local name only in multiplayer with a role other
	/// than Agent.
	/// </summary>
	public static string GetMCName()
	{
		if (gameMode == GameMode.Single)
		{
			return otherName;
		}
		if (gameRole == GameRole.Agent)
		{
			return otherName;
		}
		return currentName;
	}

	/// <summary>
	/// Single player counts the local player as the server; in multiplayer, isServer decides.
	/// </summary>
	public static string GetServerName()
	{
		if (gameMode == GameMode.Single)
		{
			return currentName;
		}
		if (isServer)
		{
			return currentName;
		}
		return otherName;
	}

	public static string GetClientName()
	{
		if (gameMode == GameMode.Single)
		{
			return otherName;
		}
		if (isServer)
		{
			return otherName;
		}
		return currentName;
	}

	public static bool IsThirdPersonPlayer(Collider col)
	{
		// A collider counts only if its tag matches the local role: "Player" for the agent,
		// "PlayerAlnevan" for the MC.
		return (col.tag.Equals("Player") && gameRole == GameRole.Agent) || (col.tag.Equals("PlayerAlnevan") && gameRole == GameRole.MC);
	}

	public static bool IsThirdPersonPlayer()
	{
		// The agent always plays in third person; the MC does so only while its view is
		// Alnevan3rdPerson.
		return gameRole == GameRole.Agent || (IsAlnevan && gameRole == GameRole.MC);
	}

	/// <summary>
	/// Unity calls this after a scene loads; it sets hasLoadedLevel and logs the scene name.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		hasLoadedLevel = true;
		Debug.Log("Level loaded: " + Application.loadedLevelName);
	}

	public static string GetLevelName()
	{
		string loadedLevelName = Application.loadedLevelName;
		return loadedLevelName;
	}

	public static bool IsCinematicScene()
	{
		string loadedLevelName = Application.loadedLevelName;
		return loadedLevelName.Equals("EndCinematicRogue") || loadedLevelName.Equals("EndCinematicLoyal") || loadedLevelName.Equals("IntroCinematic") || loadedLevelName.Equals("StartLogo");
	}

	public static bool TryGetCurrentLevel(out GameLevels gameLevel)
	{
		string levelName = GetLevelName();
		// IsDefined matches only the exact, case-sensitive member name.
		if (Enum.IsDefined(typeof(GameLevels), levelName))
		{
			gameLevel = (GameLevels)Enum.Parse(typeof(GameLevels), levelName);
			return true;
		}
		Debug.LogError("Can't find the level name in the game levels enum");
		// On failure the out value falls back to KBEHQ, so callers must check the return value
		// before using it.
		gameLevel = GameLevels.KBEHQ;
		return false;
	}

	public static bool IsChallengeMap()
	{
		string levelName = GetLevelName();
		return IsChallengeMap(levelName);
	}

	public static bool IsChallengeMap(string levelName)
	{
		// For example, "CM_Loft" counts as a challenge map, and the prefix check is
		// case-sensitive.
		return levelName.StartsWith("CM_");
	}

	public static bool IsLockPicking()
	{
		return LockPickingHUD.instance != null && LockPickingHUD.instance.IsVisible;
	}
}
