using UnityEngine;

/// <summary>
/// This class has all helper functions which return information about storylinefiles and their mission numbers.
/// </summary>
public static class GameInfoHelper
{

    private static int[] storyLineMissionNumbers;
    /// <summary>
    /// Returns the array of unique mission numbers of all game levels. It is computed only once.
    /// </summary>
    public static int[] StoryLineMissionNumbers
    {
        get
        {
            // Cached on the first read; later reads return the same array instance, so callers
            // that change it change it for everyone.
            return storyLineMissionNumbers ?? (storyLineMissionNumbers = GetAllStorylineNumbers());
        }
    }

    //Pre: /
    //Post: The current gamerole id if in singleplayer, or the id of the player that I'm not playing as in my team in multiplayer.
    public static GameRoleID GetPartnerID()
    {
        try
        {
            if (GameInfo.gameMode == GameMode.Single)
                return GameInfo.gameRoleID;
            if (GameInfo.gameMode == GameMode.MultiCoop)
            {
                // Coop has one team, so every role other than AgentOne is paired with AgentOne.
                if (GameInfo.gameRoleID == GameRoleID.AgentOne)
                    return GameRoleID.MCOne;
                else
                    return GameRoleID.AgentOne;
            }
            // Any mode other than Singleplayer and MultiCoop pairs each agent with the mission
            // controller of the same number: AgentOne with MCOne, AgentTwo with MCTwo.
            if (GameInfo.gameRoleID == GameRoleID.AgentOne)
                 return GameRoleID.MCOne;
            if (GameInfo.gameRoleID == GameRoleID.AgentTwo)
                return GameRoleID.MCTwo;
            // Every role not matched above, MCTwo included, falls through to AgentTwo.
            if (GameInfo.gameRoleID == GameRoleID.MCOne)
                return GameRoleID.AgentOne;
            else
                return GameRoleID.AgentTwo;
        }
        catch
        {
            // If reading the game info throws, the player's own role is returned, the same result
            // as in singleplayer.
            return GameInfo.gameRoleID;
        }
    }

    /// <summary>
    /// Searches the photon network for a player with roleID. For example Agent1, MCOne.
    /// </summary>
    /// <param name="id">Role id of the player in photonnetwork players.</param>
    /// <returns>Photonplayer with role.</returns>

    public static PhotonPlayer GetPlayerWithRoleID(GameRoleID id)
    {
        var roomProps = PhotonNetwork.room.customProperties;
        object value = null;
        // The room properties map a role name to a player ID, so the lookup key is the enum's
        // name, e.g. "AgentOne".
        roomProps.TryGetValue(id.ToString(), out value);
        if (value != null)
        {
            // Loops up to the room's player count while indexing playerList, so both must have the
            // same length.
            for (int i = 0; i < PhotonNetwork.room.playerCount; i++)
            {
                // IDs are compared as strings because the stored property value comes back as an
                // object.
                if (value.ToString() == PhotonNetwork.playerList[i].ID.ToString())
                    return PhotonNetwork.playerList[i];
            }
            Debug.LogError("Searched, but couldn't find the player with id: " + id);
            return null;
        }
        Debug.LogError("No entry for " + id + " in the room settings.");
        return null;
    }

    /// <summary>
    /// Searches the photon network for a player with roleID. For example Agent1, MCOne.
    /// </summary>
    /// <param name="id">Role id of the player.</param>
    /// <returns>name of the photonplayer.</returns>
    public static string GetNameOfPlayerWithRoleID(GameRoleID id)
    {
        var roomProps = PhotonNetwork.room.customProperties;
        object value = null;
        roomProps.TryGetValue(id.ToString(), out value);
        if (value != null)
        {
            for (int i = 0; i < PhotonNetwork.room.playerCount; i++)
            {
                if (value.ToString() == PhotonNetwork.playerList[i].ID.ToString())
                    return PhotonNetwork.playerList[i].name;
            }
            // An empty name means either no player holds the role or no role entry exists; the two
            // cases return the same value and nothing is logged.
            return string.Empty;
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns true if both agents are present in the game, to see the state of them chatting, sending statics and so on.
    /// </summary>
    /// <returns>returns True if both agents are present in the game. False if one agent is not present.</returns>
    public static bool AreAgentsInGame()
    {
        // Each lookup that finds nothing logs an error, so calling this while an agent is absent
        // writes to the error log.
        if(GameInfoHelper.GetPlayerWithRoleID(GameRoleID.AgentOne) != null && GameInfoHelper.GetPlayerWithRoleID(GameRoleID.AgentTwo) != null)
        {
            return true;
        }
        return false;
    }

    public static bool IsAuthenticator()
    {
        // In singleplayer the local player always decides; in coop every agent decides; in other
        // modes only the master client does.
        if (GameInfo.gameMode == GameMode.Single)
        {
            return true;
        }

        if (GameInfo.gameMode == GameMode.MultiCoop)
        {
            if (GameInfo.gameRole == GameRole.Agent)
                return true;
            return false;
        }
        if (PhotonNetwork.isMasterClient)
        {
            return true;
        }
        return false;
    }

    public static PhotonPlayer GetAuthenticator()
    {
        if (IsAuthenticator())
        {
            // When the local player decides, they are returned directly without a room lookup.
            return PhotonNetwork.player;
        }
        if (GameInfo.gameMode == GameMode.MultiCoop)
        {
            // In coop the non-deciding side is an MC, and AgentOne is the player it defers to.
            return GameInfoHelper.GetPlayerWithRoleID(GameRoleID.AgentOne);
        }
        return PhotonNetwork.masterClient;
    }


    /// <summary>
    /// Get my avatar gameobject. Wrapper for Gameobject.findwithtag("player");
    /// </summary>
    /// <returns>Player gameobject</returns>
    public static GameObject GetMyAvatar()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        return player;
    }

    /// <summary>
    /// Used to get the player gameobject. (avatar or alnevan)
    /// </summary>
    /// <returns></returns>
    public static GameObject GetPlayerGameObject()
    {
        if (GameInfo.IsAlnevan)
        {
            return GameObject.FindGameObjectWithTag("PlayerAlnevan");
        }
        return GetMyAvatar();
    }

    public static GameObject GetMyAgent()
    {
        // With a single agent in the scene, the first object tagged Player is taken as the agent.
        if (GameInfo.gameMode == GameMode.Single || GameInfo.IsOnlyPlayerInCoop)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            return player;
        }
        if (GameInfo.gameRole == GameRole.MC)
        {
            GameObject[] agents = GameObject.FindGameObjectsWithTag("Player");
            for (int i = 0; i < agents.Length; i++ )
            {
                // The MC's agent is the Player that is not owned locally; in Alnevan's view this
                // falls through to the error and returns null.
                if (GameInfo.MCGameView != MCView.Alnevan3rdPerson && !agents[i].GetPhotonView().isMine)
                {
                    return agents[i];
                }
            }
            Debug.LogError("Didn't find my agent");
        }
        // Agents outside the single-agent cases also get null here, and nothing is logged for
        // them.
        return null;
    }

