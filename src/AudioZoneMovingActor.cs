/*
 * Lets a moving object track its zone from trigger contacts instead of a fixed assignment. Each
 * zone is counted by instance id, because one zone may be reached through its own collider and
 * several activators. A zone moves to the front of an ordered list when its count rises from 0 and
 * leaves the list when the count drops back to 0. The front of the list, the most recently entered
 * zone still occupied, becomes AudioZone unless a subclass sets OverrideAudioZone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioZoneMovingActor : AudioZoneActor
{
    private AudioZone _resolvedAudioZone;

    private bool _overrideAudioZone;

    private Dictionary<int, int> _activations = new Dictionary<int, int>();
    private LinkedList<AudioZone> _activationList = new LinkedList<AudioZone>();

    /// <summary>
    /// While this is true, trigger changes still update _resolvedAudioZone but not AudioZone.
    /// Clearing it applies the latest resolved zone at once.
    /// </summary>
    protected bool OverrideAudioZone
    {
        get { return _overrideAudioZone; }
        set
        {
            if (_overrideAudioZone == value)
                return;
            _overrideAudioZone = value;
            if (!_overrideAudioZone)
            {
                AudioZone = _resolvedAudioZone;
            }
        }
    }

    /// <summary>
    /// Entering A then B gives the list [B, A] with B current. Leaving B then makes A current
    /// again.
    /// </summary>
    public void EnteredZone(AudioZone audioZone)
    {
        if (!_activations.ContainsKey(audioZone.GetInstanceID()))
            _activations[audioZone.GetInstanceID()] = 0;

        if (_activations[audioZone.GetInstanceID()] == 0)
        {
            _activationList.AddFirst(audioZone);
            _activations[audioZone.GetInstanceID()]++;
            _RefreshCurrent();
        }
        else
        {
            _activations[audioZone.GetInstanceID()]++;
        }
    }

    public void ExitedZone(AudioZone audioZone)
    {
        // An exit without a matching enter records 0 rather than going negative, and still
        // triggers a refresh.
        if (!_activations.ContainsKey(audioZone.GetInstanceID()))
            _activations[audioZone.GetInstanceID()] = 0;
        else
        {
            _activations[audioZone.GetInstanceID()]--;
            if (_activations[audioZone.GetInstanceID()] < 0)
                _activations[audioZone.GetInstanceID()] = 0;
        }

        if (_activations[audioZone.GetInstanceID()] == 0)
        {
            _activationList.Remove(audioZone);
            _RefreshCurrent();
        }
    }

    private void _RefreshCurrent()
    {
        AudioZone newAudioZone = null;
        if (_activationList.Count > 0)
        {
            newAudioZone = _activationList.First.Value;
        }

        if (_resolvedAudioZone != newAudioZone)
        {
            _resolvedAudioZone = newAudioZone;
            if (!_overrideAudioZone)
            {
                AudioZone = _resolvedAudioZone;
            }
        }
    }

    /// <summary>
    /// Colliders the object is currently inside, so a repeated enter from the same collider is
    /// ignored until it exits.
    /// </summary>
    private readonly HashSet<int> _objects = new HashSet<int>();

    protected void OnTriggerEnter(Collider collider)
    {
        int id = collider.GetInstanceID();
        if (_objects.Contains(id)) return;
        _objects.Add(id);

        var zone = GetZoneFromCollider(collider);
        if (zone != null)
        {
            EnteredZone(zone);
        }
    }
    
    protected void OnTriggerExit(Collider collider)
    {
        int id = collider.GetInstanceID();
        _objects.Remove(id);

        var zone = GetZoneFromCollider(collider);
        if (zone != null)
        {
            ExitedZone(zone);
        }
    }

    private AudioZone GetZoneFromCollider(Collider collider)
    {
        var audioZone = collider.GetComponent<AudioZone>();
        if (audioZone == null)
        {
            var activator = collider.GetComponent<AudioZoneActivator>();
            if (activator != null)
            {
                audioZone = activator.audioZone;
            }
        }
        return audioZone;
    }
}
