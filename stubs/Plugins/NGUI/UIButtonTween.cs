// Stand-in for NGUI: UIButtonTween (NGUI 2), plays the target's tweens; each OnClick plays them the other way.
using System;
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public bool includeChildren;

	[NonSerialized] bool mForward;

	void OnClick()
	{
		if (enabled)
			Play(!mForward);
	}

	public void Play(bool forward)
	{
		mForward = forward;
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
		foreach (UITweener tween in tweens)
			tween.Play(forward);
	}
}
