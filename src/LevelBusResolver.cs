/*
 * Acts as an intermediate bus that decides, on every physics step, which bus an audio source is
 * heard through. Each Init method fills in the zone actor, penetration factor and buses for one
 * kind of sound, then resolves immediately. DoResolve routes the source into this bus and this bus
 * into the level bus. It takes filtering and panning from the resolved bus as a remote VCA.
 */
using UnityEngine;

public class LevelBusResolver : LA_AudioBus
{
	public AudioZoneActor audioZoneActor;
	public LA_AudioBase audioSource;
	public float soundPenetrationFactor							= 0f;
	public LA_AudioBus propagationBus;
	public LA_AudioBus levelBus;
	public LA_AudioBus currentResolvedBus;
	
	void FixedUpdate ()
	{
		if(enabled)
		{
			DoResolve();
		}
	}
	
	public void InitAsDialogue(AudioZoneActor actor, float penetrationFactor = 0.9f)
	{
		audioZoneActor = actor;
		soundPenetrationFactor = penetrationFactor;
		propagationBus = AudioBusManager.GetVoicePropagationBus();
		levelBus = AudioBusManager.GetLevelVoiceBus();
		
		enabled = true;
		DoResolve();
	}
	
	public void InitWithLevelSound(LevelSound levelSound)
	{
		audioZoneActor = levelSound.audioZoneActor;
		soundPenetrationFactor = levelSound.soundPenetrationFactor;
		propagationBus = levelSound.propagationBus;
		levelBus = AudioBusManager.GetLevelSFXBus();
		enabled = true;
		DoResolve();
	}
	
	public void InitWithLevelAssetPlayer(Audio.Level.NAudioLevelAssetPlayer levelAssetPlayer)
	{
		audioZoneActor = levelAssetPlayer.AudioZoneActor;
		soundPenetrationFactor = levelAssetPlayer.LevelAsset.SoundPenetrationFactor;
		propagationBus = levelAssetPlayer.LevelAsset.PropagationBus;
		// A sound that can penetrate but has no propagation bus gets the level SFX propagation
		// bus.
		if (soundPenetrationFactor > 0f && !propagationBus) {
			propagationBus = AudioBusManager.GetLevelSFXPropagationBus();
		}
		levelBus = AudioBusManager.GetLevelSFXBus();
		enabled = true;
		DoResolve();
	}
	
	public void Disable()
	{
		enabled = false;
	}
	
	void DoResolve ()
	{
		if(audioZoneActor == null)
		{
			return;
		}
		
		if(audioSource == null)
		{
			return;
		}
		
		// The zone actor's audible bus wins and the propagation bus is the fallback. With neither,
		// the source is stopped.
		currentResolvedBus = audioZoneActor.GetAudibleBus(soundPenetrationFactor) ?? propagationBus;
		
		if(currentResolvedBus == null)
		{
			audioSource.Stop();
			return;
		}
		
		audioSource.AddToBus(this);
		
		AddToBus(levelBus ?? AudioBusManager.GetLevelSFXBus());
		RemoteVCA = currentResolvedBus;
		UseRemoteVCAHighpass = true;
		UseRemoteVCALowpass = true;
		UseRemoteVCAPan2D = true;

		if (currentResolvedBus is AudioGate) {
			UseRemoteVCAVolume = soundPenetrationFactor <= 0f;
			// Example: a penetration of 0.9 through a gate with loudnessThreshold 0.3 gives an own
			// volume of 0.6. With a penetration of 0, the gate's volume is used and this bus stays
			// at 1.
			Volume = UseRemoteVCAVolume ? 1f : Mathf.Clamp01 (soundPenetrationFactor - (currentResolvedBus as AudioGate).loudnessThreshold);
		} else {
			Volume = 1f;
			UseRemoteVCAVolume = true;
		}
	}
}
