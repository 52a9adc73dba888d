/*
 * A floor's elevator entrance: the same sliding-door behaviour as ElevatorController plus
 * direction arrows and a door-state event. ChangeStateDoorIcon shows only the arrow for the given
 * state, and every door state change, local or received over RPC, logs the change and raises
 * ElevatorEntranceDoorStateChanged after the base motion is set up.
 */
using UnityEngine;

public class ElevatorEntrance : ElevatorController {

    public GameObject arrowDown, arrowUp, arrowStop;

    public delegate void ElevatorEntranceEvent(ElevatorEntrance entrance, DoorState state);
    public event ElevatorEntranceEvent ElevatorEntranceDoorStateChanged;

    #region Private_Functions

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void ChangeStateDoorIcon(ElevatorManager.State state)
    {
        // All arrows are hidden first, so only the one matching the new state stays visible.
        arrowUp.renderer.enabled = arrowDown.renderer.enabled = arrowStop.renderer.enabled = false;
        switch (state)
        {
            case ElevatorManager.State.MoveUp:
                arrowUp.renderer.enabled = true;
                break;
            case ElevatorManager.State.MoveDown:
                arrowDown.renderer.enabled = true;
                break;
            case ElevatorManager.State.Stop:
                arrowStop.renderer.enabled = true;
                break;
        }
    }

    protected override void OpenCloseDoor()
    {
        base.OpenCloseDoor();

        if (_doorsState == DoorState.Opened)
        {
            Debug.Log(transform.parent.name + " OPENED");
        }
        if (_doorsState == DoorState.Closed)
        {
            Debug.Log(transform.parent.name + " CLOSED");
        }

        if (ElevatorEntranceDoorStateChanged != null)
            ElevatorEntranceDoorStateChanged(this, _doorsState);
    }

    #endregion
}
