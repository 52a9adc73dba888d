// Stand-in for NGUI: TweenColor, tweens the color of the widget on its object.
using System;
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	[NonSerialized] UIWidget mWidget;

	/// <summary>
	/// Only a UIWidget is tinted here; NGUI also tints lights and materials.
	/// </summary>
	Color value
	{
		get
		{
			if (mWidget == null)
				mWidget = GetComponent<UIWidget>();
			return mWidget != null ? mWidget.color : Color.white;
		}
		set
		{
			if (mWidget == null)
				mWidget = GetComponent<UIWidget>();
			if (mWidget != null)
				mWidget.color = value;
		}
	}

	protected override void OnUpdate(float factor)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		return comp;
	}
}
