/*
 * Runs a networked alarm through the values of AlarmStates, and the light colour and the server's
 * responses follow the state. Tripping an Off alarm sets it Flashing on every peer. The server's
 * FixedUpdate turns a Flashing alarm On after three seconds through Action, and turns an On alarm
 * Off when its turn-off timer fires. While the alarm is Flashing, tagging it spends a social
 * engineer and cancels it, and the server then returns it to Off. Every state change goes through
 * SwitchAlarmState, run locally or as an RPC, which raises AlarmStateChanged, and the state and
 * timer are kept across save and load.
 */
using System;
using System.Globalization;
using UnityEngine;

public class AlarmInteractable : SecurityKeyPad, ISpyTaggable
{
    public AlarmInteractable.AlarmStates alarmstate;
    private const float secondsFlashing = 3f;

    public Light alarmligth;
    private LogicTimer turnOffTimer;
    [SerializeField]
    public AISpawnerEnemy reinforcementSpawner;
    private float startTime;
    public SecurityCamInteractable relatedIOCamera;

    public delegate void AlarmStateInfo(AlarmInteractable.AlarmStates alarmState);
    public event AlarmInteractable.AlarmStateInfo AlarmStateChanged;

    protected override void Awake()
    {
        // The spy-tag helper is created here so the ISpyTaggable callbacks below have one; an
        // empty highlight array is passed on as null.
        spyTagHelper = gameObject.AddComponent<SpyTagHelper>();
        GameObject[] highlightableObjects = spyTagHighlightableObjects.Length > 0 ? spyTagHighlightableObjects : null;
        spyTagHelper.InitHelper(this, controlMapIconScale, highlightableObjects);
        type = InteractableObjectType.Alarm;
        alarmligth.color = Color.green;
        alarmstate = AlarmStates.Off;

        // The collider of a child InteractableObjectTrigger, if one exists, is turned off, so that
        // object registers no contacts for this alarm.
        var trigger = GetComponentInChildren<InteractableObjectTrigger>();
        if (trigger)
        {
            Debug.Log("Disabling alarm trigger");
            trigger.collider.enabled = false;
        }
    }

    [RPC]
    public override void Action(int aiViewID = -1000)
    {
        // The state is applied on this peer first and sent to the other peers at the end, so the
        // caller sees On at once.
        SwitchAlarmState((int)AlarmStates.On);
        if (GameInfo.isServer)
        {
            // The timer is built with 60 on first use and reset on every call, so triggering an
            // alarm that is already On restarts its countdown.
            if (this.turnOffTimer == null)
            {
                this.turnOffTimer = new LogicTimer(60f);
            }
            this.turnOffTimer.Reset();

            // The catch keeps a failing AI request from skipping the footprint notice and the RPC
            // below.
            try
            {
                AICoordinator.instance.RequestAlarmInvestigation(this); // Alarm triggers AI response.
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }

            FootprintManager.instance.AlarmTriggered();
        }

        photonView.RPC("SwitchAlarmState", PhotonTargets.Others, new object[]
        {
            (int) AlarmStates.On
        });
    }

    void Start()
    {
        // Spawner setup runs only on the server or in single player.
        if (!GameInfo.isServer && GameInfo.IsMulti())
        {
            return;
        }

        if (reinforcementSpawner != null &&
            reinforcementSpawner.spawnerType != EnemySpawnerType.OnReinforcements)
        {
            Debug.LogWarning("Referenced spawner was not a OnReinforcements spawner in " + tag);
        }
        // A spawner of the wrong type is kept and only warned about; the nearest spawner is looked
        // up only when none is set.
        if (reinforcementSpawner == null) //Auto-assign a reinforcement spawner.
        {
            reinforcementSpawner = AICoordinator.GetNearestReinforcementSpawner(transform.position);
        }
        if (reinforcementSpawner == null)
        {
            Debug.LogError("Alarm can't find reinforcement spawner");
        }
    }

