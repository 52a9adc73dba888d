/*
 * Abstract base for the agent's locomotion states. The constructor caches the transform,
 * locomotion, animation and character controllers from the agent object. The camera and its
 * ForwardXZ component are found only when GameInfo reports single player, the only player in coop,
 * the Agent role or IsAlnevan. Subclasses share its input helpers and override Update, and
 * optionally OnControllerColliderHit.
 */
using UnityEngine;

public abstract class AgentLocomotionState {
	protected GameObject gameObject;
	protected Transform transform;
	protected AgentLocomotionController locomotionController;
	protected AgentAnimationController animationController;
	protected CharacterController characterController;
	protected GameObject agentCamera;
	protected ForwardXZ cameraForward;

	public abstract void Update();

	protected AgentLocomotionState(GameObject gameObject) {
		this.gameObject = gameObject;
		transform = gameObject.transform;
		locomotionController = gameObject.GetComponent<AgentLocomotionController>();
		animationController = gameObject.GetComponent<AgentAnimationController>();
		characterController = gameObject.GetComponent<CharacterController>();

		// When none of these conditions holds, agentCamera and cameraForward stay null.
		if (GameInfo.IsSingle() || (!GameInfo.IsSingle() && (GameInfo.IsOnlyPlayerInCoop || GameInfo.gameRole == GameRole.Agent || GameInfo.IsAlnevan))) {
			agentCamera = GameObject.FindGameObjectWithTag("AgentCamera");
			cameraForward = agentCamera.GetComponent<ForwardXZ>();
		}
	}

	virtual public void OnControllerColliderHit(ControllerColliderHit hit) {

	}

	/// <summary>
	/// Returns zero while the HUD or chat is open. Otherwise keyboard and gamepad axes are added
	/// together, so a component can exceed 1; for example, full keyboard plus full gamepad forward
	/// gives 2.
	/// </summary>
	public Vector2 GetInput2D() {
        if (PlayerControls.instance.IsHUDVisible() || GameInfo.IsChatOpened) {
			return Vector2.zero;
		}

        float verticalInput = LAInput.GetAxisRaw("Vertical");
		float horizontalInput = LAInput.GetAxisRaw("Horizontal");

        verticalInput += LAInput.GetAxisRaw ("Gamepad Horizontal");
        horizontalInput += LAInput.GetAxisRaw ("Gamepad Vertical");

        return new Vector2(horizontalInput, verticalInput);
	}

	/// <summary>
	/// Turns stick input into a world direction relative to the camera, flattened by
	/// MiscUtils.NormalizeXZ.
	/// </summary>
	public Vector3 GetInput3D() {
		Vector2 input2D = GetInput2D ();
		Vector3 input3D = new Vector3 (input2D.x, 0, input2D.y);
		input3D = MiscUtils.NormalizeXZ(agentCamera.transform.TransformDirection(input3D));

		return input3D;
	}
}
