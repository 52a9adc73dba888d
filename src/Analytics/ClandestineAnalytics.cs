/*
 * Registers level-scoped analytics events with LAAnalytics and sends them at the end of a scene or
 * mission. Setup initializes the library and registers the unprefixed GameStart event. SetEvents
 * caches a level-name prefix in a static field and registers every per-level event with its typed
 * parameters. Gameplay values go in through IncrementParameter and UpdateParameter.
 * SendEndSceneEvents and SendEndMissionEvents then flush aggregated events or send one-shot
 * events, listing values in the order their parameters were registered. Every send prepends the
 * cached prefix, so SetEvents has to run for the current level before anything is sent.
 */
namespace Analytics
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public static class ClandestineAnalytics
    {
        /// <summary>
        /// Level prefix cached by SetEvents and prepended to every event name sent through this
        /// class. Until SetEvents runs it is null, and concatenating null with a string in C#
        /// leaves just the bare event name.
        /// </summary>
        private static string prefix;

        /// <summary>
        /// Builds the prefix from the current level name plus an underscore. A level named "Lab"
        /// yields "Lab_ShotsHit" once an enum member is appended, because string plus enum
        /// concatenates the member's name.
        /// </summary>
        private static string GetPrefix()
        {
            return (GameInfo.GetLevelName() + "_");
        }

        /// <summary>
        /// One-time library setup: initializes LAAnalytics, then registers GameStart with a single
        /// string GameVersion parameter.
        /// </summary>
        public static void Setup()
        {
            LAAnalytics.Initialize("YOUR_ANALYTICS_APP_ID", 100, 1000);

            // GameStart is registered under its plain enum name, without the level prefix that
            // SetEvents adds to all the other events.
            string gameStart = AnalyticsEvent.GameStart.ToString();
            LAAnalytics.SetEvent(gameStart);
            LAAnalytics.SetEventParameter(gameStart, AnalyticsParameter.GameVersion, LAAnalytics.TypeString);
        }


        /// <summary>
        /// Registers each event under prefix plus event name and declares each parameter with an
        /// integer or string type. Calling it for another level registers a new set under that
        /// level's prefix and replaces the cached prefix used by every later send.
        /// </summary>
        public static void SetEvents()
        {
            // Set the prefix based on the Level ID
            prefix = GetPrefix();

            // ShotsHit event and its parameters
            string shotsHit = prefix + AnalyticsEvent.ShotsHit;
           
            // SendEndSceneEvents sends this event through the aggregated path with clearData set
            // to true, so its four integer counters are read from whatever the parameters hold at
            // scene end.
            LAAnalytics.SetEvent(shotsHit);
            LAAnalytics.SetEventParameter(shotsHit, AnalyticsParameter.HitsOnCharacter, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(shotsHit, AnalyticsParameter.HitsOnObject, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(shotsHit, AnalyticsParameter.HitsHeadshot, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(shotsHit, AnalyticsParameter.HitsDamage, LAAnalytics.TypeInt);

            // ShotsFired event and its parameters
            string shotsFired = prefix + AnalyticsEvent.ShotsFired;
            
            LAAnalytics.SetEvent(shotsFired);
            LAAnalytics.SetEventParameter(shotsFired, AnalyticsParameter.ShotsFiredBall, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(shotsFired, AnalyticsParameter.ShotsFiredAP, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(shotsFired, AnalyticsParameter.ShotsFiredAirfoil, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(shotsFired, AnalyticsParameter.ShotsFiredSalvo, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(shotsFired, AnalyticsParameter.ShotsFiredUranium, LAAnalytics.TypeInt);

            // Takedown event and its parameters
            string takedown = prefix + AnalyticsEvent.Takedowns;
            
            LAAnalytics.SetEvent(takedown);
            LAAnalytics.SetEventParameter(takedown, AnalyticsParameter.Takedowns, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(takedown, AnalyticsParameter.TakedownsLethal, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(takedown, AnalyticsParameter.TakedownsCorner, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(takedown, AnalyticsParameter.TakedownsArmed, LAAnalytics.TypeInt);

            // CameraSpotted events and its parameters
            string cameraSpotted = prefix + AnalyticsEvent.CameraSpotted;
            LAAnalytics.SetEvent(cameraSpotted);
            LAAnalytics.SetEventParameter(cameraSpotted, AnalyticsParameter.SpottedCount, LAAnalytics.TypeInt);

            // HazardEventTriggered - Transformer and its parameters
            string hazardTransformer = prefix + AnalyticsEvent.HazardTransformer;
            LAAnalytics.SetEvent(hazardTransformer);
            LAAnalytics.SetEventParameter(hazardTransformer, AnalyticsParameter.TransformerActivatedCount, LAAnalytics.TypeInt);

            // HazardEventTriggered - Steam and its parameters
            string hazardSteam = prefix + AnalyticsEvent.HazardSteamPipe;
            LAAnalytics.SetEvent(hazardSteam);
            LAAnalytics.SetEventParameter(hazardSteam, AnalyticsParameter.SteamPipeActivatedCount, LAAnalytics.TypeInt);

            // HackerSpySwitch event and its parameters
            string hackerSpySwitch = prefix + AnalyticsEvent.HackerSpySwitch;
            LAAnalytics.SetEvent(hackerSpySwitch);
            LAAnalytics.SetEventParameter(hackerSpySwitch, AnalyticsParameter.SwitchCount, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(hackerSpySwitch, AnalyticsParameter.HackerTime, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(hackerSpySwitch, AnalyticsParameter.SpyTime, LAAnalytics.TypeInt);

            // AINeutralized event and its parameters
            string aiNeutralised = prefix + AnalyticsEvent.AINeutralised;
            LAAnalytics.SetEvent(aiNeutralised);
            // AINeutralised, SpyDie, ObjectTagged and the string-typed events after them each
            // carry a single label instead of a count.
            LAAnalytics.SetEventParameter(aiNeutralised, AnalyticsParameter.AiIncapacitationType, LAAnalytics.TypeString);

            // SpyDie event and its parameters
            string spyDie = prefix + AnalyticsEvent.SpyDie;
            LAAnalytics.SetEvent(spyDie);
            LAAnalytics.SetEventParameter(spyDie, AnalyticsParameter.PlayerIncapacitationType, LAAnalytics.TypeString);

            // ObjectTagged event and its parameters
            string objectTagged = prefix + AnalyticsEvent.ObjectTagged;
            LAAnalytics.SetEvent(objectTagged);
            LAAnalytics.SetEventParameter(objectTagged, AnalyticsParameter.TagType, LAAnalytics.TypeString);

            // AlarmTriggered event and its parameters
            string alarmTriggered = prefix + AnalyticsEvent.AlarmTriggered;
            LAAnalytics.SetEvent(alarmTriggered);
            LAAnalytics.SetEventParameter(alarmTriggered, AnalyticsParameter.TriggerType, LAAnalytics.TypeString);

            // AlarmCancelled event and its parameters
            string alarmCancelled = prefix + AnalyticsEvent.AlarmCancelled;
            LAAnalytics.SetEvent(alarmCancelled);
            LAAnalytics.SetEventParameter(alarmCancelled, AnalyticsParameter.AlarmCancelledCount, LAAnalytics.TypeInt);

            // CameraDisabled event and its parameters
            string cameraDisabled = prefix + AnalyticsEvent.CameraDisabled;
            LAAnalytics.SetEvent(cameraDisabled);
            LAAnalytics.SetEventParameter(cameraDisabled, AnalyticsParameter.Awareness, LAAnalytics.TypeString);

            // GameOver event and its parameters
            string gameOver = prefix + AnalyticsEvent.GameOver;
            LAAnalytics.SetEvent(gameOver);
            LAAnalytics.SetEventParameter(gameOver, AnalyticsParameter.GameOverReason, LAAnalytics.TypeString);

            // HackerBribe event and its parameters
            string hackerBribe = prefix + AnalyticsEvent.HackerBribe;
            LAAnalytics.SetEvent(hackerBribe);
            LAAnalytics.SetEventParameter(hackerBribe, AnalyticsParameter.BribeCount, LAAnalytics.TypeInt);

            // HackerDrop event and its parameters
            string hackerDrop = prefix + AnalyticsEvent.HackerDrop;
            LAAnalytics.SetEvent(hackerDrop);
            LAAnalytics.SetEventParameter(hackerDrop, AnalyticsParameter.DropType, LAAnalytics.TypeString);

            // NodeCracked event and its parameters
            string nodeCracked = prefix + AnalyticsEvent.NodeCracked;
            LAAnalytics.SetEvent(nodeCracked);
            LAAnalytics.SetEventParameter(nodeCracked, AnalyticsParameter.NodeType, LAAnalytics.TypeString);

            // Disconnect event and its parameters
            string disconnect = prefix + AnalyticsEvent.Disconnect;
            // Disconnect is registered with no parameters at all.
            LAAnalytics.SetEvent(disconnect);

            // GameQuit event and its parameters
            string gameQuit = prefix + AnalyticsEvent.GameQuit;
            // Day and hour are registered as strings, while GetCurrentDay and GetCurrentHour below
            // return enum values, so those values match these parameters only once converted to
            // text.
            LAAnalytics.SetEvent(gameQuit);
            LAAnalytics.SetEventParameter(gameQuit, AnalyticsParameter.PlayTime, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(gameQuit, AnalyticsParameter.DayOfTheWeek, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(gameQuit, AnalyticsParameter.HourOfTheDay, LAAnalytics.TypeString);
            
            // SceneStarted event and its parameters
            string sceneStarted = prefix + AnalyticsEvent.SceneStarted;
            LAAnalytics.SetEvent(sceneStarted);
            LAAnalytics.SetEventParameter(sceneStarted, AnalyticsParameter.PlayerMode, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(sceneStarted, AnalyticsParameter.GameMode, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(sceneStarted, AnalyticsParameter.SceneName, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(sceneStarted, AnalyticsParameter.Outfit, LAAnalytics.TypeString);
                                
            // SceneCompleted/Failed event and its parameters
            string sceneCompleted = prefix + AnalyticsEvent.SceneCompleted;
            // SceneCompleted repeats the SceneStarted parameters except Outfit. SendEndSceneEvents
            // fills them in this order with the play-mode string, the level's mission type and the
            // level name.
            LAAnalytics.SetEvent(sceneCompleted);
            LAAnalytics.SetEventParameter(sceneCompleted, AnalyticsParameter.PlayerMode, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(sceneCompleted, AnalyticsParameter.GameMode, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(sceneCompleted, AnalyticsParameter.SceneName, LAAnalytics.TypeString);

            // MissionCompleted/Failed event and its parameters
            string missionCompleted = prefix + AnalyticsEvent.MissionCompleted;
            // Seven parameters are declared here, and SendEndMissionEvents passes seven values in
            // this same order. The two percentages are sent as bucket names from
            // FloatToApproxPercentageValue, and the footprint, time and count as integers.
            LAAnalytics.SetEvent(missionCompleted);
            LAAnalytics.SetEventParameter(missionCompleted, AnalyticsParameter.Footprint, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(missionCompleted, AnalyticsParameter.PlayerMode, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(missionCompleted, AnalyticsParameter.GameMode, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(missionCompleted, AnalyticsParameter.MissionTime, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(missionCompleted, AnalyticsParameter.SecondaryObjectivePercentage, LAAnalytics.TypeString);
            LAAnalytics.SetEventParameter(missionCompleted, AnalyticsParameter.SecondaryObjectiveCount, LAAnalytics.TypeInt);
            LAAnalytics.SetEventParameter(missionCompleted, AnalyticsParameter.IntelObtainedPercentage, LAAnalytics.TypeString);

        }

        /// <summary>
        /// Which events go depends on the role. Single player sends both the spy and hacker sets;
        /// in multiplayer the Agent sends the spy set and the MC role the hacker set. Every player
        /// then sends SceneCompleted. The aggregated sends pass an already prefixed string, while
        /// the one-shot sends pass the enum and let SendOneShotEvent add the prefix.
        /// </summary>
        public static void SendEndSceneEvents()
        {
            // Spy-side set: the six aggregated events use the string overload because prefix plus
            // enum is already a string, and each passes true for clearData.
            if (GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.Agent))
            {
                // Spy player only events
                SendAggregatedEvent(prefix + AnalyticsEvent.ShotsFired, true);
                SendAggregatedEvent(prefix + AnalyticsEvent.ShotsHit, true);
                SendAggregatedEvent(prefix + AnalyticsEvent.Takedowns, true);
                SendAggregatedEvent(prefix + AnalyticsEvent.CameraSpotted, true);
                SendAggregatedEvent(prefix + AnalyticsEvent.HazardSteamPipe, true);
                SendAggregatedEvent(prefix + AnalyticsEvent.HazardTransformer, true);
                // Switch values are the switch count, whole seconds in hacker view, and the rest
                // of the time since level load as spy time. Both casts truncate, so 300.7 s since
                // load with 120.4 s in hacker view gives 120 and 180.
                SendOneShotEvent(AnalyticsEvent.HackerSpySwitch, new object[] { PlayerControls.instance.SwitchSpyToHackerCount, (int)HackerController.instance.TimeSpentInHackerView, (int)(Time.timeSinceLevelLoad - HackerController.instance.TimeSpentInHackerView) });
            }

            // In multiplayer only the MC role sends AlarmCancelled; single player sends it as
            // well, alongside the spy set.
            if (GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC))
            {
                // Hacker player only events
                SendAggregatedEvent(prefix + AnalyticsEvent.AlarmCancelled, true);
            }

            // Common
			SendOneShotEvent(AnalyticsEvent.SceneCompleted, new object[] { ClandestineAnalytics.GetCurrentPlaymode().ToString(), InfoLevel.instance.missionType, GameInfo.GetLevelName() });
        }

        /// <summary>
        /// Both objective percentages are reduced to buckets first. They are then sent with the
        /// footprint total, play mode, mission type, mission time truncated to whole seconds and
        /// the secondary objective count.
        /// </summary>
        public static void SendEndMissionEvents()
        {
            // Grab SecondaryObjectives Percentage
            float secondaryObjectivesPercentage = MissionObjectiveManager.instance.GetPercentageObjectivesCompleted(true);
            ApproxPercentageValue approxSecondaryObjectivesPercentage = ApproxPercentageValue.pc_0;     // Initialize the enum variable first
            ClandestineAnalytics.FloatToApproxPercentageValue(secondaryObjectivesPercentage, out approxSecondaryObjectivesPercentage);

            // Grab IntelObtained Secondary Objective Percentage
            float secondaryObjectivesIntelPercentage = FootprintManager.instance.GetIntelObtainedPercentage();
            ApproxPercentageValue approxSecondaryObjectivesIntelPercentage = ApproxPercentageValue.pc_0;     // Initialize the enum variable first
            // The bool result is not checked, so a value outside 0 to 1 is logged as an error and
            // still sent as pc_0.
            ClandestineAnalytics.FloatToApproxPercentageValue(secondaryObjectivesIntelPercentage, out approxSecondaryObjectivesIntelPercentage);

            // Complete Level analytics
			ClandestineAnalytics.SendOneShotEvent(AnalyticsEvent.MissionCompleted, new object[] { FootprintManager.instance.TotalFootprintValue, ClandestineAnalytics.GetCurrentPlaymode().ToString(), InfoLevel.instance.missionType, (int)InfoLevel.instance.MissionGameplayTime, approxSecondaryObjectivesPercentage.ToString(), MissionObjectiveManager.instance.GetObjectiveCount(true), approxSecondaryObjectivesIntelPercentage.ToString() });
        }

        #region Shortcuts
        /// <summary>
        /// Prepends the cached level prefix to the enum name and forwards it, returning whatever
        /// LAAnalytics.SendOneShotEvent reports.
        /// </summary>
        public static bool SendOneShotEvent(AnalyticsEvent name, params object[] parameters)
        {
            return LAAnalytics.SendOneShotEvent(prefix + name, parameters);
        }

		/// <summary>
		/// String overload for names that are not AnalyticsEvent members. It also adds the prefix,
		/// so the name passed in must be unprefixed.
		/// </summary>
		public static bool SendOneShotEvent(string name, params object[] parameters){
			return LAAnalytics.SendOneShotEvent(prefix + name, parameters);
		}
        #endregion

        /// <summary>
        /// Forwards without adding the prefix, unlike SendOneShotEvent, so callers pass an already
        /// prefixed name, as SendEndSceneEvents does.
        /// </summary>
        private static void SendAggregatedEvent(AnalyticsEvent customEvent, bool clearData)
        {
            LAAnalytics.SendAggregatedEvent(customEvent, clearData);
        }

        /// <summary>
        /// String overload used by SendEndSceneEvents, where the name is built as prefix plus
        /// event.
        /// </summary>
        private static void SendAggregatedEvent(string customEvent, bool clearData)
        {
            LAAnalytics.SendAggregatedEvent(customEvent, clearData);
        }

        /// <summary>
        /// Forwards by parameter alone, with no event name, so LAAnalytics decides which registered
        /// event the value belongs to.
        /// </summary>
        public static void IncrementParameter(AnalyticsParameter eventParameter)
        {
            LAAnalytics.IncrementParameter(eventParameter);
        }

        /// <summary>
        /// Passes newValue through for the given parameter, likewise without naming an event.
        /// </summary>
        public static void UpdateParameter(AnalyticsParameter eventParameter, object newValue)
        {
            LAAnalytics.UpdateParameter(eventParameter, newValue);
        }

        /// <summary>
        /// Returns the current hour of the day.
        /// </summary>
        public static HourValue GetCurrentHour()
        {
            // DateTime.Now.Hour is local time from 0 to 23 and is cast directly, so HourValue
            // members have to line up with those numbers.
            return (HourValue)DateTime.Now.Hour;
        }

        /// <summary>
        /// Returns the current day of the week.
        /// </summary>
        public static DayOfWeek GetCurrentDay()
        {
            return DateTime.Now.DayOfWeek;
        }

        /// <summary>
        /// Buckets a fraction in [0, 1] into ApproxPercentageValue with inclusive upper edges: 0.1
        /// gives pc_0to10, 0.25 gives pc_20to30 and 0.95 gives pc_90to99. Returns true for any
        /// in-range value and false otherwise.
        /// </summary>
        public static bool FloatToApproxPercentageValue(float val, out ApproxPercentageValue approxPercentageValue)
        {
            approxPercentageValue = ApproxPercentageValue.pc_0;        // Initialize the value
            
            // NaN fails both comparisons and takes the error path, like negatives or values above
            // 1. In every failing case the out value stays pc_0.
            if (val >= 0.0f && val <= 1.0f)
            {   
                // Only an exact 0 maps to pc_0; any positive value, however small, lands in
                // pc_0to10.
                if (val == 0.0f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_0;
                }
                else if (val > 0.0f && val <= 0.1f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_0to10;
                }
                else if (val > 0.1f && val <= 0.2f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_10to20;
                }
                else if (val > 0.2f && val <= 0.3f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_20to30;
                }
                else if (val > 0.3f && val <= 0.4f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_30to40;
                }
                else if (val > 0.4f && val <= 0.5f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_40to50;
                }
                else if (val > 0.5f && val <= 0.6f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_50to60;
                }
                else if (val > 0.6f && val <= 0.7f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_60to70;
                }
                else if (val > 0.7f && val <= 0.8f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_70to80;
                }
                else if (val > 0.8f && val <= 0.9f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_80to90;
                }
                else if (val > 0.9f && val < 1.0f)
                {
                    // The upper bound is excluded here so that only an exact 1.0 reaches pc_100.
                    approxPercentageValue = ApproxPercentageValue.pc_90to99;
                }
                else if(val == 1.0f)
                {
                    approxPercentageValue = ApproxPercentageValue.pc_100;
                }

                return true;
            }
            else
            {
                Debug.LogError("The float has to be between zero and one");
                return false;
            }
        }

		/// <summary>
		/// Returns "Single" whenever the game is not multiplayer. In multiplayer the Agent role
		/// gives "CoopSpy" and any other role "CoopHacker".
		/// </summary>
		public static string GetCurrentPlaymode() {
			return GameInfo.IsMulti() ? (GameInfo.gameRole == GameRole.Agent ? "CoopSpy" : "CoopHacker") : "Single";
		}
    }
}
