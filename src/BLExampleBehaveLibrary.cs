using Behave.Runtime;

/// <summary>
/// The example behaviour library: TreeType1 runs its one action, Action1.
/// </summary>
public static class BLExampleBehaveLibrary
{
	public enum TreeType
	{
		TreeType1
	}

	public enum ActionType
	{
		Action1
	}

	public static Tree InstantiateTree(TreeType type, IAgent agent)
	{
		BAExampleBehaveLibrary_ExampleBlueprint a = (BAExampleBehaveLibrary_ExampleBlueprint)agent;
		return new Tree(agent, new ActionNode((int)ActionType.Action1, null, 0f, a.InitAction1Action, a.TickAction1Action, a.ResetAction1Action));
	}
}
