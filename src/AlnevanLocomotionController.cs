/*
 * Picks the movement state object for the Alnevan agent from navmesh control, dialog, zoom and
 * default movement.
 */
using UnityEngine;

public class AlnevanLocomotionController : AgentLocomotionController 
{
	
	#region engine methods

	protected override void Awake()
	{
		base.Awake();
	}

	// creates a new state to handle movement logic
	protected override void ManageState() 
	{	
		// Checks run in priority order: navmesh, dialog, zoom, normal. A new state is built only
		// when the type changes, so an existing state keeps its data across frames.
		if( IsNavmeshControlled() ) 
		{
			if(state.GetType() != typeof(AgentNavmeshMove)) 
				state = new AgentNavmeshMove(gameObject);
		} 
		else if( ConversationHandler.IsInDialog () )
		{
			if(state.GetType() != typeof(AgentDialogMove))
				state = new AgentDialogMove(gameObject); 
		}
		else if (zoomController.isZooming) 
		{
			if(state.GetType() != typeof(AgentStrafe)) 
                state = new AgentStrafe(gameObject);	
		}
		else if(state.GetType() != typeof(AgentNormalMove)) 
            state = new AgentNormalMove(gameObject);	
				
	}
	#endregion
}
