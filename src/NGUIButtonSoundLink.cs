/*
 * Plays hover, select and release sounds from a ButtonAudioDef in response to NGUI button events.
 * Flags suppress these sounds while the button is marked selected, marked disabled, or has just
 * been released.
 */
using UnityEngine;

public class NGUIButtonSoundLink : MonoBehaviour
{
	bool _justReleased		= false;
	bool _buttonSelected	= false;
	bool _buttonDisabled	= false;
	public ButtonAudioDef ButtonSoundDefinition;
	
	UIButton _but;
	/// <summary>
	/// Subclasses may override this, and each NGUI event handler checks it first.
	/// </summary>
	protected virtual bool Enabled
	{
		get
		{
			return enabled && !_buttonDisabled;
		}
	}
	
	void OnHover( bool isOver )
	{
        if (!Enabled)
		{
			return;
		}

		// Ignore hover sounds when we release.
		if( _justReleased )
		{
			_justReleased = false;
			
			return;
		}
		
		if( isOver && ButtonSoundDefinition != null )
		{
			ButtonSoundDefinition.Hover();
		}
	}
	
	void OnPress( bool isPressed )
	{
        if (!Enabled)
		{
			return;
		}
		
		if( isPressed )
		{
			OnPressDown();
		}
		else
		{
			OnPressUp();
		}
	}
	
	void OnPressDown()
	{
		// Play the select if we aren't already selected.
		if( ButtonSoundDefinition != null && !_buttonSelected )
			ButtonSoundDefinition.Select();
	}
	
	void OnPressUp()
	{
		// Play the release if we aren't already selected.
		if( ButtonSoundDefinition != null && !_buttonSelected )
			ButtonSoundDefinition.Release();
		
		// The next OnHover call is swallowed, so releasing does not also play a hover sound.
		_justReleased = true;
	}

	void OnSelect( bool isSelected )
	{
        if (!Enabled)
		{
			return;
		}
		
		// Deselection always goes through OnHover(false), which plays nothing but can consume the
		// just-released flag. Selection counts as a hover only under the controller scheme.
		if( !isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller )
		{
			OnHover( isSelected );
		}
	}
	
	void MenuButtonDeselected()
	{
		_buttonSelected = false;
	}
	
	void MenuButtonSelected()
	{
		_buttonSelected = true;
	}
	
	void MenuButtonSoundEnable()
	{
		_buttonDisabled = false;
	}
	
	void MenuButtonSoundDisable()
	{
		_buttonDisabled = true;
	}
}
