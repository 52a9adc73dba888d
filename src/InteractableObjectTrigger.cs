/*
 * Decides when the local player's character is close enough to an interactable object, and tells
 * that object's InteractableObject to show or remove its prompt. OnTriggerEnter sets
 * playerDetected and isPlayerInside. Each Update then re-measures the horizontal distance against
 * this object's SphereCollider or CapsuleCollider, and calls ExitTrigger once the player is out of
 * range. For pickable objects, the prompt waits until a ray from the player's head reaches the
 * object, and hasententered stops EnterTrigger from repeating every frame. Start classifies the
 * object once (pickable, keypad, level transition), and OnTriggerEnter uses these flags to filter
 * prompts.
 */
using UnityEngine;

public class InteractableObjectTrigger : MonoBehaviour
{
	/// <summary>
	/// Set by OnTriggerEnter and cleared by the distance checks; while false, CheckDistanceToPlayer
	/// does nothing.
	/// </summary>
	protected bool playerDetected = false;
	private bool isPlayerInside = false;
	protected bool isPickableObject = false;
	protected bool isKeyPad = false;
	protected bool isLeveltransition = false;
	Transform pickableObjectTransform;
	int layerMask;
	/// <summary>
	/// Latch for the visibility check: true after EnterTrigger has run for a pickable object, and
	/// reset by ExitTrigger so the next sighting prompts again.
	/// </summary>
	bool hasententered = false;

	public bool IsPlayerInside {
		get{return isPlayerInside;}
		set{isPlayerInside = value;}
	}

	// Use this for initialization
	public virtual void Start ()
	{
		gameObject.layer = 2; // Ignore Raycast layer

		// Collects the listed layers plus layer 2, then inverts the mask so the visibility ray
		// ignores these layers and can hit everything else.
		layerMask = 1 << LayerMask.NameToLayer(("AssetBundlesTrigger"));
		layerMask |= 1 << 2;
		layerMask |= 1 << LayerMask.NameToLayer(("Player"));
		layerMask |= 1 << LayerMask.NameToLayer(("HitBox"));
		layerMask |= 1 << LayerMask.NameToLayer(("Cover"));
		layerMask |= 1 << LayerMask.NameToLayer(("MinimapActive"));
		layerMask |= 1 << LayerMask.NameToLayer(("MinimapInactive"));
		layerMask = ~layerMask;

		// Pickable lookup: first the parent's own InteractableObject, if it also has a
		// PickableIObject; otherwise any PickableIObject among the parent's children. io may still
		// be null afterwards.
		InteractableObject io = transform.parent.GetComponent<InteractableObject>(); 
		if(io!=null && io.GetComponent<PickableIObject>()) {
			pickableObjectTransform = io.transform;
			isPickableObject = true;
		} else {
			io = transform.parent.GetComponentInChildren<PickableIObject>();
			if(io!=null) {
				pickableObjectTransform = io.transform;
				isPickableObject = true;
			}
		}

		// io here is whatever the pickable search left. If that is not a keypad, io is replaced by
		// the first InteractableObject under the parent. The exact type is compared, so subclasses
		// of SecurityKeyPad do not count.
		if(io!=null && io.GetType()==typeof(SecurityKeyPad)){
			isKeyPad = true;
		}
		else{
			io = transform.parent.GetComponentInChildren<InteractableObject>(); 
			if(io!=null && io.GetType()==typeof(SecurityKeyPad)){
				isKeyPad = true;
			}
		}

		// Same test for a level transition, starting from whatever io now holds.
		if(io!=null && io.GetType()==typeof(LevelTransitionIObject)){
			isLeveltransition = true;
		}
		else{
			io = transform.parent.GetComponentInChildren<InteractableObject>(); 
			if(io!=null && io.GetType()==typeof(LevelTransitionIObject)){
				isLeveltransition = true;
			}
		}
	}

	// calculate if the player is inside the interactable object zone, 
	// not using a collider trigger since it fails sometimes, Unity3D bug
	public void CheckDistanceToPlayer(){  
		// Runs only between a trigger enter and the distance-based exit. If both colliders exist,
		// the sphere check is used.
		if(playerDetected){             
			SphereCollider col = GetComponent<SphereCollider>();  
			CapsuleCollider col2 = GetComponent<CapsuleCollider>();
			if(col != null){
				CheckDitanceSphereCollider(col);
			} else if(col2 != null){
				CheckDitanceCapsuleCollider(col2);
			}
		}
	}


	protected virtual void Update(){

		if((GameInfo.IsThirdPersonPlayer()||GameInfo.IsSingle())){ 
			if(MissionFlowManager.gameHasStarted){
				CheckDistanceToPlayer(); 
				// Pickable objects get their prompt from the visibility check, not from
				// OnTriggerEnter.
				if(isPickableObject){
					CheckVisibleToCamera();
				}
			}
		}
	}

