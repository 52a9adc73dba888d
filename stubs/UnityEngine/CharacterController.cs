// Stand-in for the Unity engine: CharacterController (an upright capsule collider that Move carries along; no collision response) and ControllerColliderHit.
using System;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		[NonSerialized] Vector3 m_Velocity;

		public bool isGrounded
		{
			get { return true; }
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
		}

		public void Move(Vector3 motion)
		{
			transform.position += motion;
			m_Velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
		}

		internal override Bounds WorldBounds()
		{
			return CapsuleBounds(center, radius, height, 1);
		}
	}

	// What OnControllerColliderHit gets; Move here hits nothing, so none is made.
	public class ControllerColliderHit
	{
		public GameObject gameObject { get; internal set; }

		public Vector3 point { get; internal set; }

		public Vector3 normal { get; internal set; }
	}
}
