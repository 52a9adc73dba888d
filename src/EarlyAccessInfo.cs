/*
 * Shows an info screen with the lobby HUD hidden, then swaps back to the lobby HUD when clicked.
 */
using UnityEngine;

public class EarlyAccessInfo : MonoBehaviour {

    public GameObject menu_LobbyHUD;

    void Awake()
    {
		NGUITools.SetActive(menu_LobbyHUD, false);
		
		// Fills the loading bar only when a loading screen is present.
		if(GameObject.FindGameObjectWithTag("LoadingScreen") != null)
			LoadingScreenManager.LoadingBarValue(1f);
    }

	// Use this for initialization
	void Start ()
    {
	    // Removes a leftover level transition carrier and frees a locked cursor.
	    if(GameObject.FindGameObjectWithTag("LevelTransitionInfoCarrier") != null)
			Destroy(GameObject.FindGameObjectWithTag("LevelTransitionInfoCarrier"));
		
		if(Screen.lockCursor)
			Screen.lockCursor = false;
	}

    public void OnClick()
    {
        NGUITools.SetActive(gameObject, false);
        NGUITools.SetActive(menu_LobbyHUD, true);
    }
}
