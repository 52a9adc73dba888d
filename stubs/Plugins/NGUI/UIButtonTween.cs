// Stand-in for NGUI: UIButtonTween (NGUI 2), plays the target's tweens (enabling a disabled target first, and disabling it when played back, when set to); each OnClick plays them the other way.
using System;
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public bool includeChildren;
	// A target that is disabled when played is enabled first (a header that opens its hidden list).
	public bool enableTargetOnPlay;
	// The target is disabled when played back (the header closing its list).
	public bool disableTargetOnReverse;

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
		if (enableTargetOnPlay && !go.activeSelf)
			go.SetActive(true);
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
		foreach (UITweener tween in tweens)
			tween.Play(forward);
		if (disableTargetOnReverse && !forward)
			go.SetActive(false);
	}
}
