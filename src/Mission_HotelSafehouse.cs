/*
 * Sets up the headquarters safehouse level from story progress. The global Mission10_Done and
 * Mission09_Done flags decide the dialogue folder, where characters stand and the date shown. Only
 * the host does this: clients return before any setup, including base.StartLevel. On a fresh start
 * the player is placed at the debriefing conversation's player position. The conversation then
 * either starts, or, when debriefings are skipped, Alnevan is seated and the screen fades in.
 */
using UnityEngine;

public class Mission_HotelSafehouse : ObjectivesStory
{
    public override void StartLevel()
    {
        if (GameInfo.isClient)
        {
            return;
        }

        // Disable equipment hotbar and spy caster
        AgentHUDManager.instance.DisableEquipmentHotbar();
        // The equipment hotbar and spy-tag caster are turned off for every branch below.
        GameInfoHelper.GetAgentCamera().GetComponent<SpyTagCaster>().SetCasterActive(false);

        // Mission10_Done is checked before Mission09_Done, so the later progress wins when both
        // are set.
        if (GlobalStoryDictionary.instance.GetBool("Mission10_Done") == true)
        {
            // Mission 10 meeting
            InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission10;

            // Alnevan is moved away even when loading a save, while Daniel is moved and the
            // fade-in runs only on a fresh start.
            TeleportCharacterToWaypoint("Alnevan", "WP AlnevanRemoved 1");

            if (MissionFlowManager.IsLoadingFromSave == false)
            {
                TeleportCharacterToWaypoint("Daniel", "WP DanielRemoved 1");
                MissionIntro.instance.FadeIn();
            }
        }
        else if (GlobalStoryDictionary.instance.GetBool("Mission09_Done") == true)
        {
            // Mission 10 meeting
            InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission10;

            if (MissionFlowManager.IsLoadingFromSave == false)
            {
                TeleportCharacterToWaypoint("Alnevan", "WP Briefing Alnevan 1");
                TeleportCharacterToWaypoint("Daniel", "WP Debriefing Daniel 1");


                ConversationSceneTrigger convoTrigger = GameObject.Find("ConversationTrigger Debriefing M10").GetComponent<ConversationSceneTrigger>();

                GameObject ourPlayer = GameInfoHelper.GetMyAvatar();
                // The player is put at the trigger's player position before the conversation
                // starts, so the scene begins with the player in place.
                ourPlayer.transform.position = convoTrigger.PlayerPositionGameObject.transform.position;
                ourPlayer.transform.rotation = convoTrigger.PlayerPositionGameObject.transform.rotation;
                // With debriefings skipped, Alnevan sits down and the fade-in replaces the
                // conversation.
                if (GlobalStoryDictionary.instance.GetBool("SkipDebriefing") == false)
                {
                    convoTrigger.TriggerConversation();
                }
                else
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP Alnevan Chair 1");
                    MissionIntro.instance.FadeIn();
                }
            }
        }
        else
        {
            // Mission 09 meeting
            InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission09;

            if (MissionFlowManager.IsLoadingFromSave == false)
            {
                TeleportCharacterToWaypoint("Alnevan", "WP Briefing Alnevan 1");
                TeleportCharacterToWaypoint("Daniel", "WP Debriefing Daniel 1");


                // The Mission 09 meeting repeats the same staging as the branch above, but uses
                // the M09 debriefing trigger.
                ConversationSceneTrigger convoTrigger = GameObject.Find("ConversationTrigger Debriefing M09").GetComponent<ConversationSceneTrigger>();

                GameObject ourPlayer = GameInfoHelper.GetMyAvatar();
                ourPlayer.transform.position = convoTrigger.PlayerPositionGameObject.transform.position;
                ourPlayer.transform.rotation = convoTrigger.PlayerPositionGameObject.transform.rotation;
                if (GlobalStoryDictionary.instance.GetBool("SkipDebriefing") == false)
                {
                    convoTrigger.TriggerConversation();
                }
                else
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP Alnevan Chair 1");
                    MissionIntro.instance.FadeIn();
                }
            }
        }

        // The base start runs after the dialogue folder and positions are set.
        base.StartLevel();
    }

    public override void Timer()
    {
        base.Timer();
    }

    public override void ExitLevel()
    {
        base.ExitLevel();
    }

    /// <summary>
    /// Uses the same flag order as StartLevel, so the displayed date matches the meeting chosen
    /// there.
    /// </summary>
    public override void MissionDateOverride()
    {
        if (GlobalStoryDictionary.instance.GetBool("Mission10_Done") == true)
        {
            // Mission 10 meeting
            InfoLevel.instance.missionDate = "1997/04/16";
        }
        else if (GlobalStoryDictionary.instance.GetBool("Mission09_Done") == true)
        {
            // Mission 10 meeting
            InfoLevel.instance.missionDate = "1997/03/27";
        }
        else
        {
            // Mission 09 meeting
            InfoLevel.instance.missionDate = "1997/03/06";
        }
    }
}