    [RPC]
    private void SwitchAlarmState(int newAlarmStates)
    {
        var newAlarmState = (AlarmStates)newAlarmStates;
        // Camera cooldown is applied only on a change from On to Off, so going Off from Flashing
        // or Canceled skips it.
        if (newAlarmState == AlarmStates.Off && alarmstate == AlarmStates.On)
        {
            ApplyCooldownToCameras();
        }

        alarmstate = newAlarmState;
        switch (alarmstate)
        {
            case AlarmStates.On:
                alarmligth.enabled = true;
                alarmligth.color = Color.red;
                // Only the server registers the alarm with AlarmsManager, which turns off a
                // previously active alarm that is still On.
                if (GameInfo.isServer)
                {
                    AlarmsManager.instance.SetCurrentActiveAlarm(this);
                    TriggerEvent();
                }
                break;
            case AlarmStates.Off:
                alarmligth.enabled = true;
                alarmligth.color = Color.green;
                break;
            case AlarmStates.Disabled:
                alarmligth.enabled = false;
                RemovePromptMessage();
                break;
            case AlarmStates.Flashing:
            case AlarmStates.Canceled:
            case AlarmStates.Destroyed:
                alarmligth.enabled = true;
                alarmligth.color = Color.black;
                RemovePromptMessage();
                break;
        }

        // Listeners are called on every state set, even when the new state equals the old one.
        if (AlarmStateChanged != null)
        {
            AlarmStateChanged(this.alarmstate);
        }
    }

    public void DisableFlashingAlarm()
    {
        if (alarmstate == AlarmStates.Flashing)
        {
            // Canceling uses up one social engineer: selecting it has the alarms manager spend it
            // and count the cancel. With none left, the alarm keeps flashing and goes On once the
            // grace period ends.
            if (HackerController.instance.AvailableSocialEngineer > 0)
            {
                HackerController.instance.SelectLocalAsset(LocalAssetType.SocialEngineer);
                photonView.RPC("SwitchAlarmState", PhotonTargets.All, new object[]
                {
                    (int) AlarmStates.Canceled
                });
            }
            else
            {
                Debug.Log("No more social engineering available");
            }
        }
    }

    public void StopAlarm()
    {
        // Only an operative alarm that is On is turned off; an alarm in any other state is left as
        // it is.
        if (IsAlarmOperative() && alarmstate == AlarmStates.On)
        {
            this.SwitchAlarmState((int)AlarmStates.Off);
            this.photonView.RPC("SwitchAlarmState",
                PhotonTargets.Others,
                (int)AlarmStates.Off);
        }
    }

    public bool IsAlarmOperative()
    {
        return alarmstate != AlarmStates.Disabled && alarmstate != AlarmStates.Destroyed;
    }

    void FixedUpdate()
    {
        // Only the server drives the state machine, and only once the mission has started; the
        // other peers follow through the RPCs it sends.
        if (GameInfo.isClient || !MissionFlowManager.gameHasStarted)
        {
            return;
        }

        switch (alarmstate)
        {
            case AlarmStates.On:
                if (this.turnOffTimer.Check())
                {
                    Debug.Log("Alarm Turned off by timer ");
                    StopAlarm();
                    turnOffTimer.Reset();
                }
                break;
            case AlarmStates.Flashing:
                // Example: with startTime at 10, the alarm stays Flashing until Time.time passes
                // 13, and then Action turns it On. The test is strict, so at exactly 13 it waits
                // one more step.
                if (Time.time - startTime > secondsFlashing)
                {
                    Debug.Log("Alarm Turned on after flashing ");
                    Action();
                }
                break;
            case AlarmStates.Canceled:
                Debug.Log("Alarm Canceled");
                // A missing camera is logged, but the alarm still goes back to Off.
                if (relatedIOCamera)
                {
                    relatedIOCamera.ResetPlayerAwareness();
                }
                else
                {
                    Debug.LogError("Alarm: " + gameObject.name + " has no camera connected to");
                }

                photonView.RPC("SwitchAlarmState", PhotonTargets.All, new object[]
                {
                    (int)AlarmStates.Off
                });
                break;
        }
    }

    public override void TriggerAction(bool isholding = false)
    {
        // Don't override the alarm state if it is Destroyed, Flashing or Canceled
        if (IsAlarmOperative() && alarmstate != AlarmStates.On &&
            alarmstate != AlarmStates.Canceled && alarmstate != AlarmStates.Flashing)
        {
            startTime = Time.time;
            photonView.RPC("SwitchAlarmState", PhotonTargets.All, new object[]
            {
                (int)AlarmStates.Flashing
            });
            Debug.Log("Alarm: " + gameObject.name + " flashing activated");
        }
    }

