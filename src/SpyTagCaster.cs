/*
 * Casts a ray from this transform each LateUpdate to find the ISpyTaggable under the player's aim
 * and drives its hover callbacks. In Update, the mark-object key either tags that object and
 * raises ObjectTagged, or posts the object's refusal message. lastKnownSpyTaggable and
 * startedTaggingCurrentTaggable carry hover state between frames: the raycast writes them, the key
 * handler reads them, and CleanUp ends the hover and resets both. The component removes itself for
 * the MC role, and dialog, chat, disabling or the local avatar dying all stop it and clear the
 * hover.
 */
using UnityEngine;

public class SpyTagCaster : MonoBehaviour 
{
	public delegate void ObjectTaggedHandler( ISpyTaggable taggedObject );
	public event ObjectTaggedHandler ObjectTagged;

	/// <summary>
	/// A ray that reaches nothing within 35 units ends any current hover.
	/// </summary>
	private const float MAX_CAST_DIST = 35f;
	
	private ISpyTaggable lastKnownSpyTaggable;
	/// <summary>
	/// True only while the current target passed CanBeTagged and received OnTagHoverStart; the key
	/// tags only in this state.
	/// </summary>
	private bool startedTaggingCurrentTaggable;

	private PlayerHealth playerHealth;

	private void Awake()
	{
		if (GameInfo.gameRole == GameRole.MC)
		{
			Destroy( this );
		}
	}

	private void Start()
	{
		playerHealth = GameInfoHelper.GetMyAvatar().GetComponent<PlayerHealth>();
		playerHealth.PlayerDiesEvent += PlayerDied;
	}

	private void OnDestroy()
	{
		if ( playerHealth != null )
		{
			playerHealth.PlayerDiesEvent -= PlayerDied;
		}
	}

	private void PlayerDied()
	{
		SetCasterActive( false );
	}

	public void SetCasterActive( bool isActive )
	{
		enabled = isActive;
	}

	private void OnDisable()
	{
		if ( Application.isPlaying )
		{
			CleanUp();
		}
	}

	private void Update()
	{
		if ( !MissionFlowManager.gameHasStarted )
		{
			return;
		}

		// Stop ray casting if we are in a dialog or role has changed to mc
		if ( ConversationHUDManager.instance.CurrentHUDState == ConversationHUDManager.HUDState.Dialog ||
		     GameInfo.gameRole == GameRole.MC || 
		     GameInfo.IsChatOpened )
		{
			CleanUp();
			return;
		}

		CheckForTagControls();	
	}

	private void LateUpdate()
	{
		if ( !MissionFlowManager.gameHasStarted )
		{
			return;
		}

		if ( ConversationHUDManager.instance.CurrentHUDState == ConversationHUDManager.HUDState.Dialog )
		{
			CleanUp();
			return;
		}

		RaycastForTaggable();
	}

	private void CheckForTagControls()
	{
		if ( LAInput.GetKeyDown( Controls.Spy.MarkObject ) )
		{
			if ( lastKnownSpyTaggable != null )
			{
				if ( startedTaggingCurrentTaggable )
				{
					lastKnownSpyTaggable.OnTagged();
					
					if ( ObjectTagged != null )
					{
						ObjectTagged( lastKnownSpyTaggable );
					}
				}
				else
				{
					string reportMessage;
					// When not started, the last hover check failed CanBeTagged, so it is asked
					// again here only to get a message to show.
					lastKnownSpyTaggable.CanBeTagged( out reportMessage );
					
					if ( !string.IsNullOrEmpty( reportMessage ) )
					{
						AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage( reportMessage );
					}
				}
			}

			else
			{
				AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage( "Error_SpyTagInvalidObject" );
			}
		}	
	}

	public void RaycastForTaggable()
	{
		Ray ray = new Ray(transform.position, transform.forward);

		RaycastHit hit;
		
		if ( Physics.Raycast( ray, out hit, MAX_CAST_DIST, MiscUtils.MakeLayerMask( new string[] { "IgnoreCharacter", "Default", "SecurityCamera", "Door", "FenceDoor", "AI" } ) ) )
		{
			// Only the first ISpyTaggable component on the hit transform is used, since both
			// branches below return.
			Component[] iSpyTaggables = hit.transform.GetComponents( typeof(ISpyTaggable) );

			for ( int i = 0; i < iSpyTaggables.Length; ++i )
			{
				if ( iSpyTaggables[i] is ISpyTaggable )
				{
					ISpyTaggable newTaggable = (ISpyTaggable)iSpyTaggables[i];
					string outputMessage;
					
					// Same target as last frame: continue or restart its hover while it can be
					// tagged, otherwise end the hover but keep it as the last target so a later
					// frame can restart it.
					if ( newTaggable == lastKnownSpyTaggable )
					{
						if ( lastKnownSpyTaggable.CanBeTagged( out outputMessage ) )
						{
							if ( !startedTaggingCurrentTaggable )
							{
								newTaggable.OnTagHoverStart( hit.point );
								startedTaggingCurrentTaggable = true;
							}
							else
							{
								newTaggable.OnTagHover( hit.point );
							}
						}
						else
						{
							newTaggable.OnTagHoverFinished();
							startedTaggingCurrentTaggable = false;
						}

						return;
					}
					
					CleanUp();
					
					lastKnownSpyTaggable = newTaggable;

					if ( newTaggable.CanBeTagged( out outputMessage ) )
					{
						newTaggable.OnTagHoverStart( hit.point );
						startedTaggingCurrentTaggable = true;	
					}
					return;
				}
			}
		}

		if ( lastKnownSpyTaggable != null )
		{
			lastKnownSpyTaggable.OnTagHoverFinished();
			lastKnownSpyTaggable = null;
			startedTaggingCurrentTaggable = false;
		}
	}

	private void CleanUp()
	{
		if ( lastKnownSpyTaggable != null )
		{
			lastKnownSpyTaggable.OnTagHoverFinished();
			lastKnownSpyTaggable = null;
			startedTaggingCurrentTaggable = false;
		}
	}
}
