/*
 * Drives a pair of sliding elevator doors and holds the elevator and door state for one car or
 * entrance. Setting the door state picks an opening or closing direction, and Update eases both
 * doors toward their targets each frame; closing snaps into place and reports DoorsTotallyClosed.
 * SetDoorsState also sends the state by name to the other Photon peers, whose RPC handler runs the
 * same OpenCloseDoor step. SetButtonPanel and SetElevatorType each show one of several child
 * objects.
 */
using UnityEngine;
using System;

public class ElevatorController : Photon.MonoBehaviour {

    #region Public_protected_Attributes

    public UnityEngine.GameObject elevatorButtonP3, elevatorButtonP6, elevatorButtonP9;
    public UnityEngine.GameObject elevatorModelBrown, elevatorModelBlue;
    public IsPlayerInTrigger playerinside;

    public float doorSpeed = 2.0f;
    public GameObject doorLeft, doorRight;
    protected ElevatorManager.State _elevatorState;
    protected DoorState _doorsState;
    private bool isClosingDoor = false;
    protected bool isOpeningDoor = false;
    protected Vector3 initialPositionDoorL, initialPositionDoorR;
    protected Vector3 openPositionDoorL, openPositionDoorR;
    private bool _doorsTotallyClosed = false;
    /// <summary>
    /// Sideways travel of each door: Awake puts the right door's open position this far along +x
    /// and the left door's along -x, so an initial right x of 0.5 opens to 1.2.
    /// </summary>
    protected float distanceDoors = 0.7f;
    protected AICoordinator aicoordinator;
    /// <summary>
    /// Both doors must be within this distance of their closed positions before they snap shut and
    /// closing ends.
    /// </summary>
    private float minDist = 0.01f;

    #endregion

    public ElevatorManager.State ElevatorState { get { return _elevatorState; } }
    public DoorState DoorsState { get { return _doorsState; } }
    public bool IsClosingDoor { get { return isClosingDoor; } }
    public bool DoorsTotallyClosed { get { return _doorsTotallyClosed; } }

    #region Monobehavior_Functions

    protected virtual void Awake() {
        initialPositionDoorL = doorLeft.transform.localPosition;
        initialPositionDoorR = doorRight.transform.localPosition;

        openPositionDoorR = new Vector3(initialPositionDoorR.x + distanceDoors, 
            initialPositionDoorR.y,
            initialPositionDoorR.z);
        openPositionDoorL = new Vector3(initialPositionDoorL.x - distanceDoors, 
            initialPositionDoorL.y,
            initialPositionDoorL.z);
        aicoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();

    }

    protected virtual void Update() {
        if (isClosingDoor)
        {
            // Lerp with t = deltaTime × doorSpeed moves a fixed share of the remaining gap per
            // frame, e.g. 0.016 × 2 = 3.2%, so the doors never land exactly and need the snap
            // below.
            doorRight.transform.localPosition = Vector3.Lerp(doorRight.transform.localPosition, initialPositionDoorR, Time.deltaTime * doorSpeed);
            doorLeft.transform.localPosition = Vector3.Lerp(doorLeft.transform.localPosition, initialPositionDoorL, Time.deltaTime * doorSpeed);

            if (Vector3.Distance(doorRight.transform.localPosition, initialPositionDoorR) < minDist &&
                Vector3.Distance(doorLeft.transform.localPosition, initialPositionDoorL) < minDist)
            {
                doorLeft.transform.localPosition = initialPositionDoorL;
                doorRight.transform.localPosition = initialPositionDoorR;
                // Clearing isClosingDoor here is what ElevatorManager.AreDoorsClosed waits for
                // before the car moves.
                isClosingDoor = false;
                _doorsTotallyClosed = true;
            }
        }
        else if (isOpeningDoor) {
            doorRight.transform.localPosition = Vector3.Lerp(doorRight.transform.localPosition, openPositionDoorR, Time.deltaTime * doorSpeed);
            doorLeft.transform.localPosition = Vector3.Lerp(doorLeft.transform.localPosition, openPositionDoorL, Time.deltaTime * doorSpeed);
        }
    }

    #endregion

    #region Public_Functions

    public void SetElevatorState(ElevatorManager.State elevatorState) {
        _elevatorState = elevatorState;
    }

    public void SetDoorsState(DoorState doorsState) {
        _doorsState = doorsState;
        OpenCloseDoor();

        photonView.RPC("SetDoorsStateinMC", PhotonTargets.Others, _doorsState.ToString());
    }

    [RPC]
    public void SetDoorsStateinMC(string doorsState)
    {
        // Enum.Parse throws if the received name is not a DoorState member.
        _doorsState = (DoorState)Enum.Parse(typeof(DoorState), doorsState);
        OpenCloseDoor();
    }

    #endregion

    #region Private_Pr_Functions

    protected virtual void OpenCloseDoor() {
        // Both motion flags and the closed flag are cleared first, so any state other than Closed
        // or Opened leaves the doors where they are.
        isOpeningDoor = isClosingDoor = false;
        _doorsTotallyClosed = false;
        switch (_doorsState) {
            case DoorState.Closed:
                isClosingDoor = true;
                break;
            case DoorState.Opened:
                isOpeningDoor = true;
                break;
        }      
    }

    public void SetButtonPanel(ElevatorManager.ButtonPanelType buttonPanelType) {
        // All three panels are hidden first, so switching types never leaves two active.
        elevatorButtonP3.SetActive(false);
        elevatorButtonP6.SetActive(false);
        elevatorButtonP9.SetActive(false);
        switch (buttonPanelType){
            case ElevatorManager.ButtonPanelType.Buttons3:
                elevatorButtonP3.SetActive(true);
                break;
            case ElevatorManager.ButtonPanelType.Buttons6:
                elevatorButtonP6.SetActive(true);
                break;
            case ElevatorManager.ButtonPanelType.Buttons9:
                elevatorButtonP9.SetActive(true);
                break;
        }
    }

    public void SetElevatorType(ElevatorManager.ElevatorType elevatorType) {
        elevatorModelBlue.SetActive(false);
        elevatorModelBrown.SetActive(false);
        switch (elevatorType) {
            case ElevatorManager.ElevatorType.BlueElevator:
                elevatorModelBlue.SetActive(true);
                break;
            case ElevatorManager.ElevatorType.BrownElevator:
                elevatorModelBrown.SetActive(true);
                break;
        }
    }

    #endregion
}
