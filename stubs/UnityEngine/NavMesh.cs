// Stand-in for the Unity engine: NavMesh in straight lines (NavMesh, NavMeshAgent, NavMeshObstacle, NavMeshPath, NavMeshHit, NavMeshPathStatus): every point is on the mesh and every path is direct.
using System;

namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathInvalid = 2
	}

	public struct NavMeshHit
	{
		internal Vector3 m_Position;

		public Vector3 position
		{
			get { return m_Position; }
		}
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] m_Corners = new Vector3[0];
		internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

		public Vector3[] corners
		{
			get { return (Vector3[])m_Corners.Clone(); }
		}

		public NavMeshPathStatus status
		{
			get { return m_Status; }
		}
	}

	public static class NavMesh
	{
		// the navmesh layers: Unity's built-in ones, then those the scripts name
		static readonly string[] s_Layers = { "Default", "Not Walkable", "Jump", "BlockSound", "BlockMovement" };

		public static int GetNavMeshLayerFromName(string layerName)
		{
			return Array.IndexOf(s_Layers, layerName);
		}

		// the point itself is on the mesh
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
		{
			// maxDistance and allowedMask are ignored, so this always returns true, while Unity
			// returns false when no NavMesh lies within maxDistance of the point.
			hit = new NavMeshHit { m_Position = sourcePosition };
			return true;
		}

		// a straight path of two corners
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			// passableMask is ignored, and the status is always PathComplete, so this stub never
			// gives a PathInvalid result the way Unity can.
			path.m_Corners = new Vector3[] { sourcePosition, targetPosition };
			path.m_Status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	// Walks straight to its destination at its speed each frame, stopping within stoppingDistance.
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float stoppingDistance;
		public float radius = 0.5f;
		public bool updateRotation = true;
		[NonSerialized] bool m_HasPath;
		[NonSerialized] Vector3 m_Destination;
		[NonSerialized] Vector3 m_Velocity;
		[NonSerialized] Vector3 m_DesiredVelocity;

		public bool SetDestination(Vector3 target)
		{
			// Any enabled agent on an active object counts as placed on a NavMesh here; Unity also
			// fails when the agent is not on a baked mesh.
			if (!m_Enabled || (object)m_GameObject == null || !m_GameObject.m_Running)
			{
				Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
				return false;
			}
			m_Destination = target;
			m_HasPath = true;
			return true;
		}

		public Vector3 destination
		{
			get { return m_HasPath ? m_Destination : transform.position; }
			set { SetDestination(value); }
		}

		// the path is made at once
		public bool pathPending
		{
			get { return false; }
		}

		public float remainingDistance
		{
			get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; }
		}

		public Vector3 desiredVelocity
		{
			get { return m_DesiredVelocity; }
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector3 steeringTarget
		{
			get { return m_HasPath ? m_Destination : transform.position; }
		}

		public NavMeshPath path
		{
			get
			{
				NavMeshPath p = new NavMeshPath();
				if (m_HasPath)
				{
					p.m_Corners = new Vector3[] { transform.position, m_Destination };
					p.m_Status = NavMeshPathStatus.PathComplete;
				}
				return p;
			}
		}

		// to the point at once, dropping the path
		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			m_HasPath = false;
			m_Velocity = m_DesiredVelocity = Vector3.zero;
			return true;
		}

		void OnDisable()
		{
			m_HasPath = false;
			m_Velocity = m_DesiredVelocity = Vector3.zero;
		}

		void Update()
		{
			m_Velocity = m_DesiredVelocity = Vector3.zero;
			if (!m_HasPath)
				return;
			Transform t = transform;
			Vector3 to = m_Destination - t.position;
			float distance = to.magnitude;
			if (distance <= stoppingDistance || distance < 1e-4f)
				return;
			Vector3 direction = to / distance;
			// There is no acceleration, so the agent reaches full speed in its first frame and
			// stops at once, while Unity's agent speeds up by its acceleration and brakes as it
			// nears the target.
			m_DesiredVelocity = direction * speed;
			float step = Mathf.Min(speed * Time.deltaTime, distance - stoppingDistance);
			t.position += direction * step;
			if (Time.deltaTime > 0f)
				m_Velocity = direction * (step / Time.deltaTime);
			Vector3 flat = new Vector3(direction.x, 0f, direction.z);
			if (updateRotation && flat.sqrMagnitude > 1e-6f)
				t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
		}
	}

	public class NavMeshObstacle : Behaviour
	{
	}
}
