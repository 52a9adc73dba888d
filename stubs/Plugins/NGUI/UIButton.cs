// Stand-in for NGUI: UIButton, runs its onClick delegates on the OnClick message and shows a sprite per state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	// The button whose onClick delegates are running.
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			if (state == State.Normal)
				SetSprite(value);
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		switch (state)
		{
			case State.Hover:
				SetSprite(hoverSprite);
				break;
			case State.Pressed:
				SetSprite(pressedSprite);
				break;
			case State.Disabled:
				SetSprite(disabledSprite);
				break;
			default:
				SetSprite(mNormalSprite);
				break;
		}
	}

	void SetSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName))
			spriteName = mNormalSprite;
		UISprite sprite = (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(spriteName))
			sprite.spriteName = spriteName;
	}

	void OnClick()
	{
		// isEnabled here is UIButtonColor's state-based check; NGUI's UIButton also requires an
		// enabled collider.
		if (current != null || !isEnabled)
			return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
