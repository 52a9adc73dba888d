/*
 * Chooses one DepthOfFieldMode each frame and eases the DepthOfFieldScatter's focal size, focal
 * length and aperture toward that mode's values. Init must run first; until it does, Update and
 * ReportValues return at once. Init creates one instance of each DepthOfFieldMode subclass, sorts
 * them by Priority from low to high, and hands each one this controller. Each frame,
 * DetermineDOFMode picks the first mode whose conditions hold. That mode updates itself, and its
 * targets go into three pooled interpolators whose handlers write into the scatter.
 */
using System;
using System.Linq;
using Audio.Interpolation;
using UnityEngine;

[RequireComponent(typeof (DepthOfFieldScatter))]
public class DepthOfFieldController : Photon.MonoBehaviour
{
    private bool _hasInitialized;
        
    private DepthOfFieldMode[] _depthOfFieldModes;
    private DepthOfFieldMode _currentDofMode;
    private DepthOfFieldScatter _dofScatter;
    
    private NInterpolator _focalSizeInterpolator;
    private NInterpolator _focalLengthInterpolator;
    private NInterpolator _apertureInterpolator;
            
    /// <summary>
    /// Compares exact runtime types, so asking for a base class does not match a derived mode.
    /// </summary>
    public T GetDepthOfFieldMode<T>() where T : DepthOfFieldMode
    {
        foreach (DepthOfFieldMode mode in _depthOfFieldModes)
        {
            if (mode.GetType() == typeof (T))
            {
                return (T)mode;
            }
        }
        return null;
    }
            
    public DepthOfFieldMode CurrentDepthOfFieldMode
    {
        get { return _currentDofMode; }
        // Setting the same mode again does nothing. Otherwise the old mode gets OnHide before the
        // new one gets OnShow, and null is allowed on either side.
        private set
        {
            if (value == _currentDofMode) { return; }
                    
            if (_currentDofMode != null) { _currentDofMode.OnHide(); }
            _currentDofMode = value;
            if(_currentDofMode != null) { _currentDofMode.OnShow(); }
        }
    }
            
    /// <summary>
    /// These read the current mode, so callers check it for null before reaching them.
    /// </summary>
    protected float FocalSize { get { return CurrentDepthOfFieldMode.FocalSize; } }
    protected float FocalLength { get { return CurrentDepthOfFieldMode.FocalLength; } }
    protected float Aperture { get { return CurrentDepthOfFieldMode.Aperture; } }
    protected float InterpolationSpeed { get { return CurrentDepthOfFieldMode.InterpolationSpeed; } }
            
    public DepthOfFieldScatter DepthOfFieldScatter
    {
        get
        {
            if (_dofScatter == null)
            {
                _dofScatter = GetComponent<DepthOfFieldScatter>();
            }
            return _dofScatter;
        }
    }

    /// <summary>
    /// Focal values move at the mode's InterpolationSpeed. Aperture speed is forced to
    /// float.MaxValue on every refresh, and maxBlurSize is set directly with no easing.
    /// </summary>
    private void RefreshInterpolators()
    {
        FocalSizeInterpolator.SetEndValue(FocalSize);
        FocalLengthInterpolator.SetEndValue(FocalLength);
        ApertureInterpolator.SetEndValue(Aperture);

        FocalSizeInterpolator.SetSpeed(InterpolationSpeed);
        FocalLengthInterpolator.SetSpeed(InterpolationSpeed);
        DepthOfFieldScatter.maxBlurSize = CurrentDepthOfFieldMode.MaxBlurSize;
        ApertureInterpolator.SetSpeed(float.MaxValue);
    }

    /// <summary>
    /// Applies the current mode's enabled flag and targets on demand, outside Update. It does
    /// nothing before Init or while no mode is active.
    /// </summary>
    public void ReportValues()
    {
        if (!_hasInitialized)
        {
            return;
        }
                
        if (CurrentDepthOfFieldMode == null) { return; }
                
        DepthOfFieldScatter.enabled = CurrentDepthOfFieldMode.DepthOfFieldScattererEnabled;
        RefreshInterpolators();
                
        FocalSizeInterpolator.Tick(0);
        FocalLengthInterpolator.Tick(0);
        ApertureInterpolator.Tick(0);
    }

