/*
 * Lets an NGUI element scroll its parent scroll view by press, drag and wheel. Every press, every
 * scroll and every drag that passes the key check sets enableCamera false on the tagged network
 * view camera. Press and drag are ignored while Return or joystick button 0 is held, pressed or
 * released this frame. FindScrollView must run before the handlers, because it caches the camera
 * reference they use.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a UI element makes it possible to scroll the panel by dragging it.
/// </summary>

public class UIDragScrollViewNetworkView : UIDragScrollView
{
	public CameraNetworkView cameraNetworkvView;
	protected override void FindScrollView ()
	{
		// Throws if no object carries the NetworkViewCamera tag or that object lacks a
		// CameraNetworkView.
		cameraNetworkvView	= GameObject.FindGameObjectWithTag("NetworkViewCamera").GetComponent<CameraNetworkView>();
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(mTrans);
		
		// mAutoFind marks a scroll view found among the parents, so it can be looked up again
		// after release.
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
	
	protected override void OnPress (bool pressed)
	{	
		// The camera is disabled even when the key check below blocks the press.
		cameraNetworkvView.enableCamera = false;
		if (mAutoFind && mScroll != scrollView)
		{
			mScroll = scrollView;
			mAutoFind = false;
		}

		if (scrollView && Input.GetKey(KeyCode.Return) == false  && Input.GetKeyUp(KeyCode.Return) == false && Input.GetKeyDown(KeyCode.Return) == false
			&& Input.GetKey(KeyCode.Joystick1Button0) == false  && Input.GetKeyUp(KeyCode.Joystick1Button0) == false && Input.GetKeyDown(KeyCode.Joystick1Button0) == false
			&& enabled && NGUITools.GetActive(gameObject))
		{
			scrollView.Press(pressed);
	
			if (!pressed && mAutoFind)
			{
				// On release, looks up the parent scroll view again, so a reparented element uses
				// its new parent's view.
				scrollView = NGUITools.FindInParents<UIScrollView>(mTrans);
				mScroll = scrollView;
			}
		}
	}
	
	protected override void OnDrag (Vector2 delta)
	{
		if(	Input.GetKey(KeyCode.Return) == false  && Input.GetKeyUp(KeyCode.Return) == false && Input.GetKeyDown(KeyCode.Return) == false
			&& Input.GetKey(KeyCode.Joystick1Button0) == false  && Input.GetKeyUp(KeyCode.Joystick1Button0) == false && Input.GetKeyDown(KeyCode.Joystick1Button0) == false) 
			{
			
				cameraNetworkvView.enableCamera = false;
				if (scrollView && NGUITools.GetActive(this)) scrollView.Drag();
        }
	}

	protected override void OnScroll (float delta)
	{
		cameraNetworkvView.enableCamera = false;
		if (scrollView && NGUITools.GetActive(this)) scrollView.Scroll(delta);
	}
}
