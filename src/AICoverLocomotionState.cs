using UnityEngine;

/// <summary>
/// AICoverLocomotionState handles movment state when a AI is in cover.
/// </summary>
public class AICoverLocomotionState : AILocomotionState
{
	private readonly LogicTimer aimTimer;
	private readonly AIWeaponController weaponController;

	/// <summary>
	/// AICoverLocomotionState handles movment state when a AI is in cover.
	/// </summary>
	public AICoverLocomotionState(GameObject gameObject) : base(gameObject)
	{
		// Gives the time between aim toggles.
		aimTimer = new LogicTimer(1f, 10f);
		weaponController = gameObject.GetComponent<AIWeaponController>();

		locomotionController.isAiming = false;
		// Done from the start, so IsDone is true while the guard stays in cover.
		isDone = true;
	}

	/// <summary>
	/// Runs once per frame
	/// </summary>
	public override void Update()
	{
		if (aimTimer.Check())
		{
			locomotionController.isAiming = !locomotionController.isAiming;
			// Each toggle also flips a coin for aiming over the wall.
			locomotionController.aimOverWall = Random.Range(0f, 1f) > 0.5f;

			aimTimer.Reset();
		}

		// Aiming stops with an empty magazine, and the timer is reset so aiming does not resume
		// right away.
		if (locomotionController.isAiming && weaponController.currentWeapon.currentMagazine.currentBulletCount == 0)
		{
			locomotionController.isAiming = false;
			aimTimer.Reset();
		}
	}
}
