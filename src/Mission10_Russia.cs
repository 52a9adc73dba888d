/*
 * Drives the story objectives for the levels that share this class: the exterior level named
 * "Mission10_Russia", and any other level, which the code treats as the interior. On a fresh start
 * or a level transition, StartLevel sets up the goals for that level. The exterior adds the
 * infiltration goal and locks both level transitions. The interior completes that goal, adds the
 * kill-house goal and arms Grishin. Timer unlocks the transitions once their doors open, and
 * trigger callbacks record which entrance was used so the next StartLevel can place the player
 * there. Grishin being killed or knocked down ends the mission, and ExitLevel saves the mission's
 * statistics to the global story state.
 */
using UnityEngine;

public class Mission10_Russia : ObjectivesStory
{
    private DoorSecurity entranceMain;
    private DoorSecurity entranceSide;

    public override void StartLevel()
    {
        base.StartLevel();

        // Goal setup runs only on a fresh start or a transition between levels, not when a save is
        // resumed inside a level.
        if (MissionFlowManager.IsLoadingFromSave == false || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
        {
            if (GameInfo.GetLevelName() == "Mission10_Russia")
            {
                ObjectivesScript.AddGoal(
                    "InfiltrateEchoHotel",
                    LocalizationGUI.instance.GetLocalizedText("RussiaInfiltrateEchoHotel"),
                    Objective.Status.Active, Objective.Owner.Agent, false, 10000, true);

                // Marker slot 1 is the single primary marker; KillHouseReached and EndGame remove
                // slot 1 before reusing it.
                AddObjectiveMarker(1, "InfiltrateEchoHotel", MiscUtils.GetFirstInteractableObjectByTag("LevelTransitionMainEntrance").gameObject, MarkerHandler.ObjectiveType.Primary);
                // Both exits start deactivated, and only Timer turns them back on once the
                // matching door reports Unlocked.
                MiscUtils.GetFirstInteractableObjectByTag("LevelTransitionMainEntrance").IsDeactivated = true;
                MiscUtils.GetFirstInteractableObjectByTag("LevelTransitionSecretEntrance").IsDeactivated = true;
                RadioMessageTrigger.PlayRadioMessage("Insertion");
            }
            else
            {
                // BackEntrance is written by TriggerNearBackEntrance or TriggerNearMainEntrance in
                // the exterior level. When it is true, the avatar is moved to the back-entrance
                // waypoint's position and rotation instead of the default spawn.
                if (LocalStoryDictionary.instance.GetBool("BackEntrance") == true)
                {
                    GameObject ourPlayer = GameInfoHelper.GetMyAvatar();
                    ourPlayer.transform.position = FindWaypoint("WP BackEntrance 1").transform.position;
                    ourPlayer.transform.rotation = FindWaypoint("WP BackEntrance 1").transform.rotation;
                }

                RadioMessageTrigger.PlayRadioMessage("EnterBunker");

                // Arriving in this level counts as the infiltration, so that goal is closed before
                // the next one is added.
                UpdateGoal("InfiltrateEchoHotel", Objective.Status.Completed);

                ObjectivesScript.AddGoal(
                    "ReachTheKillHouse",
                    LocalizationGUI.instance.GetLocalizedText("RussiaReachTheKillHouse"),
                    Objective.Status.Active, Objective.Owner.Agent, false, 10000, true);

                AddObjectiveMarker(1, "ReachTheKillHouse", MiscUtils.GetFirstInteractableObjectByTag("KillHouseMarker").gameObject, MarkerHandler.ObjectiveType.Primary);
                // Dead_WenZhi is a global flag, so this character stays removed in this level if
                // an earlier mission recorded the death.
                if (GlobalStoryDictionary.instance.GetBool("Dead_WenZhi") == true)
                {
                    ConversationBindNames.Instance.GetParticipantFromBindName("WenZhi").Despawn();
                }

                // Now we give Katya the weapon.

                // Find back holster on Katya.
                Joints joints = ConversationBindNames.Instance.GetParticipantFromBindName("Grishin").GameObject.GetComponent<Joints>();

                // Spawn a Grishin 1911 and animate it. (make it not a pickup)
                GameObject obj = GunSpawner.SpawnGun(Vector3.zero, Quaternion.identity, WeaponType.Grishin1911,
                                                               false);
                // The gun is spawned at the origin and then placed by hand. The false argument
                // follows the existing note that it is not a pickup.
                Weapon w = obj.GetComponent<Weapon>();

                // Rotation is set before position so that the offset on the next line is measured
                // in the final orientation.
                w.transform.rotation = joints.holster.rotation;
                // The gun is shifted so that its handAttachmentJoint, not its root, lands on the
                // holster. For example, if the hand joint sits 0.1 above the root, the root ends
                // up 0.1 below the holster point.
                w.transform.position = joints.holster.position - (w.handAttachmentJoint.position - w.transform.position);
                // Parenting to the holster makes the gun follow the character's animation from
                // here on.
                w.transform.parent = joints.holster;

                // Then let's give her the weapon.
                w.InitInventoryWeapon(string.Empty);

                // On the interior path the screen is faded in only after the player, goals and
                // weapon are in place.
                MissionIntro.instance.FadeIn();
            }
        }

        // Unlike the block above, this check also runs when a save is loaded, so the trigger is
        // disabled every time the level starts.
        if (GameInfo.GetLevelName() == "Mission10_EchoHotel")
        {
            // RussiaExteriorKillcount counts deaths and knockdowns in the exterior level. With 4
            // the "patrol neutralised" announcement is disabled; with 5 or more it stays active.
            if (LocalStoryDictionary.instance.GetInt("RussiaExteriorKillcount") < 5)
            {
                // Deactivate RadioMessageTrigger GrishinPA_PatrolNeutralised
                RadioMessageTrigger[] triggers = UnityEngine.Object.FindObjectsOfType<RadioMessageTrigger>();
                // Triggers are matched by exact GameObject name, and every match is deactivated.
                for (int i = 0; i < triggers.Length; i++)
                {
                    if (triggers[i].gameObject.name == "RadioMessageTrigger GrishinPA_PatrolNeutralised")
                    {
                        triggers[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public override void OnAIDied(GameObject sender)
    {
        base.OnAIDied(sender);

        // Killing Grishin fails the mission. The handler is subscribed before the screen is
        // enabled so that the screen's finish event reaches DelayedReloadGame.
        if (sender.GetComponent<AIConversationInfo>() != null && sender.GetComponent<AIConversationInfo>().BindName == "Grishin")
        {
            MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
            MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KilledVIP);
        }
        else if (GameInfo.GetLevelName() == "Mission10_Russia")
        {
            // Only the exterior level adds to the count that the interior StartLevel reads.
            LocalStoryDictionary.instance.SetVariable("RussiaExteriorKillcount", LocalStoryDictionary.instance.GetInt("RussiaExteriorKillcount") + 1);
        }
    }

    public override void OnAIKnockedDown(GameObject sender)
    {
        base.OnAIKnockedDown(sender);

        // A knockdown of Grishin is handled exactly like a death.
        if (sender.GetComponent<AIConversationInfo>() != null && sender.GetComponent<AIConversationInfo>().BindName == "Grishin")
        {
            MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
            MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KilledVIP);
        }
        else if (GameInfo.GetLevelName() == "Mission10_Russia")
        {
            LocalStoryDictionary.instance.SetVariable("RussiaExteriorKillcount", LocalStoryDictionary.instance.GetInt("RussiaExteriorKillcount") + 1);
        }
    }

    public override void CharacterHostileEvent(GameObject aiGameObject)
    {
        base.CharacterHostileEvent(aiGameObject);

        AIConversationInfo aiConversationInfo = aiGameObject.GetComponent<AIConversationInfo>();
        // Grishin turning hostile sets off the overwatch alarm each time. The spoken announcement
        // plays only once per level, guarded by the local PASpottedPlayed flag.
        if (aiConversationInfo != null && aiConversationInfo.BindName == "Grishin")
        {
            MiscUtils.GetFirstInteractableObjectByTag<AlarmInteractable>("AlarmKillhouseTopFloorOverwatch").TriggerAction();

            if (LocalStoryDictionary.instance.GetBool("PASpottedPlayed") == false)
            {
                LocalStoryDictionary.instance.SetVariable("PASpottedPlayed", true);
                RadioMessageTrigger.PlayRadioMessage("GrishinPA_Spotted");
            }
        }
    }

    public override void CoverBlown()
    {
        if (GameInfo.GetLevelName() == "Mission10_EchoHotel")
        {
            // PAIntruderPlayed makes both the announcement and the patrol change happen only on
            // the first blown cover in this level.
            if (LocalStoryDictionary.instance.GetBool("PAIntruderPlayed") == false)
            {
                LocalStoryDictionary.instance.SetVariable("PAIntruderPlayed", true);
                RadioMessageTrigger.PlayRadioMessage("GrishinPA_Intruder");

                // Pricks now patrol excitedly.
                AILocomotionController[] allAIs = UnityEngine.Object.FindObjectsOfType<AILocomotionController>();
                // Only AI present at this moment are switched to agitated patrol; AI found later
                // by another search are not changed here.
                for (int i = 0; i < allAIs.Length; i++)
                {
                    allAIs[i].agitatedPatrol = true;
                }
            }
        }
    }

    /// <summary>
    /// Each entrance trigger removes itself after firing once. If both fire, the one reached last
    /// decides BackEntrance for the next level.
    /// </summary>
    public void TriggerNearBackEntrance(MissionObjectiveTrigger objectiveTrigger)
    {
        LocalStoryDictionary.instance.SetVariable("BackEntrance", true);
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger);
    }

    public void TriggerNearMainEntrance(MissionObjectiveTrigger objectiveTrigger)
    {
        LocalStoryDictionary.instance.SetVariable("BackEntrance", false);
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger);
    }

    /// <summary>
    /// Moves the single primary marker from the kill house to Grishin's GameObject, so it tracks
    /// him rather than a fixed point.
    /// </summary>
    public void KillHouseReached()
    {
        UpdateGoal("ReachTheKillHouse", Objective.Status.Completed);
        RemoveGoalMarker(1);
        ObjectivesScript.AddGoal(
            "ConfrontGrishin",
            LocalizationGUI.instance.GetLocalizedText("RussiaConfrontGrishin"),
            Objective.Status.Active, Objective.Owner.Agent, false, 10000, true);

        AddObjectiveMarker(1, "ConfrontGrishin", ConversationBindNames.Instance.GetParticipantFromBindName("Grishin").GameObject, MarkerHandler.ObjectiveType.Primary);
    }

    public void TriggerGrishinConfrontation(MissionObjectiveTrigger objectiveTrigger)
    {
        // The confrontation conversation is looked up by object name each call. The trigger is
        // removed right after it starts the conversation.
        GameObject.Find("ConversationTrigger Grishin").GetComponent<ConversationSceneTrigger>().TriggerConversation();
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
    }

    public void EnsurePlayerWeapon()
    {
        GiveGunToKatya();
    }

    public void DespawnAllEnemies()
    {
        DespawnEnemies();
    }

    /// <summary>
    /// Completes the final goal and clears its marker before ExitLevel writes the end-of-mission
    /// statistics.
    /// </summary>
    public void EndGame()
    {
        UpdateGoal("ConfrontGrishin", Objective.Status.Completed);
        RemoveGoalMarker(1);
        ExitLevel();
    }

    public override void Timer()
    {
        base.Timer();

        if (GameInfo.GetLevelName() == "Mission10_Russia")
        {
            // The door references are cached on first use; the cast requires the tagged objects to
            // be DoorSecurity.
            if (entranceMain == null)
                entranceMain = (DoorSecurity)MiscUtils.GetFirstInteractableObjectByTag("MainEntranceDoor");
            if (entranceSide == null)
                entranceSide = (DoorSecurity)MiscUtils.GetFirstInteractableObjectByTag("DoorSecretEntrance");

            // This check repeats on every Timer call. Once an exit is enabled, nothing here
            // deactivates it again.
            if (entranceMain.currentDoorSecurityState == DoorSecurityState.Unlocked)
                MiscUtils.GetFirstInteractableObjectByTag("LevelTransitionMainEntrance").IsDeactivated = false;
            if (entranceSide.currentDoorSecurityState == DoorSecurityState.Unlocked)
                MiscUtils.GetFirstInteractableObjectByTag("LevelTransitionSecretEntrance").IsDeactivated = false;
        }
    }

    public override void ExitLevel()
    {

        // ENDGAME_ROGUE picks which of the two ending achievements is granted, for this player and
        // for clients.
        if (GlobalStoryDictionary.instance.GetBool("ENDGAME_ROGUE") == true)
        {
            // Rogue
            UnlockAchievement(SteamStatsAndAchievements.Achievement.FullCircle);
            UnlockAchievementClient(SteamStatsAndAchievements.Achievement.FullCircle);
        }
        else
        {
            // Reinstated
            UnlockAchievement(SteamStatsAndAchievements.Achievement.CleanSlate);
            UnlockAchievementClient(SteamStatsAndAchievements.Achievement.CleanSlate);
        }
        // Mission10_Done makes the totals accumulate only once, even if the level is exited again.
        // For example, PlayerKills 12 with MissionKills 3 becomes 15, and KatyaPTSD also rises by
        // 3.
        if (GlobalStoryDictionary.instance.GetBool("Mission10_Done") == false)
        {
            GlobalStoryDictionary.instance.SetVariable("Mission10_Done", true);
            GlobalStoryDictionary.instance.SetVariable("MissionKills_Russia", LocalStoryDictionary.instance.GetInt("MissionKills"));
            GlobalStoryDictionary.instance.SetVariable("MissionFootprint_Russia", FootprintManager.instance.TotalFootprintValue);
            GlobalStoryDictionary.instance.SetVariable("PlayerKills", GlobalStoryDictionary.instance.GetInt("PlayerKills") + LocalStoryDictionary.instance.GetInt("MissionKills"));
            GlobalStoryDictionary.instance.SetVariable("PlayerFootprint", GlobalStoryDictionary.instance.GetInt("PlayerFootprint") + FootprintManager.instance.TotalFootprintValue);
            GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + LocalStoryDictionary.instance.GetInt("MissionKills"));
        }
        // Integer division truncates; 7 of 9 intel items gives 700 / 9 = 77.
        int currentIntelPercentage = (FootprintManager.instance.IntelObtained * 100) / InfoLevel.instance.CollectibleIntelCount;
        // Only a better intel percentage replaces the stored one, so Mission10_Intel keeps the
        // best run.
        if (currentIntelPercentage > GlobalStoryDictionary.instance.GetInt("Mission10_Intel"))
        {
            GlobalStoryDictionary.instance.SetVariable("Mission10_Intel", currentIntelPercentage);
        }

        base.ExitLevel();
    }
}
