/*
 * Drives audio around loading screens and the mission-done screen. When a loading screen is
 * created, it mutes the level, MC SFX and agent SFX buses at once. Level transitions then hand the
 * music to PrepareLevelTransition, while other loading types stop the music and start a looping
 * cue. When that same loading screen is destroyed, it raises the buses again, turns the music on
 * and fades the loop out. On each scene refresh it hooks the mission-done screen's events, and the
 * screen reason chooses between the completed and failed stabs and typing sounds.
 */
using UnityEngine;
using LA_Tools;

namespace Audio
{
	public class AudioGameFlowController : MonoBehaviour
	{
		[SerializeField]
		private SECTR_AudioCue _missionFailedMusicStab;

		[SerializeField]
		private SECTR_AudioCue _missionFailedTypingSound;

		[SerializeField]
		private SECTR_AudioCue _missionCompleteMusicStab;

		[SerializeField]
		private SECTR_AudioCue _missionCompletedTypingSound;

		[SerializeField]
		private SECTR_AudioCue _loadingScreenLoop;

		/// <summary>
		/// Written by OnDoneScreenInitiated and read by OnCharacterTyped, so typing sounds follow
		/// the reason of the latest done screen.
		/// </summary>
		private MissionDoneScreenManager.ScreenReason _screenReason;
		private bool _loadingScreenIsPresent;
		/// <summary>
		/// Cleared by the loop's completion callback or when the tracked loading screen is
		/// destroyed; while it is set, no second loop is started.
		/// </summary>
		private LA_AudioSource _loadingScreenLoopSource;
		private bool _isInitialized = false;
		/// <summary>
		/// A second loading screen created while this one is still tracked is ignored, and only the
		/// tracked screen's destruction restores the buses and music.
		/// </summary>
		private LoadingScreenManager _currentLoadingScreenManager;
		
		private void Awake()
		{
			if(AudioManager.Instance != GetComponent<AudioManager>()) {
				Destroy(this);
				return;
			}
			_isInitialized = true;
			
			AudioManager.OnRefreshSceneEvent += OnRefreshSceneEvent;
			LoadingScreenManager.OnLoadingScreenCreated += OnLoadingScreenCreated;
			LoadingScreenManager.OnLoadingScreenDestroyed += OnLoadingScreenDestroyed;
		}
		
		private void OnDestroy()
		{
			if(!_isInitialized) {
				return;
			}
			AudioManager.OnRefreshSceneEvent -= OnRefreshSceneEvent;
			LoadingScreenManager.OnLoadingScreenCreated -= OnLoadingScreenCreated;
			LoadingScreenManager.OnLoadingScreenDestroyed -= OnLoadingScreenDestroyed;
		}
		
		private void OnLoadingScreenCreated(LoadingScreenManager loadingScreenManager)
		{
			if(_currentLoadingScreenManager) {
				return;
			}
			_currentLoadingScreenManager = loadingScreenManager;
			
			_loadingScreenIsPresent = true;
			
			// Volumes are set directly rather than interpolated, so game sound cuts off the moment
			// the loading screen appears.
			AudioBusManager.GetLevelBus().Volume = 0f;
			AudioBusManager.GetMCSFXBus().Volume = 0f;
			AudioBusManager.GetAgentSFXBus().Volume = 0f;
			
			var gameLoading = MissionFlowManager.LoadingType;
			// Example: LevelTransition keeps the music path through PrepareLevelTransition and
			// plays no loop, while any other loading type turns music off and starts the loop on
			// the general SFX bus.
			if(gameLoading == SaveManager.GameLoading.LevelTransition) {
				if(Music.MusicController.IsInstantiated) {
					Music.MusicController.Instance.PrepareLevelTransition();
				}
			} else {
				if(Music.MusicController.IsInstantiated) {
					Music.MusicController.Instance.TurnOffMusic();
				}
				if(!_loadingScreenLoopSource) {
					_loadingScreenLoopSource = JallaTec.Factory.New(_loadingScreenLoop)
						.SetLoops(true)
						.SetAudioBus(AudioBusManager.GetSFXBus())
						.InstantiateAndPlay(LoadingScreenLoopDone);
				}
			}
		}

