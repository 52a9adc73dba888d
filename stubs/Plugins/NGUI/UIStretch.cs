// Stand-in for NGUI: UIStretch, sizes the widget on its object to relativeSize of the screen each frame.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both
	}

	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;

	void Update()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null)
			return;
		if (style == Style.Horizontal || style == Style.Both)
			widget.width = Mathf.RoundToInt(Screen.width * relativeSize.x);
		if (style == Style.Vertical || style == Style.Both)
			widget.height = Mathf.RoundToInt(Screen.height * relativeSize.y);
	}
}
