/*
 * While the left mouse button is held, casts a ray from the cursor through cam. When the ray hits
 * an object on the GUI_Layer layer, it tints that object red and resets every other cached icon to
 * deactivatedColor.
 */
using UnityEngine;

public class ActivateArea : MonoBehaviour {

    public Camera cam;
    bool isActivated = false;
    GameObject [] icons;
    public Color activatedColor;
    public Color deactivatedColor;
	// Use this for initialization
	void Start () 
    {
        // The icons are looked up once by tag, so icons created after Start are never reset by
        // DeactivateOthers.
        icons = GameObject.FindGameObjectsWithTag("Icons");
        renderer.material.color = deactivatedColor;
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if(Input.GetMouseButton(0))
        {
            Ray rayMouse = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(rayMouse, out hit))
            {
                if(hit.transform.gameObject.layer == LayerMask.NameToLayer("GUI_Layer"))
                {
                    ActivateIcon(hit);
                }
                
            }
        }
	}

    void ActivateIcon(RaycastHit hit)
    {
        hit.transform.gameObject.renderer.material.color = Color.red;
        DeactivateOthers(hit.transform.gameObject);
    }

    void DeactivateOthers(GameObject GO)
    {
        // Compares by reference, so the clicked icon keeps its red while all others return to
        // deactivatedColor.
        foreach(GameObject icon in icons)
        {
            if(icon != GO)
            {
                icon.renderer.material.color = deactivatedColor;
            }
        }
    }


}
