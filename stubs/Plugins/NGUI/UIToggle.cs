// Stand-in for NGUI: UIToggle, a checkbox: the OnClick message flips its value; onChange on a new value; the active sprite shows the value.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	// The toggle whose onChange delegates are running.
	public static UIToggle current;

	public UIWidget activeSprite;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value)
				return;
			mValue = value;
			ShowValue();
			UIToggle before = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = before;
			}
		}
	}

	void ShowValue()
	{
		if (activeSprite != null)
			activeSprite.alpha = mValue ? 1f : 0f;
	}

	void Start()
	{
		ShowValue();
	}

	void OnClick()
	{
		if (enabled)
			value = !value;
	}
}
