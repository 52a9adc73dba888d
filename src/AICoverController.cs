using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drives an NPC in and out of cover and keeps at most one cover point reserved for it at a time,
/// via currentCoverPoint.
/// </summary>
public class AICoverController : MonoBehaviour {
	
	/// <summary>
	/// Signed angle from the character's forward to its target, refreshed only while in cover with
	/// a target, so it keeps its last value otherwise.
	/// </summary>
	public float coverAngle {
		get;
		private set;
	}

	public CoverPoint currentCoverPoint {
		get;
		private set;
	}

	private AIAnimationController animationController;
	private AILocomotionController locomotionController;
	private CoverManager coverManager;
	private AIKnowledge knownledge;

	private CharacterController characterController;
	private NavMeshAgent navMehsAgent;

	/// <summary>
	/// Previous frame's cover state, so Update can catch the frame the cover animation ends.
	/// </summary>
	private bool lastInCover = false;

	/// <summary>
	/// Read from the animator, so this turns false only once the cover stance has actually left,
	/// not when ExitCover is called.
	/// </summary>
	public bool inCover {
		get {
			return animationController.InCoverState();
		}
	}

	
	void Awake () {
		animationController = GetComponent<AIAnimationController>();
		locomotionController = GetComponent<AILocomotionController>();
		knownledge = GetComponent<AIKnowledge>();
		characterController = GetComponent<CharacterController>();
		navMehsAgent = GetComponent<NavMeshAgent>();

		// Throws in Awake if no object tagged CoverManager is in the scene.
		coverManager = GameObject.FindGameObjectWithTag("CoverManager").GetComponent<CoverManager>();
	}
	
	void Update () {
		if( inCover && knownledge.target!=null ) {
			Vector3 dir = (knownledge.target.lastKnownPosition-transform.position).normalized;
			coverAngle = MiscUtils.SignedAngle(transform.forward,dir);
		}

		// While the animator is in the next-cover idle state, pull toward the reserved point; at
		// 60 fps Time.deltaTime*16 is about 0.27, so roughly a quarter of the remaining gap closes
		// each frame.
		if( animationController.NextCoverIdleState() && currentCoverPoint!=null ) {
			transform.position = Vector3.Lerp(transform.position,currentCoverPoint.transform.position,Time.deltaTime*16);
		}

		// Detected cover stance exited after cover was exited, activate character controller and navmesh agent
		if( lastInCover && !inCover ) {
			// Turns both components back on even if only one was off, since EnterCover switches
			// them off together.
			if( !characterController.enabled || !navMehsAgent.enabled ) {
				characterController.enabled = true;
				navMehsAgent.enabled = true;
			}
		}

		lastInCover = inCover;
	}

	/// <summary>
	/// Returns the first matching point in the manager's list order, not the nearest; null when
	/// there is no target or nothing matches.
	/// </summary>
	public CoverPoint GetCover( Vector3 movePosition, Vector3 targetPosition ) {
		List<CoverPoint> CPs = new List<CoverPoint>();

		// Find relevant cover points
		if( knownledge.target==null ) {
			return null;
		}
		
		for( int i=0;i<coverManager.activeCoverPoints.Count;i++ ) {
			CoverPoint cp = coverManager.activeCoverPoints[i];
			Vector3 dirToTarget = (knownledge.target.lastKnownPosition-cp.transform.position).normalized;
			// A point qualifies when it is within 1.768 of movePosition, at least 5 from
			// targetPosition, and faces within 45 degrees of the target's last known position.
			if( MiscUtils.WithinDistance(movePosition,cp.transform.position,1.768f) &&									// Is move position close to the cover point
				!MiscUtils.WithinDistance(targetPosition,cp.transform.position,5f) &&		// Is the target far enough from the cover point
				Vector3.Angle(cp.transform.forward,dirToTarget)<45f ) {									// Is the angle between cover direction and target direction small enough
				// && binds before ||, so this reads: (unreserved and unoccupied) or already
				// reserved by this character, which lets it keep its own point.
				if( cp.reservedBy==null && !cp.IsOccupied() || cp.reservedBy==gameObject ) {
					CPs.Add(cp);
				}
			}
		}

		if( CPs.Count>0 ) {
			return CPs[0];
		}

		return null;
	}

	/// <summary>
	/// Overwrites any earlier reservation on the point and does not release the previous
	/// currentCoverPoint; call ExitCover first if needed.
	/// </summary>
	public void ReserveCover( CoverPoint coverPoint ) {
		coverPoint.reservedBy = gameObject;
		currentCoverPoint = coverPoint;
	}

	/// <summary>
	/// Precondition: ReserveCover has set currentCoverPoint, which is dereferenced unchecked. The
	/// physics and navigation components are off so they cannot fight the animator's placement
	/// while in cover.
	/// </summary>
	public void EnterCover() {
		// Disable character controller
		characterController.enabled = false;
		navMehsAgent.enabled = false;

		// Switch locomotion to cover
		locomotionController.GoToCover();

		// The fourth argument is the inverse of highCover, so low cover passes true.
		animationController.EnterCover(currentCoverPoint.transform.position,currentCoverPoint.transform.rotation,currentCoverPoint.leftRight==LeftRight.Left,!currentCoverPoint.highCover); // Activate cover
	}

	public void ExitCover() {
		// Enable character controller
		characterController.enabled = true;
		navMehsAgent.enabled = true;

		// Release cover
		if( currentCoverPoint!=null ) {
			currentCoverPoint.reservedBy = null;
		}
		// Cleared even when it was already null, so repeated calls are harmless.
		currentCoverPoint = null;

		// Exit cover state in animator
		animationController.ExitCover();
	}

	/// <summary>
	/// Same facing and reservation test as GetCover minus the distance checks. Needs a non-null
	/// target, and a current cover point when cp is omitted.
	/// </summary>
	public bool IsCoverRelevant( CoverPoint cp = null ) {
		// Check if cp is relevant, if null, check current cover point
		if( cp==null ) {
			cp = currentCoverPoint;
		}

		Vector3 dirToTarget = (knownledge.target.lastKnownPosition-cp.transform.position).normalized;

		return Vector3.Angle(cp.transform.forward,dirToTarget)<45f && (cp.reservedBy==null && !cp.IsOccupied() || cp.reservedBy==gameObject);
	}
}
