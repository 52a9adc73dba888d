using UnityEngine;

/// <summary>
/// What a level object is made of: bullets and explosions pass a penetrable one, the agent climbs
/// a climbable one, and its materials choose bullet holes, impact and footstep sounds.
/// </summary>
public class ObjectProperties : MonoBehaviour
{
	/// <summary>
	/// Sent as an int over RPC and parsed by name.
	/// </summary>
	public enum MaterialTypes
	{
		Plaster,
		Wood,
		Metal,
		Glass,
		Stone
	}

	public enum SurfaceTypes
	{
		None,
		Hard,
		Soft,
		Metal,
		Dirt,
		Wood
	}

	public bool penetrable;
	public bool climbable;
	public MaterialTypes materialType;
	public SurfaceTypes surfaceType;
}
