/*
 * Switches the tactical map panel between its normal and maximized layouts by rewriting NGUI
 * anchor offsets. SetResetAnchors saves the current offsets of five anchors into spriteAnchorList,
 * in slots 0 to 4, along with the label font size. MaximizeView halves the offsets of every widget
 * in DinamicallyArchoredGOList and applies fixed offsets to the five anchors. ResetView doubles
 * the listed widgets again and restores the saved values. Each of the two view changes raises its
 * event only after the layout has been updated.
 */
using UnityEngine;
using System.Collections.Generic;

public class TacticalMapMaximizeInfo : ControlView 
{
	/// <summary>
	/// Assigned in Awake; the last instance to wake replaces any earlier one.
	/// </summary>
	public static TacticalMapMaximizeInfo instance;

	public delegate void MaximiseTacticalMap();
	public event MaximiseTacticalMap MaximiseTacticalMapEvent;

	public delegate void MinimiseTacticalMap();
	public event MinimiseTacticalMap MinimiseTacticalMapEvent;

	/// <summary>
	/// These widgets are not saved and restored. MaximizeView and ResetView scale their current
	/// offsets instead, so each maximize must be followed by exactly one reset to bring them back.
	/// </summary>
	public List<UIWidget> DinamicallyArchoredGOList;

	void Awake()
	{
		instance = this;
	}

	protected override void SetResetAnchors()
	{
		// Both lists are cleared so repeated calls rebuild the slots instead of appending;
		// fontSizeList is not refilled in this class.
		spriteAnchorList.Clear();
		fontSizeList.Clear();
	
		//Set tactical map anchors
		EditOnMaximize tacticalMapEditOnMaximize = mcView.tacticalMap.GetComponent<EditOnMaximize>();
		
		UISprite tacticalFieldSprite = tacticalMapEditOnMaximize.anchors[0].GetComponent<UISprite>();
		
		spriteAnchorList.Add(new SpriteAnchor());
		spriteAnchorList[0].left = tacticalFieldSprite.leftAnchor.absolute;
		spriteAnchorList[0].right = tacticalFieldSprite.rightAnchor.absolute;
		spriteAnchorList[0].top = tacticalFieldSprite.topAnchor.absolute;
		spriteAnchorList[0].down = tacticalFieldSprite.bottomAnchor.absolute;
		
		UISprite gridSprite = tacticalMapEditOnMaximize.anchors[1].GetComponent<UISprite>();
		
		spriteAnchorList.Add(new SpriteAnchor());
		spriteAnchorList[1].left = gridSprite.leftAnchor.absolute;
		spriteAnchorList[1].right = gridSprite.rightAnchor.absolute;
		spriteAnchorList[1].top = gridSprite.topAnchor.absolute;
		spriteAnchorList[1].down = gridSprite.bottomAnchor.absolute;
		
		UISprite buttonBackgroundSprite = tacticalMapEditOnMaximize.anchors[2].GetComponent<UISprite>();
		
		spriteAnchorList.Add(new SpriteAnchor());
		spriteAnchorList[2].left = buttonBackgroundSprite.leftAnchor.absolute;
		spriteAnchorList[2].right = buttonBackgroundSprite.rightAnchor.absolute;
		spriteAnchorList[2].top = buttonBackgroundSprite.topAnchor.absolute;
		spriteAnchorList[2].down = buttonBackgroundSprite.bottomAnchor.absolute;
		
		UILabel namePlayerLabel =tacticalMapEditOnMaximize.anchors[3].GetComponent<UILabel>();		
		fontSize = namePlayerLabel.fontSize;
		
		spriteAnchorList.Add(new SpriteAnchor());
		spriteAnchorList[3].left = namePlayerLabel.leftAnchor.absolute;
		// Unlike the network view, both the left and top label offsets are saved, because
		// MaximizeView changes both.
		spriteAnchorList[3].top = namePlayerLabel.topAnchor.absolute;

		UISprite minimizeButtonSprite = tacticalMapEditOnMaximize.anchors[4].GetComponent<UISprite>();
		
		spriteAnchorList.Add(new SpriteAnchor());
		// Here the minimize button uses slot 4, the same as its anchor index.
		spriteAnchorList[4].left = minimizeButtonSprite.leftAnchor.absolute;
		spriteAnchorList[4].right = minimizeButtonSprite.rightAnchor.absolute;
		spriteAnchorList[4].top = minimizeButtonSprite.topAnchor.absolute;
		spriteAnchorList[4].down = minimizeButtonSprite.bottomAnchor.absolute;
	}

