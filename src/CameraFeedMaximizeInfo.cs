using UnityEngine;

/// <summary>
/// Enlarges and restores the camera feed window. Its EditOnMaximize anchors are 0 the field, 1 the
/// grid, 2 the button background, 3 and 4 labels and 5 the minimize button; SetResetAnchors saves
/// every anchor in that order and ResetView puts them back.
/// </summary>
public class CameraFeedMaximizeInfo : ControlView
{
	protected override void SetResetAnchors()
	{
		spriteAnchorList.Clear();
		fontSizeList.Clear();

		EditOnMaximize editScript = mcView.cameraFeed.GetComponent<EditOnMaximize>();
		for (int i = 0; i < editScript.anchors.Length; i++)
		{
			UIWidget widget = editScript.anchors[i].GetComponent<UIWidget>();
			SpriteAnchor spriteAnchor = new SpriteAnchor();
			spriteAnchor.left = widget.leftAnchor.absolute;
			spriteAnchor.right = widget.rightAnchor.absolute;
			spriteAnchor.top = widget.topAnchor.absolute;
			spriteAnchor.down = widget.bottomAnchor.absolute;
			spriteAnchorList.Add(spriteAnchor);

			UILabel label = widget as UILabel;
			fontSizeList.Add(label != null ? label.fontSize : 0);
		}
	}

	protected override void MaximizeView()
	{
		EditOnMaximize editScript = mcView.cameraFeed.GetComponent<EditOnMaximize>();

		SetAnchors(editScript.anchors[0].GetComponent<UIWidget>(), 0, -3, 0, -30);
		SetAnchors(editScript.anchors[1].GetComponent<UIWidget>(), 33, -33, 0, -30);
		SetAnchors(editScript.anchors[2].GetComponent<UIWidget>(), 33, -33, 0, 0);

		UILabel nameLabel = editScript.anchors[3].GetComponent<UILabel>();
		nameLabel.fontSize = 17;
		nameLabel.leftAnchor.absolute = 10;
		editScript.anchors[4].GetComponent<UILabel>().fontSize = 17;

		SetAnchors(editScript.anchors[5].GetComponent<UIWidget>(), -30, -10, -8, -28);
		SetButtonIcon(editScript.anchors[5], minimizedIcon);
	}

	protected override void ResetView()
	{
		EditOnMaximize editScript = mcView.cameraFeed.GetComponent<EditOnMaximize>();
		for (int i = 0; i < editScript.anchors.Length; i++)
		{
			UIWidget widget = editScript.anchors[i].GetComponent<UIWidget>();
			SetAnchors(widget, spriteAnchorList[i].left, spriteAnchorList[i].right, spriteAnchorList[i].top, spriteAnchorList[i].down);

			UILabel label = widget as UILabel;
			if (label != null)
			{
				label.fontSize = fontSizeList[i];
			}
		}
		SetButtonIcon(editScript.anchors[5], maximizedIcon);
	}

	private static void SetAnchors(UIWidget widget, int left, int right, int top, int bottom)
	{
		widget.leftAnchor.absolute = left;
		widget.rightAnchor.absolute = right;
		widget.topAnchor.absolute = top;
		widget.bottomAnchor.absolute = bottom;
	}

	/// <summary>
	/// Every button state gets the icon, as in the sibling windows, so a hover shows no change.
	/// </summary>
	private static void SetButtonIcon(GameObject buttonObject, string icon)
	{
		buttonObject.GetComponent<UISprite>().spriteName = icon + "Up";
		UIButton button = buttonObject.GetComponent<UIButton>();
		button.pressedSprite = icon + "Down";
		button.hoverSprite = icon + "Up";
		button.normalSprite = icon + "Up";
		button.disabledSprite = icon + "Up";
	}
}
