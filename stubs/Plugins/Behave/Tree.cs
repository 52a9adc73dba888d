// Stand-in for the Behave runtime: a behaviour tree of selectors, sequences, parallels and actions, ticked over the agent's action handlers.
using System.Collections.Generic;

namespace Behave.Runtime
{
	public enum BehaveResult
	{
		Running,
		Success,
		Failure
	}

	// The agent a tree runs for: it owns the action handlers.
	public interface IAgent
	{
	}

	public delegate BehaveResult ActionHandler(Tree sender);

	public delegate void ResetHandler(Tree sender);

	// A node of a tree. Context, when not -1, is the context the node and its children run in (Tree.ActiveContext).
	public abstract class Node
	{
		public int Context = -1;

		internal BehaveResult Tick(Tree tree)
		{
			int outer = tree.ActiveContext;
			if (Context != -1)
				tree.ActiveContext = Context;
			BehaveResult result = OnTick(tree);
			tree.ActiveContext = outer;
			return result;
		}

		internal void Reset(Tree tree)
		{
			int outer = tree.ActiveContext;
			if (Context != -1)
				tree.ActiveContext = Context;
			OnReset(tree);
			tree.ActiveContext = outer;
		}

		protected abstract BehaveResult OnTick(Tree tree);

		protected abstract void OnReset(Tree tree);
	}

	// Ticks its children in order until one fails or runs; succeeds when all have succeeded. A running child is resumed on the next tick.
	public class Sequence : Node
	{
		private readonly Node[] m_Children;
		private int m_Current;

		public Sequence(params Node[] children)
		{
			m_Children = children;
		}

		protected override BehaveResult OnTick(Tree tree)
		{
			while (m_Current < m_Children.Length)
			{
				BehaveResult result = m_Children[m_Current].Tick(tree);
				if (result == BehaveResult.Running)
					return result;
				if (result == BehaveResult.Failure)
				{
					m_Current = 0;
					return result;
				}
				m_Current++;
			}
			m_Current = 0;
			return BehaveResult.Success;
		}

		protected override void OnReset(Tree tree)
		{
			if (m_Current < m_Children.Length)
				m_Children[m_Current].Reset(tree);
			m_Current = 0;
		}
	}

	// A priority selector: each tick tries its children from the first until one succeeds or runs; a lower child
	// that was running is reset when a higher one takes over. Fails when every child has failed.
	public class Selector : Node
	{
		private readonly Node[] m_Children;
		private int m_Running = -1;

		public Selector(params Node[] children)
		{
			m_Children = children;
		}

		protected override BehaveResult OnTick(Tree tree)
		{
			for (int i = 0; i < m_Children.Length; i++)
			{
				BehaveResult result = m_Children[i].Tick(tree);
				if (result == BehaveResult.Failure)
					continue;
				if (m_Running != -1 && m_Running != i)
					m_Children[m_Running].Reset(tree);
				m_Running = result == BehaveResult.Running ? i : -1;
				return result;
			}
			m_Running = -1;
			return BehaveResult.Failure;
		}

		protected override void OnReset(Tree tree)
		{
			if (m_Running != -1)
				m_Children[m_Running].Reset(tree);
			m_Running = -1;
		}
	}

	// Ticks every child on each tick: fails as soon as one fails (the others are reset), runs while any
	// child runs, succeeds once all have succeeded.
	public class Parallel : Node
	{
		private readonly Node[] m_Children;

		public Parallel(params Node[] children)
		{
			m_Children = children;
		}

		protected override BehaveResult OnTick(Tree tree)
		{
			BehaveResult result = BehaveResult.Success;
			for (int i = 0; i < m_Children.Length; i++)
			{
				BehaveResult child = m_Children[i].Tick(tree);
				if (child == BehaveResult.Failure)
				{
					OnReset(tree);
					return child;
				}
				if (child == BehaveResult.Running)
					result = child;
			}
			return result;
		}

		protected override void OnReset(Tree tree)
		{
			for (int i = 0; i < m_Children.Length; i++)
				m_Children[i].Reset(tree);
		}
	}

	// An action: Init when it starts (Success goes on to Tick in the same tick), Tick while it runs, Reset once it
	// has ended or is interrupted. A missing Init counts as Success; a missing Reset does nothing.
	public class ActionNode : Node
	{
		private readonly int m_ID;
		private readonly string m_StringParameter;
		private readonly float m_FloatParameter;
		private readonly ActionHandler m_Init;
		private readonly ActionHandler m_Tick;
		private readonly ResetHandler m_Reset;
		private bool m_Started;

		public ActionNode(int id, string stringParameter, float floatParameter, ActionHandler init, ActionHandler tick, ResetHandler reset)
		{
			m_ID = id;
			m_StringParameter = stringParameter;
			m_FloatParameter = floatParameter;
			m_Init = init;
			m_Tick = tick;
			m_Reset = reset;
		}

		protected override BehaveResult OnTick(Tree tree)
		{
			Activate(tree);
			if (!m_Started)
			{
				BehaveResult init = m_Init != null ? m_Init(tree) : BehaveResult.Success;
				if (init != BehaveResult.Success)
				{
					if (init == BehaveResult.Failure)
						End(tree);
					return init;
				}
				m_Started = true;
			}
			Activate(tree);
			BehaveResult result = m_Tick(tree);
			if (result != BehaveResult.Running)
				End(tree);
			return result;
		}

		protected override void OnReset(Tree tree)
		{
			if (m_Started)
				End(tree);
		}

		private void Activate(Tree tree)
		{
			tree.ActiveID = m_ID;
			tree.ActiveStringParameter = m_StringParameter;
			tree.ActiveFloatParameter = m_FloatParameter;
		}

		private void End(Tree tree)
		{
			m_Started = false;
			if (m_Reset != null)
			{
				Activate(tree);
				m_Reset(tree);
			}
		}
	}

	public class Tree
	{
		public readonly IAgent Agent;
		private readonly Node m_Root;

		// What the action being run reads: its context, its id and its parameters.
		public int ActiveContext = -1;
		public int ActiveID = -1;
		public string ActiveStringParameter;
		public float ActiveFloatParameter;

		public Tree(IAgent agent, Node root)
		{
			Agent = agent;
			m_Root = root;
		}

		public BehaveResult Tick()
		{
			return m_Root.Tick(this);
		}

		// Ends whatever is running, so the next Tick starts from the root.
		public void Reset()
		{
			m_Root.Reset(this);
		}
	}
}
