// Stand-in for NGUI: UIButtonScale, scales the target up while the button is hovered or pressed.
using System;
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	[NonSerialized] Vector3 mScale;
	[NonSerialized] bool mInitDone;

	void Init()
	{
		if (mInitDone)
			return;
		mInitDone = true;
		if (tweenTarget == null)
			tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	void OnHover(bool isOver)
	{
		if (!enabled)
			return;
		Init();
		TweenScale.Begin(tweenTarget.gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale);
	}

	void OnPress(bool isPressed)
	{
		if (!enabled)
			return;
		Init();
		// Release returns to the base scale; NGUI returns to the hover scale while hovered.
		TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : mScale);
	}
}
