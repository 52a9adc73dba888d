using UnityEngine;
using Behave.Runtime;

namespace BehaveLibEbuild
{
	/// <summary>
	/// The agent side of BLBehaveLibrary: its trees call these handlers with the action's string
	/// and float parameters, the agent and the action's data. Init succeeds, Tick fails and Reset
	/// does nothing unless overridden.
	/// </summary>
	public abstract class BABehaveLibrary_DefaultAIBlueprint : MonoBehaviour, IAgent
	{
		public virtual BehaveResult InitCoreBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
		{
			return BehaveResult.Success;
		}

		public virtual BehaveResult TickCoreBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
		{
			return BehaveResult.Failure;
		}

		public virtual void ResetCoreBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
		{
		}

		public virtual BehaveResult TickAlternativeBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
		{
			return BehaveResult.Failure;
		}

		public virtual void ResetAlternativeBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
		{
		}
	}
}
