/*
 * Play style that holds until the player is noticed. Awake subscribes to full-awareness events
 * from the AI coordinator and to state changes of every security camera and alarm in the level.
 * The first camera alarm, alarm switched on or AI awareness event clears the flag and unsubscribes
 * from everything. OnDestroy does the same unsubscribing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayStyleGhost : MonoBehaviour, IPlayStyle
{
    private AICoordinator aiCoordinator;
    /// <summary>
    /// Kept so that CleanUp can remove the handlers from the same objects they were added to.
    /// </summary>
    private readonly List<SecurityCamInteractable> securityCamsInLvl = new List<SecurityCamInteractable>();
    private readonly List<AlarmInteractable> alarmsInLvl = new List<AlarmInteractable>();

    private bool ghostlyGhostGhostlike = true;

    private void Awake()
    {
        var go = GameObject.FindGameObjectWithTag("AIManager");
        aiCoordinator = go.GetComponent<AICoordinator>();
        aiCoordinator.AIFullAwarenessEvent += OnSpottedPlayerEvent;

        var camList = MiscUtils.GetInteractableObjectByType(typeof(SecurityCamInteractable));
        for (int i = 0; i < camList.Count; i++)
        {
            // Entries that cast to null are skipped and never subscribed.
            var cam = (SecurityCamInteractable)camList[i];
            if (cam != null)
            {
                securityCamsInLvl.Add(cam);
                cam.CameraStateSwitched += OnACameraStateSwitched;
            }
        }

        var alarmList = MiscUtils.GetInteractableObjectByType(typeof(AlarmInteractable));
        for (int i = 0; i < alarmList.Count; i++)
        {
            var alarm = (AlarmInteractable)alarmList[i];
            if (alarm != null)
            {
                alarmsInLvl.Add(alarm);
                alarm.AlarmStateChanged += OnAlarmStateSwitched;
            }
        }
    }

    private void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// The flag never returns to true once cleared; unsubscribing also stops further change
    /// reports.
    /// </summary>
    private void HasBeenSpotted()
    {
        ghostlyGhostGhostlike = false;
        CleanUp();
    }

    private void OnAlarmStateSwitched(AlarmInteractable.AlarmStates alarmState)
    {
        // Only the On state counts; other alarm states leave the style intact.
        if (alarmState == AlarmInteractable.AlarmStates.On)
        {
            PlayStyleTracker.ReportChange("[ff7777]Ghost[-] aborted, alarm turned on");
            HasBeenSpotted();
        }
    }

    private void OnACameraStateSwitched(SecurityCamInteractable.SecurityCamStates newState)
    {
        if (newState == SecurityCamInteractable.SecurityCamStates.Alarm)
        {
            PlayStyleTracker.ReportChange("[ff7777]Ghost[-] aborted, camera switched");
            HasBeenSpotted();
        }
    }

    private void OnSpottedPlayerEvent(GameObject ai)
    {
        PlayStyleTracker.ReportChange("[ff7777]Ghost[-] aborted, " + ai.name + " spotted you");
        HasBeenSpotted();
    }

    public bool HasSucceeded()
    {
        return ghostlyGhostGhostlike;
    }

    public bool IsStillValid()
    {
        return HasSucceeded();
    }

    private void CleanUp()
    {
        if (aiCoordinator != null)
        {
            aiCoordinator.AIFullAwarenessEvent -= OnSpottedPlayerEvent;
        }

        for (int i = 0; i < securityCamsInLvl.Count; i++)
        {
            if (securityCamsInLvl[i] != null)
            {
                securityCamsInLvl[i].CameraStateSwitched -= OnACameraStateSwitched;
            }
        }
        for (int i = 0; i < alarmsInLvl.Count; i++)
        {
            if (alarmsInLvl[i] != null)
            {
                alarmsInLvl[i].AlarmStateChanged -= OnAlarmStateSwitched;
            }
        }
    }
}
