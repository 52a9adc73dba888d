/*
 * Shows the up and down buttons only while the scroll bar's alpha is above zero, and sets a hidden
 * bar with a value above 0 back to 0. GoUp and GoDown step the value by 0.3 only while the bar is
 * visible; Reset and Last set it to 0 and 0.99.
 */
using UnityEngine;

public class ScrollWithButtons : MonoBehaviour {
    public GameObject UpButton, DownButton;
	
	// Update is called once per frame
	void Update () {
	    if(GetComponent<UIScrollBar>().alpha == 0 && GetComponent<UIScrollBar>().value > 0)
        {
            GetComponent<UIScrollBar>().value = 0;
        }

        if (GetComponent<UIScrollBar>().alpha == 0)
        {
            UpButton.SetActive(false);
            DownButton.SetActive(false);
        }
        else
        {
            UpButton.SetActive(true);
            DownButton.SetActive(true);
        }
	}

    public void Reset()
    {
        GetComponent<UIScrollBar>().value = 0;
    }

    public void Last()
    {
        GetComponent<UIScrollBar>().value = .99f;
    }

    public void GoDown()
    {
        if(GetComponent<UIScrollBar>().alpha >0)
        GetComponent<UIScrollBar>().value += 0.3f;
    }

    public void GoUp()
    {
        if (GetComponent<UIScrollBar>().alpha > 0)
            GetComponent<UIScrollBar>().value -= 0.3f;
    }
}
