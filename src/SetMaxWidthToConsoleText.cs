/*
 * Holds a pixel width for a console label, 1850 until StrechConsoleMaxWidth runs; that method
 * picks a width from screen-width tiers, some split by height, and writes it to textLabel.
 */
using UnityEngine;

public class SetMaxWidthToConsoleText : MonoBehaviour {

    public UILabel textLabel;
    public int maxWidth =1850;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void StrechConsoleMaxWidth()
    {
        Debug.LogError("Strech the conlsole max width");
        if (Screen.width > 1920)
        {
            maxWidth = 2500;
        }
        else if (Screen.width > 1600)
        {
            maxWidth = 2070;
        }
        else if (Screen.width > 1344)
        {
            // For example, 1440x900 is over 1344 wide but not over 900 high, so it gets 1850;
            // widths of 1024 and under all get 900.
            if (Screen.height > 900)
                maxWidth = 1780;
            else
                maxWidth = 1850;
        }
        else if (Screen.width > 1280)
        {
            maxWidth = 1500;
        }
        else if (Screen.width > 1024)
        {
            maxWidth = 1440;
        }
        else if (Screen.width > 800)
        {
            maxWidth = 900;
        }
        else if (Screen.width <= 800)
        {
            maxWidth = 900;
        }

        textLabel.width = maxWidth;
    }
}
