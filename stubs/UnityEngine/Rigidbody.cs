// Stand-in for the Unity engine: Rigidbody and its settings, held and read back (no dynamics: nothing moves it), and Collision.
namespace UnityEngine
{
	public enum ForceMode
	{
		VelocityChange = 2
	}

	public enum RigidbodyConstraints
	{
		None = 0
	}

	public enum RigidbodyInterpolation
	{
		None = 0
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public bool detectCollisions = true;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public RigidbodyConstraints constraints = RigidbodyConstraints.None;
		public RigidbodyInterpolation interpolation = RigidbodyInterpolation.None;
		public CollisionDetectionMode collisionDetectionMode = CollisionDetectionMode.Discrete;

		// there is no simulation to take forces
		public void AddForce(Vector3 force)
		{
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
		}

		public void AddTorque(Vector3 torque)
		{
		}
	}

	// What OnCollisionEnter gets; without dynamics no collision happens, so none is made.
	public class Collision
	{
		public GameObject gameObject { get; internal set; }

		public Vector3 relativeVelocity { get; internal set; }
	}
}
