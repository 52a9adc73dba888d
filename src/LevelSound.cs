/*
 * Plays a level ambience or one-shot sound while it is activated. Start fills in a propagation bus
 * and a zone actor. Update starts a source whenever the sound is active but not playing, and Play
 * builds that source and hands it to its LevelBusResolver. Deactivate and both fade methods clear
 * the activation first, so Update does not restart the sound.
 */
using UnityEngine;
	
public class LevelSound : MonoBehaviour {
	
	public SECTR_AudioCue audioCue;
	public bool loops;
	[Range(0f, 1f)]
	public float audioCueVolume							= 0.5f;
	[Range(0f, 1f)]
	public float soundPenetrationFactor					= 0f;
	
	public bool isActivated;
	
	[Range(0f, 3f)]
	public float pitch									= 1f;
	
	[Range(0, 255)]
	public int priority									= 128;
	public string template								= "DEFAULT";
	public bool isPausable								= true;
	
	public AudioZoneActor audioZoneActor;
	public LA_AudioBus propagationBus;
	
	public LA_AudioSource PlayingAudioSource {get; private set;}
	
	// Use this for initialization
	void Start ()
	{
		if(propagationBus != null)
		{
			// An explicitly assigned propagation bus is attached to the level bus. A default one
			// is supplied only when the sound can penetrate.
			propagationBus.AddToLevelBus();
		}
		else if(soundPenetrationFactor > 0f)
		{
			propagationBus = AudioBusManager.GetLevelSFXPropagationBus();
		}
		
		if(audioZoneActor == null)
		{
			audioZoneActor = NGUITools.AddMissingComponent<AudioZoneActor>(this.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!isActivated)
		{
			return;
		}
		
		// A source that still exists but has stopped playing makes Play return early, so a new
		// source starts only after the Instantiate callback clears PlayingAudioSource.
		if(!IsPlaying)
		{
			Play();
		}
	}
	
	public void Activate()
	{
		isActivated		= true;
	}
	
	void Play()
	{
		if(PlayingAudioSource != null)
		{
			return;
		}
		
		if(audioCue == null)
		{
			return;
		}
		
		if(!CanPlay)
		{
			return;
		}
		
		PlayingAudioSource = JallaTec.Factory
			.New (audioCue)
			.SetTemplate (template)
			.SetLoops (loops)
			.SetPriority(priority)
			.SetClipVolume (audioCueVolume)
			.SetParent (transform)
			.SetPausable(isPausable)
			.SetPitch(pitch)
			.Instantiate(
				(audioSource) =>
				{
					// Callbacks from a source that is no longer the current one are ignored. A
					// non-looping sound deactivates here, so each Activate plays it once.
					if(audioSource != PlayingAudioSource)
					{
						return;
					}
					
					PlayingAudioSource		= null;
					
					if(!loops)
					{
						isActivated		= false;
					}
				}
			);
			
		if(PlayingAudioSource == null)
		{
			return;
		}
		
		PlayingAudioSource.LevelBusResolver.InitWithLevelSound(this);
		
		PlayingAudioSource.Play();
	}
	
	public void Deactivate()
	{
		isActivated		= false;
		
		if(PlayingAudioSource != null)
		{
			PlayingAudioSource.Stop();
		}
	}
	
	public void FadeOut(float speed)
	{
		isActivated 	= false;
		
		if(PlayingAudioSource != null)
		{
			PlayingAudioSource.FadeOut(speed);
		}
	}
	
	public void FadeOutFixed(float time)
	{
		isActivated 	= false;
		
		if(PlayingAudioSource != null)
		{
			PlayingAudioSource.FadeOutFixed(time);
		}
	}
	
	public bool IsPlaying
	{
		get
		{
			if(PlayingAudioSource == null)
			{
				return false;
			}
			
			return PlayingAudioSource.IsPlaying;
		}
	}
	
	bool AudioZoneActorHasOutlet
	{
		get
		{
			if(audioZoneActor.AudioZone == null)
			{
				return false;
			}
			return audioZoneActor.AudioZone.IsCurrent || audioZoneActor.AudioZone.IsBleeding;
		}
	}
	
	public bool CanPlay
	{
		get
		{
			// The sound can play when the actor's zone is current or bleeding, or when a
			// propagation bus exists to carry it.
			return
				AudioZoneActorHasOutlet ||
				propagationBus != null;
		}
	}
}
