/*
 * Shows a hacker avatar marker on the Agent's screen over the object tied to the hacker's current
 * network node. Awake creates the marker hidden and Start subscribes to node changes. Each change
 * either targets a camera, door or PC object or hides the marker. LateUpdate then places the
 * marker at the target's screen position and hides it during dialog or while the HUD is visible.
 */
using UnityEngine;

public class HackerAvatarPresence : MonoBehaviour 
{
	public GameObject hackerAvatarVisPrefab;
	
	private GameObject hackerAvatarVisGo;
	private SetAlphaIfOccludedSprite setAlphaIfOccludedSprite;
	private InteractableObject currentTarget;
	private Camera cam;
	
	void Awake ()
	{
		hackerAvatarVisGo = NGUITools.AddChild(gameObject, hackerAvatarVisPrefab);
		hackerAvatarVisGo.transform.parent = transform;
		setAlphaIfOccludedSprite = hackerAvatarVisGo.GetComponent<SetAlphaIfOccludedSprite>();
		SetHackerAvatarActive(false);
	}	
	
	void Start ()
	{
		// Relies on HackersControls.instance being set by the time Start runs.
		HackersControls.instance.CurrentHackerNodeChanged += OnCurrentHackerNodeChanged;
	}
	
	void LateUpdate ()
	{
		if (!MissionFlowManager.gameHasStarted || GameInfo.gameRole != GameRole.Agent || currentTarget == null)
			return;
		
		// The agent camera is fetched once and then reused on later frames.
		if (GameInfo.gameRole == GameRole.Agent && cam == null)
		{
			cam = GameInfoHelper.GetAgentCamera().camera;
		}
		
		UIUtil.IconScreenData screenData = UIUtil.GetRelativeScreenPos(cam, currentTarget.transform.position);
		hackerAvatarVisGo.transform.localPosition = screenData.position;
		
		// only show the visualizer when we are not in dialog and when the HUD is not visible (in map mode - trying to show a node assigned mission to go to)
		bool shouldShowVisualizer = !(ConversationHandler.instance.CurrentHUDState == ConversationHUDManager.HUDState.Dialog) && !PlayerControls.instance.IsHUDVisible();
		
		hackerAvatarVisGo.SetActive(shouldShowVisualizer);
	}
	
	void OnCurrentHackerNodeChanged (NetworkViewIconInfo node)
	{
		switch (node.type)
		{
		case NetWorkViewTypeIcons.SurveillanceCamera:
		case NetWorkViewTypeIcons.Door:
		case NetWorkViewTypeIcons.PC:
		case NetWorkViewTypeIcons.PCHomenode:
			
			InteractableObject io = node.GetRelatedInteractableObject();
			if (io != null)
			{
				SetHackerAvatarOn(io);	
			}
			else
			{
				SetHackerAvatarActive(false);	
			}
			break;
		default:
			SetHackerAvatarActive(false);	
			break;
		}
	}
	
	void SetHackerAvatarOn (InteractableObject io)
	{
		currentTarget = io;
		setAlphaIfOccludedSprite.objectToCheckPos = io.transform;
		SetHackerAvatarActive(true);
	}
	
	void SetHackerAvatarActive (bool isActive)
	{
		// Clearing the target makes LateUpdate return early, so the marker stays hidden until a
		// new target is set.
		if (!isActive)
			currentTarget = null;
		hackerAvatarVisGo.SetActive(isActive);
	}
}
