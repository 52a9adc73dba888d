/*
 * Conversation camera that either copies a tagged camera placed in the level or orbits a
 * participant's head. UpdateDialogCamera is the entry point: it loads framing and animation from
 * the given properties, applies field of view and near clip, positions the camera, then sets depth
 * of field and the initial rotation. Each frame CalculateCameraPosition advances the tracking and
 * rotation animations, recomputes height and adds a smooth random handheld drift, while
 * CalculateCameraRotation looks horizontally at the head pivot. The orbit lies along the direction
 * from the target's left eye to the onlooker's, turned by dialogAngle about the vertical axis and
 * scaled by camDist.
 */
using UnityEngine;
using System;
using System.Linq;

public class DialogCameraMode : CameraMode
{
	/// <summary>
	/// Replaces the properties' framing when the level's dialog camera debug flag is set.
	/// </summary>
	public CameraFraming debugFraming = new CameraFraming(5f, 14.28f, 10, 4.75f, 1f,CameraFraming.FramingType.closeUp, 0);

	/// <summary>
	/// Stays -1 until a framing is applied.
	/// </summary>
	float camDist = -1;
	
	public bool hasAppliedInitialRotation;
	
	// properties
	float dialogFieldOfView = 26f;
	float dialogAngle = 0.25f;

	// speed at which the shaky camera moves
	float camHandheldInstabilitySpeed = 1f;
	
	Vector3 camIntenseShakeRange = new Vector3(0.1f, 0.1f, 0f);
	Vector3 camShakeRange = new Vector3(0.05f, 0.05f, 0f);
	
	// offsetting the head eyes position up to simulate raised eyes
	Vector3 offsetJoint = Vector3.up * 0.07f;

	// property storage:
	float fov;
	
	float angle;
	float distance;

	bool _isCustomCamera = false;

	Quaternion _dummyCameraRotation;
	Vector3 _dummyCameraPosition;

	//animation properties
	float t;
	float startTime;

	// we want to position the camera so that its head is a certain point in viewport space:
	const float desiredViewPortHeight = 0.3f;

	float trackMovementT;
	float targetHeight;

	Transform origin, end;

	Vector3 cameraDirection;

	float rotationSign;

	Vector3 pivotPoint;
	
	float dialogNearClipPlane;
	
	CameraProperties camProperties;

	CameraAnimation currentAnimation;

	CameraFraming currentFraming;

	bool camIntenseShake;

	float camShakeRandomNumber;

	float dialogOffset;

	bool isConversationPaused;
	Vector3 cameraPosition;

	bool hasAppliedDebugOffset;

	public DialogCameraMode()
	{
		if (agentCameraController.currentCameraMode != null)
		{
			rotation = agentCameraController.currentCameraMode.rotation;
		}
		// Passed to SmoothRandom for the 0.05-range drift when shake is not intense.
		camShakeSpeed = 0.15f;
	}

	void UpdateDialogFraming(CameraFraming framing)
	{

		dialogFieldOfView = framing.fov;
		dialogAngle = framing.angle;
		camDist = framing.distance;
		dialogNearClipPlane = framing.nearClipPlane;
		dialogOffset = framing.offset;
	}

	/// <summary>
	/// The duration is set before the animation writes its properties into this mode.
	/// </summary>
	void UpdateDialogAnimation(CameraAnimation currentAnimation, float animationDuration) {
		currentAnimation.SetDuration (animationDuration);
		currentAnimation.UpdateAnimationProps(this);
	}
	
	void ApplyPropertiesToAgentCamera()
	{
		SetCameraFieldOfView(dialogFieldOfView);
		SetCameraNearClipPlane(dialogNearClipPlane);
	}


	/// <summary>
	/// The camera starts at the orbit point lifted to the framing height, and all animation
	/// progress restarts from zero.
	/// </summary>
	void InitDefaultCameraPosRot()
	{
		cameraDirection = Vector3.zero;

		ConversationParticipant participantOne = ConversationBindNames.Instance.GetParticipantFromBindName(camProperties.GetTarget());
		ConversationParticipant participantTwo = ConversationBindNames.Instance.GetParticipantFromBindName(camProperties.GetOnlooker());
		if (participantOne != null && participantTwo != null)
		{
			end = participantOne.Joints.head;
			cameraDirection = (participantTwo.Joints.eyeLeft.transform.position - participantOne.Joints.eyeLeft.transform.position).normalized;			
		}
		pivotPoint = end.position + offsetJoint;
		targetHeight = GetTargetHeight();
		cameraPosition = GetRotateNormal();
		cameraPosition = new Vector3(cameraPosition.x,targetHeight,cameraPosition.z);
		// reset animation properties
		t = 0f;
		startTime = 0f;
		trackMovementT = 0f;
	}

