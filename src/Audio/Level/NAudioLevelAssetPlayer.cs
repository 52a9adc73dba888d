/*
 * Drives one LevelAsset's sound through a small state machine polled from Update. Play and Stop
 * only set a request flag, and Refresh, run each time _timer passes, combines that request with
 * CanPlay to set _isRunning, calling Initialize on the way up and Deinitialize on the way down.
 * Initialize starts the mode's behaviour: a one-shot, a fading-in loop, or a cycle in which
 * TriggerAudioAsset plays a sound and Wait arms the interpolator, whose completion calls
 * TriggerAudioAsset again. In the pause modes the next wait is armed from
 * OnAudioSourceDonePlaying, so it starts only after the sound ends.
 */
namespace Audio.Level
{
    using Audio.Interpolation;
    
    using UnityEngine;
    
    public class NAudioLevelAssetPlayer : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// CanPlay requires this and its AudioAsset to be non-null before Refresh lets playback
        /// start; the other methods read it directly.
        /// </summary>
        public LevelAsset LevelAsset;

        /// <summary>
        /// Sound started by Initialize or the last trigger; OnAudioSourceDonePlaying reacts only to
        /// callbacks from this source and then clears it.
        /// </summary>
        private LA_AudioSource _currentAudioSource;

        /// <summary>
        /// Set by Play and cleared by Stop; Refresh lets the player run only while this is true.
        /// </summary>
        private bool _playRequested;

        /// <summary>
        /// Result of the last Refresh; TriggerAudioAsset and Wait return early while false, which
        /// ends a pending cycle after Stop.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// Keeps Initialize and Deinitialize to one run per start and stop; Deinitialize clears it
        /// so a later Refresh can start again.
        /// </summary>
        private bool _hasInitialized;

        private NInterpolator _interpolator;

        /// <summary>
        /// Throttles Update so Refresh runs only when this timer's Check passes, after which the
        /// timer is reset.
        /// </summary>
        private LogicTimer _timer = new LogicTimer(0.2f);

        #endregion

        #region IObject Implementation

        /// <summary>
        /// Read by AudioZoneActorHasOutlet; when it is null, playback depends on
        /// LevelAsset.PropagationBus instead.
        /// </summary>
        public AudioZoneActor AudioZoneActor { get; set; }

        #endregion

        #region Properties

        public bool IsRunning
        {
            get
            {
                return this._isRunning;
            }
        }

        /// <summary>
        /// Fetched lazily from NInterpolatorPool with start and end of 0 and OnTimerCompleted as
        /// its completion handler, so every wait armed through it ends in TriggerAudioAsset.
        /// </summary>
        private NInterpolator Interpolator
        {
            get
            {
                if (this._interpolator == null)
                {
                    this._interpolator =
                        NInterpolatorPool.GetInterpolator(this)
                        .SetStartAndEnd(0.0f)
                        .AddCompletedHandler(this.OnTimerCompleted);
                }

                return this._interpolator;
            }
        }

        /// <summary>
        /// False when the actor or its zone is missing; otherwise true when the zone is current or
        /// bleeding.
        /// </summary>
        private bool AudioZoneActorHasOutlet
        {
            get
            {
                if (!this.AudioZoneActor)
                {
                    return false;
                }

                if (!this.AudioZoneActor.AudioZone)
                {
                    return false;
                }

                return this.AudioZoneActor.AudioZone.IsCurrent || this.AudioZoneActor.AudioZone.IsBleeding;
            }
        }

        /// <summary>
        /// Needs the asset and its clip plus an outlet, e.g. a zone that is neither current nor
        /// bleeding still plays if the asset has its own PropagationBus.
        /// </summary>
        private bool CanPlay
        {
            get
            {
                return this.LevelAsset != null
                    && this.LevelAsset.AudioAsset != null
                    && (this.AudioZoneActorHasOutlet || this.LevelAsset.PropagationBus != null);
            }
        }

        #endregion

        #region Event Handlers

        private void OnTimerCompleted(object sender)
        {
            this.TriggerAudioAsset();
        }