    protected NInterpolator FocalSizeInterpolator
    {
        // Created on first use, starting at the current mode's value, so it must first be read
        // while a mode is active. Each value it reports is copied into the scatter's focalSize.
        get { return _focalSizeInterpolator ?? (_focalSizeInterpolator = NInterpolatorPool.GetInterpolator(this).SetStartAndEnd(FocalSize).SetSpeed(InterpolationSpeed).AddValueChangedHandler((v) => { DepthOfFieldScatter.focalSize = v; }).ReportValue()); }
    }
            
    protected NInterpolator FocalLengthInterpolator
    {
        get { return _focalLengthInterpolator ?? (_focalLengthInterpolator = NInterpolatorPool.GetInterpolator(this).SetStartAndEnd(FocalLength).SetSpeed(InterpolationSpeed).AddValueChangedHandler((v) => { DepthOfFieldScatter.focalLength = v; }).ReportValue()); }
    }

    protected NInterpolator ApertureInterpolator
    {
        // Unlike the focal interpolators, it uses float.MaxValue speed from the start.
        get { return _apertureInterpolator ?? (_apertureInterpolator = NInterpolatorPool.GetInterpolator(this).SetStartAndEnd(Aperture).SetSpeed(float.MaxValue).AddValueChangedHandler((v) => { DepthOfFieldScatter.aperture = v; }).ReportValue()); }
    }

    public void Init()
    {
        _dofScatter = GetComponent<DepthOfFieldScatter>();
                
        // Each subclass needs a parameterless constructor. OrderBy sorts ascending, so the
        // takedown mode (0) comes before the aiming mode (10) and wins when both can run.
        _depthOfFieldModes = DepthOfFieldMode.Subclasses.Select((t) => { return Activator.CreateInstance(t) as DepthOfFieldMode; }).OrderBy((m) => m.Priority).ToArray();
        foreach (DepthOfFieldMode mode in _depthOfFieldModes)
        {
            mode.Init(this);
        }
                
        _hasInitialized = true;
    }
            
    protected void Update()
    {
        if (!_hasInitialized)
        {
            return;
        }

        // Checks run in order: initialized, game started, then a role that uses depth of field.
        if (!MissionFlowManager.gameHasStarted)
        {
            return;
        }
                
        // Depth of field runs only for the agent, for Alnevan, or for the hacker in dialogue.
        if (GameInfo.gameRole != GameRole.Agent && !GameInfo.IsAlnevan && !GameInfo.IsHackerInDialogue)
        {
            return;
        }

        // The mode is chosen before OnUpdate, so a newly chosen mode updates in the same frame.
        DetermineDOFMode();
        if (CurrentDepthOfFieldMode == null) { return; }
        CurrentDepthOfFieldMode.OnUpdate();
        DepthOfFieldScatter.enabled = CurrentDepthOfFieldMode.DepthOfFieldScattererEnabled;
        // The enabled flag is copied every frame, but targets and the focus transform change only
        // while enabled. A disabled scatter keeps its last values.
        if(DepthOfFieldScatter.enabled)
        {
            RefreshInterpolators();
            DepthOfFieldScatter.focalTransform = CurrentDepthOfFieldMode.FocusTarget;
        }
    }
            
    /// <summary>
    /// First match wins in ascending priority. When none match, the mode becomes null, which hides
    /// the previous one.
    /// </summary>
    private void DetermineDOFMode()
    {
        foreach (DepthOfFieldMode mode in _depthOfFieldModes)
        {
            if (mode.RunningConditionsSatisfied())
            {
                CurrentDepthOfFieldMode = mode;
                return;
            }
        }
        CurrentDepthOfFieldMode = null;
    }
}
