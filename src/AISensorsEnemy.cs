/*
 * Turns sensed events into reactions for an enemy AI: noises, visual events, dead bodies, impacts,
 * bullet passbys and awareness changes. Each of these can force a target, start an investigation
 * through the knowledge object or the coordinator, or play a bark through the sibling
 * BarkController. Most handlers first bail out on combat, stun, bribery, faction or conversation
 * state, so the order of those checks decides which reactions can happen together. FixedUpdate
 * applies one set of gates to both the base sensing and the periodic player barks, so neither runs
 * on multiplayer clients, before the mission starts or while unconscious.
 */
using UnityEngine;

public class AISensorsEnemy : AISensors {
	private BarkController barkController;

	private AIConversationInfo aiConversationInfo;

	/// <summary>
	/// Drives HandleBarks; it is reset after every check that passes, whether or not a bark was
	/// actually played.
	/// </summary>
	private LogicTimer barkTimer;

	protected override void Awake() {
		base.Awake();

		barkController = GetComponent<BarkController>();
		aiConversationInfo = GetComponent<AIConversationInfo>();

		barkTimer = new LogicTimer(5, 20);
	}

	protected override void FixedUpdate() {
		if ( GameInfo.IsMulti() && GameInfo.isClient ) {
			return;
		}

		if ( !MissionFlowManager.gameHasStarted ) {
			return;
		}

		// The base FixedUpdate is skipped as well, so an unconscious AI stops updating its senses,
		// not only its barks.
		if ( !health.IsConscious() ) {
			return;
		}

		base.FixedUpdate();
		HandleBarks();
	}

	public override void ProcessNoise( Noise noise ) {
		if ( CheatManager.instance.deafAI ) {
			return;
		}

		if ( animationController.InStunnedState() ) {
			return;
		}

		// In combat, a noise with a source character refreshes that character's memory before any
		// type-specific filter, so noises dropped by those filters still update memory.
		if ( noise.character != null && knowledge.IsInCombat() ) {
			ProcessCharacterMemory(noise.character, forced: true);
		}

		if ( noise.noiseType == NoiseType.Alarming ) {
			if ( knowledge.IsInCombat() ) {
				return;
			}

			// A null source character counts as not from this faction, so anonymous alarming
			// noises still force a target and turn the AI toward the noise position. Own-faction
			// noises skip this block but are still investigated and barked at below.
			if ( !IsCharacterFromAIFaction(noise) ) {
				ForceTarget(noise.character, forceCombat: true);
				// lint:ignore LAA1002
				Vector3 from = MiscUtils.NoiseDirection(gameObject, noise.character == null ? noise.position : noise.character.transform.position);
				animationController.EnterCombatNoise(from);
			}
			aiCoordinator.RequestAlarmingNoiseInvestigation(gameObject, noise);
			barkController.Bark(CName.AIAlarmedInvestigation);
		} else if ( noise.noiseType == NoiseType.Suspicious ) {
			if ( knowledge.bribed ) {
				return;
			}

			if ( knowledge.IsInCombat() ) {
				return;
			}

			if ( IsCharacterFromAIFaction(noise) ) {
				return;
			}

			barkController.Bark(CName.AINoise);
		} else {
			if ( knowledge.bribed ) {
				return;
			}

			if ( knowledge.IsInCombat() ) {
				return;
			}

			if ( IsCharacterFromAIFaction(noise) ) {
				return;
			}

			// A character in a public zone is ignored unless it is the player and the player
			// memory holds a threat level other than None.
			if ( IsCharacterInPublic(noise) && !IsPlayerThreat(noise) ) {
				return;
			}

			if ( aiConversationInfo.IsInConversation ) {
				return;
			}

			// Keeps an AI with an order on an alarming-noise investigation from being diverted by
			// nearby noises. With the investigation at (0,0,0), a noise at (6,0,0) is dropped,
			// while one at (30,0,0) starts a curious investigation.
			if ( knowledge.HasOrder() && aiCoordinator.currentInvestigation == InvestigationType.AlarmingNoise && MiscUtils.WithinDistance(aiCoordinator.currentInvestigationPosition, noise.position, 10.0f) ) {
				return;
			}

			knowledge.StartCuriousInvestigation(noise.position);
			barkController.Bark(CName.AICurious);
		}
	}

	/// <summary>
	/// All three helpers return false for a noise without a character, so such noises never count
	/// as same faction, public or threatening.
	/// </summary>
	private bool IsCharacterFromAIFaction( Noise noise ) {
		if ( noise.character == null ) {
			return false;
		}

		return (MiscUtils.GetCharacterFaction(noise.character) == knowledge.faction);
	}

	private bool IsCharacterInPublic( Noise noise ) {
		if ( noise.character == null ) {
			return false;
		}

		return SecurityZoneManager.GetSecurityLevel(noise.character) == SecurityLevel.Public;
	}

	private bool IsPlayerThreat( Noise noise ) {
		if ( noise.character == null ) {
			return false;
		}

		if ( !noise.character.CompareTag("Player") ) {
			return false;
		}

		CharacterMemory memory = knowledge.GetPlayerMemory();
		if ( memory == null ) {
			return false;
		}

		return memory.threatLevel != ThreatLevel.None;
	}

