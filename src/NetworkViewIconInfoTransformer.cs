using UnityEngine;

/// <summary>
/// Power node: cracking it hacks its transformer in the level, which the tactical map can then
/// overload. The hacker cannot leave the node while the crack runs.
/// </summary>
public class NetworkViewIconInfoTransformer : NetworkViewIconInfo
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
		TransformerIObject transformer = GetRelatedInteractableObject() as TransformerIObject;
		if (transformer != null && (GameInfo.IsSingle() || GameInfo.gameRole == GameRole.MC))
		{
			transformer.HackTransformer();
		}
		base.OnFinishCrackNode();
	}

	/// <summary>
	/// A transformer hacked but not yet overloaded goes back to normal too.
	/// </summary>
	public override void ResetStatus()
	{
		base.ResetStatus();
		currentState = State.Idle;
		TransformerIObject transformer = GetRelatedInteractableObject() as TransformerIObject;
		if (transformer != null)
		{
			transformer.ResetIfHacked();
		}
	}
}
