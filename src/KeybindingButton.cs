/*
 * Shows the key bound to one input action and starts a rebind on click. Tick runs on Init and
 * every frame: it refreshes the uppercased label and hides the parent when no action is set. A
 * label that leaves the ". . ." placeholder plays the rebind sound.
 */
using UnityEngine;

public class KeybindingButton : MonoBehaviour
{
	public UILabel keyLabel;
	public enum Type
	{
		Primary = 1,
		Secondary = 2
	}

	[SerializeField]
	private SECTR_AudioCue _changeKeyBindingSound;
	
	private bool rebindingActive;
	public Type keybindingType = Type.Primary;
	private string action;
	public string Action { get { return action; } }
	
	
	public void Init(string action)
	{
		this.action = action;
		Tick();
	}
	
	void Update ()
	{
		Tick();
	}
	
	void Tick()
	{
		if(action == null)
		{
			transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if(!gameObject.activeInHierarchy)
			{
				transform.parent.gameObject.SetActive(false);
			}

			string previousLabelText = keyLabel.text;
			keyLabel.text = MiscUtils.GetLocalizedKeyText(action, (int)keybindingType).ToUpperInvariant();
			if(previousLabelText != keyLabel.text && previousLabelText == ". . .") //this should work anyway if we always start the rebind with the (...) text.
			{
				JallaTec.Factory.NewWithHighestPriority(_changeKeyBindingSound, Vector3.zero, null).SetPausable(false).SetAudioBus(AudioBusManager.GetSFXBus()).InstantiateAndPlay(null);
			}
		}
		// The flag is cleared on the next Tick, so it only stops OnClick from calling ChangeKey
		// twice before the next Update.
		if(rebindingActive)
		{
			rebindingActive = false;
		}
	}
	
	void OnClick()
	{
		if(rebindingActive == false)
		{
			rebindingActive = true;
			LAInput.ChangeKey(Action, (int)keybindingType);
		}
	}
}
