// Stand-in for NGUI: UIRect, the base of widgets and panels: alpha and the four side anchors, applied every frame.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// One side of the rectangle: at `relative` (0..1) across the target's rectangle, plus `absolute` pixels.
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	// The rectangle's corners in world space (bottom-left, top-left, top-right, bottom-right), or null when it has none.
	internal abstract Vector3[] worldCorners { get; }

	// Applies the anchored sides, given in the parent's space (NaN: the side is not anchored).
	internal abstract void ApplyAnchors(float left, float bottom, float right, float top);

	bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	// Stretches this rectangle over the target's.
	public void SetAnchor(GameObject go)
	{
		SetAnchor(go != null ? go.transform : null);
	}

	public void SetAnchor(Transform t)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.Set(0f, 0f);
		rightAnchor.Set(1f, 0f);
		bottomAnchor.Set(0f, 0f);
		topAnchor.Set(1f, 0f);
		UpdateAnchors();
	}

	public void UpdateAnchors()
	{
		if (!isAnchored)
			return;
		ApplyAnchors(Side(leftAnchor, true), Side(bottomAnchor, false), Side(rightAnchor, true), Side(topAnchor, false));
	}

	// The anchored side's coordinate (x or y) in this rectangle's parent space.
	float Side(AnchorPoint anchor, bool horizontal)
	{
		if (anchor.target == null)
			return float.NaN;
		UIRect rect = anchor.target.GetComponent<UIRect>();
		Vector3[] corners = rect != null ? rect.worldCorners : null;
		if (corners == null)
			corners = new Vector3[] { anchor.target.position };
		Transform parent = transform.parent;
		float min = float.MaxValue, max = float.MinValue;
		foreach (Vector3 corner in corners)
		{
			Vector3 p = parent != null ? parent.InverseTransformPoint(corner) : corner;
			float v = horizontal ? p.x : p.y;
			min = Mathf.Min(min, v);
			max = Mathf.Max(max, v);
		}
		return Mathf.Lerp(min, max, anchor.relative) + anchor.absolute;
	}

	void Update()
	{
		UpdateAnchors();
	}
}
