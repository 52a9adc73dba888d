using UnityEngine;

/// <summary>
/// One T per scene, found on first use, so a subclass's own Awake may already compare itself with
/// Instance. A scene without a T gets one on a new GameObject.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if (_instance == null)
				{
					// Added while inactive, so its Awake runs on SetActive with Instance already set.
					GameObject singletonObject = new GameObject(typeof(T).Name);
					singletonObject.SetActive(false);
					_instance = singletonObject.AddComponent<T>();
					singletonObject.SetActive(true);
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// True while an instance is known; unlike Instance it never creates one.
	/// </summary>
	public static bool IsInstantiated
	{
		get { return _instance != null; }
	}
}
