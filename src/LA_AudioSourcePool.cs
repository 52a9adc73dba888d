using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reuses LA_AudioSource objects per template name. Sources move from active to inactive once they
/// stop playing and are not scheduled; the check runs every 0.1 seconds from Update.
/// </summary>
public class LA_AudioSourcePool : MonoBehaviour
{
	private static LA_AudioSourcePool _instance;
	private LogicTimer _timer = new LogicTimer(0.1f);
	public delegate void AudioSourceReleasedFromPoolHandler(LA_AudioSource audioSource);

	private static LA_AudioSourcePool Instance
	{
		get
		{
			// Lives on the AudioManager's GameObject and is added there on first use; returns null
			// if no AudioManager exists.
			if ((_instance == null) && (AudioManager.Instance != null))
			{
				_instance = AudioManager.Instance.gameObject.GetComponent<LA_AudioSourcePool>();

				if (_instance == null)
				{
					_instance = AudioManager.Instance.gameObject.AddComponent<LA_AudioSourcePool>();
				}
			}

			return _instance;
		}
	}

	public static LA_AudioSource RequestNewAudioSource(string template = LA_AudioSourceTemplate.DEFAULT, AudioSourceReleasedFromPoolHandler releaseCallback = null)
	{
		var instance = Instance._RequestNewAudioSource(template, releaseCallback);
		return instance;
	}

	public static void SetReleaseCallback(LA_AudioSource audioSource, AudioSourceReleasedFromPoolHandler releaseCallback)
	{
		Instance._SetReleaseCallback(audioSource, releaseCallback);
	}

	public static void RegisterTemplate(string name, GameObject template)
	{
		Instance._RegisterTemplate(name, template);
	}

	public static void RemovePooledAudioSource(LA_AudioSource laas)
	{
		// Checks the field, not the property, so a destroyed source never creates a pool during
		// teardown.
		if (_instance != null)
		{
			Instance._RemovePooledAudioSource(laas);
		}
	}

	public static void ClearUnusedSources()
	{
		Instance._ClearUnusedSources();
	}

	#region private members

	// All the LAAS objects currently in use.
	private List<LA_AudioSource> _activeInstances;

	// Active instances that are no longer playing and are about to be returned to the pool
	private LinkedList<LA_AudioSource> _activeInstancesPending;

	// All the LAAS objects not in use, separated by their template names
	private Dictionary<string, LinkedList<LA_AudioSource>> _inactiveInstances;

	// All registered templates
	private Dictionary<string, GameObject> _templates;

	// Root of active instances for the pool
	private Transform _audioSourceTemplatesParent;

	// Root of disabled instances for the pool
	private Transform _pooledInstancesParent;

	// Incremented for each instantiated pool member. Used in naming instances.
	private int _noOfInstances = 0;

	private Dictionary<LA_AudioSource, AudioSourceReleasedFromPoolHandler> _releaseCallbacks;

	private List<LA_AudioSource> ActiveInstances
	{
		get
		{
			if (_activeInstances == null)
			{
				_activeInstances = new List<LA_AudioSource>();
			}

			return _activeInstances;
		}
	}

	private LinkedList<LA_AudioSource> ActiveInstancesPendingRemoval
	{
		get
		{
			if (_activeInstancesPending == null)
			{
				_activeInstancesPending = new LinkedList<LA_AudioSource>();
			}

			return _activeInstancesPending;
		}
	}

	private Dictionary<string, LinkedList<LA_AudioSource>> InactiveInstances
	{
		get
		{
			if (_inactiveInstances == null)
			{
				_inactiveInstances = new Dictionary<string, LinkedList<LA_AudioSource>>();
			}

			return _inactiveInstances;
		}
	}

	private LinkedList<LA_AudioSource> _GetInactiveInstancesForTemplate(string template)
	{
		if (!InactiveInstances.ContainsKey(template))
		{
			InactiveInstances[template] = new LinkedList<LA_AudioSource>();
		}

		return InactiveInstances[template];
	}

	private Dictionary<string, GameObject> Templates
	{
		get
		{
			if (_templates == null)
			{
				_templates = new Dictionary<string, GameObject>();
			}

			return _templates;
		}
	}

	private Transform AudioSourceTemplatesParent
	{
		get
		{
			if (_audioSourceTemplatesParent == null)
			{
				_audioSourceTemplatesParent = transform.FindChild("AudioSourceTemplates");

				if (_audioSourceTemplatesParent == null)
				{
					var go = new GameObject("AudioSourceTemplates");
					_audioSourceTemplatesParent = go.transform;
					_audioSourceTemplatesParent.parent = transform;
				}
			}

			return _audioSourceTemplatesParent;
		}
	}

	private Transform PooledInstancesParent
	{
		get
		{
			if (_pooledInstancesParent == null)
			{
				_pooledInstancesParent = transform.FindChild("LAAS Instance Pool");

				if (_pooledInstancesParent == null)
				{
					var go = new GameObject("LAAS Instance Pool");
					_pooledInstancesParent = go.transform;
					_pooledInstancesParent.parent = transform;
				}
			}

			return _pooledInstancesParent;
		}
	}

