/*
 * Disables this object's AiTagVisualizer in single player and for the coop agent.
 */
using UnityEngine;

public class DisableAgentTagManager : MonoBehaviour {
	
	void Start () {
        
		if (GameInfo.IsSingle() || (GameInfo.gameMode == GameMode.MultiCoop && GameInfo.gameRole == GameRole.Agent))
		{
			GetComponent<AiTagVisualizer>().enabled = false;
		}
	}
}
