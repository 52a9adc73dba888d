/*
 * Plays typing and submit sounds for the UIInput on this object by hooking its change and submit
 * events in Start.
 */
using UnityEngine;

public class NGUIInputSoundLink : MonoBehaviour
{
	[SerializeField] InterfaceInputAudio		_inputAudio;
	private UIInput 							_input;
	private string 								_lastText = string.Empty;
	
	protected void Start ()
	{
		_input			= GetComponent<UIInput>();
		
		if( _input )
		{
			_input.onChange.Add( new EventDelegate( PlayChangeSound ) );
			_input.onSubmit.Add( new EventDelegate( PlaySubmitSound ) );
		}
	}
	
	protected void PlayChangeSound()
	{
		if( _input.isSelected && _inputAudio )
		{
			// Text longer than last seen plays the add sound. Anything else, even a same-length
			// replacement such as "abc" to "abd", plays the remove sound.
			if( _lastText.Length < _input.value.Length )
			{
				_inputAudio.OnAddText();
			}
			else
			{
				_inputAudio.OnRemoveText();
			}
			
			_lastText = _input.value;
		}
	}
	
	protected void PlaySubmitSound()
	{
		if( _input.isSelected && _inputAudio )
		{
			_inputAudio.OnSubmit();
		}
	}
}
