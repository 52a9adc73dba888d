/*
 * Registers a tool window with the hacker's controller and makes it the active window when clicked
 * or pressed. Start adds this object to the controller's tool list and initializes the active
 * window from it. OnClick and OnPress then mark mainPanel as active, or this object when mainPanel
 * is unset, enable the hacker tools and switch to currentView. isActivated changes only through
 * ActivateWindow and DeactivateWindow.
 */
using UnityEngine;

public class HackersToolWindow : MonoBehaviour {
    
    [HideInInspector]
    public bool isActivated;
    
    public GameObject mainPanel;

    public MC_View currentView;
	// Use this for initialization
	void Start () {
        // A Hacker-tagged object with a HackerController must exist when Start runs, or this
        // lookup throws.
        HackerController hacker = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();
        hacker.UpdateHackingToolList(this.gameObject);
        hacker.InitializeActiveWindow(this.gameObject);
	}
	
    void OnClick()
    {

        HackerController hacker = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();
        if (mainPanel == null)
        {
            hacker.SetActiveWindow(this.gameObject);
        }
        else
        {
            hacker.SetActiveWindow(mainPanel);
        }
        HackersControls.instance.toolsEnabled = true;
        HackersControls.instance.ChangeToView(currentView);


    }

    void OnPress()
    {
        HackerController hacker = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();
        if (mainPanel == null)
        {
            hacker.SetActiveWindow(this.gameObject);
        }
        else
        {
            hacker.SetActiveWindow(mainPanel);
        }

        HackersControls.instance.toolsEnabled = true;
        HackersControls.instance.ChangeToView(currentView);
    }

    public void DeactivateWindow()
    {
        isActivated = false;
    }

    public void ActivateWindow()
    {
        isActivated = true;
    }

}
