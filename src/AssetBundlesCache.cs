/*
 * Shares downloaded Unity asset bundles, keyed by their load path or URL, and reference-counts
 * them. A name goes from a pending WWW download, to a recorded outcome once polled, and then to a
 * stored bundle on success. Callers poll HasResolvedAssetBundle or GetAndRetainAssetBundle after
 * LoadAssetBundle. Each retain needs a matching release, and the last release unloads the bundle
 * and forgets the name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetBundlesCache : MonoBehaviour
{
	private static AssetBundlesCache _instance;
	/// <summary>
	/// Name to outcome of a finished download: true if a bundle was stored, false otherwise. A
	/// false entry stops LoadAssetBundle from retrying that name.
	/// </summary>
	private Dictionary<string, bool> _resolvedBundles = new Dictionary<string, bool>();
	private Dictionary<string, AssetBundle> _assetBundles = new Dictionary<string, AssetBundle>();
	private Dictionary<string, int> _referenceCounts = new Dictionary<string, int>();
	private Dictionary<string, WWW> _loadingAssetBundles = new Dictionary<string, WWW>();

	public static AssetBundlesCache Instance
	{
		get
		{
			if( _instance == null )
			{
				// Hosts the cache on the shared ConversationHandler object when it exists,
				// otherwise on a new object.
				var go = GameObject.Find( "ConversationHandler" );
				if( go == null )
				{
					go = new GameObject( "_AssetBundleCache" );
				}
				
				_instance = NGUITools.AddMissingComponent<AssetBundlesCache>( go );
			}
			
			return _instance;
		}
	}
	
	public static bool IsInstantiated
	{
		get { return _instance != null; }
	}
	
	public static void LoadAssetBundle( string name )
	{
		Instance._LoadAssetBundle( name );
	}
	
	public static bool HasResolvedAssetBundle( string name )
	{
		return Instance._HasResolvedAssetBundle( name );
	}
	
	public static AssetBundle GetAndRetainAssetBundle( string name )
	{
		return Instance._GetAndRetainAssetBundle( name );
	}
	
	public static void RetainAssetBundle( string name )
	{
		Instance._RetainAssetBundle( name );
	}
	
	public static void ReleaseAssetBundle( string name )
	{
		if( _instance != null )
		{
			_instance._ReleaseAssetBundle( name );
		}
	}
	
	// Event for when an asset bundle gets released.
	public event AssetBundleReleasedHandler AssetBundleReleasedEvent;
	public delegate void AssetBundleReleasedHandler( AssetBundle assetBundle );
	
	/**************************
	INTERNAL FUNCTIONS
	**************************/
	
	private void _LoadAssetBundle( string name )
	{
		if( _resolvedBundles.ContainsKey( name ) )
		{
			return;
		}
		
		if( _loadingAssetBundles.ContainsKey( name ) )
		{
			// its already loading, let it be
			return;
		}
		
		_loadingAssetBundles[name] = new WWW( name );
	}
	
	private bool _IsAssetBundleDoneLoading( string name )
	{
		if( _resolvedBundles.ContainsKey( name ) )
		{
			return true;
		}
		
		if( !_loadingAssetBundles.ContainsKey( name ) )
		{
			return false;
		}
		
		// A failed download counts as done, so resolving records it as a failure instead of
		// polling it forever.
		return _loadingAssetBundles[name].isDone || !string.IsNullOrEmpty( _loadingAssetBundles[name].error );
	}
	
	private bool _ResolveAssetBundle( string name )
	{
		bool resolvedResult = false;
		if( _loadingAssetBundles.ContainsKey( name ) &&
			string.IsNullOrEmpty( _loadingAssetBundles[name].error ) )
		{
			// This used to use .mainAsset, but for our localized LA_AudioClip assets,
			// mainAsset is null, but works with the root asset bundle object instead.
			_assetBundles[name] = _loadingAssetBundles[name].assetBundle;
			resolvedResult = true;
		}
		
		_loadingAssetBundles.Remove( name );
		_resolvedBundles[name] = resolvedResult;
		return resolvedResult;
	}
	
	private bool _HasResolvedAssetBundle( string name )
	{
		if( _resolvedBundles.ContainsKey( name ) )
		{
			return true;
		}
		
		if( _IsAssetBundleDoneLoading( name ) )
		{
			_ResolveAssetBundle( name );
		}
		
		// True once any outcome is recorded, including a failure; a null from
		// GetAndRetainAssetBundle is what shows a failure.
		return _resolvedBundles.ContainsKey( name );
	}
	
	private AssetBundle _GetAndRetainAssetBundle( string name )
	{
		if( !_assetBundles.ContainsKey( name ) )
		{
			if( !_IsAssetBundleDoneLoading( name ) )
			{
				return null;
			}
			
			// Returns null without touching the count when the download failed or the name was
			// never loaded.
			if( !_ResolveAssetBundle( name ) )
			{
				return null;
			}
		}
		
		_RetainAssetBundle( name );
		return _assetBundles[name];
	}

	private void _RetainAssetBundle( string name )
	{
		if( !_referenceCounts.ContainsKey( name ) )
		{
			_referenceCounts[name] = 0;
		}
		
		_referenceCounts[name]++;
	}

	private void _ReleaseAssetBundle( string name )
	{
		if( !_referenceCounts.ContainsKey( name ) )
		{
			return;
		}

		// Example: after two retains the count is 2; the first release leaves 1, and the second
		// reaches 0 and unloads.
		_referenceCounts[name]--;
		if( _referenceCounts[name] <= 0 )
		{
			// A name retained without a stored bundle keeps its count entry, and nothing is
			// unloaded.
			if( !_assetBundles.ContainsKey( name ) )
			{
				return;
			}

			// Dispatch event
			if( AssetBundleReleasedEvent != null )
			{
				// Listeners get the bundle while it is still loaded, before Unload(true) also
				// unloads the assets taken from it.
				AssetBundleReleasedEvent( _assetBundles[name] );
			}

			// Unload the AssetBundle
			_assetBundles[name].Unload( true );
			Destroy( _assetBundles[name] );
			Resources.UnloadAsset( _assetBundles[name] );

			// Remove tracking info
			_assetBundles.Remove( name );
			_referenceCounts.Remove( name );
			// Removing the resolved entry lets a later LoadAssetBundle start a fresh download.
			_resolvedBundles.Remove( name );
		}
	}
	
	private void OnDestroy()
	{
		// Tears down every stored and pending bundle regardless of reference counts, without
		// raising the release event.
		foreach( var assetBundle in _assetBundles.Values )
		{
			assetBundle.Unload( true );
			Destroy( assetBundle );
		}
		
		foreach( var wwwAssetBundle in _loadingAssetBundles.Values )
		{
			wwwAssetBundle.Dispose();
		}
		
		_assetBundles.Clear();
		_referenceCounts.Clear();
		_loadingAssetBundles.Clear();
		_resolvedBundles.Clear();
	}
}
