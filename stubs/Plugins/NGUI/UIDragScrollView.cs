// Stand-in for NGUI: UIDragScrollView, passes presses, drags and wheel scrolls on its object to the scroll view above it.
using System;
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	[NonSerialized] protected Transform mTrans;
	[NonSerialized] protected UIScrollView mScroll;
	[NonSerialized] protected bool mAutoFind;

	void Awake()
	{
		mTrans = transform;
	}

	void Start()
	{
		FindScrollView();
	}

	// With no scroll view given, the nearest one above is used.
	protected virtual void FindScrollView()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(mTrans);
		if (scrollView == null)
		{
			scrollView = sv;
			mAutoFind = true;
		}
		else if (scrollView == sv)
		{
			mAutoFind = true;
		}
		mScroll = scrollView;
	}

	protected virtual void OnPress(bool pressed)
	{
		if (mAutoFind && mScroll != scrollView)
		{
			mScroll = scrollView;
			mAutoFind = false;
		}
		if (scrollView && enabled && NGUITools.GetActive(gameObject))
			scrollView.Press(pressed);
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (scrollView && NGUITools.GetActive(this))
			scrollView.Drag();
	}

	protected virtual void OnScroll(float delta)
	{
		if (scrollView && NGUITools.GetActive(this))
			scrollView.Scroll(delta);
	}
}