	float GetTargetHeight()
	{
		float height;

		// Temporarily moves the camera to the head pivot to read the world point at viewport (0,
		// 0.3) and depth camDist, then restores it; only that point's height is used. The result
		// depends on the current field of view and rotation: for a level camera with a 26° field
		// of view and camDist 1.5, the height lands about 0.14 below the pivot.
		Vector3 initialPosition = agentCameraController.transform.position;
		agentCameraController.transform.position = end.position + offsetJoint;

		Vector3 desiredTargetViewportPos = agentCameraController.camera.ViewportToWorldPoint(new Vector3(0f, desiredViewPortHeight, camDist));

		agentCameraController.transform.position = initialPosition;

		height = desiredTargetViewportPos.y;

		return height;
	}

	Vector3 GetCameraPosition(CameraAnimation.AnimationProperties animProps)
	{

		if (animProps.hasRotation)
		{			
			float defaultAngle = currentFraming.angle;
			float desiredAngle = currentFraming.angle + animProps.endAngle;
			// A double smoothstep eases the angle from the framing angle to the framing angle plus
			// endAngle. t grows by 0.015 / duration per call, not per second, so a 3-second
			// duration needs 200 steps.
			dialogAngle = Mathf.Lerp(defaultAngle, desiredAngle, Mathf.SmoothStep(0f, 1f, Mathf.SmoothStep(0f, 1f, t)));
			
			if (t < 1f && startTime + animProps.duration < Time.time){
				t += 0.015f/animProps.duration;
			}

			cameraPosition = GetRotateNormal();
		}

		return cameraPosition;
	}
	
	Vector3 GetCamTrackDistance(CameraAnimation.AnimationProperties animProps)
	{
		if (animProps.hasTrackingMovement)
		{
			// calculate camDist to consider CameraFraming movement factor

			float defaultDist = currentFraming.distance;
			// trackOut moves from the framing distance outward by maxDistance × framingFactor, and
			// other types move back in. For example, distance 2, maxDistance 1 and factor 0.5 give
			// a move from 2 to 2.5 for trackOut.
			float desiredDist = currentFraming.distance + animProps.maxDistance * currentFraming.framingFactor;

			// depending on animation type use the right calculation to find the distance factor
			if (currentAnimation.type == CameraAnimation.AnimationType.trackOut) {
				camDist = Mathf.Lerp (defaultDist, desiredDist, Mathf.SmoothStep (0f, 1f, Mathf.SmoothStep (0f, 1f, trackMovementT)));
			} else {
				camDist = Mathf.Lerp (desiredDist, defaultDist, Mathf.SmoothStep (0f, 1f, Mathf.SmoothStep (0f, 1f, trackMovementT)));
			}
			if (trackMovementT < 1f)
			{
				// Time-based: progress reaches 1 after duration seconds.
				trackMovementT += Time.deltaTime / animProps.duration;
			}
			
			cameraPosition = GetRotateNormal();
		}

		return cameraPosition;
	}
	
	public override Quaternion CalculateCameraRotation()
	{
		if (_isCustomCamera) {
			return _dummyCameraRotation;
		} else {
			// The direction is flattened to the XZ plane, so the camera never pitches; identity
			// guards against a zero direction.
			Vector3 desiredCamDir = pivotPoint - cameraPosition;
			desiredCamDir = MiscUtils.NormalizeXZ (desiredCamDir);
			return  desiredCamDir == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation (desiredCamDir);
		}
	}

	Vector3 GetRotateNormal()
	{
		// A dialogAngle of 90 turns the eye-to-eye direction a quarter turn about the vertical
		// axis.
		Vector3 camPos = Quaternion.Euler(0f, dialogAngle, 0f) * cameraDirection * camDist;
		return pivotPoint + camPos;
	}
	
	public override Vector3 CalculateCameraPosition()
	{
		Vector3 resultPosition = Vector3.zero;
		if (_isCustomCamera) {
			if( camIntenseShake ) {
				resultPosition = _dummyCameraPosition +  Vector3.Scale(SmoothRandom.GetVector3(camHandheldInstabilitySpeed), camIntenseShakeRange);
			}else {
				resultPosition = _dummyCameraPosition + Vector3.Scale(SmoothRandom.GetVector3(camShakeSpeed), camShakeRange);
			}
			return resultPosition;
		} else {
			Vector3 targetCameraPosition = Vector3.zero;

			if (currentAnimation != null)
			{
				// Tracking runs first, so its new camDist is used when the rotation step
				// recomputes the orbit point.
				cameraPosition = GetCamTrackDistance (currentAnimation.GetAnimationProperties ());
				cameraPosition = GetCameraPosition (currentAnimation.GetAnimationProperties ());
			}
			// Height is re-derived every frame from the current camDist.
			cameraPosition = new Vector3(cameraPosition.x,GetTargetHeight(),cameraPosition.z);

			Vector3 offsetCameraPos = Vector3.zero;
			// The sideways dialogOffset along the camera's right is left out of the first position
			// computed inside UpdateDialogCamera, before the initial rotation is applied.
			// hasAppliedDebugOffset is cleared after one use.
			if (hasAppliedInitialRotation || hasAppliedDebugOffset ) 
			{
				hasAppliedDebugOffset = false;
				offsetCameraPos = agentCameraController.transform.right * dialogOffset;
			}

			targetCameraPosition = cameraPosition;
			resultPosition = targetCameraPosition;
			// Intense shake uses range 0.1 at speed 1; otherwise the range is 0.05 at
			// camShakeSpeed. The depth component is always zero.
			if( camIntenseShake ) {
				resultPosition = targetCameraPosition +  Vector3.Scale(SmoothRandom.GetVector3(camHandheldInstabilitySpeed), camIntenseShakeRange);
			}else {
				resultPosition = targetCameraPosition +  Vector3.Scale(SmoothRandom.GetVector3(camShakeSpeed), camShakeRange);
			}
			return resultPosition + offsetCameraPos; 
		}
	}

