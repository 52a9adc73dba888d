// Stand-in for NGUI: UITweener, the base of the tweens: runs from 0 to 1 over `duration` seconds in the frame loop, then fires onFinished (and the NGUI 2 eventReceiver/callWhenFinished).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	// Once: to the end and stop; PingPong: back and forth for ever; PingPongOnce (this project's): to the end, back, and stop.
	public enum Style
	{
		Once,
		PingPong,
		PingPongOnce
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	[NonSerialized] float mFactor;
	[NonSerialized] float mDirection = 1f;
	[NonSerialized] bool mTurned;

	// Shows the tween at factor (0: from, 1: to).
	protected abstract void OnUpdate(float factor);

	public void AddOnFinished(EventDelegate del)
	{
		if (!onFinished.Contains(del))
			onFinished.Add(del);
	}

	// Runs the tween toward `to` (forward) or back toward `from`.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mTurned = false;
		enabled = true;
	}

	// The tween of that type on go (added if missing), started afresh: Once, no finish callbacks.
	internal static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.style = Style.Once;
		comp.duration = duration;
		comp.onFinished.Clear();
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.mTurned = false;
		comp.enabled = true;
		return comp;
	}

	void Update()
	{
		mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
		bool finished = false;
		if (mFactor >= 1f || mFactor <= 0f)
		{
			float end = mFactor >= 1f ? 1f : 0f;
			if (style == Style.Once || (style == Style.PingPongOnce && mTurned))
			{
				mFactor = end;
				finished = true;
			}
			else
			{
				mFactor = end - (mFactor - end);
				mDirection = -mDirection;
				mTurned = true;
			}
		}
		OnUpdate(mFactor);
		if (!finished)
			return;
		enabled = false;
		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}
}