	#region debug
	/// <summary>
	/// Editor gizmo: draws in red the same head-to-object line that CheckVisibleToCamera casts
	/// along.
	/// </summary>
	void OnDrawGizmos() {
		if(isPickableObject && isPlayerInside)
		{
			Transform pc = GameInfoHelper.GetPlayerGameObject().GetComponent<Joints>().head;
			Vector3 spy_position = new Vector3(GameInfoHelper.GetPlayerGameObject().GetComponent<Joints>().head.position.x, pc.position.y, pc.position.z);            
			Ray ray = new Ray(spy_position, (pickableObjectTransform.position - spy_position).normalized );
			RaycastHit hitInfo = new RaycastHit();
			Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask);
			Gizmos.color = Color.red;
			Gizmos.DrawLine(pickableObjectTransform.position, spy_position);
		}
	}
	#endregion

	private void CheckVisibleToCamera(){
		if(isPlayerInside){
			RaycastHit hitInfo = new RaycastHit();
			Transform pc = GameInfoHelper.GetPlayerGameObject().GetComponent<Joints>().head;
			// The ray starts at the player's head and points at the pickable object. The object
			// counts as visible only when it is the first collider hit outside the masked layers.
			Vector3 spy_position = new Vector3(GameInfoHelper.GetPlayerGameObject().GetComponent<Joints>().head.position.x, pc.position.y, pc.position.z);
			Ray ray = new Ray(spy_position, (pickableObjectTransform.position - spy_position).normalized );
			RaycastHit hitInfo2 = new RaycastHit();
			Physics.Raycast(ray, out hitInfo2, Mathf.Infinity, layerMask);
			if(hitInfo.transform != null && (hitInfo.transform.gameObject == pickableObjectTransform.gameObject)
				|| (hitInfo2.transform != null && hitInfo2.transform.gameObject == pickableObjectTransform.gameObject))
			{
				// EnterTrigger fires only on the change from unseen to seen. The exit passes false
				// so isPlayerInside stays true, and the check keeps running while the player
				// remains in the zone.
				if(!hasententered){
					hasententered = true;
					EnterTrigger();
				}
			} else if(hasententered){
				ExitTrigger(false);
			}
		}
	}

	public void CheckDitanceSphereCollider(SphereCollider col){
		if(col != null)
		{
			Vector3 spy_position = GameInfoHelper.GetPlayerGameObject().transform.position;
			// Heights are flattened to zero, so only horizontal distance matters.
			spy_position.y = 0f;

			float distanceToPlayer = Vector3.Distance(new Vector3(transform.position.x,0f,transform.position.z), spy_position);

			// Uses a fraction of the collider radius: with radius 5, the player is dropped beyond
			// 2 units. col.radius is the collider's unscaled local value.
			if(distanceToPlayer > col.radius/2.5f)
			{
				playerDetected = false;
				ExitTrigger(true);
			}
		}
	}

	public void CheckDitanceCapsuleCollider(CapsuleCollider col){
		if(col != null && MissionFlowManager.gameHasStarted)
		{
			GameObject playerGO = GameInfoHelper.GetPlayerGameObject();

			if(playerGO==null) {
				return;
			}

			Vector3 spy_position = playerGO.transform.position;	
			spy_position.y = 0f;                      

			float distanceToPlayer = Vector3.Distance(new Vector3(transform.position.x,0f,transform.position.z), 
				new Vector3(spy_position.x,0f,spy_position.z));

			// Here the margin is added instead: with radius 1.5, the exit happens beyond 2.0
			// units.
			if(distanceToPlayer > col.radius+0.5f) {
				playerDetected = false;
				ExitTrigger(true);
			}
		}
	}

	// called when a gameobject enters the trigger zone
	public virtual void OnTriggerEnter(Collider col)
	{
		if(GameInfo.IsThirdPersonPlayer(col)) { 
		
			if(col.tag.Equals("PlayerAlnevan")){ 
				// In the MC role the PlayerAlnevan character never gets keypad or level transition
				// prompts.
				if(GameInfo.gameRole == GameRole.MC) {
		
					if(isKeyPad || isLeveltransition){ 
						return;
					}
				}
			}
			

			// Only the object returned as the local player counts. Non-pickables prompt at once
			// and receive the player reference; pickables wait for CheckVisibleToCamera.
			if(GameInfoHelper.GetPlayerGameObject() == col.transform.gameObject) 
			{
				if(!isPickableObject)
				{
					EnterTrigger(col.gameObject);
				}

				// Both flags start the per-frame distance and visibility checks in Update.
				playerDetected = true;
				isPlayerInside = true;
			}				                
		}         
	}



	/// <summary>
	/// Marks the parent's InteractableObject (or the first one among the parent's children) as in
	/// range, and asks it for its prompt. When called from the visibility check, playerGameObject
	/// stays null.
	/// </summary>
	private void EnterTrigger(GameObject playerGameObject = null) {
		
	
		InteractableObject io = transform.parent.GetComponent<InteractableObject>(); 
		if(io!=null) {
			io.playerGameObjet = playerGameObject;
			io.isPlayerInRange = true;
			io.SendPromptMessage();
		} else {
			io = transform.parent.GetComponentInChildren<InteractableObject>(); 
			if(io!=null) {
				io.playerGameObjet = playerGameObject;
				io.isPlayerInRange = true;
				io.SendPromptMessage();
			}
		}
	}

	// called when a player exit the zone
	public virtual void OnTriggerExit(Collider col)
	{
		if(GameInfo.IsThirdPersonPlayer(col)) 
		{ 
			if(GameInfoHelper.GetPlayerGameObject() == col.transform.gameObject) 
			{                				
				ExitTrigger(true);
			}
		}
	}

	/// <summary>
	/// Undoes EnterTrigger on the same object. With checkIfPlayerLeft true, isPlayerInside is
	/// cleared and the visibility checks stop; with false, they continue.
	/// </summary>
	private void ExitTrigger(bool checkIfPlayerLeft = true) {

		InteractableObject io = transform.parent.GetComponent<InteractableObject>(); 
		if(io!=null) {
			io.isPlayerInRange = false;
			io.MarkSelected(false);
			io.RemovePromptMessage();
		} else {
			io = transform.parent.GetComponentInChildren<InteractableObject>(); 
			if(io!=null) {
				io.isPlayerInRange = false;
				io.MarkSelected(false);
				io.RemovePromptMessage();
			}
		}

		hasententered = false;

		if(checkIfPlayerLeft) {
			isPlayerInside = false;
		}


		
	}

	public void DestroyPickableObject(){
	}
}
