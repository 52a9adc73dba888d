/*
 * Serializable value type that bundles the camera settings for one dialog line: animation and
 * framing names, shake and effects flags, tag, duration, and the bind names of target and
 * onlooker. It has plain getters for each of these except duration.
 */
using UnityEngine;

[System.Serializable]
public struct CameraProperties
{
    // dialog camera animation variables
    public CName dialogCameraAnimation;
    public CName dialogCameraFraming;
    public bool dialogCameraShake;
    public string dialogCameraTag;
    public bool dialogCameraEffects;
    public float dialogCameraAnimationDuration;
    public string dialogCameraOnlookerBindName;
    public string dialogCameraTargetBindName;

    // constructor
    public CameraProperties(CName animation, CName framing, string target, string onlooker, bool shake, string tag, bool effects, float duration)
    {
        dialogCameraShake = shake;
        dialogCameraAnimation = animation;
        dialogCameraFraming = framing;
        dialogCameraTag = tag;
        dialogCameraEffects = effects;
        dialogCameraAnimationDuration = duration;
        dialogCameraTargetBindName = target;
        dialogCameraOnlookerBindName = onlooker;
    }

    public string GetTag()
    {
        return dialogCameraTag;
    }

    public bool GetEffects()
    {
        return dialogCameraEffects;
    }

    public CName GetAnimation()
    {
        return dialogCameraAnimation;
    }

    public CName GetFraming()
    {
        return dialogCameraFraming;
    }

    public string GetTarget()
    {
        return dialogCameraTargetBindName;
    }

    public string GetOnlooker()
    {
        return dialogCameraOnlookerBindName;
    }

    public bool GetShake()
    {
        return dialogCameraShake;
    }
}
