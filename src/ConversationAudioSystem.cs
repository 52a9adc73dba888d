using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Is used by the ConversationPlaybackManager to handle all audio dialog during a playback context
/// </summary>
public class ConversationAudioSystem
{
	/// <summary>
	/// The value is unused; only key membership matters.
	/// </summary>
	private Dictionary<LA_AudioBase, bool> _activeSources; // a dictionary functions like a set because it does not allow duplicate keys
	private Dictionary<int, string> _clipNames; // used to store JallaTecClips names for the AudioClipCache. key is InstanceID of the audio is being played.
	
	/// <summary>
	/// Each bundle here holds one reference in AssetBundlesCache, given back by
	/// ReleaseAssetBundles.
	/// </summary>
	private Dictionary<string, AssetBundle> _assetBundles;	// keep ref to loaded bundle for quick lookup so we don't have to jump to AssetBundlesCache
	
	public ConversationAudioSystem( CPlaybackContext playbackContext )
	{
		PlaybackContext = playbackContext;

		_activeSources = new Dictionary<LA_AudioBase, bool>();
		_clipNames = new Dictionary<int, string>();
		_assetBundles = new Dictionary<string, AssetBundle>();
		
		// Begin loading the asset bundle as soon as possible
		AssetBundlesCache.LoadAssetBundle( PlaybackContext.NodeStructure.DefaultContext.AssetBundlePath );
	}
	
	/// <summary>
	/// Returns the Playback Context for this ConversationAudioSystem.
	/// </summary>
	public CPlaybackContext PlaybackContext { get; private set; }
	
	/// <summary>
	/// Determines whether this audio dialog system has playing any audio.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is playing; otherwise, <c>false</c>.
	/// </value>
	public bool IsPlaying
	{
		get { return _activeSources.Count > 0; }
	}
	
	/// <summary>
	/// Determines whether the specified audio file has been placed into the audio clip cache and bundle completely.
	/// </summary>
	/// <param name="audioFile">Audio file.</param>
	public bool HasResolvedAudioClip( string audioFile )
	{
		// Uses the current node's bundle, which may differ from the default bundle loaded at
		// construction.
		var bundlePath = PlaybackContext.CurrentNodeContext.AssetBundlePath;
		if( !_assetBundles.ContainsKey( bundlePath ) )
		{
			if( AssetBundlesCache.HasResolvedAssetBundle( bundlePath ) )
			{
				// The bundle is retained once per audio system and kept until ReleaseAssetBundles.
				_assetBundles[bundlePath] = AssetBundlesCache.GetAndRetainAssetBundle( bundlePath );
			}
			else
			{
				AssetBundlesCache.LoadAssetBundle( bundlePath );
				return false;
			}
		}
		
		AudioClipCache.Instance.LoadAudioClip( audioFile, _assetBundles[bundlePath] );
		return AudioClipCache.Instance.HasResolvedAudioClip( audioFile );
	}
	
	private LA_AudioBus GetRadioBusForName( CName name )
	{
		switch( name )
		{
		case CName.Alnevan:
			return AudioBusManager.GetMCVoiceBus();
			
		case CName.Josiah:
			return AudioBusManager.GetGlobalRadioBus();
			
		default:
			return AudioBusManager.GetGlobalRadioBus();
		}
	}
	
