/*
 * Feeds locomotion state into the Animator and keeps that state in step over Photon. Update runs
 * turn and climb target matching. LateUpdate copies speed, direction, move mode, crouch, sprint
 * and zoom into animator parameters. OnPhotonSerializeView writes those locomotion fields on the
 * sending side and stores them into the receiving copy's locomotion controller, so LateUpdate
 * animates both copies from the same values.
 */
using UnityEngine;

public class AlnevanAnimationController : AgentAnimationController  
{
	public GameObject alnevanModel;
	bool isModelDisabled = false;
	
	#region engine methods:	
	
	protected override void Awake()
	{
		animator = (Animator)transform.GetComponent<Animator>();	
		locomotionController = GetComponent<AgentLocomotionController>();
        agentCamera = GameObject.FindGameObjectWithTag("AgentCamera");
		Events = GetComponent<Character.Animation.AnimationEventCollector>();
		// Adds the event collector when the object has none and points it back at this object.
		if ( !Events )
		{			
			Events = gameObject.AddComponent<Character.Animation.AnimationEventCollector>();			
			Events.MainGameObject = gameObject;
		}
		
		photonTransformView = GetComponent<PhotonTransformView>();
	}
	
	protected override void Start()
	{
		// Replaces the tag lookup made in Awake, so AgentCameraController.instance must already
		// exist when Start runs.
		agentCamera = AgentCameraController.instance.gameObject;
		agentCameraController = AgentCameraController.instance;
        zoomController = agentCamera.GetComponent<ZoomController>();
		
		if(GameInfo.isServer)
			animator.applyRootMotion = false;
			
			// The if covers only the applyRootMotion line, so layer 4 gets full weight on every
			// machine, server or not.
			animator.SetLayerWeight (4, 1);
	} 
	
	public void EnableAlnevanModel()
	{
		// Only the owning client toggles its CharacterController, while the model is shown or
		// hidden on every copy.
		if ( photonView.isMine )
			GetComponent<CharacterController>().enabled = true;
		alnevanModel.SetActive (true);
		isModelDisabled = false;
	}
	
	public void DisableAlnevanModel()
	{
		if ( photonView.isMine )
			GetComponent<CharacterController>().enabled = false;
		alnevanModel.SetActive (false);
		isModelDisabled = true;
	}
	
	protected override void Update()
	{
		// Target matching pauses before the mission starts and while chat is open.
		if ( !MissionFlowManager.gameHasStarted )  
			return;
		
		if (GameInfo.IsChatOpened)
			return;
		
		MatchTurnTarget();   
				
		ClimbTargetMatching();
		
		// Counts down by frame time and stops once it reaches zero or below, so it can end
		// slightly negative.
		if(syncTimer > 0f)
			syncTimer -= Time.deltaTime;
	}
	
	protected override void LateUpdate()
	{
		if ( !MissionFlowManager.gameHasStarted )
			return;
		
			// Runs even while chat is open, unlike Update, so the animator keeps following the
			// locomotion values.
			animator.SetFloat("Speed", locomotionController.speed);	
			animator.SetFloat("Direction", locomotionController.direction);
			animator.SetFloat("IDirection", locomotionController.iDirection);
			animator.SetInteger("MoveMode", (int)locomotionController.moveMode);  
			animator.SetBool("IsCrouching", locomotionController.isCrouching);
			animator.SetBool("IsSprinting", locomotionController.IsSprinting());
			animator.SetBool("IsZooming", isZooming);
		
		// Damped over 0.2 seconds, so stance changes blend instead of snapping.
		animator.SetFloat ("StanceBlend", StanceBlend, 0.2f, Time.deltaTime);
	}
	
	protected override void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) 
	{				
		// The receiver must read fields in the same order the sender writes them: direction,
		// iDirection, speed, moveMode as an int, isCrouching, isZooming, lookAtWeight, then
		// targetLookAtPosition.
		float direction = 0f;
		float iDirection = 0f;
        float speed = 0f;
		
		if(stream.isWriting)
		{
			direction = locomotionController.direction;
			iDirection = locomotionController.iDirection;
            speed = locomotionController.speed;

			stream.Serialize(ref direction);
			stream.Serialize(ref iDirection);
			stream.Serialize(ref speed);
			
		}
		else
		{			
			stream.Serialize(ref direction); 
			stream.Serialize(ref iDirection);
            stream.Serialize(ref speed);
			
            locomotionController.direction = direction;
			locomotionController.iDirection = iDirection;
            locomotionController.speed = speed;			
		}
		
		int moveMode = 0;
		
		if(stream.isWriting)
		{
			moveMode = (int)locomotionController.moveMode;
			stream.Serialize(ref moveMode);
		}
		else
		{
			stream.Serialize(ref moveMode);
			locomotionController.moveMode = (PlayerModeMode)moveMode;
		}
		
		bool isCrouching = false;
		
		if(stream.isWriting)
		{
			isCrouching = locomotionController.isCrouching;
			stream.Serialize(ref isCrouching);
		}
		else
		{
			stream.Serialize(ref isCrouching);
			locomotionController.isCrouching = isCrouching;
		}
		
		// Serialize by ref writes the field on the sender and overwrites it on the receiver, so
		// these three need no branch.
		stream.Serialize(ref isZooming);
		stream.Serialize(ref lookAtWeight);
		stream.Serialize(ref targetLookAtPosition);
	}
	#endregion
}
