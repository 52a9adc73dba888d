using UnityEngine;

/// <summary>
/// Pressure control node: cracking it hacks its steam pipe in the level, which the tactical map can
/// then fire. The hacker cannot leave the node while the crack runs.
/// </summary>
public class NetworkViewIconInfoPressureControl : NetworkViewIconInfo
{
	public enum State
	{
		Idle,
		Hacking,
		Hacked
	}

	private State currentState;

	public State CurrentState
	{
		get { return currentState; }
	}

	public override bool ExecuteAction(string actionToExecute, float delayTime)
	{
		if (currentState != State.Idle || !base.ExecuteAction(actionToExecute, delayTime))
		{
			return false;
		}
		currentState = State.Hacking;
		return true;
	}

	protected override void OnFinishCrackNode()
	{
		currentState = State.Hacked;
		SteamPipeIObject steamPipe = GetRelatedInteractableObject() as SteamPipeIObject;
		if (steamPipe != null && (GameInfo.IsSingle() || GameInfo.gameRole == GameRole.MC))
		{
			steamPipe.HackSteamPipe();
		}
		base.OnFinishCrackNode();
	}

	/// <summary>
	/// A steam pipe hacked but not yet fired goes back to normal too.
	/// </summary>
	public override void ResetStatus()
	{
		base.ResetStatus();
		currentState = State.Idle;
		SteamPipeIObject steamPipe = GetRelatedInteractableObject() as SteamPipeIObject;
		if (steamPipe != null)
		{
			steamPipe.ResetIfHacked();
		}
	}
}
