/*
 * Shared logic for steps that ask the hacker to move to one network node. OnStart resolves
 * nodeIcon from the subclass's NodeId, and every CreatePrompt then announces the step, which
 * marks, pulses and centers the view on that icon. RunTimer fades out once the hacker stands on
 * that icon, and Dispose undoes the marker, the pulse and the event hookup. Subclasses call
 * base.OnStart before creating a prompt, because the announcement uses nodeIcon.
 */
using System.Linq;
using UnityEngine;

public abstract class Tutorial_Hacker_MoveToNode : TutorialObjectiveLogic {

	protected NetworkViewIconInfo nodeIcon;

	public abstract string NodeId { get; }

	public Tutorial_Hacker_MoveToNode( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {

	}

	public override void OnStart() {
		base.OnStart();

		var buttons = NetworkViewLayout.instance.GetNetworkViewButtonsList();
		if( buttons != null ) {
			// Matching is by id, so NodeId must be an icon id, not a node name; if nothing
			// matches, nodeIcon stays null.
			nodeIcon = buttons.FirstOrDefault( icon => icon.id == NodeId );
		}
	}

	protected override void RunTimer() {
		base.RunTimer();

		if( hasStarted  && FulfillsFinishCondition() ) {
			FinishAfterFadeOut();
		}
	}

	public override bool FulfillsFinishCondition() {
		return hasStarted && HackersControls.instance.CurrentHackerNode == nodeIcon;
	}

	/// <summary>
	/// Restarts the pulse each time it ends, so the icon keeps pulsing until Dispose removes this
	/// handler.
	/// </summary>
	private void NodeIconOnOnPulseFinished() {
		nodeIcon.PulseIcon();
	}

	public override void Dispose() {
		base.Dispose();

		if( nodeIcon != null ) {
			nodeIcon.PulseReset();
			nodeIcon.HideSelectionMarker();
			nodeIcon.OnPulseFinished -= NodeIconOnOnPulseFinished;
		}
	}

	/// <summary>
	/// Every prompt created through this class also announces the step, including prompts created
	/// later from RunTimer.
	/// </summary>
	public override void CreatePrompt( PopupButton buttonType, string xmlTag, string firstIconSprite = "", string secondIconSprite = "", 
	                                   PopupBackgroundTutorial.BackgroundWidth backgroundWidth = PopupBackgroundTutorial.BackgroundWidth.Normal, 
	                                   int currentCount = 0, int maxCount = 0 ) {
		base.CreatePrompt( buttonType, xmlTag, firstIconSprite, secondIconSprite, backgroundWidth, currentCount, maxCount );

		AnnounceLogicStarted();
	}

	protected override void AnnounceLogicStarted() {
		nodeIcon.ShowSelectionMarker();
		nodeIcon.OnPulseFinished += NodeIconOnOnPulseFinished;
		nodeIcon.PulseIcon();
		nodeIcon.CenterNetworkViewCamera();

		base.AnnounceLogicStarted();
	}
}
