/*
 * Every frame, sets the horizontal relative size of the UIStretch from screen-width tiers, some
 * split by height. Every width lands in a branch, so the value read in Start is always replaced.
 */
using UnityEngine;

public class StretchRelativeSize : MonoBehaviour {

    float relX;

	void Start () {
        relX = GetComponent<UIStretch>().relativeSize.x;
	}
	
	// Update is called once per frame
	void Update () {

        if (Screen.width > 1920)
        {
            relX = 0.978f;
        }
        else if (Screen.width > 1680)
        {
            relX = 0.972f;
        }
        else if (Screen.width > 1600)
        {
            relX = 0.964f;
        }
        else if (Screen.width > 1344)
        {
            if (Screen.height > 900)
                relX = 0.960f;
            else
                relX = 0.966f;
        }
        else if (Screen.width > 1280)
        {
            relX = 0.960f;
        }
        else if (Screen.width > 1024)
        {

            // For example, 1280x720 is not over 1280 wide, is over 1024, and is not over 720 high,
            // so it gets 0.960.
            if (Screen.height > 720)
                relX = 0.953f;
            else
                relX = 0.960f;
        }
        else if (Screen.width > 800)
        {
            relX = 0.940f;
        }
        else if (Screen.width <= 800)
        {
            relX = 0.913f;
        }
        GetComponent<UIStretch>().relativeSize.x = relX;

	}
}
