using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// AILocomotionController contains properties which is used by AILocomotionState objecs.
/// </summary>
public class AILocomotionController : MonoBehaviour
{
	public AIMoveMode moveMode { get; set; }
	public AILocomotionState state { get; set; }

	[HideInInspector]
	public float direction;
	[HideInInspector]
	public float speed;
	[HideInInspector]
	public bool isAiming;
	[HideInInspector]
	public bool aimOverWall;
	/// <summary>
	/// Cell of the last MoveTo or StrafeTo target.
	/// </summary>
	[HideInInspector]
	public int reservedCell;
	/// <summary>
	/// Updated about every 0.2 s on the server, not every frame.
	/// </summary>
	[HideInInspector]
	public int occupiedCell;

	private NavMeshAgent navMeshAgent;
	private AIHealth health;
	private HeatMapManager heatMapManager;
	private AICoverController coverController;
	private AIKnowledge knowledge;

	private LogicTimer occupiedCellUpdateTimer;

	private static int _navLayerMask = 0;

	public bool agitatedPatrol = false;

	enum SavedAILocomotionData
	{
		AImoveMode = 0,
		isAiming = 1,
		direction = 2,
		speed = 3,
	}

	public static int navLayerMask
	{
		get
		{
			// Built once on first use; a zero result would be rebuilt on every read.
			if (_navLayerMask == 0)
				_navLayerMask = 1 << NavMesh.GetNavMeshLayerFromName("Default") | 1 << NavMesh.GetNavMeshLayerFromName("BlockSound");

			return _navLayerMask;
		}
	}

	public bool IsMoving()
	{
		return navMeshAgent.velocity.magnitude > 0.1f;
	}
	/// <summary>
	/// Runs first frame
	/// </summary>
	void Awake()
	{
		occupiedCellUpdateTimer = new LogicTimer(0.2f);
		navMeshAgent = GetComponent<NavMeshAgent>();
		health = GetComponent<AIHealth>();
		heatMapManager = GameObject.FindGameObjectWithTag("AIManager").GetComponent<HeatMapManager>();
		coverController = GetComponent<AICoverController>();
		knowledge = GetComponent<AIKnowledge>();

		// Rotation comes from root motion in AnimatorHasMoved, so the agent must not rotate the
		// guard as well.
		navMeshAgent.updateRotation = false;
	}

	/// <summary>
	/// Runs every frame
	/// </summary>
	void Update()
	{
		// Update skips stunned guards, while FixedUpdate still tracks the cell of a stunned but
		// conscious guard.
		if (!GameInfo.isServer || !MissionFlowManager.gameHasStarted || !health.IsConscious() || health.isStunned)
			return;

		if (state != null)
			state.Update();
	}

	/// <summary>
	/// Runs once per update interval (Unity engine control). Update is based on the Fixed Timestep game property.
	/// </summary>
	void FixedUpdate()
	{
		if (!GameInfo.isServer || !MissionFlowManager.gameHasStarted || !health.IsConscious())
			return;

		if (!occupiedCellUpdateTimer.CheckFixed())
			return;

		// Update current cell
		occupiedCell = heatMapManager.GetClosestCell(transform.position);
		occupiedCellUpdateTimer.Reset();
	}

	/// <summary>
	/// Writes to rigidbody velocity based on root motion.
	/// </summary>
	public void AnimatorHasMoved(Animator animator)
	{
		// Returns when time is nearly stopped, where deltaPosition divided by deltaTime would blow
		// up.
		if (Mathf.Abs(Time.timeScale) < 0.01f)
			return;

		if (navMeshAgent.enabled)
		{
			// Root motion is turned into agent velocity so the agent moves along with the
			// animation.
			Vector3 velocity = animator.deltaPosition / Time.deltaTime;
			navMeshAgent.velocity = velocity;
		}
		else if (!transform.position.WithinDistance(animator.rootPosition, 0.01f))
		{
			transform.position = animator.rootPosition;
		}

		// Rotations under 1 degree are ignored to avoid tiny corrections every frame.
		if (Mathf.Abs(Quaternion.Angle(transform.rotation, animator.rootRotation)) > 1f)
			transform.rotation = animator.rootRotation;
	}

