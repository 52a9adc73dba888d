/*
 * Runtime logic for conversation nodes, bound to node types through CNodeLogicBinding attributes.
 * CNodeLogicSpeech plays one line. Start collects modifier logics from the node's cinematic
 * connections, resolves the option list by descending through condition and timed-option nodes,
 * assigns speaker and listener, and queues subtitles. Update waits for the audio clip to resolve,
 * plays it, advances time, runs modifiers and finishes once Duration passes; GetNextNode then
 * returns the chosen option or the base successor. The smaller logics adjust the parent's
 * duration, type text on screen, jump into another context, wait for a network node to be hacked,
 * or write story variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;
using Assets.Resources.Scripts.Internal.Playback.Nodes;

[CNodeLogicBinding(NodeType = CName.Option)]
[CNodeLogicBinding(NodeType = CName.NPCSpeech)]
[CNodeLogicBinding(NodeType = CName.PlayerSpeech)]
[CNodeLogicBinding(NodeType = CName.RadioMessage)]
[CNodeLogicBinding(NodeType = CName.CinematicWait)]
public class CNodeLogicSpeech : CNodeLogic
{
	// Editor-time parameters
	public string SpeakerBindName;
	public string ListenerBindName;
	
	// Run-time properties
	public ConversationParticipant SpeakerParticipant { get; private set; }
	public ConversationParticipant ListenerParticipant { get; private set; }
	/// <summary>
	/// Non-cinematic modifiers come first, then cinematic ones; the array is rebuilt whenever
	/// cinematic modifiers fire early.
	/// </summary>
	public CNodeLogic[] AllModifiers { get; private set; }
	public CNodeLogic[] NonCinematicModifiers { get; private set; }
	/// <summary>
	/// Timer modifiers sorted by Delay; any fired by FireAndRemoveModifiersAtTimestamp are removed
	/// from this array.
	/// </summary>
	public CNodeLogicTimerGeneric[] CinematicModifiers { get; private set; }
	public CNode[] Options { get; private set; }
	
	// Run-time members
	private bool _isDone;
	private float _elapsedTime;
	private bool _isSkippable;
	private bool _hasPlayedAudio;
	private float _scriptDuration;
	private float _durationOffset;
	/// <summary>
	/// A value of -1 means no forced duration; GetOptions sets it from a timed option's TimeLimit.
	/// </summary>
	private float _forcedDuration;
	private string _audioClip;
	private bool _showCountdown;
	private CNode _selectedOption;
	/// <summary>
	/// The first TimedOption node found among the outputs; its Options outlets supply the choices,
	/// and its Default or TimeOut output is used when time runs out.
	/// </summary>
	private CNode _timedOptionNode;
	private HashSet<int> _touchedNodes; // To avoid infinite loops
	
	/// <summary>
	/// The word-count or clip length plus offsets from Timing modifiers, with a timed option's
	/// limit as a floor until an option is chosen. Example: script 4 s with offset 1.5 gives 5.5; a
	/// forced 10 gives 10, dropping back to 5.5 once a selection arrives.
	/// </summary>
	public float Duration { get
	{
		var theoreticalDuration = _scriptDuration + _durationOffset;
		if (_forcedDuration > 0) {
			if (_selectedOption != null) return theoreticalDuration; // ignore forced duration
			return Mathf.Max(theoreticalDuration, _forcedDuration);
		} else {
			return theoreticalDuration;
		}
	} }

	public override void Start(float elapsedTime)
	{
		foreach (var p in PlaybackContext.Conversation.Participants)
			p.RandomActTimingWindow.Reset(); // because now we know the total duration
		
		_audioClip = Node.GetParameter(CName.Audio).StringValue;
		_elapsedTime = elapsedTime;
		_isSkippable = true;
		_hasPlayedAudio = false;
		_isDone = false;
		_showCountdown = false;
		_scriptDuration = 0;
		_durationOffset = 0;
		// Must be reset before GetOptions, which may set it again when a timed option is found.
		_forcedDuration = -1;
		var cinematicNodeLogics = Node.Cinematics.Select( c => PlaybackContext.GetNodeLogicInstanceForNode(c.Destination) ).ToArray();
		CinematicModifiers = cinematicNodeLogics.OfType<CNodeLogicTimerGeneric>().OrderBy(m => m.Delay).ToArray();
		NonCinematicModifiers = cinematicNodeLogics.Where(m => !(m is CNodeLogicTimerGeneric)).ToArray();
		AllModifiers = NonCinematicModifiers.Concat( CinematicModifiers ).ToArray();
		// Options are resolved before the skipping check, so a skipped node still has options for
		// GetNextNode to pick from.
		Options = GetOptions();
		if (PlaybackContext.CurrentPlaybackState == CPlaybackContext.PlaybackState.Skipping) {
			_isDone = true;
			return;
		}
		AssignSpeakerAndListener();
		
		// Start up any node logic that is relevant for this speech node (cinematics, crack node animations)
		foreach (var m in AllModifiers) m.Parent = this;
		// When joining late, cinematic modifiers whose Delay has already passed fire now at the
		// current timestamp and are removed, so the loop below starts only the rest.
		if (_elapsedTime > 0) {
			Debug.Log ("Joined in the middle at timestamp " + _elapsedTime);
			FireAndRemoveModifiersAtTimestamp( _elapsedTime );
		}
		foreach (var m in AllModifiers) m.Start(0.0f);
		
		// Work out timings
		var script = Node.GetParameter(CName.Subtitles).StringLocalizedValue;
		// Half a second per space-separated word, with a 1 s minimum. Example: four words give 2
		// s, while one word gives 0.5 s, raised to 1 s. PlayAudio later replaces this with the
		// clip length if a clip plays.
		_scriptDuration = script.Split(' ').Length * 0.5f;
		if (_scriptDuration < 1.0f) _scriptDuration = 1.0f;
		var characterName = CLocalData.Instance.GetLocalizedDisplayName(SpeakerBindName);
		
		if (PlaybackContext.IsDisplayed && PlaybackContext.HUDState == ConversationHUDManager.HUDState.Dialog && Node.TypeName != CName.RadioMessage)
			UpdateHeadtracking();
		
		if (PlaybackContext.IsDisplayed) {
			if (String.IsNullOrEmpty(script)) {
				_scriptDuration = Node.GetSecondsFromParameter(CName.WaitTime); // There is no audio or subtitles, so we need some duration for this node
				// Marks audio as played so Update does not wait for a clip that will never
				// resolve.
				_hasPlayedAudio = true;
			} else {
				ConversationHUDManager.instance.EnqueueSubtitles(PlaybackContext.HUDState, characterName, script, Node.TypeName == CName.RadioMessage && SpeakerBindName == "Alnevan");
			}
		}
		
		// With a single option, no choice is shown and GetNextNode follows it directly.
		if (Options.Length > 1)
			ConversationHUDManager.instance.ShowOptions(Options, this);
	}
	
	/// <summary>
	/// "Skip" ends the line, "SetToUnskippable" blocks later skips, and any other message is
	/// treated as an option Guid; unknown Guids are ignored.
	/// </summary>
	public override void RecieveMessage(string message)
	{
		if (message == "Skip") {
			// A skip needs at least 0.1 s of playback. Remaining cinematic modifiers are fired at
			// Duration so their effects still apply.
			if (PlaybackContext.HUDState == ConversationHUDManager.HUDState.Dialog && PlaybackContext.IsSkippable && _isSkippable && _elapsedTime >= 0.1f) {
				_isDone = true;
				PlaybackContext.AudioSystem.StopAudio();
				FireAndRemoveModifiersAtTimestamp(Duration);
			}
		} else if (message == "SetToUnskippable") {
			_isSkippable = false;
		} else {
			var optionNode = Options.FirstOrDefault( o => o.Guid == message );
			if (optionNode != null)
				_selectedOption = optionNode;
		}
	}

	public override void Update(float deltaTime)
	{
		if (PlaybackContext.CurrentPlaybackState == CPlaybackContext.PlaybackState.Skipping) {
			_isDone = true;
			return;
		}
		if (!_hasPlayedAudio) {
			// Until the clip resolves, Update returns before advancing time, so the timer,
			// modifiers and countdown stay frozen.
			if (! PlaybackContext.AudioSystem.HasResolvedAudioClip(_audioClip))
				return;
			PlayAudio();
			_hasPlayedAudio = true;
		}
		_elapsedTime += deltaTime;
		
		if (_showCountdown) {
			if (_selectedOption == null) {
				// The bar shows the remaining fraction. Example: Duration 10 and elapsed 4 give
				// 0.6.
				ConversationHUDManager.instance.SetProgressBarTime( Mathf.Clamp01((Duration - _elapsedTime) / Duration) );
			} else {
				ConversationHUDManager.instance.SetProgressBarTime( 0f );
				_showCountdown = false;
			}
		}
		
		foreach (var m in AllModifiers)
			if (!m.IsDone)
				m.Update(deltaTime);
		
		UpdateTimingWindows();
		
		if (_elapsedTime >= Duration) {
			_isDone = true;
			// On timeout with no choice, single-player games or the MC role follow the timed
			// option's Default output; other roles follow its TimeOut output.
			if (_selectedOption == null && _timedOptionNode != null) {
				if (GameInfo.IsSingle() || GameInfo.gameRole == GameRole.MC) {
					_selectedOption = _timedOptionNode.GetOutput(CName.Default).Destination;
				} else {
					_selectedOption = _timedOptionNode.GetOutput(CName.TimeOut).Destination;
				}
			}
		}
	}

	/// <summary>
	/// Even after time runs out, the node stays unfinished while more than one option is offered
	/// and none is selected.
	/// </summary>
	public override bool IsDone { get { return _isDone && !(Options.Length > 1 && _selectedOption == null); } }
	public override bool SynchronizeOnStart { get { return true; } }
	
	public override CNode GetNextNode()
	{
		// With no selection, the first option is used, which has the lowest Priority after
		// GetOptions sorts. The OptionPlayed_ flag feeds the Onlyonce filter in GetOptions.
		if (Options.Any()) {
			if (_selectedOption == null)
				_selectedOption = Options.First();
			LocalStoryDictionary.instance.SetVariable("OptionPlayed_" + _selectedOption.Guid, true);
			return _selectedOption;
		} else {
			return base.GetNextNode();
		}
	}
	
	public void OffsetDuration(float amount)
	{
		_durationOffset += amount;
	}
	
	void PlayAudio()
	{
		var audioSystem = PlaybackContext.AudioSystem;
		// The clip starts at the current elapsed time, and its length replaces the word-count
		// estimate.
		var clip = audioSystem.PlayScriptLine(Node, _elapsedTime);
		if (clip != null) {
			_scriptDuration = clip.DurationSeconds;
		}
	}
	
	/// <summary>
	/// Player speech and option nodes always use "Player" as speaker. The speaker is sought first
	/// among the conversation participants, then in the bind-name registry.
	/// </summary>
	void AssignSpeakerAndListener()
	{
		ListenerBindName = Node.GetParameter(CName.Listener).EnumStringValue;
		if (Node.TypeName == CName.PlayerSpeech || Node.TypeName == CName.Option) 
			SpeakerBindName = "Player";
		else
			SpeakerBindName = Node.GetParameter(CName.Speaker).EnumStringValue;
		ListenerParticipant = ConversationBindNames.Instance.GetParticipantFromBindName(ListenerBindName);
		SpeakerParticipant = PlaybackContext.Conversation.Participants.FirstOrDefault( p => p.BindName == SpeakerBindName );
		if (SpeakerParticipant == null)
			SpeakerParticipant = ConversationBindNames.Instance.GetParticipantFromBindName(SpeakerBindName);
	}
	
	/// <summary>
	/// Everyone else looks at the speaker. The speaker looks at the listener, or stops tracking
	/// when there is no distinct listener. With no speaker, every participant that has a transform
	/// stops.
	/// </summary>
	void UpdateHeadtracking()
	{
		if (SpeakerParticipant != null) {
			foreach (var p in PlaybackContext.Conversation.Participants) {
				if (p == SpeakerParticipant) continue;
				if (!p.Transform) continue;
				p.ConversationHeadTracking.UpdateHeadTracking(SpeakerParticipant.Transform);
			}
			if (SpeakerParticipant == ListenerParticipant || ListenerParticipant == null) {
				SpeakerParticipant.ConversationHeadTracking.FinishHeadTracking();
			} else {
				SpeakerParticipant.ConversationHeadTracking.UpdateHeadTracking(ListenerParticipant.Transform);
			}
		} else {
			foreach (var p in PlaybackContext.Conversation.Participants) {
				if (!p.Transform) continue;
				p.ConversationHeadTracking.FinishHeadTracking();
			}
		}
	}
	
	/// <summary>
	/// Example: delays 0, 2 and 5 at timestamp 3 fire the first two in delay order with Start(3),
	/// leaving only the 5 s modifier.
	/// </summary>
	void FireAndRemoveModifiersAtTimestamp(float elapsedTime)
	{
		var modifiersToFire = CinematicModifiers.Where( m => m.Delay <= elapsedTime && !m.IsDone ).ToArray();
		var orderedModifiersToFire = modifiersToFire.OrderBy(m => m.Delay).ToArray();
		foreach (var m in orderedModifiersToFire)
			m.Start(elapsedTime);
		CinematicModifiers = CinematicModifiers.Except(modifiersToFire).ToArray();
		AllModifiers = NonCinematicModifiers.Concat( CinematicModifiers ).ToArray();
	}
	
	/// <summary>
	/// The direct outputs are scanned first. If a timed option turns up, the choices are replaced
	/// by those under its Options outlets, and its limit and countdown are enabled. Options marked
	/// Onlyonce that have already played are dropped, and the rest are sorted by ascending
	/// Priority.
	/// </summary>
	CNode[] GetOptions()
	{
		_touchedNodes = new HashSet<int>();
		
		var options = GetOptionsFromOutputs( Node.Outputs.Select( o => o.Destination ).ToArray() );
		if (_timedOptionNode != null) {
			options = GetOptionsFromOutputs( _timedOptionNode.Outputs.Where(o => o.Name == CName.Options).Select( o => o.Destination ).ToArray() );
			_forcedDuration = _timedOptionNode.GetSecondsFromParameter(CName.TimeLimit);
			_showCountdown = true;
		}
		
		return options
			.Where( n => !(n.GetParameter(CName.Onlyonce).BoolValue && LocalStoryDictionary.instance.GetBool("OptionPlayed_" + n.Guid)) )
			.OrderBy( n => n.GetParameter(CName.Priority).IntegerValue )
			.ToArray();
	}
	
	/// <summary>
	/// Collects option nodes among the given nodes, then starts each condition node's logic and
	/// recurses into its OutputNodes. _touchedNodes keeps any node from being collected or expanded
	/// twice, which stops cycles. Only the first TimedOption encountered is kept.
	/// </summary>
	CNode[] GetOptionsFromOutputs(CNode[] nodes)
	{
		if (_timedOptionNode == null) {
			var tNode = nodes.FirstOrDefault( o => o.TypeName == CName.TimedOption );
			if (tNode != null) {
				_touchedNodes.Add(tNode.ID);
				_timedOptionNode = tNode;
			}
		}
		
		var options = nodes.Where( o => o.TypeName == CName.Option && !_touchedNodes.Contains(o.ID) ).ToArray();
		var conditions = nodes.Where( o => o.CategoryName == CName.Condition && !_touchedNodes.Contains(o.ID) ).ToArray();
		foreach (var o in options) _touchedNodes.Add(o.ID);
		foreach (var c in conditions) _touchedNodes.Add(c.ID);
		foreach (var c in conditions) {
			var conditionLogic = PlaybackContext.GetNodeLogicInstanceForNode(c) as CNodeLogicCondition;
			conditionLogic.Start(_elapsedTime);
			options = options.Concat( GetOptionsFromOutputs( conditionLogic.OutputNodes ) ).ToArray();
		}
		
		return options;
	}
	
	void UpdateTimingWindows()
	{
		// Timing windows are only fed while the HUD is in dialog mode.
		if (PlaybackContext.HUDState == ConversationHUDManager.HUDState.Dialog) {
			foreach (var p in PlaybackContext.Conversation.Participants) {
				p.RandomActTimingWindow.EndUnavailableWindow(Duration);
				p.RandomActTimingWindow.TotalDuration = Duration;
				p.RandomActTimingWindow.ElapsedTime = _elapsedTime;
			}
		}
	}
}


[CNodeLogicBinding(NodeType = CName.Timing)]
public class CNodeLogicTiming : CNodeLogic
{
	/// <summary>
	/// Adds the TimeModifier seconds to the parent speech node's duration offset; with any other
	/// parent it has no effect.
	/// </summary>
	public override void Start(float elapsedTime)
	{
		var addSeconds = Node.GetSecondsFromParameter(CName.TimeModifier);
		if (Parent is CNodeLogicSpeech) {
			(Parent as CNodeLogicSpeech).OffsetDuration(addSeconds);
		}
	}
}


[CNodeLogicBinding(NodeType = CName.TypeMissionText)]
[CNodeLogicBinding(NodeType = CName.TypeText)]
public class CNodeLogicTypeText : CNodeLogicTimerGeneric
{
	/// <summary>
	/// Read from the node on each access, in the structure's time unit converted to seconds.
	/// </summary>
	public override float Delay { get { return Node.GetSecondsFromParameter(CName.Delay); } }
	
	protected override void Fire()
	{
		switch (Node.TypeName) {
		case CName.TypeText:
			ScreenEffects.TypeOnScreen.TypeText( Node.GetParameter(CName.Text).StringLocalizedValue, Node.GetSecondsFromParameter(CName.FadeOutDelay) );
			break;
		case CName.TypeMissionText:
			// The fade-out delay is IntroTime minus 1.5 s, clamped at 0. Example: 4 gives 2.5.
			ScreenEffects.TypeOnScreen.TypeText( GetIntroText(), Mathf.Clamp(MissionIntro.IntroTime - 1.5f, 0, float.MaxValue) );
			break;
		}

	}
	
	string GetIntroText()
	{
		var missionInfo = InfoLevel.instance;
		return missionInfo.missionLocation + Environment.NewLine + missionInfo.missionDate + Environment.NewLine + missionInfo.missionTimeCVSFile;
	}
}

[CNodeLogicBinding(NodeType = CName.ReferencedStartNode)]
public class CNodeLogicReferencedStartNode : CNodeLogic
{
	CNode _outputNode;
	
	/// <summary>
	/// Looks for the Start node in the context with the given LocalID; if none is found, playback
	/// continues normally.
	/// </summary>
	public override void Start(float elapsedTime)
	{
		var localID = Node.GetParameter(CName.LocalID).StringValue;
		var newNodeContext = PlaybackContext.NodeStructure.GetContextByLocalID(localID);
		_outputNode = PlaybackContext.NodeStructure.Nodes.FirstOrDefault( n => n.TypeName == CName.Start && n.Context == newNodeContext );
		if (_outputNode != null)
			Debug.Log ("Jumping to node " + _outputNode.Guid + ", in " + _outputNode.Context.Folder + "/" + _outputNode.Context.Name);
	}

	public override CNode GetNextNode()
	{
		if (_outputNode != null) {
			// The normal successor is registered first so playback can return to it after the
			// referenced context.
			PlaybackContext.AddContextChangedBackNode( base.GetNextNode() );
			return _outputNode;
		} else {
			return base.GetNextNode();
		}
	}
}

[CNodeLogicBinding(NodeType = CName.DisableAbortBranch)]
public class CNodeLogicAbort : CNodeLogic
{
	public override void Start(float elapsedTime)
	{
		PlaybackContext.AbortBranchEnabled = false;
	}
}

[CNodeLogicBinding(NodeType = CName.TimedOption)]
public class CNodeLogicTimedOption : CNodeLogic
{
	public override void Start(float elapsedTime)
	{
		Debug.LogError("Standalone timed option nodes are not implemented, only in relation to options resolution in speech nodes.");
	}
}

[CNodeLogicBinding(NodeType = CName.WaitForCrack)]
public class CNodeLogicWaitForCrack : CNodeLogic
{
	float _elapsedTime;
	float _timeLimit;
	bool _isHacked;
	NetworkViewIconInfo _nwIcon;

	/// <summary>
	/// A negative time limit means waiting with no limit. If the network node is not found, it
	/// stays unhacked.
	/// </summary>
	public override void Start(float elapsedTime)
	{
		_elapsedTime = elapsedTime;
		_timeLimit = Node.GetSecondsFromParameter(CName.TimeLimit);
		var nodeTag = Node.GetParameter (CName.NodeTag).StringValue;
		_nwIcon = FindNetworkViewHelper.GetRelatedNetworkIcon(nodeTag);
		if (_nwIcon == null) {
			Debug.LogError ("Could not find Network Node with tag: " + nodeTag);
			return;
		}
		_isHacked = _nwIcon.nodeState == NetworkViewIconInfo.NodeState.Hacked;
		// Only reached when the icon was found; notifies the mission controller for this node tag.
		MissionControllerManager.instance.ChangeServerNodeState(nodeTag, true);
	}

	public override void Update(float deltaTime)
	{
		_elapsedTime += deltaTime;
		if (_nwIcon != null && !_isHacked) {
			_isHacked = _nwIcon.nodeState == NetworkViewIconInfo.NodeState.Hacked;
		}
	}

	/// <summary>
	/// Example: with a 30 s limit, the node finishes on a hack or at 30 s; a negative limit waits
	/// for the hack alone.
	/// </summary>
	public override bool IsDone {
		get {
			if (_timeLimit < 0) {
				return _isHacked;
			} else {
				return _isHacked || _elapsedTime >= _timeLimit;
			}
		}
	}

	/// <summary>
	/// Success if the node was hacked, otherwise Failure, including after a timeout.
	/// </summary>
	public override CNode GetNextNode()
	{
		if (_isHacked) {
			return Node.GetOutput(CName.Success).Destination;
		} else {
			return Node.GetOutput(CName.Failure).Destination;
		}
	}
}

[CNodeLogicBinding(NodeType = CName.SetLocalInteger)]
[CNodeLogicBinding(NodeType = CName.SetStoryDecimal)]
[CNodeLogicBinding(NodeType = CName.SetStoryInteger)]
[CNodeLogicBinding(NodeType = CName.DisableConversation)]
[CNodeLogicBinding(NodeType = CName.SetStoryBoolean)]
[CNodeLogicBinding(NodeType = CName.SetLocalBoolean)]
[CNodeLogicBinding(NodeType = CName.SetConversationTrigger)]
[CNodeLogicBinding(NodeType = CName.SetLocalDecimal)]
public class CNodeLogicSetVariable : CNodeLogic
{
	public override void Start(float elapsedTime)
	{
		if (Node.TypeName == CName.SetConversationTrigger) {
			LocalStoryDictionary.instance.SetVariable(Node.Structure.Name + "_IsProximityTriggered", Node.GetParameter(CName.ProximityTriggered).StringValue);
		} else if (Node.TypeName == CName.DisableConversation) {
			LocalStoryDictionary.instance.SetVariable(Node.Structure.Name + "_OnlyPlayOnce", true);
		} else {
			// The type name is split on spaces: the second word "Local" selects the local
			// dictionary and anything else the global one, and the third word picks the value
			// kind.
			var typeSplit = Node.TypeNameString.Split(' ');
			
			StoryDictionaryBase dictionary;
			if (typeSplit[1].Equals("Local")) {
				dictionary = LocalStoryDictionary.instance;
			} else {
				dictionary = GlobalStoryDictionary.instance;
			}
			
			switch (typeSplit[2]) {
			case "Integer":
			case "Decimal":
				// Integer and Decimal values are both stored from the Value parameter's string.
				dictionary.SetVariable(Node.GetParameter(CName.Variable).EnumStringValue, Node.GetParameter(CName.Value).StringValue);
				break;
			case "Boolean":
				dictionary.SetVariable(Node.GetParameter(CName.Flag).EnumStringValue, Node.GetParameter(CName.To).StringValue);
				break;
			}
		}
	}
}
