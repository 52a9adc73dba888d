/*
 * Relays animation events received on this object to footstep, AI weapon and AI animation
 * components found on it or its parents. Each public method matches an event name and calls the
 * corresponding method on a cached component, passing any argument through.
 */
using UnityEngine;


/// <summary>
/// The parent has the SecondOrderDynamics script, so the animation event will not be called when they are on this script instead.
/// </summary>
public class ForwardAnimationEventToParent : MonoBehaviour
{
	private FootSteps footsteps;
	private AIWeaponController aiWeaponController;
	private AIAnimationController aiAnimationController;

	/// <summary>
	/// The three components are looked up once here and never again, so they must already exist on
	/// this object or a parent when Start runs.
	/// </summary>
	public void Start()
	{
		footsteps = GetComponentInParent<FootSteps>();
		aiWeaponController = GetComponentInParent<AIWeaponController>();
		aiAnimationController = GetComponentInParent<AIAnimationController>();
	}

	public void BodyFall(string argument)
	{
		footsteps.BodyFall(argument);
	}
	public void Step(string argument)
	{
		footsteps.Step(argument);
	}

	public void StepSneak()
	{
		footsteps.StepSneak();
	}

	public void StepWalk()
	{
		footsteps.StepWalk();
	}

	public void StepRun()
	{
		footsteps.StepRun();
	}

	public void StepSprint()
	{
		footsteps.StepSprint();
	}

	public void UnholsterEvent()
	{
		aiWeaponController.UnholsterEvent();
	}
	public void ReleaseMagazineEvent()
	{
		aiWeaponController.ReleaseMagazineEvent();
	}
	public void MagazineInsertEvent()
	{
		aiWeaponController.MagazineInsertEvent();
	}
	public void SlideActionEvent()
	{
		aiWeaponController.SlideActionEvent();
	}
	public void NewEvent()
	{
		aiAnimationController.NewEvent();
	}
	/// <summary>
	/// Event names and targets differ here: cigarette appear and disappear call ShowPropCigarette
	/// and HidePropCigarette.
	/// </summary>
	public void ActPropCigaretteAppear()
	{
		aiAnimationController.ShowPropCigarette();

	}
	public void ActPropCigaretteDisappear()
	{
		aiAnimationController.HidePropCigarette();
	}
	/// <summary>
	/// gunType arrives as the animation event's integer parameter and is passed on unchanged.
	/// </summary>
	public void GunPropShow(int gunType)
	{
		aiAnimationController.GunPropShow(gunType);
	}
	public void GunPropHide()
	{
		aiAnimationController.GunPropHide();
	}
	public void GunPropDrop()
	{
		aiAnimationController.GunPropDrop();
	}
	public void EndgameSpecialStab()
	{
	}
	public void GasGrenadeKnockoutEvent()
	{
		aiAnimationController.GasGrenadeKnockout();
	}
	public void DialogLethalTakedownEvent()
	{
		aiAnimationController.DialogLethalTakedownEvent();
	}
}
