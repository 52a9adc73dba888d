using System;
using System.Linq;
using Audio;
using Audio.Interpolation;
using UnityEngine;

[RequireComponent(typeof(AudioGate))]
public class AudioGateDoorLink : MonoBehaviour
{
    public AudioGate audioGate;
    public AudioGate[] optionalClosedAudioGates;
    public DoorManager[] doorManagers;

#if USE_GER_DATA
    [Gooey.GooeyData.GooeyGUIDType(typeof(DoorManager))]
#endif
    public string[] doorManagerGUIDs;

    public ElevatorEntrance elevatorEntrance;

#if USE_GER_DATA
    [Gooey.GooeyData.GooeyGUIDType(typeof(ElevatorEntrance))]
#endif
    public string elevatorEntranceGUID;

    private DoorState _elevatorEntranceDoorState;
    
    public float closedBleedAmount;
    public float openedBleedAmount = 1f;
    public bool lerpBleedAmount = true;
    private float _lerpSpeed = 3;

    [SerializeField] private bool _disableSoundPlayback;
    private NInterpolator _interpolator;

    private LA_AudioSource _currentOpenAudioCue;
    private LA_AudioSource _currentCloseAudioCue;
    private LA_AudioSource _currentCloseInitialAudioCue;

    private void Start()
    {
        optionalClosedAudioGates = optionalClosedAudioGates.Where(ag => ag != null).ToArray();

        var oldDoorManagerCount = doorManagers.Length;

        doorManagers = doorManagers.Where(dm => dm != null).ToArray();
        
        if (oldDoorManagerCount != doorManagers.Length)
            Debug.LogError("Audio Gate Door Link has null reference to a door: " + name);

        if (elevatorEntrance != null)
        {
            elevatorEntrance.ElevatorEntranceDoorStateChanged += this.elevatorEntrance_ElevatorEntranceDoorStateChanged;
        }

        foreach (DoorManager dm in doorManagers)
        {
            if (!_disableSoundPlayback)
                dm.HandlesOwnSoundEffects = false;

            dm.ChangedDoorState += this.HandleDoorStateChanged;
            dm.ClosingAnimationCompleted += this.door_ClosingAnimationCompleted;
        }

        _RefreshGates();
    }

    private void door_ClosingAnimationCompleted(DoorManager sender)
    {
        if (sender.closeDoorCue == null)
            return;

        if (_currentCloseAudioCue == null && !_disableSoundPlayback)
            _currentCloseAudioCue =
                JallaTec.Factory.NewWithHighestPriority(sender.closeDoorCue, this.SoundEffectPositon)
                    .SetAudioZoneBus(this.audioGate.GetCurrentSFXZone())
                    .InstantiateAndPlay(laas => { _currentCloseAudioCue = null; });
    }

    private void HandleDoorStateChanged(object sender, DoorState state)
    {
        var dm = sender as DoorManager;

        if (state == DoorState.Opened)
        {
            if (_currentOpenAudioCue == null && !_disableSoundPlayback)
            {
                if (dm.openDoorCue != null)
                    _currentOpenAudioCue =
                        JallaTec.Factory.NewWithHighestPriority(dm.openDoorCue, this.SoundEffectPositon)
                            .SetAudioZoneBus(this.audioGate.GetCurrentSFXZone())
                            .InstantiateAndPlay(laas => { _currentOpenAudioCue = null; });
            }
        }
        else if (state == DoorState.Closed)
        {
            if (_currentCloseInitialAudioCue == null && !_disableSoundPlayback)
            {
                if (dm.closeDoorInitialCue != null)
                    _currentCloseInitialAudioCue =
                        JallaTec.Factory.NewWithHighestPriority(dm.closeDoorInitialCue, this.SoundEffectPositon)
                            .SetAudioZoneBus(this.audioGate.GetCurrentSFXZone())
                            .InstantiateAndPlay(laas => { _currentCloseInitialAudioCue = null; });
            }
        }

        _RefreshGates();
    }

    private void elevatorEntrance_ElevatorEntranceDoorStateChanged(ElevatorEntrance entrance, DoorState state)
    {
        _elevatorEntranceDoorState = state;
        _RefreshGates();
    }

    private Vector3 SoundEffectPositon
    {
        get { return transform.position; }
    }

    private void _RefreshGates()
    {
        if (doorManagers.Length == 0 && elevatorEntrance == null)
            return;

        var openDoors = doorManagers.Count(dm => dm.CurrentDoorState == DoorState.Opened);

        if (elevatorEntrance != null && (_elevatorEntranceDoorState == DoorState.Opened))
        {
            openDoors++;
        }

        if (optionalClosedAudioGates.Length > 0)
        {
            if (openDoors == 0)
            {
                foreach (AudioGate audioGate in optionalClosedAudioGates)
                {
                    audioGate.Enable();
                }
            }
            else
            {
                foreach (AudioGate audioGate in optionalClosedAudioGates)
                {
                    audioGate.Disable();
                }
            }
        }

        float totalDoorCount = doorManagers.Length;

        if (elevatorEntrance != null)
            totalDoorCount++;

        var percentOpen = openDoors / totalDoorCount;

        percentOpen = Mathf.Lerp(closedBleedAmount, openedBleedAmount, percentOpen);

        if (lerpBleedAmount)
        {
            if (_interpolator == null)
            {
                _interpolator = NInterpolatorPool.GetInterpolator(this)
                  .SetStartAndEnd(audioGate.BleedingAmount, percentOpen)
                  .SetSpeed(_lerpSpeed)
                  .AddValueChangedHandler(value => { audioGate.BleedingAmount = value; });
            }
            else
            {
                _interpolator.SetEndValue(percentOpen).SetSpeed(_lerpSpeed);
            }
        }
        else
        {
            audioGate.BleedingAmount = percentOpen;
        }
    }
}
