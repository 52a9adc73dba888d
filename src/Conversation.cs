using System;

using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// A conversation encapsulates all the data for a conversation from CLocalData and combines it with
/// conversation and scene participants from the level.
/// This data structure is also what gets passed in for networking.
/// </summary>
public class Conversation
{
	#region Data Members
	
	private CNodeStructure _nodeStructure;	// structure the conversation will use on play
	private string _xmlName = null;			// used to pull settings form inside a level
	/// <summary>
	/// Story dictionary keys derived from the structure name, e.g. "Intro" gives "Intro_Played".
	/// </summary>
	private string _xmlNamePlayed = null;
	private string _xmlPlayOnlyOnce = null;
	private string _xmlIsProximityTriggered = null;
	
	private string[] _participantBindNames = null;
	
	private ConversationParticipant[] _participants = null;		// all participants of the conversation, also includes the owner if owner or AIBark
	private HealthBase[] _participantsHealthBase = null;
	private AIKnowledge[] _participantsAIKnowledge = null;
	
	private GameObject _conversationOwner = null;		// the target gameobject for AI bark conversations
	private HealthBase _ownerHealthBase = null;
	private AIKnowledge _ownerAIKnowledge = null;
	
	/// <summary>
	/// Starts at -1 until set by the creator or copied from a network DTO.
	/// </summary>
	public int Priority = -1;		// used to sort competing conversations
	
	/// <summary>
	/// The CPlaybackContext reflecting this conversation being played.
	/// </summary>
	public CPlaybackContext CurrentPlaybackContext = null;
	
	public ConversationSceneTrigger SceneTrigger = null;	// the scene component that started this conversation
	
	private readonly List<ConversationCondition> _conversationRunningConditions = new List<ConversationCondition>();
	
	#endregion
	
	#region Public Interfaces
	
	public CNodeStructure NodeStructure
	{
		set
		{
			_nodeStructure = value;
			// Assigning null throws here, so a structure must be set before XMLName or the story
			// keys are used.
			_xmlName = value.Name;
			
			// Calculated these here rather than using a property because they are used a ton and one boundscheck will suffice instead of many.
			// Hopefully these same strings are also held in memory and don't need to be recomputed each time.
			_xmlNamePlayed = _xmlName + "_Played";
			_xmlPlayOnlyOnce = _xmlName + "_OnlyPlayOnce";
			_xmlIsProximityTriggered = _xmlName + "_IsProximityTriggered";
		}
		
		get
		{
			return _nodeStructure;
		}
	}
	
	public string XMLName
	{
		get
		{
			return _xmlName;
		}
	}
	
	public bool IsDialog
	{
		get
		{
			if( NodeStructure == null )
			{
				return false;
			}
			
			return NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.ConversationCinematic;
		}
	}
	
	public bool HasPlayed
	{
		// Only the presence of the key matters, not its stored value.
		get { return LocalStoryDictionary.instance.StoryDictionary.ContainsKey( _xmlNamePlayed ); }
	}
	
	public bool PlayOnlyOnce
	{
		get
		{
			if( NodeStructure == null )
			{
				// A null conversation can only be played once
				return true;
			}
			
			// Get the play only once override from the level
			if( LocalStoryDictionary.instance.HasKey( _xmlPlayOnlyOnce ) )
			{
				return LocalStoryDictionary.instance.GetBool( _xmlPlayOnlyOnce );
			}
			
			// Get the play only once from the conversation structure
			return NodeStructure.Meta.OnlyPlayOnce;
		}
	}
	
	public bool IsProximityTriggered
	{
		get
		{
			if( NodeStructure == null )
			{
				// Cannot play a null conversation
				return false;
			}
			
			// Get the is proximity triggered override from the level
			if( LocalStoryDictionary.instance.HasKey( _xmlIsProximityTriggered ) )
			{
				return LocalStoryDictionary.instance.GetBool( _xmlIsProximityTriggered );
			}
			
			// Get the is proximity triggered from the conversation structure
			return NodeStructure.Meta.IsProximityTriggered;
		}
	}
	
	public string[] ParticipantBindNames
	{
		get { return NodeStructure.Meta.ParticipantBindNames; }	
	}
	#endregion
	
