using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty component with no network icon behaviour.
/// </summary>
public class NetworkViewIconInfoAdmin : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
