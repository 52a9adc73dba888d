/*
 * Blends a HeadLookController on a character toward a tracked speaker's head or a fixed point, and
 * back to looking ahead along the hips when tracking ends. Dialogue code switches the mode through
 * the public methods. A point override outranks head tracking until EndPointOverride is called.
 * Update eases the look weight in and out each frame.
 */
using UnityEngine;

public class ConversationHeadtracking : MonoBehaviour
{
	private AgentAnimationController animationController; 
	private AIAnimationController aianimationController; 
	
	private Joints joints = null;
	private HeadLookController hlc = null;

    private Joints target;
	
	public enum TrackingMode {
		Disabled,
		Head,
		Point
	}
	
	private Vector3 pointModeTrackidngPoint;
	
	public TrackingMode trackingMode  = TrackingMode.Disabled;
	
	private float weight = 0.0f; // the weight is lerped from where it currently is to something desired.
	
	
	bool ispaused = false;
	
	private void Awake()
	{
		joints = gameObject.GetComponent<Joints>();
        ReferenceAnimationController();
		hlc = gameObject.GetComponentInChildren<HeadLookController>();
	}
    
    private void ReferenceAnimationController()
    {
        if (CompareTag("Player") || CompareTag("PlayerAlnevan"))
        {
            animationController = GetComponent<AgentAnimationController>();
        }
        else
        {
            aianimationController = GetComponent<AIAnimationController>();
        }
    }
	
	private void Update()
	{
        bool lerpToHead = (trackingMode != TrackingMode.Disabled && !ispaused) ? true : false;
        // Eases toward 1 or 0 by deltaTime×4 of the remaining gap; at 60 fps about 6.7% per frame.
        weight = Mathf.Lerp(weight, lerpToHead ? 1.0f : 0.0f, Time.deltaTime * 4.0f);
		
		hlc.effect = weight;
		
		// The controller is turned off only after the weight has faded out, so tracking never
		// stops abruptly.
		if((weight < 0.01f) && (trackingMode == TrackingMode.Disabled))
		{
			hlc.enabled = false;
		}

        if (trackingMode == TrackingMode.Head)
        {
            // Head mode requires target to be set; UpdateHeadTracking sets it before switching
            // modes.
            hlc.target = target.head.position;
        }
        else if (trackingMode == TrackingMode.Point)
        {
            hlc.target = pointModeTrackidngPoint;
        }
        else
        {
            // If the head look isn't tracking directly, we'll look down the spine in the direction we are facing.
            Vector3 targetPoint = joints.head.position + MiscUtils.NormalizeXZ(joints.hip.up);

            hlc.target = targetPoint;
        }
    }

    private bool IsRotatingInDialog()
    {
        return ConversationHandler.IsInDialog()
            && ((animationController && animationController.InTurnOnTheSpotState())
            || (aianimationController && (aianimationController.InTurnOnTheSpotState() || aianimationController.TurnDuringDialog)));
    }

    public void UpdateHeadTracking(Transform speakerTransform)
    {
        hlc.enabled = true;
        target = speakerTransform.GetComponent<Joints>();
        // Does not leave Point mode, so a point override keeps priority while speakers change.
        if (trackingMode != TrackingMode.Point) trackingMode = TrackingMode.Head;
    }

    public void SetPointOverride(Vector3 newTrackingPoint)
    {
        hlc.enabled = true;
        trackingMode = TrackingMode.Point;
        pointModeTrackidngPoint = newTrackingPoint;
    }

    public void EndPointOverride()
    {
        if (trackingMode != TrackingMode.Point) return;

        // Falls back to the last speaker if one was set, otherwise to no tracking.
        trackingMode = (target != null ? TrackingMode.Head : TrackingMode.Disabled);
    }

    public void FinishHeadTracking()
    {
        if (trackingMode != TrackingMode.Point) trackingMode = TrackingMode.Disabled;
    }

    public void ResumeHeadTracking()
    {
        ispaused = false;
    }

    public void PauseHeadTracking()
    {
        ispaused = true;
    }
}
