/*
 * Plays typing sounds for the on-screen typing effect on the SFX bus: a start cue, and a cue for
 * each character panned slightly left. Each scene refresh subscribes to the TypeOnScreen that
 * ScreenEffects exposes at that moment.
 */
using UnityEngine;
using Audio;


namespace Audio
{
	public class CinematicsAudioController : MonoBehaviour
	{
		[SerializeField]
		private SECTR_AudioCue _typingTextSound;

		[SerializeField]
		private SECTR_AudioCue _typingStartSound;

		protected void Awake()
		{
			if(GetComponent<AudioManager>() != AudioManager.Instance) {
				Destroy(this);
				return;
			}
			AudioManager.OnRefreshSceneEvent += OnRefreshSceneEvent;
		}
		
		protected void OnDestroy()
		{
			AudioManager.OnRefreshSceneEvent -= OnRefreshSceneEvent;
		}
		
		private void OnRefreshSceneEvent(AudioManager audioManager)
		{
			if(ScreenEffects.TypeOnScreen == null) {
				return;
			}
			ScreenEffects.TypeOnScreen.OnCharacterTyped += OnCharacterTyped;
			ScreenEffects.TypeOnScreen.OnTypingStarted += OnTypingStarted;
		}
		
		private void OnTypingStarted(TypeOnScreen typeOnScreen)
		{
			// An event from a TypeOnScreen that is no longer the current one makes the handler
			// unsubscribe from it and stay silent, so older typers stop triggering sounds.
			if(typeOnScreen != ScreenEffects.TypeOnScreen) {
				typeOnScreen.OnTypingStarted -= OnTypingStarted;
				return;
			}
			JallaTec.Factory.New(_typingStartSound)
				.SetAudioBus(AudioBusManager.GetSFXBus())
				.InstantiateAndPlay();
		}
		
		private void OnCharacterTyped(TypeOnScreen typeOnScreen)
		{
			if(typeOnScreen != ScreenEffects.TypeOnScreen) {
				typeOnScreen.OnCharacterTyped -= OnCharacterTyped;
				return;
			}
			JallaTec.Factory.New(_typingTextSound)
				.SetAudioBus(AudioBusManager.GetSFXBus())
				.SetPan2D(-0.2f)
				.InstantiateAndPlay();
		}
	}
}
