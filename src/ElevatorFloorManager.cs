/*
 * Links one floor's call panel to the elevator: when the panel is triggered, it raises
 * RequestElevatorInFloorEvent with itself, which ElevatorManager uses to send the car to this
 * floor's destination transform.
 */
using UnityEngine;

public class ElevatorFloorManager : MonoBehaviour {
    public ElevatorCallPanel callPanel;
    public Transform destination;
	public ElevatorEntrance elevatorEntrance;
    
    public delegate void RequestElevatorInFloor(ElevatorFloorManager floorManager);

    public event RequestElevatorInFloor RequestElevatorInFloorEvent;

    void Awake() {
        // The destination marker serves only as a position, so its renderer is hidden.
        destination.renderer.enabled = false;
    }

    void Start() {
        callPanel.CallingElevatorEvent += new ElevatorCallPanel.CallingElevator(ElevatorCalled);
    }
    
    void ElevatorCalled() {
        if (RequestElevatorInFloorEvent != null) {
            Debug.Log("Requesting Elevator in destination: " + destination.gameObject.name);
            RequestElevatorInFloorEvent(this);
        }
    }
}
