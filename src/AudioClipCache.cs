/*
 * Loads audio clips asynchronously by name, first from a given asset bundle that contains the
 * derived path and otherwise from Resources, and keeps loaded clips with reference counts. Callers
 * start a load with LoadAudioClip and poll HasAudioClip or HasResolvedAudioClip until it finishes.
 * They then take clips with GetAndRetain and give them back with Release; when a count reaches
 * zero the clip is unloaded. Pending bundle requests are dropped when AssetBundlesCache reports
 * that their bundle was released.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioClipCache : MonoBehaviour
{
	private static AudioClipCache _instance;

	private Dictionary<string, AudioClip> _audioClips = new Dictionary<string,AudioClip>();
	private Dictionary<string, int> _retainCounts = new Dictionary<string,int>();
	private Dictionary<string, AsyncOperation> _requests = new Dictionary<string,AsyncOperation>();
	/// <summary>
	/// Example: true after a request yields a clip, false when it yields nothing; a false entry
	/// blocks further LoadAudioClip calls for that name.
	/// </summary>
	private Dictionary<string, bool> _resolved = new Dictionary<string, bool>();
	/// <summary>
	/// Lets AssetBundleReleased find and drop the pending requests that came from a released
	/// bundle.
	/// </summary>
	private Dictionary<AssetBundle, List<string>> _assetBundleRequests = new Dictionary<AssetBundle, List<string>>();

	public static AudioClipCache Instance
	{
		get
		{
			if (_instance == null)
			{
				// The cache is hosted on the ConversationHandler object when one exists, and
				// otherwise on a new _AudioClipCache object.
				var developmentCamera = GameObject.Find("ConversationHandler");

				if (developmentCamera == null)
					developmentCamera = new GameObject("_AudioClipCache");

				_instance = NGUITools.AddMissingComponent<AudioClipCache>(developmentCamera);
			}
			
			return _instance;
		}
	}

	public static bool IsInstantiated
	{
		get 
		{
			return _instance != null;
		}
	}

	private void Start()
	{
		AssetBundlesCache.Instance.AssetBundleReleasedEvent += AssetBundleReleased;
	}

	private void OnDestroy()
	{
		if(AssetBundlesCache.IsInstantiated)
			AssetBundlesCache.Instance.AssetBundleReleasedEvent -= AssetBundleReleased;

		foreach(var clip in _audioClips.Values)
		{
			Resources.UnloadAsset(clip);
		}

		_audioClips.Clear();
		_retainCounts.Clear();
		_requests.Clear();
	}

	private void AssetBundleReleased(AssetBundle assetBundle)
	{
		// Only pending requests are dropped here; clips that already finished loading stay in
		// _audioClips.
		if(_assetBundleRequests.ContainsKey(assetBundle))
		{
			foreach(var request in _assetBundleRequests[assetBundle])
				_requests.Remove(request);
			_assetBundleRequests.Remove(assetBundle);
		}
	}

	public void LoadAudioClip(string name, AssetBundle assetBundle = null)
	{
		// A load is skipped when a request is pending, the clip is already loaded, or an earlier
		// request for the name came back empty.
		if(_requests.ContainsKey(name))
			return;

		if(_audioClips.ContainsKey(name))
			return;

		if(_resolved.ContainsKey(name) && !_resolved[name])
			return;

		if(assetBundle != null)
		{
			var path = GetAssetBundlePathForAudioFile(name);
			
			// A bundle without the derived path falls through to the Resources load below, which
			// uses the full name.
			if(assetBundle.Contains(path))
			{
				_requests[name] = assetBundle.LoadAsync(path, typeof(AudioClip));

				if(!_assetBundleRequests.ContainsKey(assetBundle))
	 				_assetBundleRequests[assetBundle] = new List<string>();

				_assetBundleRequests[assetBundle].Add(name);
				
				return;
			}
		}
		
		var resourcesPath = GetResourcesPathForAudioFile(name);
		_requests[name] = Resources.LoadAsync<AudioClip>(resourcesPath);
	}

	public bool HasAudioClip(string name)
	{
		if(_requests.ContainsKey(name))
		{
			var request = _requests[name];
			
			// Finished requests are only moved into _audioClips when this method runs, so callers
			// have to poll it.
			if(request.isDone || request.progress >= 1)
			{
				AudioClip clip = null;
				
				if(request is AssetBundleRequest)
				{
					var ab = request as AssetBundleRequest;
					clip = ab.asset as AudioClip;
				}
				if(request is ResourceRequest)
				{
					var resource = request as ResourceRequest;
					clip = resource.asset as AudioClip;
				}

				// Marked as failed first and switched to true only if the asset really is an
				// AudioClip.
				_resolved[name] = false;

				if(clip != null)
				{
					_audioClips[name] = clip;
					_resolved[name] = true;
				}

				_requests.Remove(name);
			}
		}

		return _audioClips.ContainsKey(name);
	}

	public bool HasResolvedAudioClip(string name)
	{
		HasAudioClip(name);
		// True for both success and failure, so a true result only means the request has finished;
		// HasAudioClip tells which.
		return _resolved.ContainsKey(name);
	}

	public AudioClip GetAndRetain(string name)
	{
		if(!_audioClips.ContainsKey(name))
			return null;

		// Each GetAndRetain has to be balanced by a Release, or the clip stays loaded.
		Retain(name);

		return _audioClips[name];
	}

	public void Retain(string name)
	{
		int count = 0;
		
		if(_retainCounts.ContainsKey(name))
			count = _retainCounts[name];
		++count;
		
		_retainCounts[name] = count;
	}

	public void Release(string name)
	{
		if(_retainCounts.ContainsKey(name))
		{
			int count = _retainCounts[name];
			--count;
			
			// The count is clamped at zero; Release on a name that was never retained does
			// nothing.
			if(count <= 0)
			{
				if(_audioClips.ContainsKey(name))
				{
					Resources.UnloadAsset(_audioClips[name]);
					_audioClips.Remove(name);
				}
				_resolved.Remove(name);

				count = 0;
			}
			
			_retainCounts[name] = count;
		}
	}

	private string GetResourcesPathForAudioFile(string name)
	{
		return name;
	}
	
	private string GetAssetBundlePathForAudioFile(string name)
	{
		// Example: "Sounds\door.wav" gives start 7 and length 11 - 7 = 4, so the result is "door";
		// a name without a dot gives a negative length and is returned unchanged.
		var start = name.LastIndexOf('\\') + 1;
		
		var length = name.LastIndexOf('.') - start;
		if(length < 0 || name.Length <= start + length)
		{
			return name;
		}
		
		var name2 = name.Substring(start, length);
		return name2;
	}
}
