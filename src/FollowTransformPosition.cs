/*
 * On the MC role, when not IsAlnevan, and after the game has started, moves this object to the
 * chest joint each LateUpdate, with upFactor added to y. Any frozen axis keeps its current world
 * value. The local z is then replaced by a crouch-dependent value, and Start first pushes the
 * object forward along its own facing.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class FollowTransformPosition : MonoBehaviour
{
	public bool X_Freeze;
	public bool Y_Freeze;
	public bool Z_Freeze;
	
	private Vector3 initialValues;
	private float forwardFactor = 0.5f;
	public float upFactor = 0.2f;
	public float crouchZFactor = 0.4f;
	public float normalZFactor = 0.25f;
	private float crouch;
	
	private bool isRotated;
	
	private Joints joints;
	
	void Awake()
	{
		joints = transform.GetComponentInParent<Joints>();
	}
	
	void Start()
	{
		initialValues = transform.localPosition;
		
		transform.position += (transform.forward * forwardFactor);
	}
	
	void LateUpdate()
	{
		if (GameInfo.gameRole == GameRole.MC && !GameInfo.IsAlnevan && MissionFlowManager.gameHasStarted)
		{
			float x = X_Freeze ? transform.position.x : joints.chest.position.x; 
			float y = Y_Freeze ? transform.position.y : joints.chest.position.y + upFactor; 
			float z = Z_Freeze ? transform.position.z : joints.chest.position.z;
			
			if (GameInfoHelper.GetMyAvatar().GetComponent<AgentLocomotionController>().isCrouching)
			{
				// The Lerp runs between the fixed factors with t of deltaTime times 2, so it lands
				// close to its first argument rather than easing over time. At 60 frames per
				// second, crouching gives about 0.4 plus (0.25 - 0.4) times 0.033, roughly 0.395.
				crouch = Mathf.Lerp(crouchZFactor, normalZFactor, Time.deltaTime * 2);
			}
			else
			{
				crouch = Mathf.Lerp(normalZFactor, crouchZFactor, Time.deltaTime * 2);
			}

			transform.position = new Vector3(x, y, z);
			// This runs after the world position is set, so local z always comes from crouch,
			// whatever Z_Freeze says.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, crouch);
		}
	}
}