	/// <summary>
	/// Sets the locomotion mode to use for the character and the position
	/// </summary>
	public void MoveTo(Vector3 position, AIMoveMode newMoveMode, float stoppingDistance = -1, bool gunUp = false, bool decelerate = true)
	{
		if (agitatedPatrol || knowledge.beenInCombat)
		{
			// Guards on agitated patrol or that have been in combat never get Idle; it is turned
			// into Walk.
			if (newMoveMode == AIMoveMode.Idle)
				newMoveMode = AIMoveMode.Walk;
		}

		reservedCell = heatMapManager.GetClosestCell(position);

		if (coverController != null && coverController.inCover)
		{
			// Leaving cover happens before the new state replaces the cover state.
			coverController.ExitCover();
		}

		state = new AINormalMoveTo(gameObject, position, newMoveMode, stoppingDistance, gunUp, decelerate);
	}

	/// <summary>
	/// Sets the locomotion mode to strafe to the closest vantage point
	/// </summary>
	public void StrafeTo(Vector3 position, bool walkOnly = false)
	{
		reservedCell = heatMapManager.GetClosestCell(position);

		if (coverController != null && coverController.inCover)
		{
			coverController.ExitCover();
		}

		state = new AIStrafeTo(gameObject, position, walkOnly);
	}

	/// <summary>
	/// Sets the locomotion mode to turning to the position
	/// </summary>
	public void TurnTo(Vector3 newDirection, bool fast = false)
	{
		if (coverController != null && coverController.inCover)
		{
			coverController.ExitCover();
		}

		// Turns of 5 degrees or less leave the current state as it is.
		if (Vector3.Angle(transform.forward, newDirection) > 5)
			state = new AITurnTo(gameObject, newDirection, fast);
	}

	/// <summary>
	/// Initializes peeking
	/// </summary>
	public void GoToCover()
	{
		state = new AICoverLocomotionState(gameObject);
	}

	/// <summary>
	/// Sets the AI still with now movment state.
	/// </summary>
	public void Stop()
	{
		state = null;
		speed = 0;
		direction = 0;
	}

	/// <summary>
	/// Returns true if the locomotion state is done.
	/// </summary>
	public bool IsDone()
	{
		return state == null || state.isDone;
	}

	/// <summary>
	/// Saved all relevant data to a MissionSaveData object
	/// </summary>
	public void SaveData(ref MissionSaveData dataObject)
	{
		// Key names come from the enum member names, so renaming a member breaks older saves.
		var savedData = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append(ref savedData, SavedAILocomotionData.AImoveMode.ToString(), moveMode);
		SaveSerialization.Append(ref savedData, SavedAILocomotionData.direction.ToString(), direction);
		SaveSerialization.Append(ref savedData, SavedAILocomotionData.speed.ToString(), speed);
		SaveSerialization.Append(ref savedData, SavedAILocomotionData.isAiming.ToString(), isAiming);

		SaveManager.instance.AppendToLastAI(ref dataObject, savedData.ToString());
	}

	public void LoadData(params object[] data)
	{
		var saveDictionary = SaveSerialization.DecodeSaveData(data[0]);

		// Each key must be present, or the lookup fails and loading stops.
		moveMode = EnumOptimization.Generics.Enum<AIMoveMode>.Parse(saveDictionary[SavedAILocomotionData.AImoveMode.ToString()], false, true);
		direction = float.Parse(saveDictionary[SavedAILocomotionData.direction.ToString()], CultureInfo.InvariantCulture);
		speed = float.Parse(saveDictionary[SavedAILocomotionData.speed.ToString()], CultureInfo.InvariantCulture);
		isAiming = bool.Parse(saveDictionary[SavedAILocomotionData.isAiming.ToString()]);

		// The running locomotion state is not saved; after loading the guard stands until it is
		// given a new order.
		state = null;
	}
}
