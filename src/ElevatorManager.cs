/*
 * Moves one elevator car between floors and sequences its doors. A floor request closes that
 * floor's outer doors, picks up or down by height and switches state, which queues the doors to
 * close and derives a travel time. On the Photon owner, LateUpdate waits until the departure
 * floor's doors and the car's are fully closed, counts the time down while raising progress
 * events, then teleports the car and its passengers, stops, queues the doors to open and sends the
 * position to other peers. Outer doors change on the next LateUpdate, car doors after a random
 * 0.1–0.4 s delay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ElevatorManager : Photon.MonoBehaviour {

    public enum State { Stop, MoveUp, MoveDown };    
    /// <summary>
    /// Starts at Stop; SetCurrentDestination ignores requests for another floor unless the state is
    /// Stop.
    /// </summary>
    State _state = State.Stop;
    public enum ElevatorType { BrownElevator, BlueElevator };
    public enum ButtonPanelType { Buttons3, Buttons6, Buttons9 };  

    #region Public_Attributes

    public GameObject elevator;
    public ElevatorType elevatorType;
    public ButtonPanelType buttonPanelType;
    public Transform currentDestination;
    [Tooltip("List of entrances that apply to this elevator. Using this for showing the entrance arrows")]
	public List<ElevatorFloorManager> listOfEntrances;
    /// <summary>
    /// Floor the car is at or heading to; Start derives it from currentDestination's parent when
    /// that is set.
    /// </summary>
    public ElevatorFloorManager currentFloormanager;
	/// <summary>
	/// Travel time is the height difference divided by this value.
	/// </summary>
	public float elevatorSpeed = 2.0f;
    #endregion

    #region Events_Handler

    public delegate void ElevatorEventHandler(GameObject gameObj);
    public event ElevatorEventHandler ElevatorDoorsClosing;
    public event ElevatorEventHandler ElevatorDoorsOpening;
    public event ElevatorEventHandler ElevatorArrived;
    public event ElevatorEventHandler ElevatorCalled;

    public delegate void ElevatorMovingEventHandler(float percentage);
    public event ElevatorMovingEventHandler ElevatorMoving;
    public delegate void ElevatorStartMoveEventHandler(Vector3 from, Vector3 to);
    public event ElevatorStartMoveEventHandler ElevatorStartMove;

    #endregion

    #region Private_Attributes

    private bool checkMovement = false;
    private bool _elevatorMoveEventFired = false;
    /// <summary>
    /// Floor being left; MoveElevator uses its destination height and AreDoorsClosed its entrance
    /// doors.
    /// </summary>
    ElevatorFloorManager previousFloorManager;
    private ElevatorController elevatorController;
    private float _currentWaitTime; // elevator waiting time
    private float _waitTime; // calculated using the distance and the speed of elevator
    private AICoordinator aicoordinator;
    private ElevatorButtonPanel _elevatorPanelHUD;
    #endregion

    #region Properties

    public State ElevatorState { get { return _state; } }
    public ElevatorButtonPanel ElevatorPanelHUD { get { return _elevatorPanelHUD; } }

    #endregion


    #region Monobehavior_Functions

    void Start() {
        for (int i = 0; i < listOfEntrances.Count; i++)
        {
            // Every listed floor's request is routed to SetCurrentDestination, and all arrows
            // start at Stop.
            listOfEntrances[i].RequestElevatorInFloorEvent += new ElevatorFloorManager.RequestElevatorInFloor(SetCurrentDestination);
            listOfEntrances[i].elevatorEntrance.ChangeStateDoorIcon(State.Stop);
        }
        
        elevatorController = elevator.GetComponent<ElevatorController>();
        aicoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
        _elevatorPanelHUD = GetComponentInChildren<ElevatorButtonPanel>();

        if (currentDestination != null)
        {
            currentFloormanager = currentDestination.transform.parent.GetComponent<ElevatorFloorManager>();
        }
        elevatorController.SetButtonPanel(buttonPanelType);
        elevatorController.SetElevatorType(elevatorType);
	}

    #endregion

    #region Public_Functions

    private void SetCurrentDestination(ElevatorFloorManager newFloormanager) {
        // A request from another floor starts a trip; a request from the current floor only opens
        // its doors, and only when the car is stopped and the outer doors are closed.
        if (currentFloormanager != newFloormanager) {
            if (_state != State.Stop)
                return;

            // With no current floor the requested one becomes the starting floor as well, so it is
            // both previous and new.
            if (currentFloormanager == null)
            {
                currentFloormanager = newFloormanager;
            }

            previousFloorManager = currentFloormanager;

            if (currentFloormanager.elevatorEntrance.DoorsState != DoorState.Closed)
            {
                // Outer doors at the departure floor close right away; the car doors close later
                // through MoveElevator.
                currentFloormanager.elevatorEntrance.SetDoorsState(DoorState.Closed);

                if (ElevatorDoorsClosing != null)
                    ElevatorDoorsClosing(currentFloormanager.elevatorEntrance.gameObject);
            }

            // Down unless the new floor is higher, so floors at equal height count as down.
            State nextState = State.MoveDown;
            if (currentFloormanager.transform.position.y < newFloormanager.transform.position.y)
            {
                nextState = State.MoveUp;
            }

            currentFloormanager = newFloormanager;
			currentDestination = newFloormanager.destination.transform;
			SwitchElevatorState(nextState);
        } else {
            if (_state == State.Stop){
                if (currentFloormanager.elevatorEntrance.DoorsState == DoorState.Closed)
                {
                    StartOpeningClosingDoors(DoorState.Opened);
                }   
            }
        }
    }

    private float delay;
    private DoorState doorState;
    private bool checkOutsideDoorsOpeningClosing;
    private bool checkInsideDoorsOpeningClosing;
    public void SwitchElevatorState(State newState) {
        if (newState != _state){
            _state = newState;
        }

        // MoveElevator runs on every call with a moving state, even if that state was already set;
        // arrows at all entrances follow the state.
        if (_state == State.MoveDown || _state == State.MoveUp){
            MoveElevator();
        }

        ChangeArrowsinEntrance(_state);        
    }

    private void ChangeArrowsinEntrance(State elevatorState) {
        for (int i= 0; i < listOfEntrances.Count; i++)
        {
            listOfEntrances[i].elevatorEntrance.ChangeStateDoorIcon(elevatorState);
        }
    }
    #endregion

    #region Private_Functions

    private void StartOpeningClosingDoors(DoorState state)
    {
        // A later call replaces the pending target and delay, so the last request wins if two
        // arrive before LateUpdate.
        checkInsideDoorsOpeningClosing = checkOutsideDoorsOpeningClosing = true;
        doorState = state;
        delay = Time.time + UnityEngine.Random.Range(0.1f, 0.4f);
    }

    void MoveElevator() {
        StartOpeningClosingDoors(DoorState.Closed);
        // Example: departure destination at y 0, new destination at y 9 and speed 2 give 9 / 2 =
        // 4.5 for both the total and the remaining time.
        _waitTime = _currentWaitTime = Mathf.Abs(previousFloorManager.destination.transform.position.y - currentDestination.position.y) / elevatorSpeed;
        checkMovement = true;
    }

    void LateUpdate() {
        // Only the Photon owner runs the trip; other peers get the result through
        // SetElevatorPosition.
        if (photonView.isMine && checkMovement)
        {
            if (AreDoorsClosed())
            {
                // The remaining time equals the total only before the first decrement, so
                // ElevatorStartMove fires once per trip.
                if (_currentWaitTime == _waitTime && ElevatorStartMove != null)
                {
                    ElevatorStartMove(previousFloorManager.transform.position, currentDestination.position);
                }

                _currentWaitTime -= Time.deltaTime;   // we need to move Time.deltaTime before so we don't move too fast the elevator hardcoded
                // Clamping to zero is what lets the exact equality test below end the trip.
                if (_currentWaitTime < 0.0f)
                {
                    _currentWaitTime = 0.0f;
                }
                // Progress is 1 − remaining / total: with 4.5 total and 3.6 left it reports 0.2,
                // reaching 1 at arrival.
                if (ElevatorMoving != null)
                    ElevatorMoving(1 - (_currentWaitTime / _waitTime));

                if (_currentWaitTime == 0)
                {
                    checkMovement = false;

                    // do it before ElevatorArrived because Script: ElevatorMoving send the data walkable using Physics.OverlapBox
                    // and it is not updated until the end of the frame
                    bool katyaInside = elevator.GetComponent<ElevatorController>().playerinside.isKatyaInside;

                    MovingElevator(katyaInside);

                    if (ElevatorArrived != null)
                    {
                        ElevatorArrived(elevator.gameObject);
                    }
                }
            }
        }
        // Set by StartOpeningClosingDoors on this peer; the outer doors change only if not already
        // in the target state, and only opening raises an event.
        if (checkOutsideDoorsOpeningClosing)
        {
            checkOutsideDoorsOpeningClosing = false;
            if (currentFloormanager.elevatorEntrance.DoorsState != doorState)
            {
                currentFloormanager.elevatorEntrance.SetDoorsState(doorState);

                if (doorState == DoorState.Opened && ElevatorDoorsOpening != null)
                    ElevatorDoorsOpening(currentFloormanager.elevatorEntrance.gameObject);
            }
        }
        // Car doors wait for the random delay, so outer and car doors do not start moving in the
        // same frame.
        if (checkInsideDoorsOpeningClosing && Time.time > delay)
        {
            elevator.GetComponent<ElevatorController>().SetDoorsState(doorState);
            checkInsideDoorsOpeningClosing = false;
        }
    }

    private void MovingElevator(bool katyaInside) {
        try {
            // Drops destroyed objects from the occupants list; any exception is logged and the
            // move continues.
            elevatorController.playerinside.IObjectsInside.RemoveAll(item => item == null);
        } catch (Exception e) {
            Debug.LogError(e);
        }
            
        if (katyaInside)
        {
            IsPlayerInTrigger playerInsideElevator = elevator.GetComponent<ElevatorController>().playerinside;

            // If the local avatar is more than 2 units from the playerinside object, the stale
            // inside flag is cleared and the avatar and camera are unparented.
            if (Vector3.Distance(playerInsideElevator.transform.position, GameInfoHelper.GetMyAvatar().transform.position) > 2.0f)
            {
                Debug.LogError("katyaInside is true for the elevator but Katya is not there anymore");
                katyaInside = playerInsideElevator.isKatyaInside = false;

                Transform agentCamera = GameObject.FindGameObjectWithTag("AgentCamera").transform;
                GameInfoHelper.GetMyAvatar().transform.parent = agentCamera.parent = null;
            }
        }

        // Occupants are parented to the car before the teleport so setting the car's position
        // carries them, then unparented again.
        if (katyaInside)
        {
            Transform agentCamera = GameObject.FindGameObjectWithTag("AgentCamera").transform;
            GameInfoHelper.GetMyAvatar().transform.parent = agentCamera.parent = elevator.transform;
        }

        foreach(GameObject objectInside in elevatorController.playerinside.IObjectsInside)
        {
            if(objectInside)
                objectInside.transform.parent = elevator.transform;
        }

        // part 2
        _currentWaitTime = 0.0f;
        elevator.transform.position = currentDestination.transform.position;
        // Returning to Stop updates the arrows and lets SetCurrentDestination accept new floors.
        SwitchElevatorState(State.Stop);

        if (katyaInside)
        {
            Transform agentCamera = GameObject.FindGameObjectWithTag("AgentCamera").transform;
            GameInfoHelper.GetMyAvatar().transform.parent = agentCamera.parent = null;
        }

        foreach (GameObject objectInside in elevatorController.playerinside.IObjectsInside)
        {
            if (objectInside)
            {
                Debug.Log("Assigning root parent for: " + objectInside.transform.gameObject.name + " to be null");
                objectInside.transform.parent = null;
            }
        }

        StartOpeningClosingDoors(DoorState.Opened);

        // Buffered so clients that join later also get the car's latest position; the inside flag
        // only goes to clients present now.
        if (katyaInside)
            photonView.RPC("SetElevatorPosition", PhotonTargets.Others, elevator.transform.position, true);
        photonView.RPC("SetElevatorPosition", PhotonTargets.OthersBuffered, elevator.transform.position, false);
    }

    [RPC]
    void SetElevatorPosition(Vector3 newPos, bool iskatyaInside)
    {
        // On receiving peers the local avatar is parented only for the position change, so it
        // moves with the car.
        if (iskatyaInside)
        {
            GameInfoHelper.GetMyAvatar().transform.parent = elevator.transform;
        }

        elevator.transform.position = newPos;

        if (iskatyaInside)
        {
            GameInfoHelper.GetMyAvatar().transform.parent = null;
        }
    }

    bool AreDoorsClosed() {
        // Checks the departure floor's entrance, not the destination's, and requires both doors to
        // have finished closing, not just to be set Closed.
        return (previousFloorManager.elevatorEntrance.DoorsState == DoorState.Closed &&
                elevatorController.DoorsState == DoorState.Closed &&
                !previousFloorManager.elevatorEntrance.IsClosingDoor && !elevatorController.IsClosingDoor);
    }

    #endregion

    public void SpecialButtonClicked(ElevatorButton.SpecialElevatorButton buttonAction)
    {
        // Alarm reports a suspicious noise at the current floor's entrance with 10f; Open and
        // Close go through the same deferred door path; None does nothing.
        switch (buttonAction)
        {
            case ElevatorButton.SpecialElevatorButton.Alarm:
                aicoordinator.ReportNoise(currentFloormanager.elevatorEntrance.transform.position, 10f, NoiseType.Suspicious);
                break;
            case ElevatorButton.SpecialElevatorButton.Close:
                StartOpeningClosingDoors(DoorState.Closed);
                break;
            case ElevatorButton.SpecialElevatorButton.Open:
                StartOpeningClosingDoors(DoorState.Opened);
                break;
        }
    }
}
