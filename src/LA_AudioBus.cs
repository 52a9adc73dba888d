/*
 * Models a tree of audio buses. Each bus stores its own volume, filter cutoffs, pan, distortion,
 * pitch, reverb and pause flag, and derives audible values by combining them with its ancestors
 * and, where enabled, a remote VCA bus. A setter clamps the value, raises the plain change event,
 * then calls the matching Audible...Changed method, which raises the audible event and recurses
 * into each child so descendants learn that their effective value may have moved. AddToBus,
 * AddChild and RemoveChild keep Parent and Children in step and re-announce all audible values for
 * a moved bus. The Interpolate methods take pooled NInterpolator objects whose handlers drive the
 * setters over time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Audio.Interpolation;

public class LA_AudioBus : MonoBehaviour 
{
	// Events
	public event AudioBusEventHandler AudibleVolumeChangedEvent;
	public event AudioBusEventHandler AudibleLowpassChangedEvent;
	public event AudioBusEventHandler AudibleHighpassChangedEvent;
	public event AudioBusEventHandler AudiblePan2DChangedEvent;
	public event AudioBusEventHandler AudibleDistortionChangedEvent;
	public event AudioBusEventHandler AudiblePitchChangedEvent;
	public event AudioBusEventHandler AudibleReverbChangedEvent;
	
	public event AudioBusEventHandler VolumeChangedEvent;
	public event AudioBusEventHandler PitchChangedEvent;
	public event AudioBusEventHandler LowpassChangedEvent;
	public event AudioBusEventHandler HighpassChangedEvent;
	public event AudioBusEventHandler ReverbChangedEvent;
	public event AudioBusEventHandler Pan2DChangedEvent;
	
	// Public properties
	public LA_AudioBus Parent { 
		// Written only by AddChild and RemoveChild, which keep it matched with the parent's
		// Children list.
		get;
		protected set; 
	}
	
	// VCA
	LA_AudioBus _remoteVCA					= null;	
	public LA_AudioBus RemoteVCA {
		get { return _remoteVCA; }
		set
		{
			// Reassigning the same bus returns early so handlers are not subscribed twice.
			// Otherwise the handlers move from the old bus to the new one, and six audible values
			// are re-announced because the VCA feeds into them.
			if(_remoteVCA == value)
			{
				return;	
			}
			
			if(_remoteVCA != null)
			{
				_remoteVCA.VolumeChangedEvent -= HandleVCAVolumeChangedEvent;
				_remoteVCA.HighpassChangedEvent -= HandleVCAHighpassChangedEvent;
				_remoteVCA.LowpassChangedEvent -= HandleVCALowpassChangedEvent;
				_remoteVCA.PitchChangedEvent -= HandleVCAPitchChangedEvent;
				_remoteVCA.ReverbChangedEvent -= HandleVCAReverbChangedEvent;
				_remoteVCA.Pan2DChangedEvent -= HandleVCAPan2DChangedEvent;
			}
			
			_remoteVCA = value;
			
			if(_remoteVCA != null)
			{
				_remoteVCA.VolumeChangedEvent += HandleVCAVolumeChangedEvent;
				_remoteVCA.LowpassChangedEvent += HandleVCALowpassChangedEvent;
				_remoteVCA.HighpassChangedEvent += HandleVCAHighpassChangedEvent;
				_remoteVCA.PitchChangedEvent += HandleVCAPitchChangedEvent;
				_remoteVCA.ReverbChangedEvent += HandleVCAReverbChangedEvent;
				_remoteVCA.Pan2DChangedEvent += HandleVCAPan2DChangedEvent;
			}
			
			AudibleVolumeChanged();
			AudibleLowpassChanged();
			AudibleHighpassChanged();
			AudiblePitchChanged();
			AudibleReverbChanged();
			AudiblePan2DChanged();
		}
	}

	/// <summary>
	/// The VCA handlers ignore their argument and just start the matching cascade from this bus.
	/// </summary>
	void HandleVCAHighpassChangedEvent (LA_AudioBus audioBus)
	{
		AudibleHighpassChanged();
	}

	void HandleVCALowpassChangedEvent (LA_AudioBus audioBus)
	{
		AudibleLowpassChanged();
	}

	void HandleVCAVolumeChangedEvent (LA_AudioBus audioBus)
	{
		AudibleVolumeChanged();
	}
	
	void HandleVCAPitchChangedEvent (LA_AudioBus audioBus)
	{
		AudiblePitchChanged();
	}
	
	void HandleVCAPan2DChangedEvent (LA_AudioBus audioBus)
	{
		AudiblePan2DChanged();
	}
	
	void HandleVCAReverbChangedEvent (LA_AudioBus audioBus)
	{
		AudibleReverbChanged();	
	}
	
	bool _useRemoteVCAVolume 				= false;
	public bool UseRemoteVCAVolume {
		get { return _useRemoteVCAVolume; }
		set
		{
			// Each UseRemoteVCA flag only chooses whether the VCA's value is combined in; flipping
			// one re-announces the matching audible value, and writing the same value does
			// nothing.
			if(_useRemoteVCAVolume == value)
			{
				return;	
			}
			
			_useRemoteVCAVolume = value;
			AudibleVolumeChanged();
		}
	}
	
	bool _useRemoteVCAPitch 				= false;
	public bool UseRemoteVCAPitch {
		get { return _useRemoteVCAPitch; }
		set
		{
			if(_useRemoteVCAPitch == value)
			{
				return;	
			}
			
			_useRemoteVCAPitch = value;
			AudiblePitchChanged();
		}
	}
	
	bool _useRemoteVCALowpass 				= false;
	public bool UseRemoteVCALowpass {
		get { return _useRemoteVCALowpass; }
		set
		{
			if(_useRemoteVCALowpass == value)
			{
				return;	
			}
			
			_useRemoteVCALowpass = value;
			AudibleLowpassChanged();
		}
	}
	
	bool _useRemoteVCAHighpass 				= false;
	public bool UseRemoteVCAHighpass {
		get { return _useRemoteVCAHighpass;}
		set
		{
			if(_useRemoteVCAHighpass == value)
			{
				return;	
			}
			
			_useRemoteVCAHighpass = value;
			AudibleHighpassChanged();
		}
	}
	
	bool _useRemoteVCAPan2D 				= false;
	public bool UseRemoteVCAPan2D {
		get { return _useRemoteVCAPan2D; }
		set
		{
			if(_useRemoteVCAPan2D == value)
			{
				return;	
			}
			
			_useRemoteVCAPan2D = value;
			AudiblePan2DChanged();
		}
	}
	
	// Protected properties (set by subclasses only)
	protected List<LA_AudioBus> Children = new List<LA_AudioBus>();
	
	/// <summary>
	/// With no VCA, or with the flag off, these return neutral values: volume 1, lowpass 22000,
	/// highpass 20 and pan 0. The cutoff values are the clamp limits, so Min and Max leave the
	/// bus's own cutoff in force. When a VCA is used, its own value is read, not its audible one.
	/// </summary>
	protected float RemoteVCAVolume {
		get {
			if(UseRemoteVCAVolume == false || _remoteVCA == null)
			{
				return 1f;
			}
			
			return _remoteVCA.Volume;
		}
	}
	
	protected float RemoteVCALowpassCutoff {
		get {
			if(UseRemoteVCALowpass == false || _remoteVCA == null)
			{
				return 22000f;
			}
			
			return _remoteVCA.LowpassCutoff;
		}
	}

	protected float RemoteVCAHighpassCutoff {
		get {
			if(UseRemoteVCAHighpass == false || _remoteVCA == null)
			{
				return 20f;
			}
			
			return _remoteVCA.HighpassCutoff;
		}
	}
	
	protected float RemoteVCAPan2D {
		get {
			if(UseRemoteVCAPan2D == false || _remoteVCA == null)
			{
				return 0;
			}
			
			return _remoteVCA.Pan2D;
		}
	}
	
	float _volume				= 1f;
	public virtual float Volume { 
		get { return _volume; }
		set 
		{
			// Clamped to 0-1. The event and the cascade run on every write, even when the value is
			// unchanged.
			_volume = Mathf.Clamp01(value);
			if(VolumeChangedEvent != null) { VolumeChangedEvent(this); }
			AudibleVolumeChanged();
		}
	}
	
	/// <summary>
	/// The chain multiplies: a bus at 0.5 under a parent with audible volume 0.8 and a used VCA at
	/// 0.5 gives an AudibleVolume of 0.5 × 0.8 × 0.5 = 0.2.
	/// </summary>
	protected float ParentVolume {
		get {
			if(Parent == null)
			{
				return 1f * RemoteVCAVolume;
			}
			
			return Parent.AudibleVolume * RemoteVCAVolume;
		}
	}
	
	float _lowpassCutoff		= 22000f;
	/// <summary>
	/// Log bounds of the cutoff range, about 1.301 and 4.342, used to map frequencies to
	/// interpolation progress.
	/// </summary>
	static float Log10LowestFrequency = Mathf.Log10(20f);
	static float Log10HighestFrequency = Mathf.Log10(22000f);
	public float LowpassCutoff {
		get { return _lowpassCutoff; }
		set 
		{
			// Clamped to the same 20-22000 Hz range that the log mapping spans.
			_lowpassCutoff = Mathf.Clamp(value, 20f, 22000f);
			if(LowpassChangedEvent != null) { LowpassChangedEvent(this); }
			AudibleLowpassChanged();
		}
	}
	
	float _highpassCutoff		= 20f;
	public float HighpassCutoff {
		get { return _highpassCutoff; }
		set 
		{
			_highpassCutoff = Mathf.Clamp(value, 20f, 22000f);
			if(HighpassChangedEvent != null) { HighpassChangedEvent(this); }
			AudibleHighpassChanged();
		}
	}

	float _pan2d				= 0;
	public float Pan2D {
		get { return _pan2d; }
		set 
		{
			// Clamped to -1..1; 0 is the default and the neutral VCA value.
			_pan2d = Mathf.Clamp(value, -1, 1);
			if(Pan2DChangedEvent != null) { Pan2DChangedEvent(this); }
			AudiblePan2DChanged();
		}
	}
	
	float _distortion			= 0;
	public float Distortion {
		get { return _distortion; }
		set 
		{
			// Distortion has no plain change event and no VCA input, so only the audible cascade
			// runs.
			_distortion = Mathf.Clamp01(value);
			AudibleDistortionChanged();
		}
	}	
	
	float _pitch				= 1;
	public float Pitch {
		get { return _pitch; }
		set
		{
			// Pitch is stored unclamped.
			_pitch = value;
			if(PitchChangedEvent != null) { PitchChangedEvent(this); }
			AudiblePitchChanged();
		}
	}
	
	ReverbZoneDef _reverb;
	public ReverbZoneDef Reverb {
		get
		{
			return _reverb;	
		}
		set
		{
			_reverb = value;
			AudibleReverbChanged();
		}
	}
	
	public float AudibleVolume { get {  return Volume * ParentVolume; } }
	
	public float AudibleLowpassCutoff {
		get {
			if(Parent == null)
			{
				// The lowest cutoff on the chain wins: an own cutoff of 7000, an unused VCA
				// (22000) and a parent audible cutoff of 12000 give 7000.
				return Mathf.Min(_lowpassCutoff, RemoteVCALowpassCutoff);
			}
			
			return Mathf.Min(Mathf.Min(_lowpassCutoff, RemoteVCALowpassCutoff), Parent.AudibleLowpassCutoff);
		}
	}
	
	public float AudibleHighpassCutoff {
		get {
			if(Parent == null)
			{
				// The highest highpass on the chain wins: an own cutoff of 1500 under a parent at
				// 20 gives 1500.
				return Mathf.Max(_highpassCutoff, RemoteVCAHighpassCutoff);
			}
			
			return Mathf.Max(Mathf.Max(_highpassCutoff, RemoteVCAHighpassCutoff), Parent.AudibleHighpassCutoff);
		}
	}

	public float AudiblePan2D {
		get {
			if(Parent == null)
			{
				// Pan adds up along the chain and is clamped: an own 0.6 plus a parent audible 0.7
				// gives 1.
				return Mathf.Clamp(_pan2d + RemoteVCAPan2D, -1f, 1f);
			}
			
			return Mathf.Clamp(_pan2d + RemoteVCAPan2D + Parent.AudiblePan2D, -1f, 1f);
		}
	}
	
	public float AudibleDistortion {
		get {
			if(Parent == null)
			{
				return _distortion;
			}
			
			// Distortion adds and saturates: 0.5 on a parent whose audible distortion is 0.5 gives
			// 1.
			return Mathf.Clamp01(_distortion + Parent.AudibleDistortion);
		}
	}
	
	public float AudiblePitch {
		get
		{
			if(Parent == null)
			{
				return _pitch;
			}
			
			// Pitch multiplies: 1.5 under a parent at audible pitch 2 gives 3. The VCA does not
			// enter here.
			return _pitch * Parent.AudiblePitch;
		}
	}
	
	public ReverbZoneDef AudibleReverb {
		get
		{
			// The first reverb found wins: this bus's own, then the VCA's own setting, then the
			// parent's audible reverb, else null.
			if(_reverb != null)
			{
				return _reverb;
			}
			
			if(_remoteVCA != null && _remoteVCA.Reverb != null)
			{
				return _remoteVCA.Reverb;
			}
			
			if(Parent != null)
			{
				return Parent.AudibleReverb;
			}
			
			return null;
		}
	}
	
	bool _isPausable = true;
	public bool IsPausable {
		get {
			return _isPausable;
		}
		set {
			// Only a real change re-announces the paused state to children.
			if(value != _isPausable)
			{
				_isPausable = value;
				AudiblePausedChanged();
			}
			else
			{
				_isPausable = value;
			}
		}
	}

	bool _isPaused;
	public virtual bool IsPaused {
		get {
			// A bus that is not pausable reports that it is not paused, whatever its flag.
			return IsPausable && _isPaused;
		}
		
		protected set {
			// Setting the flag notifies the children but raises no event on this bus.
			_isPaused = value;
			
			for (int i = 0; i < Children.Count; i++) {
				Children[i].AudiblePausedChanged();
			}
		}
	}
	
	public bool IsAudiblyPaused {
		get {
			if(Parent == null)
			{
				return IsPaused;
			}
			
			// A bus is audibly paused when its own flag is set or its parent is audibly paused,
			// but only if it is pausable itself; a non-pausable child under a paused parent stays
			// audible.
			return (_isPaused || Parent.IsAudiblyPaused) && IsPausable;
		}
	}

	public LA_AudioBus Pause()
	{
		IsPaused = true;
		return this;
	}

	public LA_AudioBus UnPause()
	{
		IsPaused = false;
		return this;
	}
	
	// Public APIs
	public void ApplyValues(AudioBusValues values, float interpolationSpeed)
	{
		// Volume and both cutoffs start interpolating with the same speed value; pan and pitch are
		// untouched.
		InterpolateVolume(values.Volume, interpolationSpeed);
		InterpolateHighpass(values.HighpassCutoff, interpolationSpeed);
		InterpolateLowpass(values.LowpassCutoff, interpolationSpeed);
	}
	
	public LA_AudioBus AddToBus(LA_AudioBus audioBus)
	{
		// If the bus is already under this parent, nothing happens. Null detaches it with
		// notification; otherwise the new parent's AddChild handles leaving the old parent.
		if(Parent == audioBus)
		{
			return this;	
		}
		
		if(audioBus == null)
		{
			RemoveFromParent();
		}
		else
		{
			audioBus.AddChild(this);
		}
		
		return this;
	}
	
	public LA_AudioBus AddToBus(string busName)
	{
		// Looks the bus up by name through AudioBusManager and reparents with the same rules.
		return AddToBus(AudioBusManager.GetBus(busName));
	}
	
	public LA_AudioBus AddToMasterBus()
	{
		return AddToBus(AudioBusManager.GetMasterBus());
	}
	
	public LA_AudioBus AddToSFXBus()
	{
		return AddToBus(AudioBusManager.GetSFXBus());
	}
	
	public LA_AudioBus AddToMusicBus()
	{
		return AddToBus(AudioBusManager.GetMusicBus());
	}
	
	public LA_AudioBus AddToVoiceBus()
	{
		return AddToBus(AudioBusManager.GetVoiceBus());
	}
	
	public LA_AudioBus AddToLevelBus()
	{
		return AddToBus(AudioBusManager.GetLevelBus());
	}
	
	public LA_AudioBus RemoveFromParent()
	{
		return RemoveFromParent(true);
	}
	
	// Protected APIs
	protected LA_AudioBus RemoveFromParent(bool notify)
	{
		if(Parent != null)
		{
			// The parent removes this bus silently, so the notify below, when true, re-announces
			// this bus only once.
			Parent.RemoveChild(this, false);
			
			if(notify)
			{
				_Notify(this);
			}
		}
		
		return this;
	}

	protected void AddChild(LA_AudioBus child, bool notifiy = true)
	{
		// This guard keeps a child from being listed twice in Children.
		if(child.Parent == this)
		{
			return;	
		}
		
		// The child leaves its old parent without notice, since it is re-announced once below
		// after joining.
		child.RemoveFromParent(false);
		Children.Add(child);
		child.Parent = this;
		
		if(notifiy)
		{
			_Notify(child);
		}
	}

	protected void RemoveChild(LA_AudioBus child, bool notify = true)
	{
		// List.Remove does nothing for a child that is not in the list; Parent is cleared either
		// way.
		Children.Remove(child);
		child.Parent = null;
		if(notify)
		{
			_Notify(child);
		}
	}
	
	protected void OnDestroy()
	{
		// Detaching and clearing the VCA take this bus out of the parent's Children and out of the
		// VCA's event handlers.
		RemoveFromParent();
		RemoteVCA = null;
	}

	protected virtual void AudibleVolumeChanged()
	{
		// Events fire on this bus before its children, depth first, so an ancestor's listeners
		// hear a change before any descendant's listeners do.
		if(AudibleVolumeChangedEvent != null) { AudibleVolumeChangedEvent(this); }

		// Notify children
		for (int i = 0; i < Children.Count; i++) {
			Children[i].AudibleVolumeChanged();
		}
	}

	protected virtual void AudibleLowpassChanged()
	{
		if(AudibleLowpassChangedEvent != null) { AudibleLowpassChangedEvent(this); }
		
		// Notify children
		for (int i = 0; i < Children.Count; i++) {
			Children[i].AudibleLowpassChanged();
		}
	}

	protected virtual void AudibleHighpassChanged()
	{
		if(AudibleHighpassChangedEvent != null) { AudibleHighpassChangedEvent(this); }
		
		// Notify children
		for (int i = 0; i < Children.Count; i++) {
			Children[i].AudibleHighpassChanged();
		}
	}

	protected virtual void AudiblePan2DChanged()
	{
		if(AudiblePan2DChangedEvent != null) { AudiblePan2DChangedEvent(this); }
		
		// Notify children
		for (int i = 0; i < Children.Count; i++) {
			Children[i].AudiblePan2DChanged();
		}
	}
	
	protected virtual void AudibleDistortionChanged()
	{
		if(AudibleDistortionChangedEvent != null) { AudibleDistortionChangedEvent(this); }
		
		// Notify children
		for (int i = 0; i < Children.Count; i++) {
			Children[i].AudibleDistortionChanged();
		}
	}
	
	protected virtual void AudiblePitchChanged()
	{
		if(AudiblePitchChangedEvent != null) { AudiblePitchChangedEvent(this); }
		
		// Notify children
		for (int i = 0; i < Children.Count; i++) {
			Children[i].AudiblePitchChanged();
		}
	}
	
	protected virtual void AudiblePausedChanged()
	{
		// Notify children
		for (int i = 0; i < Children.Count; i++) {
			Children[i].AudiblePausedChanged();
		}
	}
	
	protected virtual void AudibleReverbChanged()
	{
		if(AudibleReverbChangedEvent != null) { AudibleReverbChangedEvent(this); }
		
		// Notify children
		for (int i = 0; i < Children.Count; i++) {
			Children[i].AudibleReverbChanged();
		}
	}
	
	/// <summary>
	/// Re-announces all eight audible quantities for a bus whose parent changed, since each of them
	/// depends on the parent chain.
	/// </summary>
	static void _Notify(LA_AudioBus audioBus)
	{
		audioBus.AudibleVolumeChanged();
		audioBus.AudibleLowpassChanged();
		audioBus.AudibleHighpassChanged();
		audioBus.AudiblePan2DChanged();
		audioBus.AudibleDistortionChanged();
		audioBus.AudiblePausedChanged();
		audioBus.AudiblePitchChanged();
		audioBus.AudibleReverbChanged();
	}
	
	public delegate void AudioBusEventHandler(LA_AudioBus audioBus);

	/// <summary>
	/// Detaching and clearing the VCA come first, so the setter cascades below compute audible
	/// values without the old parent or VCA.
	/// </summary>
	public virtual LA_AudioBus Reset()
	{
		RemoveFromParent();
		RemoteVCA = null;
		
		Volume = 1f;
		LowpassCutoff = 22000f;
		HighpassCutoff = 20f;
		Distortion = 0f;
		Pan2D = 0;
		Pitch = 1f;
		Reverb = null;
		
		IsPausable = true;
		IsPaused = false;
		
		UseRemoteVCAHighpass = false;
		UseRemoteVCAPitch = false;
		UseRemoteVCALowpass = false;
		UseRemoteVCAVolume = false;
		UseRemoteVCAPan2D = false;
		
		// Interpolators are released last and their fields cleared, so the next Interpolate call
		// fetches new ones from the pool.
		ReleaseInterpolators();
		return this;
	}
	
	//========================================
	// Interpolation
	// Interpolators
	NInterpolator 	_volumeInterpolator;
	NInterpolator 	_pitchInterpolator;
	NInterpolator	_pan2DInterpolator;
	NInterpolator   _highpassInterpolator;
	NInterpolator 	_lowpassInterpolator;
	
	void ReleaseInterpolators()
	{
		if(_volumeInterpolator != null)
		{
			_volumeInterpolator.Release();
			_volumeInterpolator = null;
		}
		
		if(_pitchInterpolator != null)
		{
			_pitchInterpolator.Release();
			_pitchInterpolator = null;
		}
		
		if(_pan2DInterpolator != null)
		{
			_pan2DInterpolator.Release();
			_pan2DInterpolator = null;
		}
		
		if(_highpassInterpolator != null)
		{
			_highpassInterpolator.Release();
			_highpassInterpolator = null;
		}
		
		if(_lowpassInterpolator != null)
		{
			_lowpassInterpolator.Release();
			_lowpassInterpolator = null;
		}
	}
			
	public LA_AudioBus InterpolateVolume(float newVolume, float speed, bool useSpeedAsFixedTime = false)
	{
		// Created on first use and reused afterwards: a later call retargets it from the current
		// Volume, so a fade in progress continues from wherever it has reached.
		if(_volumeInterpolator == null)
		{
			_volumeInterpolator = NInterpolatorPool.GetInterpolator(this)
				.SetIsUsingGameTime(false)
				.AddValueChangedHandler((float value) => {
					Volume = value;
				})
				.AddCompletedHandler((object sender) => {
					// Only the interpolator that is still held gets released; a completion from
					// one no longer held is ignored.
					if(_volumeInterpolator != sender)
					{
						return;
					}
					
					_volumeInterpolator.Release();
					_volumeInterpolator = null;
				});
		}
		
		// Set current/target values
		_volumeInterpolator.SetStartAndEnd(Volume, newVolume);
			
		// Speed
		if(useSpeedAsFixedTime)
		{
			// With the flag set, the same argument goes to SetInterpolationTime instead of
			// SetSpeed.
			_volumeInterpolator.SetInterpolationTime(speed);
		}
		else
		{
			_volumeInterpolator.SetSpeed(speed);	
		}
		
		return this;
	}
	
	public bool VolumeIsInterpolating {
		get {
			if(_volumeInterpolator == null)
			{
				return false;
			}
			
			// False when no interpolator is held, which is also the state after completion.
			return _volumeInterpolator.IsEnabled && !_volumeInterpolator.IsDone;
		}
	}
	
	public LA_AudioBus InterpolatePitch(float newPitch, float speed, bool useSpeedAsFixedTime = false)
	{
		if(_pitchInterpolator == null)
		{
			_pitchInterpolator = NInterpolatorPool.GetInterpolator(this)
				.SetIsUsingGameTime(false)
				.AddValueChangedHandler((float value) => {
					Pitch = value;
				})
				.AddCompletedHandler((object sender) => {
					// Same held-interpolator check as in the volume completion handler.
					if(_pitchInterpolator == sender)
					{
						_pitchInterpolator.Release();
						_pitchInterpolator = null;
					}
			});
		}
		
		// Set current/target values
		_pitchInterpolator.SetStartAndEnd(Pitch, newPitch);
			
		// Speed
		if(useSpeedAsFixedTime)
		{
			_pitchInterpolator.SetInterpolationTime(speed);
		}
		else
		{
			_pitchInterpolator.SetSpeed(speed);	
		}
		
		return this;
	}
	
	public LA_AudioBus InterpolatePan2D(float newPan2D, float speed, bool useSpeedAsFixedTime = false)
	{
		if(_pan2DInterpolator == null)
		{
			_pan2DInterpolator = NInterpolatorPool.GetInterpolator(this)
				.SetIsUsingGameTime(false)
				.AddValueChangedHandler((float value) => {
					Pan2D = value;
				})
				.AddCompletedHandler((object sender) => {
					if(_pan2DInterpolator == sender)
					{
						_pan2DInterpolator.Release();
						_pan2DInterpolator = null;
					}
			});
		}
		
		// Set current/target values
		_pan2DInterpolator.SetStartAndEnd(Pan2D, newPan2D);
			
		// Speed
		if(useSpeedAsFixedTime)
		{
			_pan2DInterpolator.SetInterpolationTime(speed);
		}
		else
		{
			_pan2DInterpolator.SetSpeed(speed);	
		}
		
		return this;
	}
	
	static float GetLogProgress(float frequency)
	{
		// Maps a frequency to 0-1 on a log scale: 20 Hz gives 0, 22000 Hz gives 1, and about 663
		// Hz, their geometric mean, gives 0.5. Frequencies outside 20-22000 map outside 0-1.
		float log = Mathf.Log10(frequency);
		return (log - Log10LowestFrequency) / (Log10HighestFrequency - Log10LowestFrequency);
	}
	
	static float GetFrequencyForProgress(float zeroToOne)
	{
		// Inverse of GetLogProgress, with progress clamped by Lerp01: 0.5 gives 10^2.82, about 663
		// Hz.
		return Mathf.Pow(10, Lerp01(Log10LowestFrequency, Log10HighestFrequency, zeroToOne));
	}
	
	static float Lerp01(float start, float end, float zeroToOne)
	{
		return (end - start) * Mathf.Clamp01(zeroToOne) + start;
	}
	
	public LA_AudioBus InterpolateHighpass(float newHP, float speed, bool useSpeedAsFixedTime = false)
	{
		if(_highpassInterpolator == null)
		{
			// Unlike the volume interpolator, this one has no completion handler, so it stays held
			// and is reused until ReleaseInterpolators runs.
			_highpassInterpolator = NInterpolatorPool.GetInterpolator(this)
				.SetIsUsingGameTime(false)
				.AddValueChangedHandler((float value) => {
					// Progress is animated in log space and converted back at each step, so a move
					// from 7000 to 1500 Hz passes about 3240 Hz halfway rather than the linear
					// 4250.
					HighpassCutoff = GetFrequencyForProgress(value);
				});
		}
		
		// The start comes from the current clamped cutoff; newHP is mapped unclamped, and
		// GetFrequencyForProgress clamps the progress on the way back.
		_highpassInterpolator.SetStartAndEnd(GetLogProgress(HighpassCutoff), GetLogProgress(newHP));
			
		// Speed
		if(useSpeedAsFixedTime)
		{
			_highpassInterpolator.SetInterpolationTime(speed);
		}
		else
		{
			_highpassInterpolator.SetSpeed(speed);	
		}
		
		return this;
	}

	public LA_AudioBus InterpolateLowpass(float newLP, float speed, bool useSpeedAsFixedTime = false)
	{
		if(_lowpassInterpolator == null)
		{
			_lowpassInterpolator = NInterpolatorPool.GetInterpolator(this)
				.SetIsUsingGameTime(false)
				.AddValueChangedHandler((float value) => {
					// Lowpass uses the same log mapping and, like highpass, keeps its interpolator
					// until it is released.
					LowpassCutoff = GetFrequencyForProgress(value);
				});
		}
		
		_lowpassInterpolator.SetStartAndEnd(GetLogProgress(LowpassCutoff), GetLogProgress(newLP));
			
		// Speed
		if(useSpeedAsFixedTime)
		{
			_lowpassInterpolator.SetInterpolationTime(speed);
		}
		else
		{
			_lowpassInterpolator.SetSpeed(speed);	
		}
		
		return this;
	}
}