		private void LoadingScreenLoopDone(LA_AudioSource laas)
		{
			// The identity check stops a completion callback from an older, already faded loop
			// from clearing a newer source.
			if(laas == _loadingScreenLoopSource) {
				_loadingScreenLoopSource = null;
			}
		}
		
		private void OnLoadingScreenDestroyed(LoadingScreenManager loadingScreenManager)
		{
			if(_currentLoadingScreenManager != loadingScreenManager) {
				return;
			}
			_loadingScreenIsPresent = false;
			
			// The three buses muted in OnLoadingScreenCreated are interpolated back toward full
			// volume instead of jumping.
			AudioBusManager.GetLevelBus().InterpolateVolume(1f, 0.5f, false);
			AudioBusManager.GetMCSFXBus().InterpolateVolume(1f, 0.5f, false);
			AudioBusManager.GetAgentSFXBus().InterpolateVolume(1f, 0.5f, false);
			
			if(Music.MusicController.IsInstantiated) {
				Music.MusicController.Instance.TurnOnMusic();
			}
			if(_loadingScreenLoopSource) {
				// The loop fades out instead of stopping, and the reference is dropped at once so
				// the next loading screen starts a fresh loop.
				_loadingScreenLoopSource.FadeOut(2f, true);
				_loadingScreenLoopSource = null;
			}
		}
		
		private void OnRefreshSceneEvent(AudioManager audioManager)
		{
			if(MissionDoneScreenManager.instance == null) {
				return;
			}
			// Subscribes on whichever done-screen instance exists at refresh time; a refresh
			// without one leaves these sounds unhooked.
			MissionDoneScreenManager.instance.OnDoneScreenInitiated += OnDoneScreenInitiated;
			MissionDoneScreenManager.instance.OnCharacterTyped += OnCharacterTyped;
			MissionDoneScreenManager.instance.ScreenHasFinished += OnScreenHasFinished;
		}
		
		private void OnCharacterTyped(MissionDoneScreenManager missionDoneScreenManager)
		{
			var soundfx = _screenReason == MissionDoneScreenManager.ScreenReason.MissionCompleted ?
				_missionCompletedTypingSound : _missionFailedTypingSound;
			
			// A missing typing cue for the current reason makes each typed character silent.
			if(!soundfx) {
				return;
			}
			JallaTec.Factory.New(soundfx)
				.SetAudioBus(AudioBusManager.GetSFXBus())
				.InstantiateAndPlay();
		}
		
		private void OnDoneScreenInitiated(MissionDoneScreenManager missionDoneScreenManager, MissionDoneScreenManager.ScreenReason screenReason)
		{
			_screenReason = screenReason;

			var soundfx = _screenReason == MissionDoneScreenManager.ScreenReason.MissionCompleted ?
				_missionCompleteMusicStab : _missionFailedMusicStab;
			
			if(Music.MusicController.IsInstantiated) {
				Music.MusicController.Instance.TurnOffMusic();
			}
			// The game buses fade down while the stab plays on the general SFX bus, which is left
			// untouched, so the stab stays audible.
			AudioBusManager.GetLevelBus().InterpolateVolume(0f, 2f, false);
			AudioBusManager.GetMCSFXBus().InterpolateVolume(0f, 2f, false);
			AudioBusManager.GetAgentSFXBus().InterpolateVolume(0f, 2f, false);
			
			JallaTec.Factory.New(soundfx)
				.SetAudioBus(AudioBusManager.GetSFXBus())
				.InstantiateAndPlay();
		}
		
		private void OnScreenHasFinished()
		{
			
		}
	}
}
