/*
 * Saves, enlarges and restores the layout of the console widgets reached through the
 * EditOnMaximize component on mcView.console. SetResetAnchors records the current absolute anchor
 * offsets and font sizes into the inherited spriteAnchorList, fontSizeList and fontSize.
 * MaximizeView overwrites the widgets with fixed offsets, sizes and icons, and ResetView writes
 * the recorded values back. SetResetAnchors must run before ResetView, because ResetView reads
 * list entries 0 to 4 and fontSizeList[0]. The objectivesLabels are scaled separately: halved on
 * maximize and doubled on reset.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsoleMaximizeInfo : ControlView {

	/// <summary>
	/// Labels whose four absolute anchor offsets are halved by MaximizeView and doubled by
	/// ResetView.
	/// </summary>
	public List<UILabel> objectivesLabels;

	protected override void SetResetAnchors() {
		// Clearing first stops repeated calls from appending, so list indexes 0 to 4 match the
		// fixed positions that ResetView reads back.
		spriteAnchorList.Clear ();
		fontSizeList.Clear ();

		EditOnMaximize editScript = mcView.console.GetComponent<EditOnMaximize> ();

		UISprite bgSprite = editScript.anchors [0].GetComponent<UISprite> ();
		spriteAnchorList.Add (new SpriteAnchor ());
		spriteAnchorList[0].left = bgSprite.leftAnchor.absolute;
		spriteAnchorList[0].right = bgSprite.rightAnchor.absolute;
		spriteAnchorList[0].top = bgSprite.topAnchor.absolute;
		spriteAnchorList[0].down = bgSprite.bottomAnchor.absolute;

		UISprite lgSprite = editScript.anchors [1].GetComponent<UISprite> ();
		spriteAnchorList.Add (new SpriteAnchor ());
		spriteAnchorList[1].left = lgSprite.leftAnchor.absolute;
		spriteAnchorList[1].right = lgSprite.rightAnchor.absolute;
		spriteAnchorList[1].top = lgSprite.topAnchor.absolute;
		spriteAnchorList[1].down = lgSprite.bottomAnchor.absolute;

		UISprite tgSprite = editScript.anchors [2].GetComponent<UISprite> ();
		spriteAnchorList.Add (new SpriteAnchor ());
		spriteAnchorList[2].left = tgSprite.leftAnchor.absolute;
		spriteAnchorList[2].right = tgSprite.rightAnchor.absolute;
		spriteAnchorList[2].top = tgSprite.topAnchor.absolute;
		spriteAnchorList[2].down = tgSprite.bottomAnchor.absolute;

		// anchors[3] is a label: only its left offset is kept, in list entry 3, and its font size
		// goes to the scalar fontSize rather than to fontSizeList.
		UILabel objectivesLabel = editScript.anchors [3].GetComponent<UILabel> ();
		fontSize = objectivesLabel.fontSize;
		spriteAnchorList.Add (new SpriteAnchor ());
		spriteAnchorList[3].left = objectivesLabel.leftAnchor.absolute;

		// anchors[4] contributes only a font size, stored at fontSizeList[0], and no sprite entry.
		UILabel needsLabel = editScript.anchors [4].GetComponent<UILabel> ();
		fontSizeList.Add (needsLabel.fontSize);

		// Because anchors[4] adds no sprite entry, anchors[5] is stored at list index 4, not 5.
		UISprite maximizeImage = editScript.anchors [5].GetComponent<UISprite> ();
		spriteAnchorList.Add (new SpriteAnchor ());
		spriteAnchorList[4].left = maximizeImage.leftAnchor.absolute;
		spriteAnchorList[4].right = maximizeImage.rightAnchor.absolute;
		spriteAnchorList[4].top = maximizeImage.topAnchor.absolute;
		spriteAnchorList[4].down = maximizeImage.bottomAnchor.absolute;
	}

	protected override void MaximizeView() {
		// Halving truncates toward zero, so an odd offset changes over one maximize and reset: 15
		// becomes 7 here and 14 in ResetView, and -15 becomes -7 and then -14.
		foreach(UILabel label in objectivesLabels) {
			label.leftAnchor.absolute = (int)(label.leftAnchor.absolute * 0.5f);
			label.rightAnchor.absolute = (int)(label.rightAnchor.absolute * 0.5f);
			label.topAnchor.absolute = (int)(label.topAnchor.absolute * 0.5f);
			label.bottomAnchor.absolute = (int)(label.bottomAnchor.absolute * 0.5f);
		}

		EditOnMaximize editScript = mcView.console.GetComponent<EditOnMaximize> ();

		// The maximized layout uses fixed offsets, not values derived from the saved ones. For
		// anchors[3], only the left offset and the font size change.
		UISprite bgSprite = editScript.anchors [0].GetComponent<UISprite> ();
		bgSprite.leftAnchor.absolute = 0;
		bgSprite.rightAnchor.absolute = (int)(-4);
		bgSprite.bottomAnchor.absolute = (int)(-30);
		bgSprite.topAnchor.absolute = 0;


		UISprite lgSprite = editScript.anchors [1].GetComponent<UISprite> ();
		lgSprite.leftAnchor.absolute = 0 + 33;
		lgSprite.rightAnchor.absolute = (int)(-33);
		lgSprite.bottomAnchor.absolute = (int)(-30);
		lgSprite.topAnchor.absolute = 0;

		UISprite tgSprite = editScript.anchors [2].GetComponent<UISprite> ();
		tgSprite.leftAnchor.absolute = 0 + 33;
		tgSprite.rightAnchor.absolute = (int)(-33);
		tgSprite.bottomAnchor.absolute = (int)(0);
		tgSprite.topAnchor.absolute = 0;

		UILabel objectivesLabel = editScript.anchors [3].GetComponent<UILabel> ();
		objectivesLabel.fontSize = 17;
		objectivesLabel.leftAnchor.absolute = (int)(0 + 10.0f);

		UILabel needsLabel = editScript.anchors [4].GetComponent<UILabel> ();
		needsLabel.fontSize = 17;

		UISprite maximizeImage = editScript.anchors [5].GetComponent<UISprite> ();
		maximizeImage.leftAnchor.absolute = 0 + (int)(-30.0f);
		maximizeImage.rightAnchor.absolute = (int)(-10);
		maximizeImage.bottomAnchor.absolute = (int)(-28);
		maximizeImage.topAnchor.absolute = (int)(-8);
		// Swaps the button to the minimizedIcon sprite set: every state uses the name plus Up,
		// except pressed, which uses the name plus Down.
		maximizeImage.spriteName = minimizedIcon + "Up";
		editScript.anchors [5].GetComponent<UIButton> ().pressedSprite = minimizedIcon + "Down";
		editScript.anchors [5].GetComponent<UIButton> ().hoverSprite = minimizedIcon + "Up";
		editScript.anchors [5].GetComponent<UIButton> ().normalSprite = minimizedIcon + "Up";
		editScript.anchors [5].GetComponent<UIButton> ().disabledSprite = minimizedIcon + "Up";
	}

	protected override void ResetView() {
		foreach(UILabel label in objectivesLabels) {
			label.leftAnchor.absolute = (int)(label.leftAnchor.absolute / 0.5f);
			label.rightAnchor.absolute = (int)(label.rightAnchor.absolute / 0.5f);
			label.topAnchor.absolute = (int)(label.topAnchor.absolute / 0.5f);
			label.bottomAnchor.absolute = (int)(label.bottomAnchor.absolute / 0.5f);
		}

		// Each widget gets back the offsets that SetResetAnchors recorded. Without that earlier
		// call the lists are empty, and the indexing throws.
		EditOnMaximize editScript = mcView.console.GetComponent<EditOnMaximize> ();

		UISprite bgSprite = editScript.anchors [0].GetComponent<UISprite> ();
		bgSprite.leftAnchor.absolute = spriteAnchorList[0].left;
		bgSprite.rightAnchor.absolute = spriteAnchorList[0].right;
		bgSprite.topAnchor.absolute = spriteAnchorList[0].top;
		bgSprite.bottomAnchor.absolute = spriteAnchorList[0].down;

		UISprite lgSprite = editScript.anchors [1].GetComponent<UISprite> ();
		lgSprite.leftAnchor.absolute = spriteAnchorList[1].left;
		lgSprite.rightAnchor.absolute = spriteAnchorList[1].right;
		lgSprite.topAnchor.absolute = spriteAnchorList[1].top;
		lgSprite.bottomAnchor.absolute = spriteAnchorList[1].down;

		UISprite tgSprite = editScript.anchors [2].GetComponent<UISprite> ();
		tgSprite.leftAnchor.absolute = spriteAnchorList[2].left;
		tgSprite.rightAnchor.absolute = spriteAnchorList[2].right;
		tgSprite.topAnchor.absolute = spriteAnchorList[2].top;
		tgSprite.bottomAnchor.absolute = spriteAnchorList[2].down;

		UILabel objectivesLabel = editScript.anchors [3].GetComponent<UILabel> ();
		objectivesLabel.fontSize = (int)(fontSize);
		objectivesLabel.leftAnchor.absolute = spriteAnchorList[3].left;

		UILabel needsLabel = editScript.anchors [4].GetComponent<UILabel> ();
		needsLabel.fontSize = fontSizeList[0];

		UISprite maximizeImage = editScript.anchors [5].GetComponent<UISprite> ();
		maximizeImage.leftAnchor.absolute = spriteAnchorList[4].left;
		maximizeImage.rightAnchor.absolute = spriteAnchorList[4].right;
		maximizeImage.topAnchor.absolute = spriteAnchorList[4].top;
		maximizeImage.bottomAnchor.absolute = spriteAnchorList[4].down;
		// Switches the button back to the maximizedIcon sprite set, with the same Up and Down
		// pattern as MaximizeView.
		maximizeImage.spriteName = maximizedIcon + "Up"; 
		editScript.anchors [5].GetComponent<UIButton> ().pressedSprite = maximizedIcon + "Down";
		editScript.anchors [5].GetComponent<UIButton> ().hoverSprite = maximizedIcon + "Up";
		editScript.anchors [5].GetComponent<UIButton> ().normalSprite = maximizedIcon + "Up";
		editScript.anchors [5].GetComponent<UIButton> ().disabledSprite = maximizedIcon + "Up";
	}
}
