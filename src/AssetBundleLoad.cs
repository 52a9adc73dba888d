using UnityEngine;
using System.Collections;

/// <summary>
/// This script is used to load assets from a bundle already downloaded. 
/// Made for Intos War 2.
/// </summary>
public class AssetBundleLoad : MonoBehaviour
{
	//make this script static, mean that another script can easily access its function
	public static AssetBundleLoad instance;

	/// <summary>
	/// This must end with a slash, because it is joined directly to the bundle name when the URL is
	/// built.
	/// </summary>
	public string levelName = "Mission01_Slotsholmen/"; 		//the name of the folder corresponding to each level name
	public string[] bundleName;				//the name of the bundle associated for the level
	public string[] mainAssetName;   		//the name of the asset that is sitting into the bundle
	public GameObject[] instantiatedObj;	//the asset once the bundle is loaded
	public WWW[] bundleDownload;			//the bundle loaded

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		BundleArrayInitialization ();
	}

	//make the same size for each arrays and make the main asset name the same as the bundle name
	void BundleArrayInitialization ()
	{
		// All four arrays are indexed by the position in bundleName. Any entries set for
		// mainAssetName in the inspector are overwritten here.
		bundleDownload = new WWW[bundleName.Length];
		instantiatedObj = new GameObject[bundleName.Length];
		mainAssetName = new string[bundleName.Length];
		for (int i = 0; i < bundleName.Length; i++) {
			mainAssetName [i] = bundleName [i];
		}
	}

	/// <summary>
	/// Loads the bundle, need to have the bundle name as argument
	/// </summary>
	public void LoadBundle (string name)
	{
		int bundleNumber = GetBundleNumber (name);
		if (bundleNumber == -1)
		{
			Debug.LogError ("Asset bundle with this name could not be found");
			return;
		}
		// The coroutine runs on this component and stops if this object is disabled or destroyed.
		StartCoroutine (LoadBundle (bundleNumber));
	}

	/// <summary>
	/// Gets the bundle number into the bundle array.
	/// </summary>
	/// <returns>The bundle number.</returns>
	/// <param name="name">Name.</param>
	private int GetBundleNumber (string name)
	{
		int number = -1;
		for (int i=0; i<bundleName.Length; i++) {
			if (bundleName [i] == name) {
				number = i;
				// Returns the first match, so a duplicate bundle name after it is never reached.
				return number;
			}
				
		}
		return number;
	}

	/// <summary>
	/// Loads the bundle according to the completed URL and the bundle number of the name requested
	/// </summary>
	/// <returns>The bundle.</returns>
	/// <param name="number">Number.</param>
	public IEnumerator LoadBundle (int number)
	{
		string url = "file:///" + Application.dataPath + "/Bundles/AssetBundles/" + levelName + bundleName [number] + ".unity3d";
		// Loading the same bundle again replaces the stored WWW, and only the newest instance is
		// tracked.
		bundleDownload [number] = (new WWW (url));

		while (!bundleDownload [number].isDone) {
			yield return string.Empty;
			MiscUtils.RegisterWhileLoop (this);
		}

		if (bundleDownload [number].error != null) {
			Debug.LogError (string.Format ("Error while downloading {0}: {1}", url, bundleDownload [number].error));
		} else if (bundleDownload [number].assetBundle != null) {
			AssetBundleRequest request = bundleDownload [number].assetBundle.LoadAsync (mainAssetName [number], typeof(GameObject));
			while (!request.isDone) {
				yield return string.Empty;
				MiscUtils.RegisterWhileLoop (this);
			}

			instantiatedObj [number] = Instantiate (request.asset) as GameObject;  //once finished, instantiate the bundle into the scene
			// The instance is parented to this object, so it shares this object's transform.
			instantiatedObj[number].transform.parent = this.gameObject.transform; //set the gameobject into a parent (in bundle should be centered at 0)
		}
	}

	/// <summary>
	/// Unloads the bundle and destroys the gameobject tied to this asset
	/// </summary>
	public void UnloadBundle (string name)
	{
		int bundleNumber = GetBundleNumber (name);
		if (bundleNumber == -1) {
			Debug.LogError ("Asset bundle with this name could not be found");
			return;
		}
		
			
		// This is non-null from the moment loading starts, so the download must also have
		// finished without error before unloading.
		if (bundleDownload [bundleNumber] != null && bundleDownload [bundleNumber].isDone && bundleDownload [bundleNumber].error == null && bundleDownload [bundleNumber].assetBundle != null) {
			// Passing true also unloads objects that were loaded from the bundle.
			bundleDownload [bundleNumber].assetBundle.Unload(true);
			Destroy (instantiatedObj [bundleNumber]);
		}
	}
	

}
