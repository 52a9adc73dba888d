/*
 * Shows a spy's message on a UILabel, keeps it visible for a while, then fades it out and blanks
 * it. PostMessage clears any previous message, resets the timer and sets the text. Update advances
 * the timer and, once TIME_BEFORE_FADING_IN has passed with text showing, starts an alpha tween
 * whose finish calls ClearMessage. ClearMessage restores the original alpha for the next message,
 * so a message is gone about 2.5 + 1.5 = 4 seconds after posting.
 */
using UnityEngine;
using Pathfinding.Behave;
using System.Collections.Generic;

/// <summary>
/// Class that is used to post messages for a spy
/// </summary>
[RequireComponent(typeof(UILabel))]
public class FuckUpMessagesViewSpy : FuckUpMessagesView
{
	const float FADEOUT_TIME = 1.5f;
	const float STAY_ON_SCREEN_FOR = 4f;
	const float TIME_BEFORE_FADING_IN = 2.5f;

	UILabel uiLabel;
	float originalAlpha;
	float timeOfLastUpdate;
	TweenAlpha tween;

	#region unity lifecycle
	public override void Awake()
	{
		base.Awake();
		uiLabel = GetComponent<UILabel>();
		// The tween component exists from Awake on, so ClearMessage and Update can test and
		// disable it before any fade has run.
		tween = gameObject.AddComponent<TweenAlpha>();
		originalAlpha = uiLabel.color.a;
	}
	#endregion unity lifecycle

	#region abstract methods
	public override void PostMessage(string msg)
	{
		ClearMessage();

		timeOfLastUpdate = 0f;
		uiLabel.text = msg;
	}

	public override void Update()
	{
		base.Update();
		timeOfLastUpdate += Time.deltaTime;

		// The !tween.enabled test stops the fade from being restarted every frame while one is
		// running.
		if(!string.IsNullOrEmpty(uiLabel.text) && timeOfLastUpdate > TIME_BEFORE_FADING_IN && !tween.enabled)
		{
			tween.enabled = true;
			tween = TweenAlpha.Begin(uiLabel.gameObject,FADEOUT_TIME,0f);
			EventDelegate.Add(tween.onFinished,ClearMessage);
		}
	}

	public override void ClearMessage()
	{
		try
		{
			if(tween != null)
			{
				EventDelegate.Remove(tween.onFinished,ClearMessage);
				tween.enabled = false;
			}
			if(!uiLabel)
				uiLabel = GetComponent<UILabel>();
			uiLabel.text = string.Empty;
			// Restoring the alpha undoes the fade, so the next posted message starts fully
			// visible.
			uiLabel.color = new Color(uiLabel.color.r,uiLabel.color.g,uiLabel.color.b,originalAlpha);
		}
		catch(System.Exception e)
		{
			Debug.LogError("Exception in fuckup view: "+e);
		}
	}
	#endregion abstract methods
}
