// Stand-in for NGUI: UIWidget, a rectangle with color, alpha, depth, size and pivot.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>
	/// Width and height store any value here; NGUI clamps them to the widget's minimum size.
	/// </summary>
	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	// The NGUI 2 name of the size.
	public Vector2 relativeSize
	{
		// NGUI keeps relativeSize only as an obsolete property that returns Vector2.one, not the
		// size.
		get { return localSize; }
	}

	// Where the pivot lies across the rectangle, (0,0) bottom-left to (1,1) top-right.
	internal Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	// The corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.
	internal Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	internal override Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < corners.Length; i++)
				corners[i] = transform.TransformPoint(corners[i]);
			return corners;
		}
	}

	internal override void ApplyAnchors(float left, float bottom, float right, float top)
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		Vector3 scale = t.localScale;
		Vector2 po = pivotOffset;
		if (float.IsNaN(left))
			left = pos.x - po.x * mWidth * scale.x;
		if (float.IsNaN(right))
			right = left + mWidth * scale.x;
		if (float.IsNaN(bottom))
			bottom = pos.y - po.y * mHeight * scale.y;
		if (float.IsNaN(top))
			top = bottom + mHeight * scale.y;
		mWidth = Mathf.Max(2, Mathf.RoundToInt((right - left) / (scale.x != 0f ? scale.x : 1f)));
		mHeight = Mathf.Max(2, Mathf.RoundToInt((top - bottom) / (scale.y != 0f ? scale.y : 1f)));
		t.localPosition = new Vector3(left + po.x * mWidth * scale.x, bottom + po.y * mHeight * scale.y, pos.z);
	}

	// Puts the widget on whole pixels.
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}
}
