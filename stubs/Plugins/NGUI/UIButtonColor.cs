// Stand-in for NGUI: UIButtonColor, tints the target widget for the button's state (normal, hover, pressed, disabled).
using System;
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled
	}

	public GameObject tweenTarget;
	public Color hover = new Color(0.9f, 0.9f, 0.9f, 1f);
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	[NonSerialized] State mState;
	[NonSerialized] Color mDefaultColor;
	[NonSerialized] bool mInitDone;

	// The target widget's own color, taken when the button starts.
	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	public virtual bool isEnabled
	{
		get { return enabled && mState != State.Disabled; }
		set { SetState(value ? State.Normal : State.Disabled, false); }
	}

	void Init()
	{
		if (mInitDone)
			return;
		mInitDone = true;
		if (tweenTarget == null)
			tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = widget != null ? widget.color : Color.white;
	}

	void Awake()
	{
		Init();
	}

	public virtual void SetState(State state, bool instant)
	{
		Init();
		if (mState == state)
			return;
		mState = state;
		// The colour is set at once and instant is ignored; NGUI tweens to it over a duration.
		UpdateColor();
	}

	// Puts the color of the current state on the target widget.
	public void UpdateColor()
	{
		Init();
		UIWidget widget = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (widget == null)
			return;
		switch (mState)
		{
			case State.Hover:
				widget.color = hover;
				break;
			case State.Pressed:
				widget.color = pressed;
				break;
			case State.Disabled:
				widget.color = disabledColor;
				break;
			default:
				widget.color = mDefaultColor;
				break;
		}
	}

	void OnHover(bool isOver)
	{
		if (isEnabled)
			SetState(isOver ? State.Hover : State.Normal, false);
	}

	void OnPress(bool isPressed)
	{
		// Releasing always goes to Normal here; NGUI returns to Hover while the pointer stays over
		// the button.
		if (isEnabled)
			SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}
