using UnityEngine;


/// <summary>
/// Base for every camera mode. The constructor looks up the camera and the player components, so it
/// needs an active player and camera controller.
/// </summary>
public abstract class CameraMode
{
	protected const float rotationSpeed = 1f;
	protected const float rotationSpeedGamepad = 4f;
	
	protected float camShakeSpeed = 0.5f;
	const float camBobSpeed = 7.5f;

	const float ohhStanding = 1.75f;
	const float ohhCrouching = 1.3f;

	const float r0Padding = 0.05f; // created to deal with floating point precision errors in the distance calculation

	protected Transform cameraTransform;
	protected Transform playerTransform;
	protected AgentCameraController agentCameraController;
	protected Joints joints;
	protected AgentLocomotionController locomotionController;
	protected AgentCoverController ph;
	protected AgentAnimationController animationController;

	public Vector2 rotation;

	public LeftRight shoulder;

	protected float camShakeAmplitude;
	float camShakeRandomNumber;

	/// <summary>
	/// Only these layers block the camera in the collision sweeps.
	/// </summary>
	readonly int layerMask;
	/// <summary>
	/// Smoothed collision fraction. It starts at float.MaxValue so the first real value is taken at
	/// once, because any t below it snaps.
	/// </summary>
	float curT;

	public abstract Quaternion CalculateCameraRotation();
	public abstract Vector3 CalculateCameraPosition();
	public abstract float CalculateCameraShake();

	protected CameraMode()
	{
		layerMask = MiscUtils.MakeLayerMask(new string[] { "Default", "Door", "FenceDoor", "Glass" });
		GameObject agentCam = GameObject.FindGameObjectWithTag("AgentCamera");
		if (!agentCam) agentCam = AgentCameraController.instance.gameObject;
		cameraTransform = agentCam.transform;
		
		agentCameraController = cameraTransform.GetComponent<AgentCameraController>();
		playerTransform = GameInfoHelper.GetPlayerGameObject().transform;
		
		joints = playerTransform.GetComponent<Joints>();
		locomotionController = playerTransform.GetComponent<AgentLocomotionController>();
		ph = playerTransform.GetComponent<AgentCoverController>();
		animationController = playerTransform.GetComponent<AgentAnimationController>();
		

		// The constructor resets FOV and near clip, so dialog settings are lost when another mode
		// is built.
		SetCameraFieldOfView(GameOptions.instance.VideoOptions.FieldOfView.Value);
		
		SetCameraNearClipPlane(0.1f);

		// This runs before a derived constructor body. Overrides can only rely on base fields
		// here.
		InitialShoulderPosition();
		
		curT = float.MaxValue;

		SwitchOffset();
	}

	public float GetYRotation()
	{
		return rotation.y;
	}

	protected Quaternion NormalCameraRotation(float maxAngleAbove = 45f, float maxAngleBelow = 45f)
	{
		if (!PlayerControls.instance.IsHUDVisible()&& !GameInfo.IsChatOpened)
		{
			float multiplier = LAInput.GetSensitivityMultiplier();
			rotation.x += LAInput.GetAxisRaw("Look Horizontal") * rotationSpeed * multiplier;
			rotation.y += LAInput.GetAxisRaw("Look Vertical") * rotationSpeed * multiplier;
			
			
			rotation.x += LAInput.GetAxis("Gamepad Look Horizontal") * rotationSpeedGamepad * multiplier;
			rotation.y += LAInput.GetAxis("Gamepad Look Vertical") * rotationSpeedGamepad * multiplier;
		}

		// Pitch is clamped after input is added, so rotation.y never leaves the range, e.g.
		// -80..60 for the chase camera.
		rotation.y = Mathf.Clamp(rotation.y, -maxAngleBelow, maxAngleAbove);

		// Yaw is applied about world up and then pitch about local left, so the camera never
		// rolls.
		return Quaternion.AngleAxis(rotation.x, Vector3.up) * Quaternion.AngleAxis(rotation.y, Vector3.left);
	}
	
