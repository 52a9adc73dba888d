using Behave.Runtime;

namespace BehaveLibEbuild
{
	/// <summary>
	/// The test behaviour library. Its Simple tree is a priority selector: the core behaviour while
	/// it runs or succeeds, the alternative behaviour once it fails.
	/// </summary>
	public static class BLBehaveLibrary
	{
		public enum TreeType
		{
			Simple
		}

		public enum ActionType
		{
			CoreBehaviour,
			AlternativeBehaviour
		}

		public static Tree InstantiateTree(TreeType type, IAgent agent)
		{
			BABehaveLibrary_DefaultAIBlueprint a = (BABehaveLibrary_DefaultAIBlueprint)agent;
			return new Tree(agent, new Selector(
				new ActionNode((int)ActionType.CoreBehaviour, null, 0f,
					sender => a.InitCoreBehaviourAction(sender, sender.ActiveStringParameter, sender.ActiveFloatParameter, agent, null),
					sender => a.TickCoreBehaviourAction(sender, sender.ActiveStringParameter, sender.ActiveFloatParameter, agent, null),
					sender => a.ResetCoreBehaviourAction(sender, sender.ActiveStringParameter, sender.ActiveFloatParameter, agent, null)),
				new ActionNode((int)ActionType.AlternativeBehaviour, null, 0f,
					null,
					sender => a.TickAlternativeBehaviourAction(sender, sender.ActiveStringParameter, sender.ActiveFloatParameter, agent, null),
					sender => a.ResetAlternativeBehaviourAction(sender, sender.ActiveStringParameter, sender.ActiveFloatParameter, agent, null))));
		}
	}
}
