/*
 * Plays elevator sounds and moves this object along with the car by listening to ElevatorManager
 * and its entrances. Start subscribes to door changes, move start, move progress and arrival.
 * ElevatorStartMove records the trip's endpoints. ElevatorMoving receives the fraction of the trip
 * completed, places this object and runs a start, loop and end sound sequence, tracked by
 * _isMoving and the two cached audio sources.
 */
using UnityEngine;

public class ElevatorSoundEffectsPlayer : MonoBehaviour
{
    private ElevatorManager _elevatorManager;
    /// <summary>
    /// Found in a parent the first time it is read; every other lookup in this class goes through
    /// it.
    /// </summary>
    protected ElevatorManager ElevatorManager
    {
        get
        {
            if (_elevatorManager == null) {
                _elevatorManager = gameObject.GetComponentInParent<ElevatorManager>();
            }
            return _elevatorManager;
        }
    }

    private ElevatorController _elevatorController;
    /// <summary>
    /// Taken from ElevatorManager.elevator on first read, so that object must carry an
    /// ElevatorController.
    /// </summary>
    protected ElevatorController ElevatorController
    {
        get
        {
            if (_elevatorController == null) {
                _elevatorController = ElevatorManager.elevator.GetComponent<ElevatorController>();
            }
            return _elevatorController;
        }
    }

    protected bool IsKatyaInside
    {
        get { return ElevatorController.playerinside.isKatyaInside; }
    }

    private LA_AudioBase _laas_movingLoop;
    private LA_AudioBase _laas_start;
    public SECTR_AudioCue elevatorMovingStart;
    public SECTR_AudioCue elevatorMovingLoop;
    public SECTR_AudioCue elevatorMovingEnd;
    public SECTR_AudioCue elevatorArrive;
    public SECTR_AudioCue elevatorDoorOpen;
    public SECTR_AudioCue elevatorDoorClose;
    public AudioZoneActor audioZoneActor;

    /// <summary>
    /// Set by the first progress update below 1, and cleared by the update at 1, which also plays
    /// the end cue.
    /// </summary>
    private bool _isMoving;

    /// <summary>
    /// ElevatorStartMove has to be raised before ElevatorMoving, or the position updates use stale
    /// or zero endpoints.
    /// </summary>
    void Start()
    {
        ElevatorEntrance[] entrances = ElevatorManager.GetComponentsInChildren<ElevatorEntrance>();
        for (int i = 0; i < entrances.Length; i++) {
            entrances[i].ElevatorEntranceDoorStateChanged += new ElevatorEntrance.ElevatorEntranceEvent(ElevatorEntranceDoorStateChangedHandler);
        }
        ElevatorManager.ElevatorMoving += new ElevatorManager.ElevatorMovingEventHandler(ElevatorMoving);
        ElevatorManager.ElevatorArrived += new ElevatorManager.ElevatorEventHandler(ElevatorArrived);
        ElevatorManager.ElevatorStartMove += new ElevatorManager.ElevatorStartMoveEventHandler(ElevatorStartMove);

    }

    void ElevatorEntranceDoorStateChangedHandler(ElevatorEntrance entrance, DoorState state)
    {
        // Only Closed plays the close cue; any other door state plays the open cue, at that
        // entrance's position.
        if (state == DoorState.Closed) {
            JallaTec.Factory.New(elevatorDoorClose, entrance.transform.position, AudioBusManager.GetLevelBus()).InstantiateAndPlay();
        } else {
            JallaTec.Factory.New(elevatorDoorOpen, entrance.transform.position, AudioBusManager.GetLevelBus()).InstantiateAndPlay();
        }
    }

    void ElevatorStartMove(Vector3 from, Vector3 to)
    {
        this.from = from;
        this.to = to;
    }

    private Vector3 from;
    private Vector3 to;

    void ElevatorMoving(float percentage)
    {
        // When the local agent is inside, the object stays at the start point until the trip
        // completes and then jumps to the end. Otherwise it interpolates: for example, 0.25 of a
        // trip from y 0 to y 8 puts it at y 2.
        if (IsKatyaInside) {
            // align to the ElevatorEntrance door
            if (percentage < 1.0f) {
                transform.position = from;
            } else {
                transform.position = to;
            }
        } else {
            transform.position = Vector3.Lerp(from, to, percentage);
        }

        // Uses exact equality, so the end sequence runs only when the manager passes exactly 1.0.
        // The loop is faded out, and the end cue starts only if a trip was in progress.
        if (percentage == 1.0f) {
            // we are moving and got an arrive
            if (_laas_movingLoop != null) {
                _laas_movingLoop.FadeOut(1, true);
            }
            if (_isMoving) {
                _isMoving = false;

                LA_AudioSource laas_end = JallaTec.Factory.NewWithHighestPriority(elevatorMovingEnd).SetParent(transform).SetAudioBus(AudioBusManager.GetLevelBus()).Instantiate();
                if (laas_end != null) {
                    laas_end.FadeInFixed(0.1f, 1);
                }
            }
            return;
        }

        // The first update below 1 only starts the start cue. Its callback clears _laas_start when
        // it is invoked with that same source.
        if (!_isMoving) {
            // we are starting, play the start sound
            _isMoving = true;
            _laas_start = JallaTec.Factory.NewWithHighestPriority(elevatorMovingStart).SetParent(transform).SetAudioBus(AudioBusManager.GetLevelBus()).InstantiateAndPlay(
                delegate(LA_AudioSource laas)
                {
                    if (laas == _laas_start) {
                        _laas_start = null;
                    }
                }
            );

            return;
        }

        // The loop starts only once the start cue has 0.5 seconds or less left, crossfading over
        // 0.4 seconds. If the start cue is already gone when this is checked, no loop starts for
        // this trip.
        if (_laas_movingLoop == null || !_laas_movingLoop.IsPlaying) {
            if (_laas_start != null && _laas_start.SecondsLeft <= 0.5f) {
                _laas_start.FadeOutFixed(0.4f, true);
                _laas_movingLoop = JallaTec.Factory.NewWithHighestPriority(elevatorMovingLoop).SetParent(transform).SetLoops(true).SetAudioBus(AudioBusManager.GetLevelBus()).Instantiate(
                    delegate(LA_AudioSource laas)
                    {
                        if (laas == _laas_movingLoop) {
                            _laas_movingLoop = null;
                        }
                    }
                );
                if (_laas_movingLoop != null) {
                    _laas_movingLoop.FadeInFixed(0.4f, 1);
                }
            }
            // we are in transit
        }
    }

    /// <summary>
    /// Plays the arrive cue at the arriving object's position, separately from the end cue.
    /// </summary>
    void ElevatorArrived(GameObject gameObj)
    {
        JallaTec.Factory.New(elevatorArrive, gameObj.transform.position, AudioBusManager.GetLevelBus()).InstantiateAndPlay();
    }
}
