// Stand-in for NGUI: UIProgressBar, UISlider and UIScrollBar: a 0..1 value (optionally in steps) with onChange, shown as the foreground's fill.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public delegate void OnDragFinished();

	// The bar whose onChange delegates are running.
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnDragFinished onDragFinished;

	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1)
				v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (mValue == v)
				return;
			mValue = v;
			UIBasicSprite fill = foregroundWidget as UIBasicSprite;
			if (fill != null)
				fill.fillAmount = v;
			UIProgressBar before = current;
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

	// The bar's widgets' alpha.
	public float alpha
	{
		get
		{
			if (foregroundWidget != null)
				return foregroundWidget.alpha;
			return backgroundWidget != null ? backgroundWidget.alpha : 1f;
		}
		set
		{
			if (foregroundWidget != null)
				foregroundWidget.alpha = value;
			if (backgroundWidget != null)
				backgroundWidget.alpha = value;
		}
	}
}

public class UISlider : UIProgressBar
{
	// Letting go of the slider ends a drag.
	void OnPress(bool isPressed)
	{
		if (!isPressed && enabled && onDragFinished != null)
			onDragFinished();
	}
}

public class UIScrollBar : UISlider
{
}