	public override void ProcessVisualEvent( VisualEvent visualEvent, GameObject character ) {
		if ( animationController.InStunnedState() ) {
			return;
		}

		// The forced memory update and the sort run before the lookup, so a character seen for the
		// first time already has a memory to find.
		ProcessCharacterMemory(character, forced: true);
		knowledge.SortKnowCharacters();
		CharacterMemory memory = knowledge.knownCharacters.Find(x => (x.gameObject == character));
		if ( memory != null ) {
			switch ( visualEvent.VisualEventContext ) {
				case VisualEventContext.Lockpicking:
				// Lockpicking only raises the level, so a memory already ordered above Threatening
				// keeps its rating.
				if ( memory.threatLevel < ThreatLevel.Threatening ) {
					memory.threatLevel = ThreatLevel.Threatening;
				}

				break;
				case VisualEventContext.PlayerShoot:
				memory.threatLevel = ThreatLevel.Hostile;
				break;
				case VisualEventContext.Takedown:
				Debug.Log(knowledge.prefix + "Saw takedown");
				memory.threatLevel = ThreatLevel.Hostile;
				barkController.Bark(CName.AITakedown);
				break;
				case VisualEventContext.PersonKilled:
				Debug.Log("Saw someone get killed");
				barkController.Bark(CName.AISurprised);
				// The AI unholsters before the dead-body investigation is requested.
				if ( GetComponent<AIWeaponController>().IsHolstered ) {
					animationController.FastUnholster();
				}

				AICoordinator.instance.RequestDeadBodyInvestigationPhase1(character, gameObject);
				break;
				case VisualEventContext.GadgetThrow:
				memory.threatLevel = ThreatLevel.Hostile;
				barkController.Bark(CName.AISurprised);
				ForcePlayerAwareness(GameInfoHelper.GetMyAvatar());
				break;
				default:
				Debug.LogError("Visual event context \"" + visualEvent.VisualEventContext + "\"not implemented");
				break;
			}
		} else {
			Debug.LogWarning("Can't process visual event. Didn't have character memory.");
		}
	}

	private void HandleBarks() {
		CharacterMemory memory = knowledge.GetPlayerMemory();
		if ( memory == null || !memory.isVisible || !memory.isConscious ) {
			return;
		}
		if ( !barkTimer.CheckFixed() ) {
			return;
		}
		// The timer is reset after the switch even when no case barks (None with no lockpicking or
		// trespassing), so the next attempt waits a full interval.
		switch ( memory.threatLevel ) {
			case ThreatLevel.None:
			if ( memory.lockpicking ) {
				barkController.Bark(CName.AICrime);
			} else if ( memory.trespassing ) {
				barkController.Bark(CName.AITrespassing);
			}

			break;
			case ThreatLevel.Threatening:
			if ( memory.isArmed ) {
				barkController.Bark(CName.AIWeapon);
			} else {
				barkController.Bark(CName.AIArresting);
			}

			break;
			case ThreatLevel.Hostile:
			barkController.Bark(CName.AIReinforcements);
			break;
		}

		barkTimer.Reset();
	}

	public override void OnSeeDeadBody( GameObject character ) {
		if ( knowledge.IsInCombat() ) {
			return;
		}

		// Only bodies tagged AI get a reaction. Accident victims get a bark only, with no
		// unholstering and no investigation.
		if ( !character.CompareTag("AI") ) {
			return;
		}

		Debug.Log(knowledge.prefix + "I see a dead body");
		GetComponent<BehaviourController>().ManualInterrupt();
		if ( character.GetComponent<AIHealth>().isAccidentVictim ) {
			barkController.Bark(CName.AIAccident);
		} else {
			barkController.Bark(CName.AICarcass);
			if ( GetComponent<AIWeaponController>().IsHolstered ) {
				animationController.FastUnholster();
			}

			aiCoordinator.RequestDeadBodyInvestigationPhase1(character, gameObject);
		}
	}

	public override void OnImpact( GameObject shooter ) {
		// Unlike OnBulletPassby, an impact forces a combat target even when the AI is already in
		// combat.
		ForceTarget(shooter, forceCombat: true);
	}

	public override void OnPartialAwareness() {
		// The base handler runs first, even when combat or conversation then prevents the
		// suspicious investigation.
		base.OnPartialAwareness();
		if ( knowledge.IsInCombat() || aiConversationInfo.IsInConversation ) {
			return;
		}

		knowledge.StartSuspiciousInvestigation(player.transform.position);
		barkController.Bark(CName.AICurious);
	}

	public override void OnFullAwareness() {
		base.OnFullAwareness();
		// Full awareness targets the player without forcing combat, unlike impacts and bullet
		// passbys.
		ForceTarget(player, forceCombat: false);
	}

	public override void OnBulletPassby( GameObject shooter ) {
		if ( knowledge.IsInCombat() ) {
			return;
		}

		ForceTarget(shooter, forceCombat: true);
		// lint:ignore LAA1002
		Vector3 from = MiscUtils.NoiseDirection(gameObject, shooter.transform.position);
		animationController.EnterCombatNoise(from);
		barkController.Bark(CName.AIAlarmedInvestigation);
	}

	public override void OnSeeTakedown() {
		if ( knowledge.IsInCombat() ) {
			return;
		}

		Debug.Log(knowledge.prefix + "Seeing a takedown");
		barkController.Bark(CName.AITakedown);
	}
}