	#region private functions
	
	// Assumes _conversationOwner is set up somewhere before (i.e. in NetworkDTO::Instantiate)
	private void _InitParticipantLists()
	{
		if( NodeStructure.Meta.Type != CNodeStructureMeta.StructureType.AIBark )
		{
			// regular participant list
			_participants = ParticipantBindNames.Select( bn => ConversationBindNames.Instance.GetParticipantFromBindName( bn ) ).Where( p => p != null ).ToArray();
		}
		else if( NodeStructure.Meta.BarkBindName == "Player" )
		{
			_participants = new ConversationParticipant[] { ConversationBindNames.Instance.GetParticipantFromBindName( "Player" ) }.Where( p => p != null ).ToArray();
		}
		else if( Owner != null )
		{
			// create a special owner participant using the scene owner
			_participants = new ConversationParticipant[] {
				new ConversationParticipant( Owner.transform, NodeStructure.Meta.BarkBindName )
			};
		}
		else
		{
			_participants = new ConversationParticipant[0];
		}
		
		// Every participant is told about this conversation on each rebuild, including after
		// ForceParticipantReload.
		foreach( ConversationParticipant participant in _participants )
		{
			participant.RegisterConversation( this );
		}
		
		// cache the scripts that we're going to need in CanRun(), etc
		_participantsHealthBase = _participants.Select( p => p.Transform.GetComponent<HealthBase>() ).Where( hb => hb != null ).ToArray();
		_participantsAIKnowledge = _participants.Select( p => p.Transform.GetComponent<AIKnowledge>() ).Where( aik => aik != null ).ToArray();
	}
	
	/// <summary>
	/// Invalidates any cached participants and forces reloading on the next access.
	/// </summary>
	public void ForceParticipantReload()
	{
		// Clearing all three together makes the next access of any of them rebuild every list
		// consistently.
		_participants = null;
		_participantsHealthBase = null;
		_participantsAIKnowledge = null;
	}
	
	/// <summary>
	/// All participants from the conversation or the conversation owner if AIBark
	/// </summary>
	public ConversationParticipant[] Participants
	{
		get
		{
			if( _participants == null )
			{
				_InitParticipantLists();
			}
			
			return _participants;
		}
	}
	
	// This is used only privately by the CanRun getter, not to be used elsewhere.

	// The below are only used for CanRun, i.e. it's called just before the conversation is playable
	// i.e. CanRun might succeed only once in a while while conversation is in queue
	private HealthBase[] ParticipantsHealthBase
	{
		get
		{
			if( _participantsHealthBase == null )
			{
				_InitParticipantLists();
			}
			
			return _participantsHealthBase;
		}
	}
	
	// This is used only privately by the CanRun getter, not to be used elsewhere.
	private AIKnowledge[] ParticipantsAIKnowledge
	{
		get
		{
			if( _participantsAIKnowledge == null )
			{
				_InitParticipantLists();
			}
			
			return _participantsAIKnowledge;
		}
	}
	
	/// <summary>
	/// The game object which owns this conversation. Usually this is the hub server, but if this is
	/// an AI bark it will be the character who bark is directed at.
	/// </summary>
	public GameObject Owner
	{
		set
		{
			_conversationOwner = value;
			// Assigning null throws; NetworkDTO.Instantiate only assigns when the PhotonView is
			// found.
			_ownerHealthBase = value.GetComponent<HealthBase>();
			_ownerAIKnowledge = value.GetComponent<AIKnowledge>();
		}
		
		get
		{
			return _conversationOwner;
		}
	}	
	
	/// <summary>
	/// owner   - networkId of the conversation owner object or current instance ID if there is no GetPhotonView
	///  (scene objects don't have it anymore, and attempting to access them causes them to be dynamically added)
	/// (we need a stable way to identify the owner in a network game and can't E remember pointers)
	/// </summary>
	public int OwnerID
	{
		get
		{
			// call to GetPhotonView seems to cause PhotonViews to be dynamically added
			if( Owner == null )
			{
				return 0;
			}
			
			PhotonView pv = Owner.GetPhotonView();
			if( pv == null )
			{
				// Instance IDs are only meaningful locally, so such an owner is not found by
				// PhotonView.Find on other clients.
				return Owner.GetInstanceID();
			}
			
			return pv.viewID;
		}
	}
	