        /// <summary>
        /// When TriggerAudioAsset calls this with null after a failed instantiation, null matches
        /// the empty current source, so the handler carries on and arms the next wait.
        /// </summary>
        private void OnAudioSourceDonePlaying(LA_AudioSource sender)
        {
            
            if (sender != this._currentAudioSource)
            {
                return;
            }

            this._currentAudioSource = null;

            // One-shot stops the player when its sound ends; the pause modes arm the next wait
            // only now, so their sounds never overlap.
            switch (this.LevelAsset.PlaybackMode)
            {
                case LevelAssetPlaybackMode.TriggerOnlyOnce:
                    this.Stop();
                    break;
                case LevelAssetPlaybackMode.WaitThenTriggerAndPauseUntilSoundIsDonePlaying:
                case LevelAssetPlaybackMode.TriggerAndPauseUntilSoundIsDonePlayingThenWait:
                    this.Wait();
                    break;
            }
        }

        #endregion

        #region Audio Playing Methods

        /// <summary>
        /// Called from Initialize and from the interpolator's completion; the early return keeps a
        /// wait that ends after Stop from sounding.
        /// </summary>
        private void TriggerAudioAsset()
        {
            if (!this._isRunning)
            {
                return;
            }

            switch (this.LevelAsset.PlaybackMode)
            {
                // These modes play and then arm the next wait at once, so a wait shorter than the
                // clip lets sounds overlap.
                case LevelAssetPlaybackMode.WaitThenTrigger:
                case LevelAssetPlaybackMode.TriggerThenWait:
                    this._currentAudioSource = this.MakeInitialDescriptionFromAsset()
                        .SetPan2D(this.GetNewPan2D())
                        .Instantiate(this.OnAudioSourceDonePlaying);

                    if (this._currentAudioSource)
                    {
                        
                        this._currentAudioSource.LevelBusResolver.InitWithLevelAssetPlayer(this);
                        this._currentAudioSource.Play();
                        
                    }

                    this.Wait();
                    break;
                // No wait is armed here; OnAudioSourceDonePlaying arms it when the sound ends.
                case LevelAssetPlaybackMode.WaitThenTriggerAndPauseUntilSoundIsDonePlaying:
                case LevelAssetPlaybackMode.TriggerAndPauseUntilSoundIsDonePlayingThenWait:
                    this._currentAudioSource = this.MakeInitialDescriptionFromAsset()
                        .SetPan2D(this.GetNewPan2D())
                        .Instantiate(this.OnAudioSourceDonePlaying);

                    if (this._currentAudioSource)
                    {
                        this._currentAudioSource.LevelBusResolver.InitWithLevelAssetPlayer(this);
                        this._currentAudioSource.Play();
                    }

                    // With no source made, the done callback is called by hand so the cycle moves
                    // on to the next wait instead of stalling.
                    if (!this._currentAudioSource)
                    {
                        this.OnAudioSourceDonePlaying(null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each wait draws a fresh random length from WaitRandomRange and restarts the interpolator
        /// with it.
        /// </summary>
        private void Wait()
        {
            
            if (!this._isRunning)
            {
                return;
            }

            this.Interpolator.SetInterpolationTimeWithDefaultStartEnd(this.GetNewWaitTime());
        }

        #endregion

        #region Generic Play/Stop Methods

        /// <summary>
        /// Playback starts at the next Refresh, and only if CanPlay holds then.
        /// </summary>
        public void Play()
        {
            this._playRequested = true;
        }

        /// <summary>
        /// Stops at once rather than at the next Refresh; Deinitialize runs while _isRunning is
        /// still true.
        /// </summary>
        public void Stop()
        {
            this._playRequested = false;

            if (this._isRunning)
            {
                this.Deinitialize();
                this._isRunning = false;
            }
        }

        #endregion

        #region Class Initialization

        /// <summary>
        /// Returns early when already initialized or when the asset has no clip, leaving
        /// _hasInitialized false.
        /// </summary>
        private void Initialize()
        {
            if (this._hasInitialized)
            {
                return;
            }

            if (this.LevelAsset.AudioAsset == null)
            {
                return;
            }

            switch (this.LevelAsset.PlaybackMode)
            {
                // One-shot plays at once with a random pan; OnAudioSourceDonePlaying calls Stop
                // when it ends.
                case LevelAssetPlaybackMode.TriggerOnlyOnce:
                    this._currentAudioSource = this.MakeInitialDescriptionFromAsset()
                        .SetPan2D(this.GetNewPan2D())
                        .Instantiate(this.OnAudioSourceDonePlaying);
                    if (this._currentAudioSource)
                    {
                        this._currentAudioSource.LevelBusResolver.InitWithLevelAssetPlayer(this);
                        this._currentAudioSource.Play();
                    }
                    break;
                // The loop gets no pan and fades in, and it runs until Deinitialize fades it out.
                case LevelAssetPlaybackMode.LoopAudioAsset:
                    this._currentAudioSource = this.MakeInitialDescriptionFromAsset()
                        .SetLoops(true)
                        .Instantiate(this.OnAudioSourceDonePlaying);
                    if (this._currentAudioSource)
                    {
                        this._currentAudioSource.LevelBusResolver.InitWithLevelAssetPlayer(this);
                        this._currentAudioSource.FadeIn(1.0f, 1.0f);
                    }
                    break;
                // Trigger-first modes play now, while wait-first modes arm the interpolator so the
                // first sound comes after a random delay.
                case LevelAssetPlaybackMode.TriggerThenWait:
                case LevelAssetPlaybackMode.TriggerAndPauseUntilSoundIsDonePlayingThenWait:
                    this.TriggerAudioAsset();
                    break;
                case LevelAssetPlaybackMode.WaitThenTrigger:
                case LevelAssetPlaybackMode.WaitThenTriggerAndPauseUntilSoundIsDonePlaying:
                    this.Wait();
                    break;
            }

            // Set even when no source could be made, so Initialize is not tried again until
            // Deinitialize runs.
            this._hasInitialized = true;
        }

        /// <summary>
        /// Reached from Stop, or from Refresh once running has turned false; waits still pending
        /// then end quietly because TriggerAudioAsset and Wait check _isRunning.
        /// </summary>
        private void Deinitialize()
        {
            if (!this._hasInitialized)
            {
                return;
            }

            if (this.LevelAsset.AudioAsset == null)
            {
                return;
            }

            // Only the one-shot sound and the loop are faded out, and the reference is kept.
            // Triggered sounds are left running.
            if (this._currentAudioSource != null
                && (this.LevelAsset.PlaybackMode == LevelAssetPlaybackMode.TriggerOnlyOnce
                    || this.LevelAsset.PlaybackMode == LevelAssetPlaybackMode.LoopAudioAsset))
            {
                this._currentAudioSource.FadeOut(1.0f, true);
            }

            this._hasInitialized = false;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Base description at this object's position, built from the asset's template, volume,
        /// pitch, filter cutoffs, reverb and pausable flag; callers add pan or looping and then
        /// instantiate.
        /// </summary>
        private JallaTec.Factory MakeInitialDescriptionFromAsset()
        {
            JallaTec.Factory descAsset = JallaTec.Factory.New(this.LevelAsset.AudioAsset)
                    .SetPosition(transform.position)
                    .SetTemplate(this.LevelAsset.Template)
                    .SetClipVolume(this.LevelAsset.Volume)
                    .SetClipPitch(this.LevelAsset.Pitch)
                    .SetLowpassCutoff(this.LevelAsset.LowpassCutoff)
                    .SetHighpassCutoff(this.LevelAsset.HighpassCutoff)
                    .SetReverbPreset(this.LevelAsset.ReverbPreset)
                    .SetPausable(this.LevelAsset.IsPausable);

            
            return descAsset;
            
        }

        /// <summary>
        /// Float Random.Range picks a value between x and y, e.g. a range of (2, 5) gives a wait
        /// anywhere from 2 to 5.
        /// </summary>
        private float GetNewWaitTime()
        {
            return Random.Range(this.LevelAsset.WaitRandomRange.x, this.LevelAsset.WaitRandomRange.y);
        }

        private float GetNewPan2D()
        {
            return Random.Range(this.LevelAsset.Pan2DRandomRange.x, this.LevelAsset.Pan2DRandomRange.y);
        }

        #endregion

        #region Unity Event Handlers

        /// <summary>
        /// Fades out any source still referenced, including a triggered sound that Deinitialize
        /// left running.
        /// </summary>
        private void OnDestroy()
        {
            if (this._currentAudioSource != null)
            {
                this._currentAudioSource.FadeOut(1.0f, true);
            }
        }

        private void Update()
        {
            if (!this._timer.Check())
            {
                return;
            }
            this._timer.Reset();

            this.Refresh();
        }

        /// <summary>
        /// For example, after Play, a zone that becomes current makes _isRunning true on the next
        /// passing tick and Initialize runs; losing the zone later calls Deinitialize.
        /// </summary>
        private void Refresh()
        {
            bool wasRunning = this._isRunning;

            this._isRunning = this._playRequested && this.CanPlay;

            if (wasRunning != this._isRunning && wasRunning)
            {
                this.Deinitialize();
            }

            if (!this._isRunning)
            {
                return;
            }

            if (!this._hasInitialized)
            {
                this.Initialize();
            }
        }

        #endregion
    }
}
