/*
 * Represents one area of sound. On Start it joins the level bus and registers with
 * AudioZoneManager, and on destroy it leaves both. Gates added through AddBleedingGate are the
 * ways the zone can be heard from outside. The queries pick from those gates either the one
 * nearest a point or the one loudest toward the auditor. The loudest-gate result is computed
 * lazily and cached until this zone's next Update clears the flag, so all reads between two
 * Updates share one pass. The manager reads ambienceLoop and the loop settings to decide which
 * zone drives each shared ambience cue.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SRect = SECTR_Rect;

public class AudioZone : LA_AudioBus
{
    public SECTR_AudioCue ambienceLoop;
    public ReverbZoneDef reverbPreset;
    public Audio.Level.NReverbZone reverbZone;

    [Range(0, 1)] public float ambienceLoopVolume = 1;
    [Range(20, 22000)] public float ambienceLoopLowpassCutoff = 22000;
    [Range(20, 22000)] public float ambienceLoopHighpassCutoff = 20;

    private bool _isBleeding, _isBleedingWithZeroThreshold;

    private AudioGate[] _bleedingGates;

    private AudioGate _strongestBleedingGateToAuditor, _strongestBleedingGateToAuditorZeroThreshold;

    /// <summary>
    /// Cleared every Update and set by CalulateAuditorBleedingGates, so the two strongest-gate
    /// fields are recomputed at most once between Updates.
    /// </summary>
    private bool _bleedingGatesCalculated;

    /// <summary>
    /// Backing list of gates. BleedingGates serves an array copy of it, and AddBleedingGate
    /// invalidates that copy.
    /// </summary>
    private readonly List<AudioGate> _bleedingGatesList = new List<AudioGate>();

    void Start()
    {
        this.AddToLevelBus();
        AudioZoneManager.RegisterAudioZone(this);
    }

    protected void OnDestroy()
    {
        AudioZoneManager.DeregisterAudioZone(this);
        this.RemoveFromParent();
    }

    private void Update()
    {
        _bleedingGatesCalculated = false;
    }

    public bool IsCurrent
    {
        get { return AudioZoneManager.Instance.AuditorAudioZone == this; }
    }

    /// <summary>
    /// Bleeding means at least one activated gate has a volume above zero; see
    /// CalulateAuditorBleedingGates.
    /// </summary>
    public bool IsBleeding
    {
        get { return StrongestBleedingGateToAuditor != null; }
    }

    /// <summary>
    /// Same test, limited to gates whose loudnessThreshold is zero or less, which is the set the
    /// manager uses for ambience loops.
    /// </summary>
    public bool IsBleedingWithZeroThreshold
    {
        get { return StrongestBleedingGateToAuditorZeroThresholdZeroThreshold != null; }
    }

    public AudioGate[] BleedingGates
    {
        get
        {
            // The array is rebuilt only after AddBleedingGate has nulled it, so the query loops
            // reuse one array across calls.
            if (_bleedingGates == null)
                _bleedingGates = _bleedingGatesList.ToArray();
            return _bleedingGates;
        }
    }

    public void AddBleedingGate(AudioGate bleedingGate)
    {
        _bleedingGatesList.Add(bleedingGate);
        _bleedingGates = null;
    }

    /// <summary>
    /// Returns the activated gate whose bounds are nearest the position, or null if none qualifies.
    /// A gate counts only if its loudnessThreshold is at most penetrationFactor, so with the
    /// default 0 only gates with a threshold of 0 or less are considered.
    /// </summary>
    public AudioGate GetClosestBleedingGateToPosition(Vector3 position, float penetrationFactor = 0)
    {
        var minSqrDist = float.MaxValue;
        AudioGate closestGate = null;

        foreach (var gate in BleedingGates)
        {
            if (!gate.IsActivated)
                continue;
            if (gate.loudnessThreshold > penetrationFactor)
                continue;
            var sqrDist = gate.GateBounds.SqrDistance(position);
            if (sqrDist < minSqrDist)
            {
                minSqrDist = sqrDist;
                closestGate = gate;
            }
        }

        return closestGate;
    }

    /// <summary>
    /// Applies the same filter but returns a squared distance. float.MaxValue means no gate
    /// qualified.
    /// </summary>
    public float GetBleedingDistanceToPosition(Vector3 position, float penetrationFactor = 0)
    {
        var minSqrDist = float.MaxValue;

        foreach (var gate in BleedingGates)
        {
            if (!gate.IsActivated)
                continue;
            if (gate.loudnessThreshold > penetrationFactor)
                continue;
            var sqrDist = gate.GateBounds.SqrDistance(position);
            if (sqrDist < minSqrDist)
            {
                minSqrDist = sqrDist;
            }
        }

        return minSqrDist;
    }

    /// <summary>
    /// Both outputs are set even when nothing is found, to null and float.MaxValue. The distance is
    /// squared, and the return value tells whether a gate was found.
    /// </summary>
    public bool GetClosestBleedingGateToPosition(Vector3 position, float penetrationFactor, out AudioGate audioGate,
        out float distanceToAudioGate)
    {
        var minSqrDist = float.MaxValue;
        AudioGate closestGate = null;

        foreach (var gate in BleedingGates)
        {
            if (!gate.IsActivated)
                continue;
            if (gate.loudnessThreshold > penetrationFactor)
                continue;
            var sqrDist = gate.GateBounds.SqrDistance(position);
            if (sqrDist < minSqrDist)
            {
                minSqrDist = sqrDist;
                closestGate = gate;
            }
        }

        audioGate = closestGate;
        distanceToAudioGate = minSqrDist;

        return closestGate != null;
    }

    public AudioGate StrongestBleedingGateToAuditor
    {
        get
        {
            if (!_bleedingGatesCalculated)
                CalulateAuditorBleedingGates();
            return _strongestBleedingGateToAuditor;
        }
    }

    public AudioGate StrongestBleedingGateToAuditorZeroThresholdZeroThreshold
    {
        get
        {
            if (!_bleedingGatesCalculated)
                CalulateAuditorBleedingGates();
            return _strongestBleedingGateToAuditorZeroThreshold;
        }
    }

    /// <summary>
    /// Finds the loudest activated gate overall and the loudest among gates with loudnessThreshold
    /// at or below zero. Both maxima start at 0 and use a strict comparison, so a gate with Volume
    /// 0 is never chosen. With volumes 0.3 and 0.7, the 0.7 gate wins overall. If that gate's
    /// threshold is 0.5, the zero-threshold pick falls to the 0.3 gate.
    /// </summary>
    private void CalulateAuditorBleedingGates()
    {
        _bleedingGatesCalculated = true;

        var maxAudibility = 0f;
        AudioGate strongestGate = null;

        var maxAudibilityWithZeroThreshold = 0f;
        AudioGate strongestGateWithZeroThreshold = null;

        foreach (var gate in BleedingGates)
        {
            if (!gate.IsActivated) continue;

            if (gate.Volume > maxAudibility)
            {
                maxAudibility = gate.Volume;
                strongestGate = gate;
            }

            // Threshold gates still count toward the overall pick above, but are left out of the
            // zero-threshold pick.
            if (gate.loudnessThreshold > 0) continue;

            if (gate.Volume > maxAudibilityWithZeroThreshold)
            {
                maxAudibilityWithZeroThreshold = gate.Volume;
                strongestGateWithZeroThreshold = gate;
            }
        }

        _strongestBleedingGateToAuditor = strongestGate;
        _strongestBleedingGateToAuditorZeroThreshold = strongestGateWithZeroThreshold;
    }

    /// <summary>
    /// Reads the owner the manager stored during its last ambience pass. It is false when another
    /// zone, or no zone, drives this loop.
    /// </summary>
    public bool OwnsAmbienceLoop
    {
        get
        {
            var audioZone = AudioZoneManager.Instance.GetCurrentOwnerOfAmbienceLoop(ambienceLoop);
            return audioZone == this;
        }
    }
}
