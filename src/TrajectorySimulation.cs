using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the agent: the throw of a gadget. While a throw is aimed it draws the arc the gadget would
/// fly from the throw start point with the initial velocity, up to the first thing it hits.
/// </summary>
public class TrajectorySimulation : MonoBehaviour
{
	private static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

	public static TrajectorySimulation instance;

	public float throwSpeed = 12f;
	/// <summary>
	/// Degrees the throw goes above the camera's aim.
	/// </summary>
	public float throwAngle = 15f;
	public LineRenderer sightLine;
	public int segmentCount = 40;
	public float segmentTime = 0.05f;

	[HideInInspector]
	public bool showing;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Called every frame while the throw is aimed.
	/// </summary>
	public void Aim()
	{
		ShowVisualization(true);
		if (sightLine == null)
		{
			return;
		}

		List<Vector3> points = new List<Vector3>();
		Vector3 position = GadgetAiming.GetStartPosition();
		Vector3 velocity = GetInitialVelocity();
		points.Add(position);
		for (int i = 1; i < segmentCount; i++)
		{
			Vector3 next = position + velocity * segmentTime;
			velocity += gravity * segmentTime;
			RaycastHit hit;
			if (Physics.Linecast(position, next, out hit, MiscUtils.RaycastFromPlayerLayer))
			{
				points.Add(hit.point);
				break;
			}
			points.Add(next);
			position = next;
		}

		sightLine.SetVertexCount(points.Count);
		for (int i = 0; i < points.Count; i++)
		{
			sightLine.SetPosition(i, points[i]);
		}
	}

	/// <summary>
	/// Along the camera's aim, raised by throwAngle, at throwSpeed.
	/// </summary>
	public Vector3 GetInitialVelocity()
	{
		Transform cameraTransform = AgentCameraController.instance.transform;
		Vector3 direction = Quaternion.AngleAxis(-throwAngle, cameraTransform.right) * cameraTransform.forward;
		return direction.normalized * throwSpeed;
	}

	public void ShowVisualization(bool show)
	{
		showing = show;
		if (sightLine != null)
		{
			sightLine.enabled = show;
		}
	}

	public void CancelAiming()
	{
		ShowVisualization(false);
	}
}