	public override float CalculateCameraShake()
	{
		// Only intense shake adds roll: a sine of amplitude 0.5 with a slowly drifting phase.
		if( camIntenseShake ) {
			camShakeRandomNumber = Mathf.Lerp(camShakeRandomNumber, UnityEngine.Random.Range(0f,Mathf.PI), Time.deltaTime);
			return Mathf.Sin(Time.time * 3f + camShakeRandomNumber) * 0.5f;
		} else {
			return 0f;
		}
	}

	private void UpdateDOF()
	{		
		DialogDepthOfFieldMode dialogDoF = AgentCameraController.instance.DOFController.GetDepthOfFieldMode<DialogDepthOfFieldMode>();
		// Custom cameras without captured depth-of-field data fall back to defaults, and orbit
		// shots focus on the head.
		if (_isCustomCamera) {
			if (currentFraming.depthOfFieldData == null) {
				dialogDoF.RevertToDefaultValues();
			}else {
				dialogDoF.SetToCustomCamera(currentFraming.depthOfFieldData);
			}
		} else {
			dialogDoF.SetToCloseUpCamera(end.transform);
		}
	}

	public void UpdateDialogCamera (CameraProperties camProps) 
	{
		// Clears state from the previous shot before deciding whether this one is custom.
		_isCustomCamera = false;
		AudioManager.Instance.AuditorAudioZoneOverride = null;
		agentCameraController.GetComponent<CC_AnalogTV>().enabled = camProps.GetEffects();
		
		camProperties = camProps;
		currentFraming = new CameraFraming();
		currentAnimation = new CameraAnimation ();

		if (InfoLevel.instance.debugDialogCamera) {
			currentFraming = debugFraming;
		} else {
			currentFraming.SetFraming (camProperties.GetFraming ());
		}
		currentAnimation.SetAnimation (camProperties.GetAnimation ());

		// search for a custom camera with the given tag
		string dummyCameraTag = camProps.GetTag();
		if (!string.IsNullOrEmpty(dummyCameraTag)) {
			_isCustomCamera = true;

			DialogCameraIObject dummyCamera = (DialogCameraIObject)MiscUtils.GetInteractableObjectByTagName(dummyCameraTag).FirstOrDefault(ib => ib is DialogCameraIObject);

			// On a missing tag this logs and returns before the framing, animation, lens and depth
			// of field reach the camera.
			if (dummyCamera == null) {
				Debug.LogError("ERROR: No custom camera found in the level with tag: " + dummyCameraTag);
				_isCustomCamera = false;
				return;
			}
			_dummyCameraPosition = dummyCamera.transform.position;
			_dummyCameraRotation = dummyCamera.transform.rotation;
			// Copied into the framing so that UpdateDialogFraming applies the placed camera's lens
			// settings.
			currentFraming.fov = dummyCamera.camera.fieldOfView;
			currentFraming.nearClipPlane = dummyCamera.camera.nearClipPlane;
			DepthOfFieldScatter dummyCameraFilter = dummyCamera.GetComponent<DepthOfFieldScatter>();
			if (dummyCameraFilter != null)
			{
				currentFraming.depthOfFieldData = new DepthOfFieldDTO(dummyCameraFilter);
			}
			AudioManager.Instance.AuditorAudioZoneOverride = dummyCamera.AudioZone;
		}
		
		UpdateDialogFraming(currentFraming);
		UpdateDialogAnimation (currentAnimation, camProps.dialogCameraAnimationDuration);
		// Lens settings are applied before the orbit setup because GetTargetHeight projects
		// through the camera's field of view.
		ApplyPropertiesToAgentCamera();
		
		if (!_isCustomCamera) {
			InitDefaultCameraPosRot(); 
		}

		UpdateDOF();

		// Computing the position with this flag false leaves out the side offset; the rotation is
		// then aimed from that position before the flag is set.
		hasAppliedInitialRotation = false;
		cameraPosition = CalculateCameraPosition();
		if (!_isCustomCamera) targetHeight = GetTargetHeight();
		
		agentCameraController.transform.rotation = CalculateCameraRotation();
		hasAppliedInitialRotation =  true;
	}

	public float AddOffsetToCamera () 
	{
		return dialogOffset;
	}
}
