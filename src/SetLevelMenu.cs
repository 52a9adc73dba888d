/*
 * Holds a level choice for a menu button; clicking does nothing.
 */
using UnityEngine;

public class SetLevelMenu : MonoBehaviour {
    public ChooseLevelHelper.CoopLevel level;
	void OnClick ()
    {        
	
	}
}
