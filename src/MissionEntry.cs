/*
 * Drives a clickable menu entry's look from four flags. Awake fills a table of colour, background
 * and font size for each visual state, then applies the initial enabled or disabled state. Update
 * picks one state each frame and copies its settings onto the label and background sprite. Hover,
 * select, enable and disable calls only change flags and the collider, and send messages to
 * sibling components, so the visuals follow on the next frame. Start wires a cheat event to the
 * overridable UnlockLevel.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LevelSelector))]
public class MissionEntry : MonoBehaviour 
{
	public UISprite background;

	private UILabel label;
	
	[SerializeField]
	protected bool isHovering;
	
	[SerializeField]
	protected bool isSelected;
	
	[SerializeField]
	protected bool isEnabled = true;

	[SerializeField]
	protected bool isAvailable = true;

	public bool IsSelected
	{
		get { return isSelected; }
	}

	
	public void Awake()
	{
		label = GetComponent<UILabel>();

		// The Enabled look keeps whatever colour the label has at Awake time, and Dictionary.Add
		// throws if a state key is already present.
		visualStates.Add(VisualState.Enabled, new VisualStateInfo(GetComponent<UILabel>().color, false, 16));
		visualStates.Add(VisualState.Disabled, new VisualStateInfo(new Color(70.0f / 255.0f, 90.0f / 255.0f, 108.0f / 255.0f), false, 16));
		visualStates.Add(VisualState.Selected, new VisualStateInfo(Color.white, true, 16));
		visualStates.Add(VisualState.Hovering, new VisualStateInfo(Color.white, true, 20));

		if (isAvailable)
		{
			EnableEntry();
		}
		else
		{
			DisableEntry();
		}
	}

	protected void Start()
	{
		CheatManager.instance.CheatAllLevelsAvailableEvent += new CheatManager.AllLevelsAvailableHandler(UnlockLevel);
	}

	protected virtual void UnlockLevel()
	{

	}
	
		
	void Update() 
	{
		// Update leaves unavailable entries untouched, so a colour set directly on their label
		// stays.
		if (isAvailable == false)
		{
			return;
		}


		// Priority runs Disabled, then Hovering, then Selected, then Enabled, so a hovered entry
		// that is also selected shows the larger hover font of 20 instead of 16.
		VisualState state = VisualState.Disabled;

		if (isEnabled == false)
		{
			state = VisualState.Disabled;
		}
		else if (isHovering)
		{
			state = VisualState.Hovering;
		}
		else if (isSelected)
		{
			state = VisualState.Selected;
		}
		else if (isEnabled)
		{
			state = VisualState.Enabled;
		}

		VisualStateInfo visualState;
		if (visualStates.TryGetValue(state, out visualState))
		{
			background.enabled = visualState.backgroundEnabled;
			label.color = visualState.color.gamma;
			label.fontSize = visualState.fontSize;
		}
	}


	private void OnHover(bool isOver)
	{
		isHovering = isOver;
	}

	public enum VisualState
	{
		Selected,
		Hovering,
		Enabled,
		Disabled
	}

	public struct VisualStateInfo
	{
		public Color color;
		public bool backgroundEnabled;
		public int fontSize;

		public VisualStateInfo(Color color, bool backgroundEnabled,int fontSize)
		{
			this.color = color;
			this.backgroundEnabled = backgroundEnabled;
			this.fontSize = fontSize;
		}
	}

	public Dictionary<VisualState, VisualStateInfo> visualStates = new Dictionary<VisualState, VisualStateInfo>();

	
	public virtual void SelectEntry(bool isdefaultEntry = false)
	{
		isSelected = true;
		SendMessage("MenuButtonSelected", SendMessageOptions.DontRequireReceiver);
	}

	public void DeselectEntry()
	{
		isSelected = false;
		SendMessage("MenuButtonDeselected", SendMessageOptions.DontRequireReceiver);
	}

    public void DisableEntry()
    {
        isEnabled = false;
        // Turning off the collider stops further clicks and hover events from reaching this entry.
        collider.enabled = false;
        SendMessage("MenuButtonSoundDisable", SendMessageOptions.DontRequireReceiver);
    }

    public void EnableEntry()
    {
        isEnabled = true;
        collider.enabled = true;
        SendMessage("MenuButtonSoundEnable", SendMessageOptions.DontRequireReceiver);
    }

}