    public void ForceAlarmState(AlarmStates alarmState)
    {
        // This skips the state checks the other methods make, so any state can be forced on every
        // peer.
        photonView.RPC("SwitchAlarmState", PhotonTargets.All, new object[]
        {
            ((int) alarmState)
        });
    }

    private void ApplyCooldownToCameras()
    {
        // Only objects whose component is exactly SecurityCamInteractable get the cooldown; the
        // exact type test leaves out subclasses.
        var ioGameObjs = GameObject.FindGameObjectsWithTag("InteractableObject");
        foreach (var ioGameObj in ioGameObjs)
        {
            var io = ioGameObj.GetComponent<InteractableObject>();
            if (io.GetType() == typeof(SecurityCamInteractable))
            {
                (io as SecurityCamInteractable).ApplyCooldown();
            }
        }
    }

    protected override void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        base.OnPhotonPlayerConnected(player);
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // A late joiner starts Off, so every other state is replayed to them here.
        if (alarmstate != AlarmStates.Off)
        {
            photonView.RPC("SwitchAlarmState", player, (int)alarmstate);
        }
    }

    public void AlarmIconClicked()
    {
    }

    public override void RemovePromptMessage()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void FirstStart()
    {
    }

    #region ISpyTaggable implementation
    public void OnTagHoverStart(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverStart();
        }
    }

    public void OnTagHover(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHover();
        }
    }

    public void OnTagHoverFinished()
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverFinished();
        }
    }

    public void OnTagged()
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            DisableFlashingAlarm();
            spyTagHelper.HandleOnTagged(null, playBark: true, typeOfAction: SpyTagHelper.TypeOfAction.Confirmation);
        }
    }

    public bool CanBeTagged(out string reportMessage)
    {
        reportMessage = null;

        // In multiplayer the alarm can be tagged in any state while a social engineer is left; in
        // single player it must also be Flashing. Example: in single player with the alarm Off,
        // the method returns false and reportMessage stays null.
        if (GameInfo.IsMulti() || (GameInfo.IsSingle() && alarmstate == AlarmStates.Flashing))
        {
            if (HackerController.instance.AvailableSocialEngineer > 0)
            {
                return true;
            }
            else
            {
                reportMessage = "Error_NoEngineeringAssets";
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    #endregion

    /// <summary>
    /// These names are the keys the saved alarm values are stored under.
    /// </summary>
    private enum SavedAlarmIOData
    {
        alarmstate,
        timerVal,
    }

    /// <summary>
    /// Writes the state and the turn-off timer's value into the last ioInfo entry, or writes the
    /// string "null" in place of the value when no timer was ever created.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);
        var save = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref save, SavedAlarmIOData.alarmstate.ToString(), alarmstate);
        if (this.turnOffTimer == null)
        {
            SaveSerialization.Append(ref save, SavedAlarmIOData.timerVal.ToString(), "null");
        }
        else
        {
            SaveSerialization.Append(ref save, SavedAlarmIOData.timerVal.ToString(), this.turnOffTimer.timer);
        }
        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, save.ToString());
    }

    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);

        // The loaded state goes through SwitchAlarmState on this peer and is sent to the others,
        // so lights and listeners follow the saved state.
        this.alarmstate = (AlarmStates) Enum.Parse(typeof(AlarmStates), infoIO[SavedAlarmIOData.alarmstate.ToString()]);
        SwitchAlarmState((int)this.alarmstate);
        photonView.RPC("SwitchAlarmState", PhotonTargets.Others, (int)this.alarmstate);

        var val = infoIO[SavedAlarmIOData.timerVal.ToString()];
        // The timer is restored only when a value was saved, and the value is parsed with the
        // invariant culture; if "null" was saved, the timer is left as it is.
        if (val != "null")
        {
            if (this.turnOffTimer == null)
            {
                this.turnOffTimer = new LogicTimer(60f);
            }
            this.turnOffTimer.timer = float.Parse(infoIO[SavedAlarmIOData.timerVal.ToString()], CultureInfo.InvariantCulture);
        }
    }

    //Exclusively for the editor
    public override void OnDrawGizmos()
    {
    }

    public override void InitAfterLoading()
    {
    }

    /// <summary>
    /// States travel over RPC and are replayed as ints, so every peer must agree on this order.
    /// </summary>
    public enum AlarmStates
    {
        On,
        Off,
        Flashing,
        Canceled,
        Destroyed,
        Disabled
    }
}
