/*
 * Gives an object a zone and chooses the bus its sounds go through. If the zone is the auditor's
 * current one, the zone itself is the bus. If the zone bleeds toward the auditor, one of its gates
 * is chosen, with distance weighted by gate volume. Otherwise there is no zone bus. The Prepare
 * and Play helpers start a JallaTec.Factory at the object's position with that bus already set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioZoneActor : MonoBehaviour
{
    [SerializeField]
    private AudioZone audioZone;

    private AudioZone _lastAudioZone;

    public AudioZone AudioZone
    {
        get
        {
            return audioZone;
        }
        set
        {
            audioZone = value;
        }
    }

    /// <summary>
    /// With no zone assigned, the nearest zone within radius 1 is used. The field stays null if
    /// none is found.
    /// </summary>
    private void Awake()
    {
        if (audioZone == null)
            this.AudioZone = AudioZoneManager.GetAudioZonesInRadius(transform.position, 1).FirstOrDefault();
    }

    /// <summary>
    /// soundPenetrationFactor lets louder sounds pass gates whose loudnessThreshold is up to that
    /// value.
    /// </summary>
    public LA_AudioBus GetAudibleBus(float soundPenetrationFactor = 0)
    {
        if (audioZone == null)
            return null;
        if (audioZone.IsCurrent)
            return audioZone;
        if (audioZone.IsBleeding)
            return GetClosestBleedingGate(soundPenetrationFactor);
        return null;
    }

    /// <summary>
    /// Squared distances to each gate, keyed by gate instance id. They are valid only for
    /// _lastPosition and _lastAudioZone.
    /// </summary>
    private Dictionary<int, float> _bleedingGateDistances;
    private Vector3 _lastPosition;

    private void _ComputeBleedingGateDistances()
    {
        _bleedingGateDistances = audioZone.BleedingGates.ToDictionary(g => g.GetInstanceID(), g => g.GateBounds.SqrDistance(transform.position));
        _lastPosition = transform.position;
        _lastAudioZone = audioZone;
    }

    /// <summary>
    /// The cache is rebuilt when the object has moved or its zone has changed. Each squared
    /// distance is scaled by (1 - Volume)^2, so louder gates seem closer. A gate 4 units away (16)
    /// at Volume 0.5 scores 4 and beats a gate 3 units away (9) at Volume 0.
    /// </summary>
    protected AudioGate GetClosestBleedingGate(float soundPenetrationFactor)
    {
        if (_bleedingGateDistances == null || _lastPosition != transform.position || _lastAudioZone != audioZone)
            _ComputeBleedingGateDistances();

        var minSqrDist = float.MaxValue;
        AudioGate closestGate = null;

        foreach (var gate in audioZone.BleedingGates)
        {
            if(!gate.IsActivated)
                continue;

            if (gate.loudnessThreshold > soundPenetrationFactor)
                continue;

            float cachedSqrDist;
            // Gates added to the zone after the cache was built are measured here and added to it.
            if (!_bleedingGateDistances.TryGetValue(gate.GetInstanceID(), out cachedSqrDist))
            {
                cachedSqrDist = gate.GateBounds.SqrDistance(transform.position);
                _bleedingGateDistances[gate.GetInstanceID()] = cachedSqrDist;
            }
            var sqrDist = cachedSqrDist * (1 - gate.Volume) * (1 - gate.Volume);

            if (sqrDist < minSqrDist)
            {
                minSqrDist = sqrDist;
                closestGate = gate;
            }
        }

        return closestGate;
    }

    public LA_AudioSource PlayCueOnActor(SECTR_AudioCue audioCue, LA_AudioSourcePool.AudioSourceReleasedFromPoolHandler releaseCallback = null)
    {
        return JallaTec.Factory.New(audioCue, transform.position)
            .SetAudioZoneBus(GetAudibleBus())
            .InstantiateAndPlay(releaseCallback);
    }

    public JallaTec.Factory PrepareCue(SECTR_AudioCue audioCue)
    {
        return JallaTec.Factory.New(audioCue, transform.position)
                .SetAudioZoneBus(GetAudibleBus());
    }

    public JallaTec.Factory PrepareCueWithHighestPriority(SECTR_AudioCue audioCue)
    {
        return JallaTec.Factory.NewWithHighestPriority(audioCue, transform.position)
            .SetAudioZoneBus(GetAudibleBus());
    }

    public JallaTec.Factory PrepareCueWithLowestPriority(SECTR_AudioCue audioCue)
    {
        return JallaTec.Factory.NewWithLowestPriority(audioCue, transform.position)
            .SetAudioZoneBus(GetAudibleBus());
    }
}
