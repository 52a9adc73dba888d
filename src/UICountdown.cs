/*
 * Base countdown that subclasses display. BeginCountdown registers it with
 * MissionControllerManager and sets both times. UpdateLoop is not a Unity message, so it runs only
 * when called; it subtracts frame time unless paused. Reaching zero clears both times, unregisters
 * it and raises StoppedCounterEvent.
 */
using UnityEngine;


public abstract class UICountdown : MonoBehaviour{

	public delegate void StoppedCounterHandler();

	protected float timeout = 0;
	private float remainingTimeout = 0;
	protected bool ispaused = false;

	public float RemainingTimeout
	{
		get { return remainingTimeout; }
	}

	public virtual void UpdateLoop() {
		if(ispaused) {
			return;
		}
		remainingTimeout -= Time.deltaTime;
		// Clamping to zero keeps RemainingTimeout from going negative for displays.
		if(remainingTimeout <= 0) {
			timeout = 0;
			remainingTimeout = 0;
			StopCountdown();
		}
	}

	public event StoppedCounterHandler StoppedCounterEvent;

	public virtual void StopCountdown() {
		MissionControllerManager.instance.RemoveUICounter(this);
		if(StoppedCounterEvent != null) {
			StoppedCounterEvent();
		}
	}

	public virtual void BeginCountdown(float timeout) {
		MissionControllerManager.instance.AddUICounter(this);
		this.remainingTimeout = (float) timeout;
		this.timeout = timeout;
	}

	public virtual void PauseCountdown() {
		ispaused = true;
	}

	public virtual void ResumeCountdown() {
		ispaused = false;
	}


}
