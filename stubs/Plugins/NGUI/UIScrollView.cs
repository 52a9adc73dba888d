// Stand-in for NGUI: UIScrollView, moves its content inside the clip region of its panel: dragged with the mouse, scrolled by the wheel, reset to the top-left.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted
	}

	public Movement movement = Movement.Horizontal;
	public float scrollWheelFactor = 0.25f;

	[NonSerialized] bool mPressed;
	[NonSerialized] Vector3 mLastMouse;

	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;
		mPressed = pressed;
		mLastMouse = Input.mousePosition;
		if (!pressed)
			UpdatePosition();
	}

	// Follows the mouse while pressed.
	public void Drag()
	{
		if (!mPressed || !enabled || !gameObject.activeInHierarchy)
			return;
		Vector3 mouse = Input.mousePosition;
		Vector3 delta = mouse - mLastMouse;
		mLastMouse = mouse;
		MoveRelative(Restrict(new Vector3(delta.x, delta.y, 0f)));
	}

	// One step of the wheel moves the content by scrollWheelFactor of the view.
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;
		Vector4 view = View();
		Vector3 step = movement == Movement.Horizontal
			? new Vector3(delta * scrollWheelFactor * view.z, 0f, 0f)
			: new Vector3(0f, -delta * scrollWheelFactor * view.w, 0f);
		MoveRelative(step);
		UpdatePosition();
	}

	// Puts the top-left of the content at the top-left of the view.
	public void ResetPosition()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null)
			return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector4 view = View();
		MoveRelative(Restrict(new Vector3(view.x - view.z * 0.5f - b.min.x, view.y + view.w * 0.5f - b.max.y, 0f)));
	}

	// Brings content that left the view back into it; content smaller than the view goes to its top-left.
	public void UpdatePosition()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null)
			return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector4 view = View();
		float left = view.x - view.z * 0.5f, right = view.x + view.z * 0.5f;
		float bottom = view.y - view.w * 0.5f, top = view.y + view.w * 0.5f;
		Vector3 offset = Vector3.zero;
		if (b.size.x <= view.z || b.min.x > left)
			offset.x = left - b.min.x;
		else if (b.max.x < right)
			offset.x = right - b.max.x;
		if (b.size.y <= view.w || b.max.y < top)
			offset.y = top - b.max.y;
		else if (b.min.y > bottom)
			offset.y = bottom - b.min.y;
		MoveRelative(Restrict(offset));
	}

	// The panel's clip region in this object's space (x, y center, z, w size).
	Vector4 View()
	{
		UIPanel panel = GetComponent<UIPanel>();
		return panel != null ? panel.finalClipRegion : new Vector4();
	}

	Vector3 Restrict(Vector3 offset)
	{
		if (movement == Movement.Horizontal)
			offset.y = 0f;
		else if (movement == Movement.Vertical)
			offset.x = 0f;
		return offset;
	}

	// Moves the content; the panel's view moves back by as much, so it stays where it was on screen.
	void MoveRelative(Vector3 offset)
	{
		if (offset == Vector3.zero)
			return;
		transform.localPosition += offset;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
			panel.mClipOffset -= new Vector2(offset.x, offset.y);
	}
}
