/*
 * Scene-wide registry of cover points, found through a tagged object, that answers cover queries
 * for the player agent and for AI. In play mode Awake runs setup across every CoverCorner in a
 * fixed order: proximity check, cover point update, then disabling invalid left and right points.
 * It then caches the CoverPoints still active. Later queries filter only that cached list. Player
 * queries filter by distance and by camera or agent facing and take the nearest match, AI queries
 * add a baked heat-map visibility test and a reservation check, and a static sphere cast tells
 * high cover from low cover.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoverManager : MonoBehaviour
{
	/// <summary>
	/// Set on the first successful access; while no tagged object exists the getter returns null
	/// and searches again on the next access.
	/// </summary>
	private static CoverManager _instance;

	[SerializeField]
	public CoverCornerShow coverCornerShow;
	[SerializeField]
	public CoverCornerGizmos coverCornerGizmos;

	/// <summary>
	/// Awake fills this once, and queries never rescan the scene.
	/// </summary>
	public List<CoverPoint>  activeCoverPoints;
	private Transform agentCameraTransform;

	public static CoverManager instance{
		get{
			if(_instance != null)
				return _instance;

			GameObject coverManagerGO = GameObject.FindGameObjectWithTag("CoverManager");
			if(coverManagerGO == null)
				return null;

			_instance = coverManagerGO.GetComponent<CoverManager>();
			return _instance;
		}
	}

	void Awake ()
	{
		// Outside play mode the setup is skipped, so nothing in the scene is deactivated.
		if(!Application.isPlaying)
			return;

		CheckProximities();
		UpdateCoverCorners(); // This method must be called before DeactivateInvalidCoverPoints! Order dependency!
		DeactivateInvalidCoverPoints();
		// Collected after deactivation, so the activeSelf check leaves out the points that were
		// just disabled.
		activeCoverPoints = GetActiveCoverPoints();
	}

	public CoverPoint GetValidCoverPointByLR(Transform agentTransform, LeftRight lr, float range)
	{
		CoverPoint result = null;
		// Shrinks to each match's distance, so every later candidate must be closer. Example: with
		// range 10 and a match at 6, the next match must lie within 6.
		float maxRange = float.MaxValue;

		for(int i = 0; i < activeCoverPoints.Count; i++)
		{
			CoverPoint coverPoint = activeCoverPoints[i];
			// The cover's forward must point within 45° of the direction behind the agent.
			if(coverPoint.leftRight == lr && Vector3.Angle(coverPoint.transform.forward, -agentTransform.forward) < 45 && MiscUtils.WithinDistance(
				coverPoint.transform.position, agentTransform.position, Mathf.Min(maxRange, range)))
			{
				result = coverPoint;
				maxRange = Vector3.Distance(coverPoint.transform.position, agentTransform.position);
			}
		}

		return result;
	}

	public CoverPoint GetValidAgentCoverPoint(Vector3 position, float range)
	{
		// The camera is found by tag the first time and then cached.
		if(agentCameraTransform == null)
		{
			GameObject agentCameraGO = GameObject.FindGameObjectWithTag("AgentCamera");
			agentCameraTransform = agentCameraGO.transform;
		}

		List<CoverPoint> searchSpace = new List<CoverPoint>();
		Vector3 cameraFacingNormalized = MiscUtils.NormalizeXZ(agentCameraTransform.forward);

		for(int i = 0; i < activeCoverPoints.Count; i++)
		{
			Vector3 position2Cover = (activeCoverPoints[i].transform.position - position).normalized;

			// A point within 0.2 is always kept. Any other point must lie within range and less
			// than 90° from the flattened camera forward, which means in front of the camera.
			if( MiscUtils.WithinDistance(position, activeCoverPoints[i].transform.position, 0.2f) ||
				(MiscUtils.WithinDistance(position, activeCoverPoints[i].transform.position, range) &&
				Vector3.Angle(position2Cover, cameraFacingNormalized) < 90)
				)
			{
				searchSpace.Add(activeCoverPoints[i]);
			}
		}

		if(searchSpace.Count == 0)
			return null;

		// First choice is points facing within 45° of the camera. If there are none,
		// GetClosestCoverPoint gets an empty list and returns null, and ?? falls back to the
		// nearest point of the whole search space.
		return GetClosestCoverPointFacingCameraDirection(position, searchSpace) ?? GetClosestCoverPoint(position, searchSpace);
	}

	CoverPoint GetClosestCoverPointFacingCameraDirection(Vector3 position, List<CoverPoint> coverPoints)
	{
		if(agentCameraTransform == null)
		{
			GameObject agentCameraGO = GameObject.FindGameObjectWithTag("AgentCamera");
			agentCameraTransform = agentCameraGO.transform;
		}

		List<CoverPoint> searchSpace = new List<CoverPoint>();
		Vector3 cameraFacingNormalized = MiscUtils.NormalizeXZ(agentCameraTransform.forward);

		for(int i = 0; i < coverPoints.Count; i++)
		{
			if(Vector3.Angle(coverPoints[i].transform.forward, cameraFacingNormalized) < 45f)
			{
				searchSpace.Add(coverPoints[i]);
			}
		}

		return GetClosestCoverPoint(position, searchSpace);
	}

	CoverPoint GetClosestCoverPoint(Vector3 position, IList<CoverPoint> coverPoints)
	{
		CoverPoint result = null;
		float maxRange = float.MaxValue;

		for(int i = 0; i < coverPoints.Count; i++)
		{
			// Points farther than the current best are skipped; maxRange shrinks in the same way
			// as in GetValidCoverPointByLR.
			if(!MiscUtils.WithinDistance(coverPoints[i].transform.position, position, maxRange))
				continue;

			result = coverPoints[i];
			maxRange = Vector3.Distance(coverPoints[i].transform.position, position);
		}

		return result;
	}

	public List<CoverPoint> GetValidAICoverPoints(Vector3 targetPosition, GameObject ai)
	{
		List<CoverPoint> result = new List<CoverPoint>();
		for(int i = 0; i < activeCoverPoints.Count; i++)
		{
			CoverPoint cover = activeCoverPoints[i];
			Vector3 target2Cover = (targetPosition - cover.transform.position).normalized;

			// Check if the target is within a certain range & if the target is actually visible from the cover.
			if(	!MiscUtils.WithinDistance(activeCoverPoints[i].transform.position, targetPosition, 5f) &&
				CheckCoverPointVisibility(cover, targetPosition) &&
				Vector3.Angle(target2Cover, cover.transform.forward) < 45 )
			{
				// Points reserved by another AI are left out, but points this AI reserved still
				// count.
				if(cover.reservedBy == null || cover.reservedBy == ai)
				{
					// Target is within a range and angle, it's valid!
					result.Add(activeCoverPoints[i]);
				}
			}
		}
		return result;
	}

	bool CheckCoverPointVisibility(CoverPoint coverPoint, Vector3 targetPosition)
	{
		int coverCell = HeatMapManager.instance.GetClosestCell(coverPoint.transform.position);
		int targetCell = HeatMapManager.instance.GetClosestCell(targetPosition);
		// The baked table is indexed by cover cell and then target cell, and a value above 0.5
		// counts as visible.
		return HeatMapGenerator.instance.bakedHeatMap[coverCell].visibilityArea[targetCell] > 0.5f;
	}

	public static bool IsHighCover(Vector3 characterPosition, Vector3 towards, int layerMask)
	{
		// The cast starts at eye height, 1.6 above the position. A 0.05-radius sphere hitting
		// something within 0.88 means cover blocks the head, which makes it high cover.
		Vector3 eyes = characterPosition + Vector3.up * 1.6f;
		RaycastHit hit;
		if(Physics.SphereCast(eyes, 0.05f, towards, out hit, 0.88f, layerMask))
		{
			Debug.DrawLine(eyes, hit.point, Color.green);
			return true;
		}
		else
		{
			Debug.DrawLine(eyes, eyes + towards * 0.88f, Color.red);
			return false;
		}
	}

	static List<CoverPoint> GetActiveCoverPoints()
	{
		CoverPoint[] coverPoints = GameObject.FindObjectsOfType<CoverPoint>();
		List<CoverPoint> result = new List<CoverPoint>();

		for(int i = 0; i < coverPoints.Length; i++)
		{
			if(coverPoints[i].gameObject.activeSelf)
				result.Add(coverPoints[i]);
		}

		return result;
	}

	static void UpdateCoverCorners()
	{
		CoverCorner[] coverCorners = GameObject.FindObjectsOfType<CoverCorner>();

		for(int i = 0; i < coverCorners.Length; i++)
		{
			coverCorners[i].UpdateCoverPoints();
		}
	}

	public static void CheckProximities()
	{
		CoverCorner[] coverCorners = GameObject.FindObjectsOfType<CoverCorner>();

		for(int i = 0; i < coverCorners.Length; i++)
		{
			coverCorners[i].CheckPromity();
		}
	}

	static void DeactivateInvalidCoverPoints()
	{
		CoverCorner[] coverCorners = GameObject.FindObjectsOfType<CoverCorner>();

		for(int i = 0; i < coverCorners.Length; i++)
		{
			if(!coverCorners[i].ValidateCoverPoint(LeftRight.Left))
			{
				// Left and right are checked separately; disabling the GameObject keeps
				// GetActiveCoverPoints from collecting it.
				coverCorners[i].leftCoverPoint.gameObject.SetActive(false);
			}
			if(!coverCorners[i].ValidateCoverPoint(LeftRight.Right))
			{
				coverCorners[i].rightCoverPoint.gameObject.SetActive(false);
			}
		}
	}
}
