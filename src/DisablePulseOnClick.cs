using UnityEngine;

public class DisablePulseOnClick : MonoBehaviour {
    
    public ControlMapIconScale scaleScript;
    // Use this for initialization
    public void Awake () {
        if(scaleScript == null) {
            scaleScript = GetComponent<ControlMapIconScale>();
        }
        // With no scale script assigned or found on this object, the component removes itself
        // rather than stay with nothing to stop.
        if (scaleScript == null) {
            Debug.LogWarning("DisablePulseOnClick script is here but no scale script has been assigned, destroying!", this);
            Destroy(this);
        }

    }

    //Use this to be called by some other script, pretty hackey, but eh.
    public void StopPulseOnClick() {
        scaleScript.IsPulsing = false;

    }

}