	protected override void MaximizeView()
	{
		//Set maximize anchors
		foreach(UIWidget uiWidget in DinamicallyArchoredGOList)
		{
			// Float products are cast back to int, which drops the fraction toward zero: 7 becomes
			// 3 and -7 becomes -3.
			uiWidget.leftAnchor.absolute = (int)((float)uiWidget.leftAnchor.absolute * 0.5F);
			uiWidget.rightAnchor.absolute = (int)((float)uiWidget.rightAnchor.absolute * 0.5F);
			uiWidget.topAnchor.absolute = (int)((float)uiWidget.topAnchor.absolute * 0.5F);
			uiWidget.bottomAnchor.absolute = (int)((float)uiWidget.bottomAnchor.absolute * 0.5F);
		}

		EditOnMaximize tacticalMapEditOnMaximize = mcView.tacticalMap.GetComponent<EditOnMaximize>();
		
		UISprite tacticalFieldSprite = tacticalMapEditOnMaximize.anchors[0].GetComponent<UISprite>();
		
		// Fixed maximized offsets are written for the five anchors; only SetResetAnchors' saved
		// copy can undo them.
		tacticalFieldSprite.leftAnchor.absolute = 0;			
		tacticalFieldSprite.rightAnchor.absolute = -4;			
		tacticalFieldSprite.bottomAnchor.absolute = -30;		
		tacticalFieldSprite.topAnchor.absolute = 0;	
		
		UISprite gridSprite = tacticalMapEditOnMaximize.anchors[1].GetComponent<UISprite>();
		
		gridSprite.leftAnchor.absolute = 33;		
		gridSprite.rightAnchor.absolute = -33;			
		gridSprite.bottomAnchor.absolute = -30;		
		gridSprite.topAnchor.absolute = 0;	
		
		UISprite buttonBackgroundSprite = tacticalMapEditOnMaximize.anchors[2].GetComponent<UISprite>();
		
		buttonBackgroundSprite.leftAnchor.absolute = 33;		
		buttonBackgroundSprite.rightAnchor.absolute = -33;			
		buttonBackgroundSprite.bottomAnchor.absolute = 0;		
		buttonBackgroundSprite.topAnchor.absolute = 0;
		
		UILabel namePlayerLabel = tacticalMapEditOnMaximize.anchors[3].GetComponent<UILabel>();		
		// The label is set to size 17 and moved to left 10 and top -8; slot 3 and fontSize hold
		// the values to restore.
		namePlayerLabel.fontSize = 17;
		namePlayerLabel.leftAnchor.absolute = 10;
		namePlayerLabel.topAnchor.absolute = -8;

		
		UISprite minimizeButtonSprite = tacticalMapEditOnMaximize.anchors[4].GetComponent<UISprite>();
		
		minimizeButtonSprite.leftAnchor.absolute = -30;			
		minimizeButtonSprite.rightAnchor.absolute = -10;			
		minimizeButtonSprite.bottomAnchor.absolute = -28;		
		minimizeButtonSprite.topAnchor.absolute = -8;
		
		// While maximized, the button shows minimizedIcon, with "Down" for pressed and "Up" for
		// other states.
		minimizeButtonSprite.spriteName = minimizedIcon+"Up";
		tacticalMapEditOnMaximize.anchors[4].GetComponent<UIButton>().pressedSprite = minimizedIcon+"Down";
		tacticalMapEditOnMaximize.anchors[4].GetComponent<UIButton>().hoverSprite = minimizedIcon+"Up";
		tacticalMapEditOnMaximize.anchors[4].GetComponent<UIButton>().normalSprite = minimizedIcon+"Up";
		tacticalMapEditOnMaximize.anchors[4].GetComponent<UIButton>().disabledSprite = minimizedIcon+"Up";

		if (MaximiseTacticalMapEvent != null)
		{
			// Raised only after all widgets and sprites have their maximized offsets, so handlers
			// see the final layout.
			MaximiseTacticalMapEvent();
		}
	}
	
