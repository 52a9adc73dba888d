// Stand-in for NGUI: NGUIMath, the bounds of the widgets under a transform.
using UnityEngine;

public static class NGUIMath
{
	// The bounds of the enabled widgets under t (t included), in t's own space.
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		return CalculateRelativeWidgetBounds(t, t);
	}

	// The bounds of the enabled widgets under content (content included), in relativeTo's space (none: content's position).
	internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Bounds b = new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
				continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (!any)
				{
					b = new Bounds(p, Vector3.zero);
					any = true;
				}
				else
				{
					b.Encapsulate(p);
				}
			}
		}
		return b;
	}

	// The bounds of the enabled widgets under t (t included), in world space.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t)
	{
		bool any = false;
		Bounds b = new Bounds(t.position, Vector3.zero);
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
				continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				if (!any)
				{
					b = new Bounds(corner, Vector3.zero);
					any = true;
				}
				else
				{
					b.Encapsulate(corner);
				}
			}
		}
		return b;
	}
}