	public virtual void OnDrawGizmos()
	{
		float ncp = agentCameraController.camera.nearClipPlane;
		float r0 = Vector3.Distance(agentCameraController.camera.ViewportToWorldPoint(new Vector3(0, 0, ncp)), agentCameraController.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, ncp))) + r0Padding;

		Vector3 hipProjected = joints.hip.position;
		hipProjected.y = playerTransform.position.y;
		Vector3 overheadPosition = !locomotionController.isCrouching || (ph.inCover && AgentWeaponController.instance.isAiming) ? hipProjected + Vector3.up * ohhStanding : hipProjected + Vector3.up * ohhCrouching;

		Gizmos.color = new Color(1, 1, 1, 0.5f);
		Gizmos.DrawSphere(overheadPosition, r0);
	}

	/// <summary>
	/// Sweeps spheres from a point above the hip toward the desired camera spot and returns a
	/// position pulled in along that ray.
	/// </summary>
	protected virtual Vector3 HandleCameraCollision(Vector3 targetLookAtPosition, float targetDistance)
	{

		float ncp = agentCameraController.camera.nearClipPlane;
		// The near clip distance is taken off so the near plane, not the camera origin, sits at
		// targetDistance.
		Vector3 desiredCameraPos = targetLookAtPosition + -cameraTransform.forward * (targetDistance - ncp);

		// r0 is the distance from the near plane centre to its corner, plus padding, so a sphere
		// of this size covers the near plane.
		float r0 = Vector3.Distance(agentCameraController.camera.ViewportToWorldPoint(new Vector3(0,0, ncp)), agentCameraController.camera.ViewportToWorldPoint(new Vector3(0.5f,0.5f, ncp))) + r0Padding;

		Vector3 hipProjected = joints.hip.position;
		hipProjected.y = playerTransform.position.y;
		// This uses the standing height when the player is standing, or when aiming from cover
		// while crouched.
		Vector3 overheadPosition = !locomotionController.isCrouching || (ph.inCover && AgentWeaponController.instance.isAiming) ? hipProjected + Vector3.up * ohhStanding : hipProjected + Vector3.up * ohhCrouching;

		Vector3 targetViewportPos = targetLookAtPosition - cameraTransform.forward * targetDistance;
		Vector3 offsetTargetViewportPos = targetViewportPos - overheadPosition;

		Vector3 ray = desiredCameraPos - overheadPosition;
        
		float t1 = SweepSphere(r0, desiredCameraPos, overheadPosition, ray);
        float t2 = SimpleSweepSphere(r0, desiredCameraPos, ncp, overheadPosition, ray);
        
        float t;

	    // The smaller of the two estimates wins, because the closer hit is the one that would
	    // clip.
	    if (t1 <= t2)
	    {
	        t = t1;
	    }
        else
	    {
	        t = t2;
	    }
        
	    // A drop toward a wall snaps in at once so the camera never passes through. A rise back
	    // out eases in at 8 per second.
	    if (t < curT)
	    {
	        curT = t;
	    }
        else 
	    {
            curT = Mathf.Lerp(curT, t, Time.deltaTime * 8f);
	    }
	
		Vector3 delta = offsetTargetViewportPos - ray;
		// delta carries the part of the target that is off the ray, e.g. the shoulder offset, so
		// it is kept while the distance along the ray is scaled by curT.
		Vector3 newPos = ray.normalized * (ray.magnitude * curT) + delta;

		return overheadPosition + newPos;
	}

	float SweepSphere(float r0, Vector3 targetViewportPos, Vector3 overheadPosition, Vector3 ray) // testing for closest hit position from initial overhead sweep
	{
		const float r1 = 0.4f; // the last sphere in the sequence has a radius of 0.4

		// With r1 = 0.4 and r0 = 0.1, the step is 0.0333 and radii run 0.1, 0.133 and so on up to
		// 0.4.
		float deltaR = (r1-r0) / 9f; // sequence spaced from r0 to r1 at 10 intervals

		float[] radius = new float[10];
		
		for (int i = 0; i < 10; i++) // populate radius buffer
		{
			radius[i] = r0 + i*deltaR;
		}
		
		Vector3[] collisionArray = new Vector3[11];
		
		for (int i = 0; i < 10; i++)
		{
			float r = radius[i];

			Vector3 hitPos = Vector3.zero;
			RaycastHit hit;
			bool sphereCastResult = Physics.SphereCast(overheadPosition, r, ray, out hit, ray.magnitude, layerMask);
			if (sphereCastResult)
			{
				hitPos = hit.point;
				Debug.DrawRay(hit.point, hit.normal * r, Color.blue);
			}
	
			collisionArray[i] = hitPos;
		}
	    
		collisionArray[10] = Vector3.zero; // the special 11th case indicates that the camera does not hit any colliders

		float[] tArray = new float[11];
        
		for (int i = 0; i < 11; i++)
		{
			Vector3 c = collisionArray[i];
			// Vector3.zero marks a miss, so a real hit exactly at the world origin is also treated
			// as a miss.
			tArray[i] = c == Vector3.zero ? -1f : CalcT(c, overheadPosition, targetViewportPos, ray, r0, r1);
		}
	    
		// identify the smallest positive t value, return float.maxvalue if no t value is positive

	    float t = float.MaxValue;
        
		for (int i = 0; i < 11; i++)
		{
			var temp_t = tArray[i];

			if (temp_t >= 0 && temp_t < t)
				t = temp_t;
		}

		// If nothing hits, t stays float.MaxValue and is clamped to 1, which means full distance.
		t = Mathf.Clamp01(t);
		return t;
	}
	
	static float CalcT(Vector3 c, Vector3 overheadPosition, Vector3 targetViewportPos, Vector3 ray, float r0, float r1)
	{
		// calculate opposite over adjacent of the triangle made by three vectors in terms of ray, for the line between the point where the pipe rays go through
		// and the target viewport point.
		// cos(theta) = adjacent over hypotenuse theta = target viewport angle to the ray
		// sin(theta) = opposite over hypotenuse


		// get ray magnitude to the target viewport
		float targetViewportMag = Vector3.Distance(overheadPosition, targetViewportPos);

		// find world space rgb cartesian vector for when the sphere collides with the world
		Vector3 cv = c - overheadPosition;

		// get angle between cv and ray
		float angleBetweenCvAndRay = Vector3.Angle(ray, cv);

		// calculate opposite of triangle defined by angleBetweenCvAndRay and cv.magnitude
		float opposite =
			Mathf.Sin(angleBetweenCvAndRay * Mathf.Deg2Rad) * cv.magnitude; // the opposite side of the hypotenuse with angle, angleBetweenCvAndRay, and sphere collision r1

		// calculate the world space adjacent component using the cos of the angle between ray and cv
		float adjacentComponent = Mathf.Cos(angleBetweenCvAndRay * Mathf.Deg2Rad) * (cv.magnitude / targetViewportMag);

		// draw position on ray where new lerp triangle should be drawn, add vector from overhead position in ray direction by adjacent component to get a world space vector pointing to the right point
		Vector3 lerpVectorEndpoint = overheadPosition + ray.normalized * (adjacentComponent * targetViewportMag);

		// draw solution to opposite and adjacent triangle:
		Debug.DrawLine(lerpVectorEndpoint, c, Color.red);
		Debug.DrawLine(lerpVectorEndpoint, overheadPosition, Color.green);

		// determine the percentage change within the range(r1, r0) from r1
		float fullOpposite = r1 - opposite; // the amount off the opposite added to the original opposite for r1
		// If r1 equals r0, this divides by zero.
		float updatedOppositePercent = fullOpposite / (r1 - r0); // place opposite within range of r1 and r0
		float scaledAdjacent = 1 - adjacentComponent; // adjacent changes from 0 to 1 when lerping from sphere radius
												   // apply updatedOppositePercent to scaledAdjacent to get new value
		float t = 1 - updatedOppositePercent * scaledAdjacent; // flip it back as the lerp value needs to be 0 at full collision towards 1 when the
															 // sphere gets to it's current radius
		t = Mathf.Clamp01(t);
		return t;
	}
	
	float SimpleSweepSphere(float radius, Vector3 targetViewportPos, float ncp, Vector3 overheadPosition, Vector3 ray) // testing for closest hit position from initial overhead sweep
	{
		RaycastHit hit;
		Vector3 hitPos = targetViewportPos;
		bool sphereCastResult = Physics.SphereCast(overheadPosition, radius, ray, out hit, ray.magnitude, layerMask);
		if (sphereCastResult)
		{
			// The hit point is pushed out along the normal by the near clip distance to keep the
			// near plane off the surface.
			hitPos = hit.point + hit.normal*ncp;
			Debug.DrawRay(hit.point, hit.normal * ncp, Color.blue);
			Debug.DrawLine(overheadPosition, targetViewportPos);
			Debug.DrawLine(overheadPosition, hitPos, Color.red);
		}
		
		// This is the fraction of the full ray that is free, e.g. a hit 1 m out on a 4 m ray gives
		// 0.25.
		float t = Mathf.Clamp01(Vector3.Distance(hitPos, overheadPosition) / Vector3.Distance(targetViewportPos, overheadPosition));
		
		return t;
	}


	public virtual void OnImpact()
	{
		// Impact shake starts with amplitude 2, which UpdateTemporaryShake lowers by 3 per second.
		camShakeAmplitude = 2f;
		camShakeSpeed = 5f;
	}

	public void UpdateTemporaryShake()
	{
		// decay camera shake:
		if (camShakeAmplitude > 0)
			camShakeAmplitude -= Time.deltaTime*3f;
	}

	public float DefaulCameraShakeSpin()
	{
		// spin:
		float spin = 0f;
		// sprint effect:
		if (locomotionController.IsSprinting() && animationController.InMoveState())
			spin = Mathf.Sin(Time.time * camBobSpeed) / 4f;
		
		// gunshot camera wobble:
		camShakeRandomNumber = Mathf.Lerp(camShakeRandomNumber, Random.Range(0f,Mathf.PI), Time.deltaTime*2f);
		// camShakeSpeed stays at the impact value of 5 after OnImpact, because nothing shown
		// lowers it.
		spin += Mathf.Sin(Time.time * camShakeSpeed + camShakeRandomNumber) * camShakeAmplitude;

		return spin;
	}

	public Vector3 DefaultCameraShakeNudge(Vector3 cameraPosition)
	{
		// sprint effect:
		if (locomotionController.IsSprinting() && animationController.InMoveState())
		{
			// Sideways sway and a downward dip at twice the sway rate, both scaled by 1/24, e.g. a
			// peak of about 4 cm to the side.
			Vector3 vec = cameraTransform.rotation * new Vector3(Mathf.Sin(Time.time * camBobSpeed), -Mathf.Abs(Mathf.Cos(Time.time * camBobSpeed)) / 2f, 0f) / 24f;
			Vector3 pos = cameraPosition + vec;
			return pos;
		}
		else
			return cameraPosition;
	}

	protected void SetCameraFieldOfView(float fov)
	{
		agentCameraController.camera.fieldOfView = fov;
	}

	protected void SetCameraNearClipPlane(float nearClipPlane)
	{
		agentCameraController.camera.nearClipPlane = nearClipPlane;
	}

	protected virtual void InitialShoulderPosition()
	{
		// The shoulder carries over from the active mode, and is Right when no mode exists yet.
		shoulder = agentCameraController.currentCameraMode == null ? LeftRight.Right : agentCameraController.currentCameraMode.shoulder;
	}

	public void Update()
	{
		SwitchOffset();
	}
	
	void SwitchOffset () 
	{
		if (LAInput.GetButtonDown(Controls.Spy.SwitchCameraSide) && !GameInfo.IsChatOpened)
		{
			if (shoulder == LeftRight.Right)
				SetOffsetLeft();
			else
				SetOffsetRight();
		}
	}

	void SetOffsetLeft()
	{
		shoulder = LeftRight.Left;
		
		// Outside cover only the camera side changes. In cover the cover facing and move direction
		// follow it.
		if(!ph.inCover) return;
			
		ph.lookingLeft = true;
		locomotionController.direction = -1f;
	}

	void SetOffsetRight()
	{
		shoulder = LeftRight.Right;

		if(!ph.inCover) return;
		
		ph.lookingLeft = false;
		locomotionController.direction = 1f;
	}
}
