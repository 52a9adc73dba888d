/*
 * Keeps the shared audio buses in step with the pause state, application focus and whether the
 * filtered MC routing should apply. Start writes the MC and agent bus settings once, snapshots the
 * current flags, then applies routing and pause. After that, Update re-checks only
 * GameInfo.IsPaused and ShouldApplyMCFilter each frame, and reconfigures buses only when one
 * differs from its cached copy. The property getters look up the camera effect, the player object
 * and its components lazily, and cache whatever they find.
 */
using UnityEngine;
using Audio.Interpolation;

public class GameModeAudioController : MonoBehaviour
{	
	// Properties (scripting convenience)
	bool AnalogTVEffectEnabled {
		get {
			// The component is cached once found; while the camera controller or the effect is
			// missing, the getter reports false and retries on the next read.
			if (analogTVEffect == null)
			{
				if (AgentCameraController.instance == null)
				{
					return false;
				}
				analogTVEffect = AgentCameraController.instance.GetComponent<CC_AnalogTV>();
				
				if (analogTVEffect == null)
				{
					return false;
				}
			}
			
			return analogTVEffect.enabled;
		}
	}
	
	/// <summary>
	/// The camera effect wins over every role check: with it enabled the filtered chain applies
	/// even for the agent or during hacker dialogue.
	/// </summary>
	bool ShouldApplyMCFilter {
		get {
			if(AnalogTVEffectEnabled)
			{
				return true;
			}

			// With the effect off, filtering applies only when none of the three role checks below
			// holds; for example, an agent player hears the unfiltered chain.
			if(GameInfo.gameRole == GameRole.Agent)
			{
				return false;
			}
			
			if(GameInfo.IsAlnevan)
			{
				return false;
			}
			
			if(GameInfo.IsHackerInDialogue)
			{
				return false;
			}
			
			return true;
		}
	}
	
	bool LevelIsRunning {
		get {
			if(!MissionFlowManager.gameHasStarted)
			{
				return false;
			}
			return true;
		}
	}
	
	GameObject Player {
		get {
			// The tag is chosen by GameInfo.IsAlnevan at the first successful lookup and the
			// object is then cached, so a later change of that flag keeps the earlier player until
			// the cached object reads as null.
			if(_player == null)
			{
				if(GameInfo.IsAlnevan)
				{
					_player = GameObject.FindGameObjectWithTag("PlayerAlnevan");
				}
				else
				{
					_player = GameObject.FindGameObjectWithTag("Player");
				}
			}
			return _player;
		}
	}
	
	AgentWeaponController WeaponController {
		get {
			// Depends on Player, so it stays null and retries while no player object is found;
			// Health below follows the same pattern.
			if(_weaponController == null && Player != null)
			{
				_weaponController = Player.GetComponent<AgentWeaponController>();
			}
			return _weaponController;
		}
	}
	
	PlayerHealth Health {
		get {
			if(_playerHealth == null && Player != null)
			{
				_playerHealth = Player.GetComponent<PlayerHealth>();
			}
			return _playerHealth;
		}
	}
	
	//========================================
	// Class members
	
	// Public config
	public float mcLevelVolume			= 0.5f;
	/// <summary>
	/// LA_AudioBus clamps cutoffs (in Hz) to 20-22000, and volume and distortion to 0-1. This class
	/// writes these fields and the agent ones below to the buses only in Start.
	/// </summary>
	public float mcLevelAudioLowpass   	= 7000f;
	public float mcLevelAudioHighpass  	= 1500f;
	public float mcLevelAudioDistortion	= 0.5f;
	
	public float agentMCVolume			= 0.5f;
	public float agentMCLowpass   		= 7000f;
	public float agentMCHighpass  		= 1500f;
	public float agentMCDistortion  		= 0.5f;

	float dialogueMusicScale			= 0.8f;
	
	public float grenadeEffectDuration	= 5f;
	
	// State
	bool shouldApplyMCFilter = false;
	/// <summary>
	/// Cached values; Update compares isPaused and shouldApplyMCFilter with their live sources so
	/// that bus work runs only on a change.
	/// </summary>
	bool isPaused			 = false;
	bool levelIsRunning		 = false;
	bool isAiming		 	 = false;
	PlayerHealth.HealthState healthState = PlayerHealth.HealthState.Normal;
	
	// Internal vars
	float grenadeCountdown 		  = 0f;
	/// <summary>
	/// Static so the static method below can set it without an instance of this controller.
	/// </summary>
	static bool _grenadeExplosionRequested = false;
	CC_AnalogTV 			analogTVEffect;
	GameObject 			_player;
	AgentWeaponController 	_weaponController;
	PlayerHealth 			_playerHealth;
	NInterpolator		_timer;
	
	// Public statics
	public static void ActivateGrenadeExplosionBusConfiguration()
	{
		_grenadeExplosionRequested = true;	
	}
	
