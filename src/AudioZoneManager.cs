/*
 * Keeps one manager, attached to the AudioManager's object, that tracks which zones share each
 * ambience cue and decides each frame which zone drives that cue. Zones register from their Start
 * and deregister on destroy. Each Update first checks whether the auditor's zone has changed; if
 * so, it applies that zone's reverb and raises CurrentAudioZoneChangedEvent. It then resolves
 * every ambience cue in turn and stores each cue's owner, so zones can ask whether they own their
 * loop. The static helpers find zones around a point through colliders on the Ignore Raycast
 * layer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioZoneManager : MonoBehaviour
{
    private static AudioZoneManager _instance;

    private AudioZone _lastAudioZone;

    /// <summary>
    /// Maps each cue to every registered zone that uses it as ambienceLoop. A cue is present here
    /// exactly as long as it is in _ambienceCues, so the lookup in ResolveAmbienceLoops finds it.
    /// </summary>
    private readonly Dictionary<SECTR_AudioCue, List<AudioZone>> _cueZoneGraph = new Dictionary<SECTR_AudioCue, List<AudioZone>>();
    private readonly List<SECTR_AudioCue> _ambienceCues = new List<SECTR_AudioCue>();
    /// <summary>
    /// Owner chosen in the last pass, which may be null.
    /// </summary>
    private readonly Dictionary<SECTR_AudioCue, AudioZone> _cueOwners = new Dictionary<SECTR_AudioCue, AudioZone>();

    public static AudioZoneManager Instance
    {
        get
        {
            // Created on first use, but only once AudioManager exists; before that, Instance
            // returns null.
            if (_instance == null && AudioManager.IsInstantiated)
                _instance = AudioManager.Instance.gameObject.AddMissingComponent<AudioZoneManager>();
            return _instance;
        }
    }

    public static bool IsInstantiated
    {
        get { return _instance != null; }
    }

    public static void RegisterAudioZone(AudioZone audioZone)
    {
        Instance._RegisterAudioZone(audioZone);
    }

    public static void DeregisterAudioZone(AudioZone audioZone)
    {
        // Uses the field rather than Instance, so a zone destroyed during teardown doesn't create
        // a new manager.
        if (_instance == null) return;
        _instance._DeregisterAudioZone(audioZone);
    }

    private void Update()
    {
        ResolveAmbienceLoops();
    }

    public delegate void AudioZoneEventHandler(AudioZone current);

    public delegate void LevelAudioStateEventHandler();

    public event AudioZoneEventHandler CurrentAudioZoneChangedEvent;

    public event LevelAudioStateEventHandler CurrentLevelAudioStateChangedEvent;

    /// <summary>
    /// Needs an active auditor. For each cue, the auditor's own zone wins if it uses that cue.
    /// Otherwise the zone whose strongest zero-threshold bleeding gate is loudest wins. A cue with
    /// no owner fades out. An owned cue takes that zone's volume and filter settings and is routed
    /// through the zone or through its gate.
    /// </summary>
    private void ResolveAmbienceLoops()
    {
        if (AudioManager.ActiveAuditor == null)
            return;

        var currentAudioZone = AudioManager.ActiveAuditor.AudioZone;

        if (_lastAudioZone != currentAudioZone)
        {
            _lastAudioZone = currentAudioZone;

            _RefreshReverb();

            if (CurrentAudioZoneChangedEvent != null)
                CurrentAudioZoneChangedEvent(_lastAudioZone);
        }

        for (var i = 0; i < _ambienceCues.Count; i++)
        {
            var ambienceCue = _ambienceCues[i];
            // Unity's bool conversion skips cues whose object has been destroyed.
            if (!(bool) ambienceCue)
                continue;
            AudioZone newAudioZone = null;

            if (currentAudioZone != null && ambienceCue == currentAudioZone.ambienceLoop)
            {
                newAudioZone = AuditorAudioZone;
            }
            else
            {
                var zonesWithCue = _cueZoneGraph[ambienceCue];

                var previousAudio = 0f;

                // Strict comparison starting from 0. If two zones' gates are at 0.2 and 0.6, the
                // second zone wins, and gates at Volume 0 never win.
                for (var j = 0; j < zonesWithCue.Count; j++)
                {
                    var current = zonesWithCue[j];

                    if (!current.IsBleedingWithZeroThreshold)
                        continue;

                    var gate = current.StrongestBleedingGateToAuditorZeroThresholdZeroThreshold;

                    if (previousAudio < gate.Volume)
                    {
                        previousAudio = gate.Volume;
                        newAudioZone = current;
                    }
                }
            }

            _cueOwners[ambienceCue] = newAudioZone;

            if (newAudioZone == null)
            {
                AudioManager.FadeOutAudioCue(ambienceCue, 4);
            }
            else
            {
                LA_AudioSource instance = AudioManager.GetAudioSourceForAudioCue(ambienceCue);
                // A missing source ends the whole pass for this frame, so cues later in the list
                // wait for the next Update.
                if (instance == null)
                    return;

                instance.IsPausable = false;
                instance.Volume = newAudioZone.ambienceLoopVolume;
                instance.LowpassCutoff = newAudioZone.ambienceLoopLowpassCutoff;
                instance.HighpassCutoff = newAudioZone.ambienceLoopHighpassCutoff;
                instance.RemoteVCA = AudioBusManager.GetSFXBus();
                instance.UseRemoteVCAVolume = true;

                // The current zone is itself the bus. A bleeding owner is heard through its
                // loudest zero-threshold gate.
                if (newAudioZone.IsCurrent)
                    instance.AddToBus(newAudioZone);
                else if (newAudioZone.IsBleedingWithZeroThreshold)
                    instance.AddToBus(newAudioZone.StrongestBleedingGateToAuditorZeroThresholdZeroThreshold);

                if (!instance.IsPlaying)
                    instance.Play();
            }
        }
    }

    private void _RegisterAudioZone(AudioZone audioZone)
    {
        // Zones without an ambience loop are not tracked at all.
        if (!audioZone.ambienceLoop)
            return;

        // initialize cueZoneGraph
        if (!_cueZoneGraph.ContainsKey(audioZone.ambienceLoop))
        {
            _cueZoneGraph[audioZone.ambienceLoop] = new List<AudioZone>();
            _ambienceCues.Add(audioZone.ambienceLoop);
        }

        _cueZoneGraph[audioZone.ambienceLoop].Add(audioZone);
    }

    private void _DeregisterAudioZone(AudioZone audioZone)
    {
        if (audioZone.ambienceLoop == null)
            return;

        if (_cueZoneGraph.ContainsKey(audioZone.ambienceLoop))
        {
            _cueZoneGraph[audioZone.ambienceLoop].Remove(audioZone);

            // When the last zone using a cue leaves, the cue is dropped from both collections, so
            // the Update loop stops visiting it.
            if (_cueZoneGraph[audioZone.ambienceLoop].Count == 0)
            {
                _cueZoneGraph.Remove(audioZone.ambienceLoop);
                _ambienceCues.Remove(audioZone.ambienceLoop);
            }

            // The loop stops only if this zone owned it in the last pass; otherwise the owning
            // zone keeps it playing.
            if (GetCurrentOwnerOfAmbienceLoop(audioZone.ambienceLoop) == audioZone)
            {
                AudioManager.StopAudioCue(audioZone.ambienceLoop);
            }
        }
    }

    public AudioZone AuditorAudioZone
    {
        get
        {
            return AudioManager.ActiveAuditor == null ? null : AudioManager.ActiveAuditor.AudioZone;
        }
    }

    /// <summary>
    /// Applies the auditor zone's reverb preset to the master reverb and enables only the reverb
    /// zone object that zone names, disabling all others. With no auditor zone, nothing changes.
    /// </summary>
    private void _RefreshReverb()
    {
        var dest = AuditorAudioZone;

        if (dest != null)
        {
            AudioManager.MasterReverbZone.ApplyPreset(dest.reverbPreset);

            if (AudioZoneStoredHierarchy.Instance == null)
                return;

            var reverbZones = AudioZoneStoredHierarchy.Instance.ReverbZones;

            if (reverbZones == null)
                return;

            foreach (var rz in reverbZones)
            {
                rz.gameObject.SetActive(rz == dest.reverbZone);
            }
        }
    }

    public AudioZone GetCurrentOwnerOfAmbienceLoop(SECTR_AudioCue audioCue)
    {
        if (!_cueOwners.ContainsKey(audioCue))
            return null;

        return _cueOwners[audioCue];
    }

    /// <summary>
    /// Returns zones nearest first, by squared distance from the point to each collider's bounds. A
    /// zone reached through several colliders keeps its smallest distance: its own collider at 4
    /// and an activator at 1 give 1. An empty array means nothing was hit.
    /// </summary>
    public static AudioZone[] GetAudioZonesInRadius(Vector3 position, float radius = 10)
    {
        var hitColliders = Physics.OverlapSphere(position, radius, 1 << LayerMask.NameToLayer("Ignore Raycast"));

        if (hitColliders.Length == 0)
            return new AudioZone[0];

        var result = new Dictionary<AudioZone, float>();

        foreach (var col in hitColliders)
        {
            var az = col.GetComponent<AudioZone>();

            if (az != null)
            {
                var distSq = az.collider.bounds.SqrDistance(position);

                if (result.ContainsKey(az))
                    distSq = Mathf.Min(distSq, result[az]);

                result[az] = distSq;
            }
            else
            {
                var azActivator = col.GetComponent<AudioZoneActivator>();
                if (azActivator != null)
                {
                    var distSq = azActivator.collider.bounds.SqrDistance(position);

                    if (result.ContainsKey(azActivator.audioZone))
                        distSq = Mathf.Min(distSq, result[azActivator.audioZone]);

                    result[azActivator.audioZone] = distSq;
                }
            }
        }

        return result.Keys.OrderBy(az => result[az]).ToArray();
    }

    /// <summary>
    /// Returns the first match in OverlapSphere's order, not the nearest. On each collider, an
    /// AudioZone takes precedence over an activator.
    /// </summary>
    public static AudioZone GetFirstAudioZoneInRadius(Vector3 position, float radius = 10)
    {
        var hitColliders = Physics.OverlapSphere(position, radius, 1 << LayerMask.NameToLayer("Ignore Raycast"));

        foreach (var col in hitColliders)
        {
            var az = col.GetComponent<AudioZone>();

            if (az != null)
            {
                return az;
            }
            var azActivator = col.GetComponent<AudioZoneActivator>();
            if (azActivator != null)
            {
                return azActivator.audioZone;
            }
        }
        return null;
    }
}