    /// <summary>
    /// Use for screenshot/videoshots. I still think this is the only camera that has been fully implemented. 
    /// </summary>
    /// <returns>agentcamera</returns>
    public static GameObject GetAgentCamera()
    {
        GameObject agentCamera = GameObject.FindGameObjectWithTag("AgentCamera");
        return agentCamera;
    }

    /// <summary>
    /// Used for the panner camera, to do the snapshot panning. This only applies to MC.
    /// </summary>
    /// <returns></returns>
    public static GameObject GetMissionControllerCamera()
    {
        if (GameInfo.gameRole == GameRole.Agent)
        {
            Debug.LogError("Why are we asking the mission canera when we're the agent?");
            return null;

        }
        GameObject missionControllerCamera = GameObject.FindGameObjectWithTag("MissionControllerCamera");
        return missionControllerCamera;
    }

    /// <summary>
    /// NetworkCamera gets the outlines of cover from the terrain.
    /// </summary>
    /// <returns></returns>
    public static GameObject GetNetworkViewCamera()
    {
        GameObject networkViewCamera = GameObject.FindGameObjectWithTag("NetworkViewCamera");
        if (networkViewCamera == null)
        {
            Debug.LogError("NetworkViewCamera camera can not be found. Make sure that initialization of objects are in the correct order.");
        }
        return networkViewCamera;
    }

    /// <summary>
    /// Minimap camera. This camera also renders to mission control interface screens.
    /// </summary>
    /// <returns>minimap camera</returns>
    public static GameObject GetMinimapCamera()
    {
        // Only a non-Alnevan MC looks up the minimap camera; every other player gets null and
        // nothing is logged.
        if (GameInfo.gameRole == GameRole.MC && !GameInfo.IsAlnevan)
        {
            GameObject minimapCamera = GameObject.FindGameObjectWithTag("MinimapCamera");
            if (minimapCamera == null)
            {
                Debug.LogError("Minimap camera can not be found. Make sure that initialization of objects are in the correct order.");
            }
            return minimapCamera;
        }
        return null;
    }

    public static GameObject GetRadarCamera()
    {
        if (GameInfo.gameRole == GameRole.Agent)
        {
            GameObject radarCamera = GameObject.FindGameObjectWithTag("RadarCamera");
            return radarCamera;
        }
        Debug.LogError("The mc does not have radar camera.");
        return null;
    }

    public static GameObject GetMyMissionController()
    {
        if (GameInfo.gameRole == GameRole.MC)
        {
            GameObject missionControllerInterface = GameObject.FindGameObjectWithTag("MissionControlInterface");
            return missionControllerInterface;
        }
        else
        {
            Debug.LogError("Didn't find my mission controller interface");
            return null;
        }
    }

    public static bool TryGameLevelsToLevelNumber(GameLevels level, out MissionNumber missionNumber)
    {
        // The mission number comes from an attribute on the enum member, so a level without one
        // yields null.
        missionNumber = MiscUtils.GetAttributeOfType<MissionNumber>(level);
        if (missionNumber == null)
        {
            UnityEngine.Debug.LogError("There is a level with unspecified level number?: " + level);
            return false;
        }

        return true;
    }

	public static bool TryGetCurrentLevelNumber(out MissionNumber  missionNumber)
	{
		missionNumber = null;
        GameLevels unityLevel;
        if (GameInfo.TryGetCurrentLevel(out unityLevel))
		{
			missionNumber = MiscUtils.GetAttributeOfType<MissionNumber>(unityLevel);
			if (missionNumber == null)
			{
				UnityEngine.Debug.LogError("There is a level with unspecified level number?: " + unityLevel);
				return false;
			}
		}

		return missionNumber != null;
	}

    public static int[] GetAllStorylineNumbers()
    {
        var quests = new System.Collections.Generic.HashSet<int>();
        foreach (GameLevels l in System.Enum.GetValues(typeof(GameLevels)))
        {
            MissionNumber missionNumber;
            // Levels without a MissionNumber attribute are logged and skipped, and negative values
            // are left out; the HashSet keeps one entry per number, so two levels sharing mission
            // 3 give a single 3.
            if (GameInfoHelper.TryGameLevelsToLevelNumber(l, out missionNumber) && missionNumber.Value >= 0)
                quests.Add(missionNumber.Value);
        }
        // HashSet order is not guaranteed, so the array is not sorted by mission number.
        return System.Linq.Enumerable.ToArray(quests);
    }

  

}
