using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract controls locomotion of AI by sending orders to the ai animation script.
/// </summary>
public abstract class AILocomotionState
{
	/// <summary>
	/// Covenience property set to true when done
	/// </summary>
	public bool isDone { get; protected set; }

	// Shortcuts
	protected GameObject gameObject;
	protected Transform transform;
	protected NavMeshAgent navMeshAgent;
	protected CharacterController characterController;
	protected AIAnimationController animationController;
	protected AILocomotionController locomotionController;
	protected AIKnowledge Knowledge;

	private Vector3 prevPosition;
	private float positonUpdateTime;

	/// <summary>
	/// Runs once per frame
	/// </summary>
	public abstract void Update();

	/// <summary>
	/// AILocomotionState constructor
	/// </summary>
	protected AILocomotionState(GameObject gameObject)
	{
		this.gameObject = gameObject;
		transform = gameObject.transform;
		navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
		characterController = gameObject.GetComponent<CharacterController>();
		animationController = gameObject.GetComponent<AIAnimationController>();
		locomotionController = gameObject.GetComponent<AILocomotionController>();
		Knowledge = gameObject.GetComponent<AIKnowledge>();
	}

	/// <summary>
	/// Re-positions destination if it is possible for the AI to get there.
	/// </summary>
	public static Vector3 FindCloseByPosition(Vector3 destination, Vector3 characterPosition)
	{
		// If close, no need for caluclations. Just go directly to target	
		if (characterPosition.WithinDistance(destination, 1) || !characterPosition.WithinDistance(destination, 2))
			return destination;

		// Cast 2 unit movement around the position
		int res = 8; // cast every 360/8 deg
		float offsetRange = 1;

		int layerMask = MiscUtils.MakeLayerMask("Default", "AI", "Player");

		// Is there anything blocking the cast place?
		Capsule capsule = new Capsule(destination + Vector3.up * 0.01f, 0.4f, 1.8f);

		// A free destination is kept as given.
		if (!capsule.Check(layerMask))
			return destination;

		List<Vector3> options = new List<Vector3>();

		for (int i = 0; i < res; i++)
		{
			float angle = (i / (float)res) * Mathf.PI * 2;
			// Eight points one unit from the destination, 45 degrees apart.
			Vector3 pos = new Vector3(Mathf.Cos(angle) * offsetRange + destination.x, destination.y, Mathf.Sin(angle) * offsetRange + destination.z) + Vector3.up * 0.01f;

			// Check position
			capsule = new Capsule(pos, 0.4f, 1.8f);

			NavMeshHit navHit;
			// The layer mask from physics is also passed as the NavMesh area mask.
			if (NavMesh.SamplePosition(pos, out navHit, 1f, layerMask) && !capsule.Check(layerMask))
				options.Add(navHit.position);
		}

		// No clear positions. Just go straight to target. It will be clear when we get closer
		if (options.Count == 0)
			return destination;

		// Choose the closest option of the castable options.
		Vector3 goodOption = options[0];
		float closestDistance = float.MaxValue;

		for (int i = 0; i < options.Count; i++)
		{
			float currentDistance = Vector3.Distance(options[i], characterPosition);

			if (closestDistance > currentDistance)
			{
				goodOption = options[i];
				closestDistance = currentDistance;
			}
		}

		// Return the closest postiion

		return goodOption;
	}

	/// <summary>
	/// Teleports AI out of there position if it has been stuck for 10s
	/// </summary>
	protected void GettingStuckPrevention()
	{
		// Character normal behaviour
		if (!transform.position.WithinDistance(prevPosition, 0.5f))
		{
			// Moving more than 0.5 units resets the timer that detects being stuck.
			positonUpdateTime = Time.time;
			prevPosition = transform.position;
		}

		// Character stuck?
		if (Time.time - positonUpdateTime > 10f && !isDone)
		{
			Debug.Log(gameObject.GetComponent<AIKnowledge>().prefix + "Character stuck. Teleporting");
			navMeshAgent.Warp(navMeshAgent.steeringTarget);
		}
	}

	/// <summary>
	/// Debug and visualization of the NavMesh.
	/// </summary>
	protected void NavVisualization()
	{
		if (!Application.isEditor)
			return;

		if (navMeshAgent.path != null)
		{
			// Draws a line between each pair of consecutive path corners.
			for (int i = 0; i < navMeshAgent.path.corners.Length - 1; i++)
			{
				Debug.DrawLine(navMeshAgent.path.corners[i], navMeshAgent.path.corners[i + 1], Color.blue);
			}
		}

		Debug.DrawRay(transform.position, navMeshAgent.desiredVelocity, Color.yellow);
		MiscUtils.DrawDebugCircle(navMeshAgent.destination, navMeshAgent.radius, Color.blue);
		Debug.DrawRay(navMeshAgent.destination, Vector3.up * 1.8f, Color.blue);
	}
}
