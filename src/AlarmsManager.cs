/*
 * Keeps one scene-wide instance that tracks the alarm most recently set On and cancels flashing
 * alarms when a social engineer is selected. Awake publishes the instance, and Start subscribes to
 * the hacker controller's asset selection and to the conversation handler's dialog event. Each
 * alarm that goes On on the server passes through SetCurrentActiveAlarm, which forces the previous
 * alarm Off if it is still On.
 */
using UnityEngine;

public class AlarmsManager : MonoBehaviour 
{
    //****-- MonoBehavior functions --****
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        HackerController.instance.LocalAssetSelected += new HackerController.SelectedNewLocalAssetHandler(UseSocialEngineer);
        ConversationHandler.instance.EnterDialogEvent += DisableInLastMission;
    }

    public static AlarmsManager instance;

    /// <summary>
    /// Holds the alarm last registered as On, and keeps pointing to it after that alarm goes Off.
    /// </summary>
    private AlarmInteractable CurrentActiveAlarm;

    //****-- External Use functions --****
    /// <summary>
    /// AlarmInteractables Call this when they are active in the real world.
    /// </summary>
    public void SetCurrentActiveAlarm(AlarmInteractable triggeredAlarm)
    {
        // If the last triggered alarm exists, it is still on, and it isn't the trigerred alarm, turn it off
        if (CurrentActiveAlarm != null && CurrentActiveAlarm != triggeredAlarm && CurrentActiveAlarm.alarmstate == AlarmInteractable.AlarmStates.On)
        {
            CurrentActiveAlarm.ForceAlarmState(AlarmInteractable.AlarmStates.Off);
        }

        if(CurrentActiveAlarm)
        {
            Debug.Log("New alarm triggered: " + triggeredAlarm.gameObject.name + " old one was:  " + CurrentActiveAlarm.gameObject.name);
        }

        CurrentActiveAlarm = triggeredAlarm;
    }

    // For turning off the last mission alarm
    private void DisableInLastMission()
    {
        // On the server, and only in that level, entering a dialog forces the tracked alarm Off
        // whatever its state.
        if (GameInfo.isServer &&
            GameInfo.GetLevelName() == GameLevels.Mission10_EchoHotel.ToString()
            && CurrentActiveAlarm)
        {
            CurrentActiveAlarm.ForceAlarmState(AlarmInteractable.AlarmStates.Off);
        }
    }

    //****-- Internal Functions --****
    private void UseSocialEngineer(LocalAssetType type)
    {
        switch (type) {
            case LocalAssetType.SocialEngineer:
                // With no engineer left, nothing is cancelled and no error is posted.
                if (HackerController.instance.AvailableSocialEngineer == 0) {
                    return;
                }

                bool cameraFound = false;
                var alarms = UnityEngine.Object.FindObjectsOfType<AlarmInteractable>();
                // One selection cancels every flashing alarm, and each cancelled alarm adds one to
                // the analytics count and the achievement stat.
                foreach (var alarm in alarms)
                {
                    if (alarm.alarmstate == AlarmInteractable.AlarmStates.Flashing)
                    {
                        cameraFound = true;
                        alarm.ForceAlarmState(AlarmInteractable.AlarmStates.Canceled);
                        Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.AlarmCancelledCount);
                        var steamAchievements = GameAchievements.SteamAchievements();
                        if (steamAchievements)
                        {
                            steamAchievements.IncreaseAlarmsCancelledStat();
                        }
                    }
                }

                // The engineer is spent only if at least one alarm was cancelled; otherwise the
                // error message is posted and no engineer is used.
                if (cameraFound) {
                    HackerController.instance.UseSelectedLocalAsset();
                } else {
                    HackerController.instance.FuckUpMessages.LocalizeAndPostMessage("Error_NoAlarmsFlashing");
                }
                break;
            default:
                break;
        }
    }
}
