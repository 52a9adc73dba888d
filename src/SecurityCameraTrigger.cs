/*
 * Shows or hides a security camera's interaction prompt when the local player's own avatar enters
 * or leaves this trigger; other Player-tagged objects are ignored.
 */
using UnityEngine;

public class SecurityCameraTrigger : MonoBehaviour {	


	void OnTriggerEnter(Collider col){
		if(col.tag == "Player")
        {
            GameObject foundSelf = GameInfoHelper.GetMyAvatar();
            GameObject hitAvatar = col.transform.gameObject; 

            if (foundSelf == hitAvatar)
            {
                // The camera is looked up among the parent's children on each event, and nothing
                // happens if none is found.
                SecurityCamInteractable securityCam = transform.parent.GetComponentInChildren<SecurityCamInteractable>();
                if (securityCam != null)
                {
                    securityCam.isPlayerInRange = true;
                    securityCam.SendPromptMessage();
                }
            }
        }		
	}

	void OnTriggerExit(Collider col){
		if(col.tag == "Player"){
            GameObject foundSelf = GameInfoHelper.GetMyAvatar();
            GameObject hitAvatar = col.transform.gameObject;

            if (foundSelf == hitAvatar)
            {
				SecurityCamInteractable securityCam = transform.parent.GetComponentInChildren<SecurityCamInteractable>();
				if(securityCam != null){
					securityCam.isPlayerInRange = false;
					// On exit the camera is also deselected before its prompt is removed.
					securityCam.MarkSelected(false);
                    securityCam.RemovePromptMessage();
				}
            }			
		}		
	}

}
