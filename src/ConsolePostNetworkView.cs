/*
 * Each time the component is enabled, plays a red "Analysing network address" counter from 0 to
 * 100 in the console, then prints the node's password strength in blue. Awake finds the console
 * before OnEnable runs, so the window is ready when the coroutine posts.
 */
using System.Collections;
using UnityEngine;

public class ConsolePostNetworkView : MonoBehaviour {

    public ConsoleWindow consoleWindow;
	
	void Awake () {        
        consoleWindow = GameObject.FindGameObjectWithTag("Console").GetComponent<ConsoleWindow>();
	}

    void OnEnable() {
           PopupClicked();
    }

    public void PopupClicked()
    {     
		Debug.LogError("On click post text");

        string nodeTag =string.Empty;
        string analyseText = string.Empty;
        string textToPost = string.Empty;

        textToPost = " analysis complete " + this.GetComponent<NetworkViewIconInfo>().passwordStrength.ToString() +" bits";
        Debug.LogError("The text to post is: " + textToPost);

        StartCoroutine("NetworkAdressAnalysis", textToPost);		
    }

    IEnumerator NetworkAdressAnalysis(string textToPost)
    {
        int sleepTime = 0;
        // With firewall true and 3 adjacent nodes, the delay is 10 - 6 - 3 = 1 second, or 0.01 s a
        // step; a wait shorter than a frame still takes a frame, so the count lasts at least 100
        // frames.
        float scanNodeTime = CalculateScanningNodeTime(true, 3);
        consoleWindow.PostNewLineText(string.Empty, ConsoleColors.ConsoleColor.Red);
        while (sleepTime < 100)
        {
            consoleWindow.PostCounterText("Analysing network address " + sleepTime.ToString("00"), ConsoleColors.ConsoleColor.Red);
            sleepTime++;
            yield return new WaitForSeconds(scanNodeTime / 100);
            MiscUtils.RegisterWhileLoop(this);
        }
        consoleWindow.PostText("Analysing network address " + 100 + "\n", ConsoleColors.ConsoleColor.Red);
        consoleWindow.PostNewLineText(textToPost, ConsoleColors.ConsoleColor.Blue);

        yield return null;
    }

    public float CalculateScanningNodeTime(bool firewallControl, int adjNodeCount)
    {
        float firewallTime = 0.0f;
        if (firewallControl)
            firewallTime = 3.0f;
        float delay = 10.0f - (adjNodeCount * 2.0f) - firewallTime;
        // The clamp keeps the delay between 1 and 10 seconds; for example, 5 adjacent nodes give
        // 10 - 10 - 3 = -3, which is raised to 1.
        delay = Mathf.Clamp(delay, 1.0f, 10.0f);
        Debug.LogError("The scanning node time is: "+delay);
        return delay;
    }
}
