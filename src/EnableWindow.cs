/*
 * Opens a hacking-tool window. The first call with a prefab set instantiates it at the local
 * origin under the HackingTools-tagged object and marks hasInstantiated. Later calls, or calls
 * with no prefab, activate the first child of Camera/Anchor on the stored object, falling back to
 * this object when none is stored. In both paths an attached EnableView switches to its view, and
 * that view is added to HackersControls' previousMainMCView only if it is not already listed.
 */
using UnityEngine;

public class EnableWindow : MonoBehaviour {
    public GameObject shortcutPrefab;
    public bool hasInstantiated;
    GameObject go;

    public void EnableNGUIWindow()
    {
        if (shortcutPrefab != null && !hasInstantiated)
        {
            // Overwriting the field with the instance means later calls take the else branch and
            // reopen this same instance instead of cloning the prefab again.
            shortcutPrefab = Instantiate(shortcutPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            GameObject ht = GameObject.FindGameObjectWithTag("HackingTools");
            shortcutPrefab.transform.parent = ht.transform;
            shortcutPrefab.transform.localPosition = Vector3.zero;
            if (shortcutPrefab.GetComponent<EnableView>() != null)
            {
                shortcutPrefab.GetComponent<EnableView>().ChangeToView();
                
				if (!HackersControls.instance.previousMainMCView.Contains(shortcutPrefab.GetComponent<EnableView>().currentView))
				{
					Debug.Log(string.Format("Hello password nuker {0}, {1} and does it contains it {2}", shortcutPrefab.GetComponent<EnableView>().currentView.ToString(), HackersControls.instance.previousMainMCView.Count, HackersControls.instance.previousMainMCView.Contains(shortcutPrefab.GetComponent<EnableView>().currentView)));
					HackersControls.instance.previousMainMCView.Add(shortcutPrefab.GetComponent<EnableView>().currentView);
				
				}
				Debug.Log(string.Format("Hello password nuker {0}, {1} and does it contains it {2}", shortcutPrefab.GetComponent<EnableView>().currentView.ToString(), HackersControls.instance.previousMainMCView.Count, HackersControls.instance.previousMainMCView.Contains(shortcutPrefab.GetComponent<EnableView>().currentView)));
            }
            hasInstantiated = true;
        }
        else
        {
            // With no prefab assigned, this object itself is treated as the window.
            if (shortcutPrefab == null)
                shortcutPrefab = this.gameObject;
            shortcutPrefab.transform.FindChild("Camera").FindChild("Anchor").GetChild(0).gameObject.SetActive(true);
            if (shortcutPrefab.GetComponent<EnableView>() != null)
            {
                shortcutPrefab.GetComponent<EnableView>().ChangeToView();
                if (!HackersControls.instance.previousMainMCView.Contains(shortcutPrefab.GetComponent<EnableView>().currentView))
                {
                    HackersControls.instance.previousMainMCView.Add(shortcutPrefab.GetComponent<EnableView>().currentView);

                }
            }
        }
    }
}
