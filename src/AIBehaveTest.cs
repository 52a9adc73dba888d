/*
 * Runs a behaviour tree from a coroutine, ticking it every 0.1 seconds and resetting it whenever a
 * tick returns anything other than Running. The tree's action callbacks do not move the character
 * themselves. Each one stores a direction and sets lastOfflineRequest, and Update applies that
 * request every frame through the CharacterController. The core action pushes right while x is
 * below 5, and the alternative action pushes slowly left.
 */
using UnityEngine;
using System.Collections;
using BehaveLibEbuild;
using Behave.Runtime;

/// <summary>
/// A simple example of how to setup and use the behaviour tree builder.
/// </summary>
public class AIBehaveTest : BABehaveLibrary_DefaultAIBlueprint
{
	/// <summary>
	/// Created in Start and ticked only by the coroutine loop there.
	/// </summary>
	private Tree aiTree;
	/// <summary>
	/// Only the two tick actions set this, and both set it to the same value. Once set it stays
	/// set, so Update keeps moving along the last requested direction.
	/// </summary>
	string lastOfflineRequest;
	Vector3 requestedDirection;



	/// <summary>
	/// Returning IEnumerator makes Unity run Start as a coroutine, so the loop below can wait
	/// between ticks.
	/// </summary>
	private IEnumerator Start()
	{

		
		// Instantiate the behavior tree on the GameObject that the root of the tree is attached to.
		// Pass this object as the agent for the tree.
		aiTree = BLBehaveLibrary.InstantiateTree(BLBehaveLibrary.TreeType.Simple, this);
       
		while (Application.isPlaying)
		{
			// Basic error checking; if our tree has exited, reset it.
			if (aiTree.Tick() != BehaveResult.Running)
			{
				// Reset lets the next Tick start the tree again instead of repeating a finished
				// result.
				aiTree.Reset();
			}
			// Ticks happen about ten times per second, independent of frame rate, while movement
			// is applied every frame in Update.
			yield return new WaitForSeconds(0.1f);
		}
	}

    private void Update()
    {
        Behave.Debugger.Debugging.Update();
        if (lastOfflineRequest == "MoveInDirection")
        {
            MoveInDirection(requestedDirection);
        }
    }

    public override BehaveResult InitCoreBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
    {
        Debug.LogWarning("InitCoreBehaviour   x");
        return base.InitCoreBehaviourAction(sender, stringParameter, floatParameter, agent, data);
    }

    public override BehaveResult TickCoreBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
    {
        Debug.LogWarning("TickCoreBehaviour");

        // At x = 4.9 this requests (1,0,0), which moves one unit per second. Once x reaches 5 it
        // returns Failure.
        if (transform.position.x < 5f)
        {
            requestedDirection = new Vector3(1f, 0f, 0f);
             
             lastOfflineRequest = "MoveInDirection";
            return BehaveResult.Running;
        }
        else
        {
            return BehaveResult.Failure;
        }
    }

    public override void ResetCoreBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
    {
        Debug.LogWarning("ResetCoreBehaviour   x");
        base.ResetCoreBehaviourAction(sender, stringParameter, floatParameter, agent, data);
    }

    public override BehaveResult TickAlternativeBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
    {
        Debug.LogWarning("TickAlternativeBehaviour   x");

        // Moves left at 0.1 units per second, a tenth of the core speed.
        requestedDirection = new Vector3(-0.1f, 0f, 0f);
        lastOfflineRequest = "MoveInDirection";

        return BehaveResult.Success;

        
    }

    public override void ResetAlternativeBehaviourAction(Tree sender, string stringParameter, float floatParameter, IAgent agent, System.Object data)
    {
        Debug.LogError("ResetAlternativeBehaviour   xxx");
        base.ResetAlternativeBehaviourAction(sender, stringParameter, floatParameter, agent, data);
    }

    private void MoveInDirection(Vector3 direction)
    {
        // The direction is scaled by deltaTime, so it acts as units per second. This expects a
        // CharacterController on the same GameObject.
        gameObject.GetComponent<CharacterController>().Move(direction * Time.deltaTime);

    }

}
