/*
 * Keeps a registry from bind name to ConversationParticipant on one shared component, so code can
 * find the participant for a name. Registering creates and stores a participant, replacing any
 * existing one for that name. Lookups map the obsolete "Katya" name to "Player".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConversationBindNames : MonoBehaviour 
{
	private static ConversationBindNames _singleton;
	
	private const string OBSOLETE_KATYA_BINDNAME = "Katya";
	
	private readonly Dictionary<string, ConversationParticipant> _registeredParticipants = new Dictionary<string, ConversationParticipant>();
	
	public static ConversationBindNames Instance
	{
		get
		{
			if( _singleton == null )
			{
				// Shares the ConversationHandler object with AssetBundlesCache when that object
				// exists.
				var go = GameObject.Find( "ConversationHandler" );
				if( go == null )
				{
					go = new GameObject( "ConversationBindNames" );
				}
				
				_singleton = NGUITools.AddMissingComponent<ConversationBindNames>( go );
			}
			
			return _singleton;
		}
	}
	
	public static ConversationParticipant RegisterBindName( string bindName, Transform transform )
	{
		return Instance._RegisterBindName( bindName, transform );
	}
	
	public static void DeregisterBindName( string bindName )
	{
		// Does nothing when no registry exists, rather than creating one.
		if( _singleton != null )
		{
			_singleton._DeregisterBindName( bindName );
		}
	}
	
	public ConversationParticipant[] Participants
	{
		// Returns a fresh array on each call, so later registry changes don't alter it.
		get { return _registeredParticipants.Values.ToArray(); }
	}
	
	public ConversationParticipant GetParticipantFromBindName( string bindName )
	{
		var actualBindName = bindName == OBSOLETE_KATYA_BINDNAME ? "Player" : bindName;
		
		// A null name passes the Katya mapping unchanged and is refused here with a warning.
		if( actualBindName == null )
		{
			Debug.LogWarning( "Do not call the get participant from bind name with a null bind name." );
			return null;
		}
		
		if( !_registeredParticipants.ContainsKey( actualBindName ) )
		{
			return null;
		}
		
		return _registeredParticipants[actualBindName];
	}
	
	private ConversationParticipant _RegisterBindName( string bindName, Transform transform )
	{
		// Re-registering a name overwrites the entry and returns the new participant.
		return _registeredParticipants[bindName] = new ConversationParticipant( transform, bindName );
	}
	
	private void _DeregisterBindName( string bindName )
	{
		if( _registeredParticipants.ContainsKey( bindName ) )
		{
			_registeredParticipants.Remove( bindName );
		}
	}
	
	private void OnDestroy()
	{
		if( _singleton == this )
		{
			_singleton = null;
		}
		
		_registeredParticipants.Clear();
	}
}
