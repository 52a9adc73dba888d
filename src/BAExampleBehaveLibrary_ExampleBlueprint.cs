using UnityEngine;
using Behave.Runtime;

/// <summary>
/// The agent side of BLExampleBehaveLibrary: Init succeeds, Tick fails and Reset does nothing
/// unless overridden.
/// </summary>
public abstract class BAExampleBehaveLibrary_ExampleBlueprint : MonoBehaviour, IAgent
{
	public virtual BehaveResult InitAction1Action(Tree sender)
	{
		return BehaveResult.Success;
	}

	public virtual BehaveResult TickAction1Action(Tree sender)
	{
		return BehaveResult.Failure;
	}

	public virtual void ResetAction1Action(Tree sender)
	{
	}
}
