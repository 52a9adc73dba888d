/*
 * Plays the configured cue when text is added, removed or submitted; PlaySound sends each one to
 * the SFX bus at highest priority, and the cues are not pausable.
 */
using UnityEngine;

public class InterfaceInputAudio : ScriptableObject 
{
	[SerializeField]
	private SECTR_AudioCue _onAddTextSound;
	[SerializeField]
	private SECTR_AudioCue _onRemoveTextSound;
	[SerializeField]
	private SECTR_AudioCue _onSubmitSound;

	protected void PlaySound(SECTR_AudioCue sound)
	{
        JallaTec.Factory.NewWithHighestPriority(sound).SetAudioBus(AudioBusManager.GetSFXBus()).SetPausable(false).InstantiateAndPlay();
	}

	public void OnRemoveText()
	{
		PlaySound(_onRemoveTextSound);
	}

	public void OnAddText()
	{
		PlaySound(_onAddTextSound);
	}

	public void OnSubmit()
	{
		PlaySound(_onSubmitSound);
	}
}
