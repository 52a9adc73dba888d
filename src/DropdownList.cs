/*
 * Implements an NGUI dropdown: a click on the frame builds one label per item below it, and a
 * press on a label selects that item and closes the list. ToggleStateWithoutEvent flips the state
 * between Opened and Closed; on close it destroys the built labels, and each toggle shifts the
 * cached widgets' depth by 10. Start must run first: it closes the list, localizes the items and
 * sets the shown selection. Only after Start sets initalized do toggles raise DropdownToggled and
 * change depth. The selection is held as both text and index, and DropdownChanged receives the
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DropdownList : MonoBehaviour
{
	public delegate void DropdownChangedHandler(int newValue);

	public delegate void DropdownToggledHandler(DropdownList dropdownList, State newValue);

	public enum State
	{
		Opened,
		Closed
	}

	private const string highlightspriteName = "OptionsDropdownBracket";

	private const string backgroundspriteName = "OptionsButtonFrame";

	private const string backgroundspriteNameHover = "OptionsButtonFrameHover";

	private const string arrowDownSpriteName = "OptionsDropdownArrow";

	private const string arrowDownSpriteNameHover = "OptionsDropdownArrowHover";

	private const string arrowUpSpriteNameHover = "OptionsDropdownArrowHoverUp";

	private const int WidgetDepthIncrease = 10;

	public List<string> DropdownListItems;

	public UISprite ArrowSprite;

	public UILabel DefaultLabel;

	public UIAtlas highlightSpriteAtlas;

	public Color enabledLabelColor;

	public Color disabledLabelColor;

	public bool translateItems = true;

	public ButtonAudioDef dropdownItemSoundDefinition;

	/// <summary>
	/// Holds the labels built by the current open; on close their objects are destroyed and the
	/// list is emptied.
	/// </summary>
	private List<UILabel> labelList = new List<UILabel>();

	private UISprite background;

	/// <summary>
	/// Closed height of the frame, read once in Start; opening grows the frame from it and closing
	/// restores it.
	/// </summary>
	private int initialheight;

	/// <summary>
	/// Starts as Opened, the enum's zero value, so the toggle in Start moves it to Closed.
	/// </summary>
	private State state;

	private bool initalized;

	private string selectedItem;

	private int selectedItemIndex;

	private UILabel currentHighlightedLabel;

	private UISprite mHighlight;

	/// <summary>
	/// Captured in Awake before any item labels exist, so the depth shift never touches the item
	/// labels.
	/// </summary>
	private UIWidget[] widgets;

	/// <summary>
	/// Set by OnHover on this object; Update uses it to tell a click on the dropdown from a click
	/// elsewhere.
	/// </summary>
	private bool isHovering;

	public int SelectedItemIndex
	{
		get
		{
			return selectedItemIndex;
		}
	}

	public State CurrentState
	{
		get
		{
			return state;
		}
	}

	public event DropdownChangedHandler DropdownChanged;

	public event DropdownToggledHandler DropdownToggled;

	private void Awake()
	{
		widgets = GetComponentsInChildren<UIWidget>();
	}

	private void Start()
	{
		background = GetComponent<UISprite>();
		initialheight = background.height;
		// Flips the default Opened to Closed and sets the closed sprites and height; initalized is
		// still false, so depth stays the same and no event fires.
		ToggleStateWithoutEvent();
		if (translateItems)
		{
			// Replaces each key in place with its localized text; a key missing from the
			// dictionary is logged and left as the raw key.
			for (int i = 0; i < DropdownListItems.Count; i++)
			{
				if (LocalizationGUI.instance.Localized_Data.ContainsKey(DropdownListItems[i]))
				{
					DropdownListItems[i] = LocalizationGUI.instance.Localized_Data[DropdownListItems[i]];
				}
				else
				{
					Debug.LogError("Error: " + DropdownListItems[i] + " is not in the GUI dictionary");
				}
			}
		}
		if (DropdownListItems.Count > 0)
		{
			// A selection made before Start keeps its index; otherwise the first item is shown.
			UpdateSelectedItemTo((!string.IsNullOrEmpty(selectedItem)) ? selectedItemIndex : 0);
		}
		else
		{
			// With no items, the shown label gets the localized no-option text and selectedItem
			// stays unset.
			DefaultLabel.text = LocalizationGUI.instance.Localized_Data["DropdownListNoOption"];
		}
		initalized = true;
	}

	private void Update()
	{
		// A left click while the list is opened and the pointer is not over this dropdown closes
		// it and raises DropdownToggled.
		if (!isHovering && Input.GetMouseButtonDown(0) && state == State.Opened)
		{
			ToggleState();
		}
	}

	private void OnClick()
	{
		ToggleState();
		// The toggle has just closed the list and destroyed its labels, so there is nothing to
		// build.
		if (state == State.Closed)
		{
			return;
		}
		// Grows the frame to fit every item; for example, an initial height of 30 with 3 items of
		// label height 20 gives 30 + 60 + 4 = 94.
		background.height = initialheight + DropdownListItems.Count * DefaultLabel.height + 4;
		List<UILabel> list = new List<UILabel>();
		for (int i = 0; i < DropdownListItems.Count; i++)
		{
			string text = DropdownListItems[i];
			UILabel label = NGUITools.AddWidget<UILabel>(base.gameObject);
			label.pivot = DefaultLabel.pivot;
			label.bitmapFont = DefaultLabel.bitmapFont;
			label.trueTypeFont = DefaultLabel.trueTypeFont;
			label.fontSize = DefaultLabel.fontSize;
			label.fontStyle = DefaultLabel.fontStyle;
			label.text = text;
			label.height = DefaultLabel.height;
			label.width = DefaultLabel.width;
			label.color = DefaultLabel.color.gamma;
			// Item i sits (i + 1) label heights below the default label, so the first item is one
			// row down; a z of -1 draws it in front.
			label.transform.localPosition = new Vector3(DefaultLabel.transform.localPosition.x, DefaultLabel.transform.localPosition.y - (i + 1) * DefaultLabel.height, -1f);
			label.overflowMethod = DefaultLabel.overflowMethod;
			label.MakePixelPerfect();
			// Overrides the colour copied above, so every item starts in the unselected colour
			// until Highlight picks one.
			label.color = disabledLabelColor.gamma;
			NGUIButtonSoundLink soundLink = label.gameObject.AddComponent<NGUIButtonSoundLink>();
			soundLink.ButtonSoundDefinition = dropdownItemSoundDefinition;
			// The bracket is a child of the label so that Highlight can find it with
			// GetComponentInChildren; it starts hidden and draws one depth below the label.
			UISprite highlight = NGUITools.AddSprite(label.gameObject, highlightSpriteAtlas, "OptionsDropdownBracket");
			highlight.gameObject.transform.localPosition = new Vector3(0f, 2f, 0f);
			highlight.height = DefaultLabel.height + 3;
			highlight.width = DefaultLabel.width;
			highlight.depth = label.depth - 1;
			highlight.enabled = false;
			list.Add(label);
			UIEventListener listener = UIEventListener.Get(label.gameObject);
			listener.onHover = OnItemHover;
			listener.onPress = OnItemPress;
			listener.parameter = text;
			// Highlights the current selection, or the first item when nothing has been selected
			// yet.
			if (selectedItem == text || (i == 0 && string.IsNullOrEmpty(selectedItem)))
			{
				Highlight(label);
			}
			labelList.Add(label);
		}
		for (int j = 0; j < list.Count; j++)
		{
			UILabel addedLabel = list[j];
			NGUITools.AddWidgetCollider(addedLabel.gameObject);
		}
	}

	public void ToggleStateWithoutEvent()
	{
		state = ((state != State.Opened) ? State.Opened : State.Closed);
		switch (state)
		{
		case State.Closed:
		{
			ArrowSprite.spriteName = "OptionsDropdownArrow";
			background.height = initialheight;
			// Destroying the objects and clearing the list keeps the next open from stacking new
			// labels on top of old ones.
			for (int i = 0; i < labelList.Count; i++)
			{
				UnityEngine.Object.Destroy(labelList[i].gameObject);
			}
			labelList.Clear();
			GetComponent<UISprite>().spriteName = "OptionsButtonFrame";
			// Depth changes only after Start; each open adds 10 and each close removes 10, so an
			// open and close pair leaves depth unchanged.
			if (initalized)
			{
				foreach (UIWidget widget in widgets)
				{
					widget.depth -= 10;
				}
			}
			break;
		}
		case State.Opened:
		{
			ArrowSprite.spriteName = "OptionsDropdownArrowHoverUp";
			GetComponent<UISprite>().spriteName = "OptionsButtonFrameHover";
			if (initalized)
			{
				foreach (UIWidget widget in widgets)
				{
					widget.depth += 10;
				}
			}
			break;
		}
		}
	}

	private void ToggleState()
	{
		ToggleStateWithoutEvent();
		// Skips the event during Start's toggle and when nothing is subscribed.
		if (initalized && this.DropdownToggled != null)
		{
			this.DropdownToggled(this, state);
		}
	}

	private void OnHover(bool isHover)
	{
		isHovering = isHover;
		// While the list is opened, leaving the frame keeps the hover sprites; the close in
		// ToggleStateWithoutEvent resets them.
		if (isHover)
		{
			GetComponent<UISprite>().spriteName = "OptionsButtonFrameHover";
			if (state != State.Opened)
			{
				ArrowSprite.spriteName = "OptionsDropdownArrowHover";
			}
		}
		else if (state != State.Opened)
		{
			GetComponent<UISprite>().spriteName = "OptionsButtonFrame";
			ArrowSprite.spriteName = "OptionsDropdownArrow";
		}
	}

	private void OnItemHover(GameObject go, bool isHover)
	{
		if (isHover)
		{
			Highlight(go.GetComponent<UILabel>());
		}
	}

	private void OnItemPress(GameObject go, bool isPressed)
	{
		if (isPressed)
		{
			SelectItem(go.GetComponent<UILabel>());
			ToggleState();
		}
	}

	private void Highlight(UILabel lbl)
	{
		// A label destroyed on close compares equal to null in Unity, so a leftover reference from
		// an earlier open is skipped.
		if (currentHighlightedLabel != null)
		{
			currentHighlightedLabel.GetComponentInChildren<UISprite>().enabled = false;
			currentHighlightedLabel.color = disabledLabelColor.gamma;
		}
		currentHighlightedLabel = lbl;
		// GetComponentInChildren finds the bracket sprite that OnClick added under the label.
		currentHighlightedLabel.GetComponentInChildren<UISprite>().enabled = true;
		currentHighlightedLabel.color = enabledLabelColor.gamma;
	}

	private void SelectItem(UILabel lbl)
	{
		DefaultLabel.text = (selectedItem = lbl.text);
		// IndexOf matches by text, so if items are duplicated the index is that of the first
		// match.
		selectedItemIndex = DropdownListItems.IndexOf(lbl.text);
		if (this.DropdownChanged != null)
		{
			this.DropdownChanged(selectedItemIndex);
		}
	}

	public void SelectItem(int lblIndex)
	{
		// An out-of-range index is logged and replaced by 0; with an empty list, index 0 still
		// throws in UpdateSelectedItemTo.
		if (lblIndex > DropdownListItems.Count - 1 || lblIndex < 0)
		{
			Debug.LogError("Selecting an invalid value on the dropdown list " + lblIndex);
			lblIndex = 0;
		}
		UpdateSelectedItemTo(lblIndex);
		if (this.DropdownChanged != null)
		{
			this.DropdownChanged(selectedItemIndex);
		}
	}

	/// <summary>
	/// Sets the text and index without raising DropdownChanged and without a bounds check, so the
	/// index must be within DropdownListItems.
	/// </summary>
	public void UpdateSelectedItemTo(int lblIndex)
	{
		DefaultLabel.text = (selectedItem = DropdownListItems[lblIndex]);
		selectedItemIndex = lblIndex;
	}
}
