/*
 * Every frame, sets the height (w) of the UIPanel's clip region from fixed tiers of screen width,
 * with some tiers split by screen height, and keeps x, y and z as they are. Every width falls into
 * one branch, so the value read in Start is replaced on the first Update.
 */
using UnityEngine;

public class ConsoleSetPanelClipping : MonoBehaviour {
    
    float sizeY;

    void Start()
    {        
        sizeY = GetComponent<UIPanel>().baseClipRegion.w;        
    }


    // Update is called once per frame
    void Update()
    {
        if (Screen.width > 1920)
        {
            sizeY = 1700;
        }
        else if (Screen.width > 1680)
        {
            if (Screen.height > 1080)
                sizeY = 1550;
            else
                sizeY = 1450;
        }
        else if (Screen.width > 1600)
        {
            sizeY = 1400;
        }
        else if (Screen.width > 1344)
        {
            // For example, 1366x768 is over 1344 wide but not over 900 high, which gives 1250.
            if (Screen.height > 900)
                sizeY = 1550;
            else
                sizeY = 1250;
        }
        else if (Screen.width > 1280)
        {
            sizeY = 1100;
        }
        else if (Screen.width > 1024)
        {

            if (Screen.height > 720)
                sizeY = 1360;
            else
                sizeY = 1080;
        }
        else if (Screen.width > 800)
        {
            sizeY = 1150;
        }
        else if (Screen.width <= 800)
        {
            sizeY = 980;
        }
        GetComponent<UIPanel>().baseClipRegion = new Vector4(GetComponent<UIPanel>().baseClipRegion.x, GetComponent<UIPanel>().baseClipRegion.y, GetComponent<UIPanel>().baseClipRegion.z, (float)sizeY);
        Debug.LogError("Clip region to baseClipRegion");
    }
}
