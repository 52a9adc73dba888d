/*
 * Receives animation events and plays footstep and body-fall cues at the character's position,
 * with priority raised to Highest for the object tagged Player. timeSinceLastCall grows each frame
 * in Update, and every step handler acts only once it passes 0.1 seconds and then resets it, so
 * closely spaced step events collapse into one. Run and sprint steps also report noise to the AI
 * coordinator on the server or in single player, which needs Init to have filled aiCoordinator
 * first.
 */
using UnityEngine;

public class FootSteps : Photon.MonoBehaviour
{
	/*Noise properties*/
	private const float sprintNoiseRange = 20f;
	private const float runNoiseRange = 10f;
	private const float minCallInterval = 0.1f;

	public int audioPriority = (int)LA_Priority.Maximum;

	public SECTR_AudioCue sneakingAudioCue = null;
	public SECTR_AudioCue walkingAudioCue = null;
	public SECTR_AudioCue runningAudioCue = null;
	public SECTR_AudioCue bodyFall = null;
	public SECTR_AudioCue bodyFallKnee = null;

	private float timeSinceLastCall = 0f;

	private AICoordinator aiCoordinator;
	private AudioZoneMovingActor audioZoneActor = null;

	public void Start()
	{
		if(GameObject.FindGameObjectWithTag("Player") == this.gameObject)
		{
			this.audioPriority = (int)LA_Priority.Highest;
		}
		this.audioZoneActor = this.gameObject.AddMissingComponent<AudioZoneMovingActor>();
		AnimationEventLayer.Get(this);
	}
	
	public void Init()
	{
		this.aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
	}

	public void Update()
	{
		this.timeSinceLastCall += Time.deltaTime;
	}
	
	[UsedImplicitly]
	public void BodyFall(string argument)
	{
		// Body falls skip the 0.1 second throttle and pass only through the event layer filter.
		if (!AnimationEventLayer.Get(this).ShouldExcecute(argument))
		{
			return;
		}
		switch (AnimationEventLayer.GetArgument(argument))
		{
		case "KNEE":
			this._PlayCue(this.bodyFallKnee);
			break;
		default:
			this._PlayCue(this.bodyFall);
			break;
		}
	}
	
	[UsedImplicitly]
	public void Step(string argument)
	{
		if (this.timeSinceLastCall > minCallInterval)
		{
			// The reset happens before the layer check, so a step the filter rejects still blocks
			// the next step for 0.1 seconds.
			this.timeSinceLastCall = 0f;
			if (!AnimationEventLayer.Get(this).ShouldExcecute(argument))
			{
				return;
			}
			switch (AnimationEventLayer.GetArgument(argument))
			{
			case "SNEAK":
				this._PlayCue(this.sneakingAudioCue);
				break;
			case "RUN":
				this._PlayCue(this.runningAudioCue);
				break;
			default:
				this._PlayCue(this.walkingAudioCue);
				break;
			}

		}
	}

	[UsedImplicitly]
	public void StepSneak()
	{
		if (this.timeSinceLastCall > minCallInterval)
		{
			this._PlayCue(this.sneakingAudioCue);
			this.timeSinceLastCall = 0f;
		}
	}
	
	[UsedImplicitly]
	public void StepWalk()
	{
		if (this.timeSinceLastCall > minCallInterval)
		{
			// Only the locally owned view plays the walking cue, yet the timer resets either way.
			if (this.GetComponent<PhotonView>().isMine)
			{
				this._PlayCue(this.walkingAudioCue);
			}
			this.timeSinceLastCall = 0f;
		}
	}

	[UsedImplicitly]
	public void StepRun() 
	{
		if (this.timeSinceLastCall > minCallInterval)
		{
			this._PlayCue(this.runningAudioCue);
            if (GameInfo.isServer || GameInfo.IsSingle())
            {
                if (this.gameObject.CompareTag("Player"))
                {
                    // Run reports with range 10 and sprint with 20, both as curious noise and only
                    // for the player-tagged object.
                    aiCoordinator.ReportNoise(transform.position, gameObject, runNoiseRange, NoiseType.Curious);
                }
            }
			this.timeSinceLastCall = 0f;
		}
	}
	[UsedImplicitly]
	public void StepSprint()
	{
		if (this.timeSinceLastCall > minCallInterval)
		{
			this._PlayCue(this.runningAudioCue);
            if (GameInfo.isServer || GameInfo.IsSingle())
            {
                if (this.gameObject.CompareTag("Player"))
                {
                    aiCoordinator.ReportNoise(transform.position, gameObject, sprintNoiseRange, NoiseType.Curious);
                }
            }
			this.timeSinceLastCall = 0f;
		}
	}
	
    // Helper functions, use for sound cues with more lenience depending on the games current situation. 
	private void _PlayCue(SECTR_AudioCue audioCue) 
	{
		// The bus is taken from audioZoneActor at each call rather than cached.
		JallaTec.Factory.New(audioCue, this.transform.position)
			.SetPriority(this.audioPriority)
			.SetAudioZoneBus(this.audioZoneActor.GetAudibleBus())
			.InstantiateAndPlay();
	}
}
