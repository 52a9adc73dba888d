/// <summary>
/// Defines the named states used to drive conversation animations (actor roles, emotions,
/// attitudes, expressions, gestures and attitude transitions) and two static lookup tables derived
/// from them. AttitudeNames lists the Attitude member names, and TransitionInfoMap expands each
/// AttitudeTransition into its starting and ending Attitude. Both tables are built once by the
/// static initializers, and the class holds no instance state, so callers only read the enums and
/// the two static fields.
/// </summary>
public class ConversationAnimationsHandler
{
	public enum Actor
	{
		Speaker,
		Listener
	}

	/// <summary>
	/// No explicit values are assigned, so members number 0 to 7 in declaration order, from Neutral
	/// to Sarcastic.
	/// </summary>
	public enum Emotion
	{
		Neutral,
		Annoyed,
		Pleased,
		Angry,
		Contemplative,
		Nervous,
		Scared,
		Sarcastic
	}

	/// <summary>
	/// Values run 0 to 15 in declaration order, and AttitudeNames indexes by that order, so
	/// inserting or reordering a member shifts every later index and name.
	/// </summary>
	public enum Attitude
	{
		Neutral,
		Guarded,
		Aggressive,
		Interested,
		Gunpoint,
		Surrender,
		TablePhone,
		SitForward,
		SitNeutral,
		SitRecline,
		Radio,
		NeutralAlt,
		InterestedAlt,
		GuardedAlt,
		Rifle,
		SitTurnedLeft
	}

	/// <summary>
	/// Numbered 0 to 4 by declaration order; unrelated to Emotion even where names share the
	/// Neutral prefix.
	/// </summary>
	public enum Expression
	{
		NeutralSurprise,
		NeutralSneer,
		NeutralEyeroll,
		NeutralSmirk,
		NeutralLaugh
	}

	/// <summary>
	/// Members are numbered 0 to 29 by declaration order; no shown code relates them to Attitude
	/// values despite the shared name prefixes.
	/// </summary>
	public enum Gesture
	{
		TablePhoneShrug,
		InterestedTake,
		GuardedTake,
		NeutralTake,
		InterestedGive,
		GuardedGive,
		NeutralGive,
		NeutralShrug,
		GunpointShrug,
		AggressiveShrug,
		InterestedShrug,
		RadioShrug,
		MexicoEndDaniel,
		MexicoEndKatya,
		SurrenderNod,
		NeutralScratch,
		GuardedScratch,
		InterestedScratch,
		NeutralAdjustBelt,
		WarsawStartDaniel,
		WarsawStartKatya,
		GunpointShoot,
		NeutralTakedownNonlethal,
		NeutralTakedownLethal,
		NeutralTakedownLethalVictim,
		EndgameRogueDaniel,
		EndgameLoyalGrishin,
		EndgameLoyalDaniel,
		EndgameLoyalKatya,
		EndgameRogueKatya
	}

	/// <summary>
	/// Member names are not Attitude names joined by an underscore: Agressive, Aggresive and the
	/// bare Forward or Recline halves match no Attitude, so splitting a name and parsing it as
	/// Attitude fails; resolve through TransitionInfoMap instead.
	/// </summary>
	public enum AttitudeTransition
	{
		Agressive_Guarded,
		Agressive_Gunpoint,
		Agressive_Surrender,
		Guarded_Gunpoint,
		Guarded_Interested,
		Guarded_Surrender,
		Guarded_TablePhone,
		Interested_Surrender,
		Interested_TablePhone,
		Neutral_Aggresive,
		Neutral_Guarded,
		Neutral_Gunpoint,
		Neutral_Interested,
		Neutral_Surrender,
		Neutral_TablePhone,
		SitNeutral_Forward,
		SitNeutral_Recline,
		SitForward_Recline,
		SitNeutral_SitTurnedLeft
	}

	/// <summary>
	/// Enum.GetNames orders by underlying value, and Attitude uses default 0-based values, so
	/// AttitudeNames[(int)a] is the name of a; for example AttitudeNames[4] is "Gunpoint" and the
	/// array holds 16 entries.
	/// </summary>
	public static readonly string[] AttitudeNames = System.Enum.GetNames(typeof(ConversationAnimationsHandler.Attitude));

	/// <summary>
	/// Every one of the 19 AttitudeTransition members has a key here, and each maps to a
	/// two-element array whose index 0 is the attitude named first and index 1 the one named
	/// second, e.g. SitNeutral_Forward gives { SitNeutral, SitForward }. Only one direction is
	/// listed per pair, so a reverse move such as Guarded to Neutral has no member or entry. A
	/// duplicate key in this initializer would throw when the type is first initialized.
	/// </summary>
	public static readonly System.Collections.Generic.Dictionary<ConversationAnimationsHandler.AttitudeTransition, ConversationAnimationsHandler.Attitude[]> TransitionInfoMap = new System.Collections.Generic.Dictionary<ConversationAnimationsHandler.AttitudeTransition, ConversationAnimationsHandler.Attitude[]>
	{
		{
			ConversationAnimationsHandler.AttitudeTransition.Agressive_Guarded,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Aggressive,
				ConversationAnimationsHandler.Attitude.Guarded
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Agressive_Gunpoint,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Aggressive,
				ConversationAnimationsHandler.Attitude.Gunpoint
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Agressive_Surrender,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Aggressive,
				ConversationAnimationsHandler.Attitude.Surrender
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Guarded_Gunpoint,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Guarded,
				ConversationAnimationsHandler.Attitude.Gunpoint
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Guarded_Interested,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Guarded,
				ConversationAnimationsHandler.Attitude.Interested
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Guarded_Surrender,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Guarded,
				ConversationAnimationsHandler.Attitude.Surrender
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Guarded_TablePhone,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Guarded,
				ConversationAnimationsHandler.Attitude.TablePhone
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Interested_Surrender,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Interested,
				ConversationAnimationsHandler.Attitude.Surrender
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Interested_TablePhone,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Interested,
				ConversationAnimationsHandler.Attitude.TablePhone
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Neutral_Aggresive,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Neutral,
				ConversationAnimationsHandler.Attitude.Aggressive
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Neutral_Guarded,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Neutral,
				ConversationAnimationsHandler.Attitude.Guarded
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Neutral_Gunpoint,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Neutral,
				ConversationAnimationsHandler.Attitude.Gunpoint
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Neutral_Interested,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Neutral,
				ConversationAnimationsHandler.Attitude.Interested
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Neutral_Surrender,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Neutral,
				ConversationAnimationsHandler.Attitude.Surrender
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.Neutral_TablePhone,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.Neutral,
				ConversationAnimationsHandler.Attitude.TablePhone
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.SitNeutral_Forward,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.SitNeutral,
				ConversationAnimationsHandler.Attitude.SitForward
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.SitNeutral_Recline,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.SitNeutral,
				ConversationAnimationsHandler.Attitude.SitRecline
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.SitForward_Recline,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.SitForward,
				ConversationAnimationsHandler.Attitude.SitRecline
			}
		},
		{
			ConversationAnimationsHandler.AttitudeTransition.SitNeutral_SitTurnedLeft,
			new ConversationAnimationsHandler.Attitude[]
			{
				ConversationAnimationsHandler.Attitude.SitNeutral,
				ConversationAnimationsHandler.Attitude.SitTurnedLeft
			}
		}
	};
}