	private void Awake()
	{
		_releaseCallbacks = new Dictionary<LA_AudioSource, AudioSourceReleasedFromPoolHandler>();
	}

	private void Update()
	{
		if (!_timer.Check())
		{
			return;
		}

		_timer.Reset();
		ResolveInstances();
	}

	private void OnDestroy()
	{
		ActiveInstances.Clear();
		ActiveInstancesPendingRemoval.Clear();
		InactiveInstances.Clear();
	}

	private void ResolveInstances()
	{
		// Check to see if the audiosources are still in use.
		// If not, pull them out of the Active list.
		for (int i = 0; i < ActiveInstances.Count; i++)
		{
			LA_AudioSource laas = ActiveInstances[i];
			// Anything still playing or scheduled stays active; everything else is moved in the
			// second pass so the list is not changed while it is being indexed.
			if (laas.IsPlaying || laas.IsScheduled)
			{
				continue;
			}

			ActiveInstancesPendingRemoval.AddLast(laas);
		}

		for (var node = ActiveInstancesPendingRemoval.First; node != null; node = node.Next)
		{
			var laas = node.Value;
			// Entries that Unity has destroyed compare equal to null and are skipped.
			if (laas == null)
			{
				continue;
			}

			// Remove from active list
			ActiveInstances.Remove(laas);

			// Add to pool
			_GetInactiveInstancesForTemplate(laas.Template).AddLast(laas);

			// Resetting also fires and clears any release callback, so callers hear about release
			// only after the source is back in the inactive list.
			_ResetLAAS(laas);
		}

		if (ActiveInstancesPendingRemoval.Count > 0)
		{
			ActiveInstancesPendingRemoval.Clear();
		}
	}

	private void _RemovePooledAudioSource(LA_AudioSource laas)
	{
		ActiveInstances.Remove(laas);
		ActiveInstancesPendingRemoval.Remove(laas);
		_GetInactiveInstancesForTemplate(laas.Template).Remove(laas);
		_releaseCallbacks.Remove(laas);
	}

	private LA_AudioSource _RequestNewAudioSource(string template = LA_AudioSourceTemplate.DEFAULT, AudioSourceReleasedFromPoolHandler releaseCallback = null)
	{
		// kick the cleaning in case in case the agents sends LAAS in the same time as HM so it wont have time to clean the dead sources
		if (GameInfo.IsPaused)
		{
			ResolveInstances();
		}

		LA_AudioSource laas = null;
		// Do we already have an unused / inactive AudioSource instance?
		if (_GetInactiveInstancesForTemplate(template).Count > 0)
		{
			laas = _GetInactiveInstancesForTemplate(template).First.Value;
			_GetInactiveInstancesForTemplate(template).RemoveFirst();
		}
		else // No? Need to create a new instance.
		{
			// The counter only names new objects and never goes down, so names stay unique even
			// after instances are destroyed.
			_noOfInstances++;

			GameObject gameObject;
			if (Templates.ContainsKey(template))
			{
				gameObject = Instantiate(Templates[template]) as GameObject;
				gameObject.name = "LAAS_" + template + "_" + _noOfInstances;
			}
			else
			{
				// An unregistered template name still gives a bare GameObject, and it is pooled
				// under that name.
				gameObject = new GameObject("LAAS_" + template + "_" + _noOfInstances);
			}

			laas = gameObject.AddMissingComponent<LA_AudioSource>();
			laas.Template = template;

			_ResetLAAS(laas);
		}

		ActiveInstances.Add(laas);

		if (releaseCallback != null)
		{
			// A callback given here replaces any earlier one for the same source.
			_releaseCallbacks[laas] = releaseCallback;
		}

		return laas;
	}

	private void _SetReleaseCallback(LA_AudioSource audioSource, AudioSourceReleasedFromPoolHandler releaseCallback)
	{
		// Callbacks are kept only for pooled sources; others would never be released through the
		// pool.
		if (!audioSource.IsPooledInstance)
		{
			return;
		}
		_releaseCallbacks[audioSource] = releaseCallback;
	}

	private void _RegisterTemplate(string name, GameObject template)
	{
		// The first template registered under a name wins; later ones are ignored and left where
		// they are.
		if (!Templates.ContainsKey(name))
		{
			Templates[name] = template;
			template.transform.parent = AudioSourceTemplatesParent;
		}
	}

	private void _ResetLAAS(LA_AudioSource laas)
	{
		laas.Reset();
		laas.IsPooledInstance = true;
		laas.transform.parent = PooledInstancesParent;

		// If anyone was interested in this pooled object being released for reuse, notify them now
		if (_releaseCallbacks.ContainsKey(laas))
		{
			_releaseCallbacks[laas](laas);
			_releaseCallbacks.Remove(laas);
		}
	}

	private void _ClearUnusedSources()
	{
		Debug.Log("Clear pool!");
		// The lists are copied first because Destroy leads to OnDestroy, which removes each source
		// from these same lists.
		var inactiveInstances = InactiveInstances.Values.SelectMany(l => l.ToArray()).ToArray();

		foreach (var inactiveInstance in inactiveInstances)
		{
			Destroy(inactiveInstance.gameObject);
		}
	}
	#endregion
}