	/// <summary>
	/// Plays the audio of the specified line node.
	/// </summary>
	/// <returns>The script line.</returns>
	/// <param name="node">Line node to play audio on.</param>
	/// <param name="elapsedTimeSeconds">The timepoint to start the audio from.</param>
	public LA_AudioBase PlayScriptLine( CNode node, float elapsedTimeSeconds = 0 )
	{
		string audioClipName = node.GetParameter(CName.Audio, false).StringValue;
		// Returns null while the clip is not yet resolved; nothing is retained in that case.
		AudioClip audioClip = AudioClipCache.Instance.GetAndRetain( audioClipName );
		if( audioClip == null )
		{
			return null;
		}
		
		var scriptLineConfig = new ScriptLineConfiguration();
		foreach( CNodeConnection cinematic in node.Cinematics )
		{
			if( cinematic.Destination == null )
			{
				continue;
			}
			
			if( cinematic.Destination.TypeName != CName.ScriptLineAudioConfiguration )
			{
				continue;
			}
			
			// Only the first audio configuration connection is used; without one the defaults
			// apply.
			scriptLineConfig = new ScriptLineConfiguration( cinematic.Destination );
			break;
		}

		ConversationParticipant actor = null;
		var audioFactory = JallaTec.Factory.NewWithHighestPriority( null, new Vector3(), null )
			.SetAudioClip( audioClip )
			.SetKeepPlayingOnZeroVolume( true );
		
		if( node.TypeName == CName.RadioMessage )
		{
			// Radio lines play on the listener's transform and are not attached to a speaker.
			audioFactory.SetAudioBus( GetRadioBusForName( node.GetParameter( CName.Speaker, false ).EnumValue ) )
				.SetClipVolume( 0.45f * scriptLineConfig.Volume )
					.SetTemplate( string.IsNullOrEmpty( scriptLineConfig.Template ) ? "RADIOMESSAGE" : scriptLineConfig.Template )
					.SetParent( AudioManager.ActiveAuditor.transform );
		}
		else
		{
			// PlayerSpeech and Option will always be from the player. Doing it this way because we still need
			// to pass "Player" into the conversation system so that we can show the name in the subtitles.
			if( node.TypeName == CName.PlayerSpeech || node.TypeName == CName.Option )
			{
				actor = ConversationBindNames.Instance.GetParticipantFromBindName( "Player" );
			}
			else
			{
				actor = PlaybackContext.Conversation.Participants
					.FirstOrDefault( p => p.BindName == node.GetParameter( CName.Speaker, false ).EnumStringValue );
				
				if( actor == null )
				{
					// If an owner was set on the conversation, and the conversation was an AIBark,
					// the owner will be the first Participant and not necessarily the correct bind name.
					actor = ConversationBindNames.Instance.GetParticipantFromBindName( node.GetParameter( CName.Speaker, false ).EnumStringValue );
				}
			}
			
			if( actor == null )
			{
				Debug.LogError( "Could not find bind name in level: " + node.GetParameter( CName.Speaker, false ).EnumStringValue );
				// Gives back the clip reference taken above, since no audio source will release
				// it.
				AudioClipCache.Instance.Release( audioClipName );
				return null;
			}
			
			audioFactory.SetParent( actor.Transform );
			
			// Volume by context: the displayed dialog HUD 0.43, player 0.40, overheard 0.35, each
			// scaled by the line's Volume, e.g. 0.43 × 0.8 = 0.344.
			if( PlaybackContext.IsDisplayed && PlaybackContext.HUDState == ConversationHUDManager.HUDState.Dialog )
			{
				audioFactory.SetTemplate( string.IsNullOrEmpty( scriptLineConfig.Template ) ? "VOICE" : scriptLineConfig.Template ).SetClipVolume( 0.43f * scriptLineConfig.Volume );
			}
			else if( actor.IsPlayer  )
			{
				audioFactory.SetTemplate( string.IsNullOrEmpty( scriptLineConfig.Template ) ? "VOICE" : scriptLineConfig.Template ).SetClipVolume( 0.40f * scriptLineConfig.Volume );
			}
			else
			{
				audioFactory.SetTemplate( string.IsNullOrEmpty( scriptLineConfig.Template ) ? "OVERHEARDVOICE" : scriptLineConfig.Template ).SetClipVolume( 0.35f * scriptLineConfig.Volume );
			}
		}
		
		LA_AudioSource audioSource = audioFactory.Instantiate(
			new LA_AudioSourcePool.AudioSourceReleasedFromPoolHandler(
				( LA_AudioSource laas )=> {
					// Runs when the pool reclaims the source; it releases the clip and forgets the
					// source, also for sources StopAudio already dropped.
					int instanceId = laas.GetInstanceID();
					// Skips the clip release if the clip cache no longer exists, as at teardown.
					if( AudioClipCache.IsInstantiated && _clipNames.ContainsKey( instanceId ) )
					{
						AudioClipCache.Instance.Release( _clipNames[instanceId] );
					}
					if( _activeSources.ContainsKey( laas ) )
					{
						_activeSources.Remove( laas );
					}
					_clipNames.Remove( instanceId );
				}
			)
		);
				
		if( audioSource != null )
		{
			// Add this AudioClipResouce so it gets reserved and prevented from being unloaded until played and finished.
			_clipNames[audioSource.GetInstanceID()] = audioClipName;

			if( actor != null )
			{
				// Init the defined actor's AudioZoneActor as a 'target' ('source') for the new audio.
				audioSource.LevelBusResolver.InitAsDialogue( actor.AudioZoneActor, scriptLineConfig.PenetrationFactor );
				audioSource.AudioSignalDetector.LoadAudioData()
					.Activate( actor.SwitchTalkAnimation );
			}

			audioSource.PlaybackPositionSeconds = elapsedTimeSeconds;
			audioSource.Play();
			// Registered only after Play, so IsPlaying is true only for sources that actually
			// started.
			_activeSources[audioSource] = true;
		}
		
		return audioSource;
	}
	
	/// <summary>
	/// Stops playing all current audio.
	/// </summary>
	public void StopAudio()
	{
		// Copies the keys so the set can be cleared afterwards; fading sources return to the pool
		// later and release their clips then.
		foreach( var activeSourceKey in _activeSources.Keys.ToArray() )
		{
			activeSourceKey.FadeOut( 2f, true );
			if( activeSourceKey.HasAudioSignalDetector )
			{
				activeSourceKey.AudioSignalDetector.Reset();
			}
		}
		
		_activeSources.Clear();
	}

	/// <summary>
	/// Call once when playback ends; clearing afterwards keeps a second call from releasing twice.
	/// </summary>
	public void ReleaseAssetBundles()
	{
		foreach( var assetBundleKey in _assetBundles.Keys.ToArray() )
		{
			AssetBundlesCache.ReleaseAssetBundle( assetBundleKey );
		}
		_assetBundles.Clear();
	}
	
	private class ScriptLineConfiguration
	{
		public ScriptLineConfiguration( CNode node )
		{
			// Node parameters are stored in thousandths, e.g. 900 gives 0.9 and 1000 gives a
			// volume of 1.
			PenetrationFactor = node.GetParameter( CName.PenetrationFactor, false ).FloatValue * 0.001f;
			Volume = node.GetParameter( CName.Volume, false ).FloatValue * 0.001f;
			Template = node.GetParameter( CName.Template, false ).StringValue;
			// The literal "None" means no override, so the caller's default template is used.
			if( Template == "None" )
			{
				Template = string.Empty;
			}
			else
			{
				Template = Template.ToUpper();
			}
		}
		
		public ScriptLineConfiguration()
		{
			PenetrationFactor = 0.9f;
			Volume = 1f;
			Template = string.Empty;
		}
		
		public float PenetrationFactor { get; private set; }
		public float Volume { get; private set; }
		public string Template { get; private set; }
	}
}
