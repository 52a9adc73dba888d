using UnityEngine;

/// <summary>
/// This script is used to call the AssetBundleLoad script. 
/// Whenever the player enters the trigger, all the bundles included in the array are loaded, when the player leaves the trigger, the bundles are unloaded
/// WARNING : PREFABS SHOULD HAVE THEIR SIDE FACTOR TO CENTERED VALUE SO THAT THEY'RE CENTERED ON THE WORLD POSITION 0,0,0
/// Made for Into War 2.
/// </summary>
public class CheckTrigger : MonoBehaviour
{
	/// <summary>
	/// Every name must match an entry in AssetBundleLoad.bundleName, otherwise an error is logged
	/// and that name is skipped.
	/// </summary>
	public string[] bundleToLoad;   //the name(s) of the bundle(s) used into the level

	void OnTriggerEnter(Collider other)
	{
		// Only the collider tagged Player triggers loading. Other colliders entering the zone do
		// nothing.
		if (other.tag == "Player") {
			for(int i = 0; i < bundleToLoad.Length; i++)
			{
				// This needs an AssetBundleLoad to have run Awake in the scene, otherwise instance
				// is null.
				AssetBundleLoad.instance.LoadBundle(bundleToLoad[i]); 
				Debug.LogError(bundleToLoad[i] + " set to be loaded ");
			}
		}

	}
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") {
			// The same list is unloaded on exit, so leaving the zone removes everything that was
			// loaded on entering it.
			for(int i = 0; i < bundleToLoad.Length; i++) //need to unload the bundle (int the number array that is put into the trigger zone) to save performance later
			{
				AssetBundleLoad.instance.UnloadBundle(bundleToLoad[i]);
				Debug.LogError(bundleToLoad[i] + " set to be unloaded and deleted ");
			}
		}

	}
}
