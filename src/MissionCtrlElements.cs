using UnityEngine;

/// <summary>
/// Monocontainer for elements of the Mission Contoller.
/// </summary>
public class MissionCtrlElements : MonoBehaviour
{

    /// <summary>
    /// References that the tagging code toggles on each AI.
    /// </summary>
    public GameObject nguiAnimationPanel;

    public GameObject taggingObj;

    public GameObject missionCtrlTagMarker;

    public GameObject bribeAnimation;

    public GameObject markers;

}