	/// <summary>
	/// Determines if this conversation is currently allowed to play.
	/// This will return false if players or AI are in combat/criminal etc.
	/// </summary>
	public bool CanRun
	{
		get
		{
			// If owner is there and is dead, bye
			if( _ownerHealthBase && !_ownerHealthBase.IsConscious() )
			{
				return false;
			}
			
			// --- Do life checks --- //
			// Cache healthbases for all participants
			// If any is not conscious, bye
			for( int i = 0; i < ParticipantsHealthBase.Length; i++ )
			{
				if( !ParticipantsHealthBase[i] )
				{
					continue;
				}
				
				if( !ParticipantsHealthBase[i].IsConscious() )
				{
					return false;
				}
			}
			
			// Barks may still play while AI is alert or in combat; only conversations need calm
			// participants.
			if( NodeStructure.Meta.Type != CNodeStructureMeta.StructureType.AIBark )
			{
				// --- Do combat checks --- //
				// if owner is known to anyone and combat
				if( _ownerAIKnowledge )
				{
					if(
						// Been in combat,
						_ownerAIKnowledge.beenInCombat ||
							
						// Knows about the player
						_ownerAIKnowledge.state != AIState.Patrolling ||
							
						//Criminal immediately recognized
						_ownerAIKnowledge.GetRecentCriminal() != null
					)
					{
						return false;
					}
				}
				
				// for every participant
				foreach( AIKnowledge knowledge in ParticipantsAIKnowledge )
				{
					if( !knowledge )
					{
						continue;
					}
					
					if(
						// Knows about the player
						knowledge.state != AIState.Patrolling ||
							
						// Has been in Combat
						knowledge.beenInCombat )
					{
						return false;
					}
					
					// AI has recently experienced something suspicious
					if( knowledge.GetRecentCriminal() != null )
					{
						return false;
					}
					
					// AI is fleeing
					if( knowledge.Fleeing )
					{
						return false;
					}
				}
			}
			
			// --- Finally --- //
			
			// Find other conditions
			for( int i = 0; i < _conversationRunningConditions.Count; i++ )
			{
				if( !_conversationRunningConditions[i]( this ) )
				{
					return false;
				}
			}
			
			// Else
			return true;
		}
	}
	
	#endregion
	
	#region conditions from outside scripts
	
	public delegate bool ConversationCondition( Conversation conversation );
	
	/// <summary>
	/// Returns this so conditions can be chained; adding the same delegate twice means it must be
	/// removed twice.
	/// </summary>
	public Conversation AddCondition( ConversationCondition condition )
	{
		_conversationRunningConditions.Add( condition );
		return this;
	}
	
	public Conversation RemoveCondition( ConversationCondition condition )
	{
		_conversationRunningConditions.Remove( condition );
		return this;
	}
	
	#endregion
	
	#region Network Functions
	
	/// <summary>
	/// Carries only IDs and priority; the receiving side rebuilds the structure and owner from its
	/// own data.
	/// </summary>
	[Serializable]
	public class NetworkDTO
	{
		public int StructureID;
		public int OwnerID;
		public int Priority;
		
		/// <summary>
		/// Create an empty Conversation::NetworkDTO
		/// </summary>
		public NetworkDTO()
		{
		}
		
		/// <summary>
		/// Instantiates this instance.
		/// </summary>
		public Conversation Instantiate()
		{
			// If the owner ID is not a PhotonView on this client, the conversation is created
			// without an owner.
			Conversation c = new Conversation();
			c.NodeStructure = CLocalData.Instance.GetNodeStructure( StructureID );
			
			c.Priority = Priority;
			PhotonView pv = PhotonView.Find( OwnerID );
			if( pv != null )
			{
				c.Owner = pv.gameObject;
			}
			
			return c;
		}
	}
	
	public NetworkDTO ToNetworkDTO()
	{
		NetworkDTO dto = new NetworkDTO();
		dto.StructureID = NodeStructure.ID;
		dto.OwnerID = OwnerID;
		dto.Priority = Priority;

		return dto;
	}
	#endregion
}
