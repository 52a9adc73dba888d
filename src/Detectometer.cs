using UnityEngine;

/// <summary>
/// The on-screen gauge of how aware one guard or security camera is of the player. It shows while
/// its owner sees the player or still has some awareness of him, and hides while paused (owner
/// down, disabled or in a dialog). Destroy takes it away for good.
/// </summary>
public class Detectometer
{
	public Transform owner;
	public bool isCamera;

	/// <summary>
	/// The awareness shown, from 0 to 1.
	/// </summary>
	public float fill;
	public bool visible;

	private bool destroyed;

	public Detectometer(Transform owner, bool isCamera)
	{
		this.owner = owner;
		this.isCamera = isCamera;
	}

	public void Update(float awareness, bool paused, bool seesPlayer)
	{
		if (destroyed)
			return;

		fill = Mathf.Clamp01(awareness);
		visible = !paused && (seesPlayer || fill > 0f);
	}

	public void Destroy()
	{
		destroyed = true;
		visible = false;
	}
}
