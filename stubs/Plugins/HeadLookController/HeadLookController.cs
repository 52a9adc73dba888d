// Stand-in for the Head Look Controller sample: holds the point the character's head turns to and how strongly; no bones are turned here.
using UnityEngine;

public class HeadLookController : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float effect = 1f;

	// Called by the spawner once the character's rig is in place; with no bones to turn there is nothing to set up.
	public void PostSpawnInit()
	{
	}
}