	// Start is called just before any of the Update methods is called the first time
	void Start() 
	{
		// Apply any known values to buses that would otherwise be ignored until their respective properties changed
		LA_AudioBus mcBus = AudioBusManager.GetMCLevelBus();
		mcBus.Volume = mcLevelVolume;
		mcBus.LowpassCutoff = mcLevelAudioLowpass;
		mcBus.HighpassCutoff = mcLevelAudioHighpass;
		mcBus.Distortion = mcLevelAudioDistortion;

		LA_AudioBus agentBus = AudioBusManager.GetAgentMCBus();
		agentBus.Volume = agentMCVolume;
		agentBus.LowpassCutoff = agentMCLowpass;
		agentBus.HighpassCutoff = agentMCHighpass;
		agentBus.Distortion = agentMCDistortion;
		
		// The cache must be seeded before _RefreshMCFilter runs, because that method reads this
		// field rather than the property.
		shouldApplyMCFilter = ShouldApplyMCFilter;
		isPaused = GameInfo.IsPaused;
		levelIsRunning = LevelIsRunning;
		
		isAiming = false;
		if(WeaponController != null)
		{
			isAiming = WeaponController.isAiming;
		}
		
		healthState = PlayerHealth.HealthState.Normal;
		if(Health != null)
		{
			healthState = Health.CurrentHealthState;
		}
		
		// Both refreshes run unconditionally here because Update only reacts to changes from this
		// starting snapshot.
		_RefreshMCFilter();
		_RefreshGamePausedState();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Edge-triggered: the master bus is paused or unpaused only when GameInfo.IsPaused differs
		// from the cached value.
		if(isPaused != GameInfo.IsPaused)
		{
			isPaused = GameInfo.IsPaused;
			_RefreshGamePausedState();
		}
		
		// Refresh bus states
		if(shouldApplyMCFilter != ShouldApplyMCFilter)
		{
			// The routing is rebuilt in the first frame a change of camera effect or role shows up
			// in the getter.
			shouldApplyMCFilter = ShouldApplyMCFilter;
			_RefreshMCFilter();
		}
	}
	
	void OnApplicationFocus(bool focus)
	{
		// Focus only toggles the master suppressor bus between full and silent volume; other bus
		// settings are left as they are.
		if(focus)
		{
			AudioBusManager.GetMasterSuppressorBus().Volume = 1f;
		}
		else
		{
			AudioBusManager.GetMasterSuppressorBus().Volume = 0f;
		}
	}
	
	//========================================
	// Internal methods
	void _RefreshAimingState()
	{
	}
	
	void _RefreshHealthState()
	{
	}
	
	void _RefreshMCFilter()
	{
		// Unfiltered: the agent level and agent MC buses become children of the level and MC
		// buses, MC SFX is muted, agent SFX is at full volume and the reverb zone is on. Each
		// AddToBus detaches the bus from its previous parent first.
		if(shouldApplyMCFilter == false)
		{	
			// Reconfigure audio bus
			AudioBusManager.GetLevelBus().AddToBus(AudioBusManager.GetAgentLevelBus());
			AudioBusManager.GetMCBus().AddToBus(AudioBusManager.GetAgentMCBus());
			
			AudioBusManager.GetMCSFXBus().Volume = 0f;
			AudioBusManager.GetAgentSFXBus().Volume = 1f;
			
			// Reverb zone
			if(AudioManager.MasterReverbZone)
				AudioManager.MasterReverbZone.enabled = true;
		}
		else
		{
			
			//Reconfigure audio bus
			AudioBusManager.GetLevelBus().AddToBus(AudioBusManager.GetMCLevelBus());
			// Filtered: the MC level bus joins the level bus and the MC bus moves under the SFX
			// bus, with the SFX volumes and the reverb zone swapped relative to the unfiltered
			// case.
			AudioBusManager.GetMCBus().AddToSFXBus();
			
			AudioBusManager.GetMCSFXBus().Volume = 1f;
			AudioBusManager.GetAgentSFXBus().Volume = 0f;

			// Reverb zone
			if(AudioManager.MasterReverbZone)
				AudioManager.MasterReverbZone.enabled = false;
		}
	}
	
	void _RefreshGamePausedState()
	{
		// Reads the live flag, so the result matches GameInfo even when called without a change.
		if(GameInfo.IsPaused)
		{
			AudioBusManager.GetMasterBus().Pause();
		}
		else
		{
			AudioBusManager.GetMasterBus().UnPause();
		}
	}
	
	void _RefreshGameHasStartedState(bool doLerp = true)
	{
		// When running, the level bus goes to 1 at a rate of 0.5; otherwise it goes to 0 at 2.5.
		// Both values are treated as speeds, since useSpeedAsFixedTime is left false, and with
		// doLerp false the volume is set at once.
		if(LevelIsRunning)
		{
			if(doLerp)
			{
				AudioBusManager.GetLevelBus().InterpolateVolume(1, 0.5f);
			}
			else
			{
				AudioBusManager.GetLevelBus().Volume = 1f;
			}
		}
		else
		{	
			if(doLerp)
			{
				AudioBusManager.GetLevelBus().InterpolateVolume(0f, 2.5f);
			}
			else
			{
				AudioBusManager.GetLevelBus().Volume = 0f;
			}
		}
	}
}
