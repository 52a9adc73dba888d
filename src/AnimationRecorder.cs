/*
 * Drives the player's Animator recorder from three immediate-mode GUI buttons. Recording starts
 * and stops on that Animator, and playback begins by rewinding to the recorded start. Once
 * recording has stopped, a slider scrubs playbackTime between the recorder's start and stop times.
 * Releasing K steps playbackTime forward by 1.
 */
using UnityEngine;

public class AnimationRecorder : MonoBehaviour
{
	public GameObject player;

	public Animator anim;

	private float buttonHeight = 30f;

	public float playbackTime;

	/// <summary>
	/// This is the vertical gap between buttons. Each button's y is its index times (buttonHeight +
	/// m), which gives 0, 32 and 64 with the defaults.
	/// </summary>
	private float m = 2f;

	private bool recordingStopped;

	private void Start()
	{
		this.anim = this.player.GetComponent<Animator>();
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.K))
		{
			this.anim.playbackTime += 1f;
		}
	}

	private void OnGUI()
	{
		if (GUI.Button(new Rect(0f, 0f, 100f, this.buttonHeight), "Start recording"))
		{
			this.recordingStopped = false;
			this.StartRecording();
		}
		if (GUI.Button(new Rect(0f, 1f * (this.buttonHeight + this.m), 100f, this.buttonHeight), "Stop recording"))
		{
			this.recordingStopped = true;
			this.StopRecording();
		}
		if (GUI.Button(new Rect(0f, 2f * (this.buttonHeight + this.m), 100f, this.buttonHeight), "Start playback"))
		{
			this.StartPlayback();
		}
		if (this.recordingStopped)
		{
			this.anim.playbackTime = GUI.HorizontalSlider(new Rect(125f, 15f, 300f, 30f), this.anim.playbackTime, this.anim.recorderStartTime, this.anim.recorderStopTime);
		}
	}

	private void StartRecording()
	{
		this.anim.StartRecording(0);
	}

	private void StopRecording()
	{
		this.anim.StopRecording();
	}

	private void StartPlayback()
	{
		this.anim.StartPlayback();
		this.anim.playbackTime = this.anim.recorderStartTime;
	}
}
