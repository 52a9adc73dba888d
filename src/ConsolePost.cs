/*
 * Prints console output for a clicked network node. A "Scan IP" action prints the node's IP
 * address at once. A "Connect" action plays a timed 0–100% analysis counter and then prints the
 * node's password strength. PopupClicked sets the shared NetworkViewLogic.isLocked flag, and each
 * path clears it once its text is posted. scanTime must be set before the coroutine starts,
 * because each of its steps waits a hundredth of it.
 */
using System.Collections;
using UnityEngine;

public class ConsolePost : MonoBehaviour {

    public ConsoleWindow consoleWindow;
    NetworkViewLogic networkLogic;
    public float scanTime;

	void Awake () {
        consoleWindow = GameObject.FindGameObjectWithTag("Console").GetComponent<ConsoleWindow>();
        networkLogic = GameObject.FindGameObjectWithTag("ContextMenu").GetComponent<NetworkViewLogic>();
	}

    public void PopupClicked(string actionToExecute)
    {
        networkLogic.isLocked = true;    
        if (actionToExecute == "Connect")
        {
            // This is set before CryptanalyisPost starts the coroutine, which reads scanTime on
            // every step.
            scanTime = CalculateScanningNodeTime(true, 3);
            CryptanalyisPost();
        }
        else if (actionToExecute == "Scan IP")
        {
            IPAdressPost();
        }
    }

    void CryptanalyisPost()
    {
        string nodeTag = string.Empty;
        if (this.GetComponent<NetworkViewIconInfo>().tag != null)
        {
            nodeTag = this.GetComponent<NetworkViewIconInfo>().tag;
        }

        string textToPost = string.Empty;
        // A non-empty tag wins; otherwise the posted label ends up as the GameObject's name.
        if (nodeTag != string.Empty)
        {
            textToPost = nodeTag;
        }
        else if (this.GetComponent<NetworkViewIconInfo>().userName != string.Empty)
        {
            textToPost = this.GetComponent<NetworkViewIconInfo>().userName;
            textToPost = this.gameObject.name;
        }
        else
        {
            textToPost = this.gameObject.name;
        }
        string bits = this.GetComponent<NetworkViewIconInfo>().passwordStrength.ToString();
        string analyseText = textToPost + " analysis complete. Password strength: " + bits + "bits";
        // The coroutine is started by name, so this string must match the method name exactly; the
        // coroutine, not this method, releases the lock.
        StartCoroutine("NetworkAdressAnalysis", analyseText);	
    }

    void IPAdressPost()
    {
        string nodeTag = string.Empty;
        if (this.GetComponent<NetworkViewIPAddress>().ipAddress != null)
        {
            nodeTag = this.GetComponent<NetworkViewIPAddress>().ipAddress;
        }
        string analyseText = nodeTag + " ip address of the node " + this.gameObject.name;
        Debug.LogError(analyseText); 
        consoleWindow.PostNewLineText(analyseText, ConsoleColors.ConsoleColor.HackingToolMessage);
        networkLogic.isLocked = false;        
    }

    IEnumerator NetworkAdressAnalysis(string textToPost)
    {
        int sleepTime = 0;
        consoleWindow.PostText("Analysing network address    ", ConsoleColors.ConsoleColor.HackingToolMessage);
        // The loop runs 100 steps of scanTime/100 seconds each, so the whole count takes about
        // scanTime; with scanTime 5, each step waits 0.05 s. The "00" format pads single digits,
        // so 7 shows as "07".
        while (sleepTime < 100)
        {
            consoleWindow.PostCounterText(sleepTime.ToString("00") + "%", ConsoleColors.ConsoleColor.HackingToolMessage);
            sleepTime++;
            yield return new WaitForSeconds(scanTime / 100);
            MiscUtils.RegisterWhileLoop(this);
        }
        consoleWindow.ClearText(1);
        consoleWindow.PostText("Analysing network address " + 100 + "%", ConsoleColors.ConsoleColor.HackingToolMessage);
        consoleWindow.PostNewLineText(textToPost, ConsoleColors.ConsoleColor.HackingToolMessage);
        networkLogic.isLocked = false;
        yield return null;
    }

    public float CalculateScanningNodeTime(bool firewallControl, int adjNodeCount)
    {
        float firewallTime = 0.0f;
        if (firewallControl)
            firewallTime = 3.0f;
        float delay = 10.0f - (adjNodeCount * 2.0f) - firewallTime;
        delay = Mathf.Clamp(delay, 1.0f, 10.0f);
        // The return comes from the integer overload of Random.Range, so it is a whole number of
        // seconds from 2 to 8, whatever the arguments.
        delay = UnityEngine.Random.Range(2, 9);
        return delay;
    }
}
