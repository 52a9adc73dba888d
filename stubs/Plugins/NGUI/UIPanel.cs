// Stand-in for NGUI: UIPanel, the rectangle that holds a group of widgets: alpha, depth and clip region.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector4 mClipRange;
	[SerializeField] internal Vector2 mClipOffset;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	// The clip rectangle in the panel's space: center x, center y, width, height.
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	// The clip rectangle in the panel's space, moved by scrolling: x, y, width, height (0 size: the panel does not clip).
	internal Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	internal override Vector3[] worldCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			if (r.z <= 0f || r.w <= 0f)
				return null;
			float x0 = r.x - r.z * 0.5f, x1 = r.x + r.z * 0.5f;
			float y0 = r.y - r.w * 0.5f, y1 = r.y + r.w * 0.5f;
			Transform t = transform;
			return new Vector3[] { t.TransformPoint(new Vector3(x0, y0)), t.TransformPoint(new Vector3(x0, y1)), t.TransformPoint(new Vector3(x1, y1)), t.TransformPoint(new Vector3(x1, y0)) };
		}
	}

	// An anchored panel fits its clip region to the anchored sides.
	internal override void ApplyAnchors(float left, float bottom, float right, float top)
	{
		Transform t = transform;
		Transform parent = t.parent;
		Vector4 r = finalClipRegion;
		Vector3 min = t.TransformPoint(new Vector3(r.x - r.z * 0.5f, r.y - r.w * 0.5f));
		Vector3 max = t.TransformPoint(new Vector3(r.x + r.z * 0.5f, r.y + r.w * 0.5f));
		if (parent != null)
		{
			min = parent.InverseTransformPoint(min);
			max = parent.InverseTransformPoint(max);
		}
		if (!float.IsNaN(left))
			min.x = left;
		if (!float.IsNaN(right))
			max.x = right;
		if (!float.IsNaN(bottom))
			min.y = bottom;
		if (!float.IsNaN(top))
			max.y = top;
		if (parent != null)
		{
			min = parent.TransformPoint(min);
			max = parent.TransformPoint(max);
		}
		min = t.InverseTransformPoint(min);
		max = t.InverseTransformPoint(max);
		mClipRange = new Vector4((min.x + max.x) * 0.5f - mClipOffset.x, (min.y + max.y) * 0.5f - mClipOffset.y, max.x - min.x, max.y - min.y);
	}
}
