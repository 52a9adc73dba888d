/*
 * Plays short voice lines for an AI through ConversationHandler, with the bark set resolved from a
 * bind name on first use. Other AI components request barks by type, and this controller also runs
 * its own timers for bribed and idle barks. After a played arresting, attacking, damage or weapon
 * bark, it reports a suspicious noise of radius 10 at its own position.
 */
using System;
using UnityEngine;

public class BarkController : MonoBehaviour {
	private AIKnowledge knowledge;

	private AIAnimationController animationController;

	private AIHealth health;

	private AISensors sensors;

	private AIConversationInfo aiConversationInfo;

	private LogicTimer bribedBarkTimer;

	private LogicTimer idleBarkTimer;

	private GameObject player;

	public string barkBindName;

	private bool _barkBindNameSet;

	private ConversationAIBarks.BarkXML _barkXML;

	private AudioZoneActor _audioZoneActor;

	public ConversationAIBarks.BarkXML BarkXML {
		get
		{
			// Resolved once. The inspector value wins, then the localized lookup for the
			// conversation bind name, then that bind name itself. The flag is set even when
			// FindBarkXML falls back.
			if ( !_barkBindNameSet ) {
				if ( string.IsNullOrEmpty(barkBindName) ) {
					barkBindName = CLocalData.Instance.GetBarkBindName(aiConversationInfo.BindName);
				}

				if ( string.IsNullOrEmpty(barkBindName) ) {
					barkBindName = aiConversationInfo.BindName;
				}

				_barkXML = FindBarkXML(barkBindName);
				_barkBindNameSet = true;
			}
			return _barkXML;
		}
	}

	public AudioZoneActor AudioZoneActor {
		get
		{
			if ( _audioZoneActor == null ) {
				_audioZoneActor = GetComponent<AudioZoneActor>();
			}
			return _audioZoneActor;
		}
	}

	private void Awake() {
		player = GameObject.FindGameObjectWithTag("Player");
		knowledge = GetComponent<AIKnowledge>();
		animationController = GetComponent<AIAnimationController>();
		health = GetComponent<AIHealth>();
		sensors = GetComponent<AISensors>();
		aiConversationInfo = GetComponent<AIConversationInfo>();
		bribedBarkTimer = new LogicTimer(15);
		bribedBarkTimer.Reset();
		idleBarkTimer = new LogicTimer(30, 60);
		idleBarkTimer.Reset();
	}

	public void Init() {
		if ( player == null ) {
			player = GameObject.FindGameObjectWithTag("Player");
		}
	}

	private void FixedUpdate() {
		if ( !MissionFlowManager.gameHasStarted ) {
			return;
		}

		// Timer-driven barks run in single player, or for the Agent role in multiplayer.
		if ( GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.Agent) ) {
			if ( bribedBarkTimer.CheckFixed() ) {
				BribedBark();
				bribedBarkTimer.Reset();
			}

			if ( idleBarkTimer.CheckFixed() ) {
				IdleBark();
				idleBarkTimer.Reset();
			}
		}
	}

	public void Bark( CName barkType ) {
		if ( !MissionFlowManager.gameHasStarted ) {
			return;
		}

		if ( aiConversationInfo.IsInConversation ) {
			return;
		}

		bool played = false;
		// A failure during playback is logged and leaves played false, so the caller carries on
		// and no noise is reported.
		try {
			CPlaybackContext playbackContext;

			played = ConversationHandler.instance.PlayAIBark(
				BarkXML,
				barkType,
				gameObject,
				out playbackContext);
		} catch ( Exception e ) {
			Debug.LogException(e);
		}

		if ( played && IsAlarming(barkType) ) {
			AICoordinator.instance.ReportNoise(transform.position, gameObject, 10f, NoiseType.Suspicious);
		}
	}

	private static bool IsAlarming( CName barkType ) {
		return (barkType == CName.AIAttacking ||
			barkType == CName.AIArresting ||
			barkType == CName.AIDamage ||
			barkType == CName.AIWeapon);
	}

	private void BribedBark() {
		// Needs the player to be seen and not using the invisibility cheat; an investigating AI
		// uses the investigating variant.
		if ( knowledge.bribed && !CheatManager.instance.invisibility && !animationController.InStunnedState() && health.IsConscious() && sensors.SeeCharacter(player) ) {
			Bark((knowledge.IsInvestigating() ? CName.AIBribedInvestigating : CName.AIBribed));
		}
	}

	private void IdleBark() {
		if ( aiConversationInfo.DisableIdleBarks ) return;
		if ( !animationController.InStunnedState() && health.IsConscious() ) {
			if ( knowledge.state == AIState.Patrolling ) {
				// Idle barks are skipped while GetAudibleBus(0f) returns null.
				if ( this.AudioZoneActor.GetAudibleBus(0f) == null )
					return;
				Bark(CName.AIIdle);
			}
		}
	}

	public static ConversationAIBarks.BarkXML FindBarkXML( string barkBindName ) {
		try {
			// The enum member name is "Barks" plus the bind name, so "SecurityGuardA" maps to
			// BarksSecurityGuardA. A name with no matching member logs an error and also returns
			// BarksSecurityGuardA.
			return (ConversationAIBarks.BarkXML)Enum.Parse(typeof(ConversationAIBarks.BarkXML), "Barks" + barkBindName);
		} catch ( Exception e ) {
			Debug.LogError("Could not determine barkXML for the barkBindName \"" + barkBindName + "\" " + e);
			return ConversationAIBarks.BarkXML.BarksSecurityGuardA;
		}
	}
}