	protected override void ResetView()
	{
		//Reset tactical map anchors

		foreach(UIWidget uiWidget in DinamicallyArchoredGOList)
		{
			// Dividing by 0.5 doubles each offset, so an offset that was odd before maximizing
			// comes back one smaller: 7 becomes 3 and then 6.
			uiWidget.leftAnchor.absolute = (int)((float)uiWidget.leftAnchor.absolute / 0.5F);
			uiWidget.rightAnchor.absolute = (int)((float)uiWidget.rightAnchor.absolute / 0.5F);
			uiWidget.topAnchor.absolute = (int)((float)uiWidget.topAnchor.absolute / 0.5F);
			uiWidget.bottomAnchor.absolute = (int)((float)uiWidget.bottomAnchor.absolute / 0.5F);
		}

		EditOnMaximize tacticalMapEditOnMaximize = mcView.tacticalMap.GetComponent<EditOnMaximize>();
		
		UISprite tacticalFieldSprite = tacticalMapEditOnMaximize.anchors[0].GetComponent<UISprite>();
		
		tacticalFieldSprite.leftAnchor.absolute = spriteAnchorList[0].left;			
		tacticalFieldSprite.rightAnchor.absolute = spriteAnchorList[0].right;			
		tacticalFieldSprite.topAnchor.absolute = spriteAnchorList[0].top;			
		tacticalFieldSprite.bottomAnchor.absolute = spriteAnchorList[0].down;	
		
		UISprite gridSprite = tacticalMapEditOnMaximize.anchors[1].GetComponent<UISprite>();
		
		gridSprite.leftAnchor.absolute = spriteAnchorList[1].left;	
		gridSprite.rightAnchor.absolute = spriteAnchorList[1].right;			
		gridSprite.topAnchor.absolute = spriteAnchorList[1].top;			
		gridSprite.bottomAnchor.absolute = spriteAnchorList[1].down;
		
		UISprite buttonBackgroundSprite = tacticalMapEditOnMaximize.anchors[2].GetComponent<UISprite>();
		
		buttonBackgroundSprite.leftAnchor.absolute = spriteAnchorList[2].left;		
		buttonBackgroundSprite.rightAnchor.absolute = spriteAnchorList[2].right;			
		buttonBackgroundSprite.topAnchor.absolute = spriteAnchorList[2].top;			
		buttonBackgroundSprite.bottomAnchor.absolute = spriteAnchorList[2].down;

		UILabel namePlayerLabel = tacticalMapEditOnMaximize.anchors[3].GetComponent<UILabel>();		
		// Restores the font size and the left and top offsets that were saved for slot 3.
		namePlayerLabel.fontSize = fontSize;
		namePlayerLabel.leftAnchor.absolute = spriteAnchorList[3].left;
		namePlayerLabel.topAnchor.absolute = spriteAnchorList[3].top;
		
		
		UISprite minimizeButtonSprite = tacticalMapEditOnMaximize.anchors[4].GetComponent<UISprite>();
		
		minimizeButtonSprite.leftAnchor.absolute = spriteAnchorList[4].left;			
		minimizeButtonSprite.rightAnchor.absolute = spriteAnchorList[4].right;			
		minimizeButtonSprite.topAnchor.absolute = spriteAnchorList[4].top;			
		minimizeButtonSprite.bottomAnchor.absolute = spriteAnchorList[4].down;
		
		
		// The button shows the maximizedIcon set again once the normal layout is restored.
		minimizeButtonSprite.spriteName = maximizedIcon+"Up";
		tacticalMapEditOnMaximize.anchors[4].GetComponent<UIButton>().pressedSprite = maximizedIcon+"Down";
		tacticalMapEditOnMaximize.anchors[4].GetComponent<UIButton>().hoverSprite = maximizedIcon+"Up";
		tacticalMapEditOnMaximize.anchors[4].GetComponent<UIButton>().normalSprite = maximizedIcon+"Up";
		tacticalMapEditOnMaximize.anchors[4].GetComponent<UIButton>().disabledSprite = maximizedIcon+"Up";

		if (MinimiseTacticalMapEvent != null)
		{
			// Raised last, after every anchor and sprite has been restored.
			MinimiseTacticalMapEvent();
		}
	}

}
