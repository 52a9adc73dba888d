/*
 * Runs a Behave tree of TreeType1 with this component as its agent, ticking it every 0.1 s. The
 * tree is reset whenever a tick returns anything but Running. The action handlers only log setup,
 * tick and cleanup.
 */
using Behave.Runtime;
using UnityEngine;

public class ExampleBehaviorController : BAExampleBehaveLibrary_ExampleBlueprint
{
	private const int frequency = 10;

	private Tree behaveTree;

	private void Start()
	{
		this.behaveTree = BLExampleBehaveLibrary.InstantiateTree(BLExampleBehaveLibrary.TreeType.TreeType1, this);
		base.InvokeRepeating("TickAI", 0f, 0.1f);
	}

	private void TickAI()
	{
		if (this.behaveTree.Tick() != BehaveResult.Running)
		{
			this.behaveTree.Reset();
		}
	}

	public override BehaveResult InitAction1Action(Tree sender)
	{
		Debug.Log("Setup");
		return BehaveResult.Success;
	}

	public override BehaveResult TickAction1Action(Tree sender)
	{
		Debug.Log("Tick");
		return BehaveResult.Success;
	}

	public override void ResetAction1Action(Tree sender)
	{
		Debug.Log("Cleanup");
	}
}
