/*
 * Keeps a running "footprint" score of the evidence a player leaves during a mission, plus the
 * money and intel they collect. Awake loads one integer weight per FootprintEvent from a
 * semicolon-separated CSV and creates three hash sets of AI records: surviving witnesses,
 * unconscious AIs and dead AIs. Gameplay code reports events through the public methods, which add
 * or remove those records, bump counters and raise C# events for subscribers; most return early
 * until IsFootprintManagerReady is true. The *Mult properties give raw counts, the *Footprint
 * properties multiply counts by their weights, and TotalFootprintValue sums eight categories.
 * SaveData and LoadData move everything through MissionSaveData, and intel counts are pushed to
 * other Photon clients by RPC.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EnumOptimization.Generics;
using Photon;
using UnityEngine;

/// <summary>
/// Class to connect the footprint events (like cameras, footsteps, who knows who saw the player)
/// </summary>
public class FootprintManager : Photon.MonoBehaviour
{
	/// <summary>
	/// When true, Update copies the set sizes and the total footprint into the debug* fields every
	/// frame.
	/// </summary>
	public bool debug;

	/// <summary>
	/// This is the list of the AIs still capable of discovering the player (still alive, not unconscious)
	/// </summary>
	private HashSet<FootprintAI> survivingWitnesses;

	/// <summary>
	/// Incremented once per PurgeAIFromFootprint call, whether or not any set held that AI; loaded
	/// only from saves at or above a version threshold.
	/// </summary>
	private int aiPurgeCount;

	/// <summary>
	/// collectibles that are not due to killed AIs,
	/// changes need to be updated in the SaveData and LoadData functions as well
	/// </summary>
	private int brokenAlarms = 0;
	private int brokenGlass = 0;
	private int brokenLights = 0;
	private int brokenSecCameras = 0;
	private int brokenLocks = 0;
	private int brokenMisc = 0;
	private int brokenSteamPipes = 0;
	private int brokenTransformers = 0;
	/// <summary>
	/// Ammunition counters, each incremented by ForensicEvidenceLeft(AmmunitionType) and weighted
	/// by its own FootprintEvent in ForensicEvidenceFootprint.
	/// </summary>
	private int firedBall = 0;
	private int firedAP = 0;
	private int firedSalvo = 0;
	private int firedRingAirfoil = 0;
	private int firedUranium = 0;
	/// <summary>
	/// Grenade counters incremented by ForensicEvidenceLeft(GadgetType).
	/// </summary>
	private int thrownGrenadeSmoke = 0;
	private int thrownGrenadeFlash = 0;
	private int thrownGrenadeKO = 0;
	private int thrownGrenadeFrag = 0;
	private int thrownGrenadeNerve = 0;
	/// <summary>
	/// Like the counters above, these feed ForensicEvidenceMult and ForensicEvidenceFootprint and
	/// round-trip through SaveData and LoadData.
	/// </summary>
	private int usedRemoteFragMine = 0;
	private int usedRemoteKnockoutMine = 0;
	private int usedRemoteNerveGasMine = 0;
	private int usedGadgetSpyCamera = 0;
	private int gadgetSpyDroneAbandoned = 0;
	private int gadgetSpyDroneDetonated = 0;
	private int gadgetPacificationDroneAbandoned = 0;
	private int deadDropAbandoned = 0;
	private int hackerSniperKill = 0;
	/// <summary>
	/// Backing field of SpottedByCamera; LoadData writes it directly instead of going through the
	/// private setter.
	/// </summary>
	private int spottedByCamera = 0;
	private int alarmsTriggered = 0;
	/// <summary>
	/// The four hacker counters make up the digital evidence category; hackerSniperKill is counted
	/// as forensic evidence instead.
	/// </summary>
	private int hackerCaught = 0;
	private int hackerDDOS = 0;
	private int hackerVirus = 0;
	private int hackerCrash = 0;
	/// <summary>
	/// Added to by IncreaseMoney; not part of any footprint category.
	/// </summary>
	private int moneyCollected = 0;
	/// <summary>
	/// Both intel counters rise together on each Intel pickup and are copied to other clients by
	/// RPC_SyncIntelObtained.
	/// </summary>
	private int intelObtained = 0;
	private int intelObtainedInLevel = 0;
	/// <summary>
	/// Counted by ActionOnCamera from the action strings it receives over the network.
	/// </summary>
	private int amountCameraInAlarmMode = 0;
	private int amountCameraDisabled = 0;

	/// <summary>
	/// Names the per-AI lists that SaveData writes; witnesses are stored without an incapacitation
	/// type, while unconscious and dead AIs also have a type list.
	/// </summary>
	public enum FootprintSavedData
	{
		witnessesId,
		witnessesReinforcement,
		unconciousId,
		unconciousReinforcement,
		unconciousType,
		deadId,
		deadReinforcement,
		deadType
	}

	/// <summary>
	/// Filled once in Awake. Every footprint property indexes it directly, so reading a property
	/// whose FootprintEvent has no CSV row throws KeyNotFoundException.
	/// </summary>
	private Dictionary<FootprintEvent, FootprintValues> FootprintValuesDictionary;

	/// <summary>
	/// Static, so it applies to every instance; set by the CheatManager callback and never cleared
	/// in this class.
	/// </summary>
	private static bool debuggingEnabled;
	/// <summary>
	/// Only written in Update when debug is set, for inspection; nothing in this class reads them.
	/// </summary>
	private int debugKilledCount;
	private int debugUncounciousCount;
	private int debugWitnessCount;
	private int debugTotalFootprint;

	/// <summary>
	/// Assigned in Awake, so the most recently awakened manager is the one other code reaches.
	/// </summary>
	public static FootprintManager instance = null;

	/// <summary>
	/// Each event is checked for null before it is raised, so having no subscribers is fine;
	/// handlers run synchronously inside the reporting method.
	/// </summary>
	public event AIDiedHandler AIDiedEvent;
	public event AITakeDownHandler AITakeDownEvent;
	public event AIKnockedDownHandler AIKnockedDownEvent;
	public event AITaggedTakeDownHandler AITaggedTakeDownEvent;
	public event PickedupIObjectHandler PickedupIObjectEvent;
	public event BribeSmallHandler BribeSmallEvent;
	public event UnlockedDoorHandler UnlockedDoorEvent;
	public event OpenedDoorHandler OpenedDoorEvent;
	public event CameraDisabledHandler CameraDisableEvent;
	public event TaggedEnemyHandler TaggedEnemyEvent;
	public event ReadDocumentHandler ReadDocumentEvent;

	public delegate void AIDiedHandler(GameObject sender);

	public delegate void AITakeDownHandler(GameObject sender, bool isLethal);

	public delegate void AIKnockedDownHandler(GameObject sender);

	public delegate void AITaggedTakeDownHandler();

	public delegate void UnlockedDoorHandler();

	public delegate void OpenedDoorHandler();

	public delegate void PickedupIObjectHandler(PickableIObject pickableIO);

	public delegate void BribeSmallHandler();

	public delegate void CameraDisabledHandler();

	public delegate void TaggedEnemyHandler();

	public delegate void ReadDocumentHandler(ReadableIObjectManager readIO);

	/// <summary>
	/// Sums the eight weighted categories; money and intel are excluded. Example: 2 witnesses at
	/// weight 10 plus 1 non-accidental body at weight 25 gives 20 + 25 = 45.
	/// </summary>
	public int TotalFootprintValue
	{
		get
		{
			return WitnessesFootprint + DeadBodiesFootprint + PropertyDmgFootprint + ForensicEvidenceFootprint + AssaultAndBatteryFootprint + SurveilanceFootageFootprint + AlarmsTriggeredFootprint + DigitalEvidenceFootprint;
		}
	}

	public HashSet<FootprintAI> SurvivingWitnesses
	{
		get
		{
			return survivingWitnesses;
		}
		set
		{
			survivingWitnesses = value;
		}
	}

	public int SurvivingWitnessCount
	{
		get
		{
			return survivingWitnesses.Count;
		}
	}

	/// <summary>
	/// Each *Mult property is an unweighted count; the matching *Footprint property multiplies by
	/// the CSV weight.
	/// </summary>
	public int WitnessesMult
	{
		get
		{
			return SurvivingWitnessCount;
		}
	}

	public int WitnessesFootprint
	{
		get
		{
			return WitnessesMult * this.FootprintValuesDictionary[FootprintEvent.SurvivingWitness].footprintValue;
		}
	}

	public int AiPurgeCount
	{
		get
		{
			return aiPurgeCount;
		}
	}

	public HashSet<FootprintAiIncapacitated> killedAIs { get; private set; }

	/// <summary>
	/// Scans the whole dead set on every read, skipping Transformer and Steampipe deaths because
	/// IsAccidentKill treats them as accidents.
	/// </summary>
	public int NonaccidentalKillCount
	{
		get
		{
			return killedAIs.Count<FootprintAiIncapacitated>(delegate(FootprintAiIncapacitated deadAi)
			{
				return !this.IsAccidentKill(deadAi.incapacitationType);
			});
		}
	}

	/// <summary>
	/// Reinforcement entries are excluded here but still counted by the footprint properties.
	/// </summary>
	public int DeadCountNonReinforcements
	{
		get
		{
			return killedAIs.Count((FootprintAiIncapacitated x) => !x.reinforcement);
		}
	}

	public int LethalTakedownCount
	{
		get
		{
			return killedAIs.Count((FootprintAiIncapacitated ftType) => ftType.incapacitationType == IncapacitationType.LethalTakedown);
		}
	}

	/// <summary>
	/// Uses only non-accidental kills, so environmental deaths leave no dead-body footprint.
	/// </summary>
	public int DeadBodiesFootprint
	{
		get
		{
			return NonaccidentalKillCount * this.FootprintValuesDictionary[FootprintEvent.DeadBody].footprintValue;
		}
	}

	/// <summary>
	/// Counts only entries typed NonlethalTakedown; AIs knocked out by other causes are in
	/// unconciousAIs but not counted here.
	/// </summary>
	public int NonlethalTakedownCount
	{
		get
		{
			return unconciousAIs.Count<FootprintAiIncapacitated>((FootprintAiIncapacitated ftType) => ftType.incapacitationType == IncapacitationType.NonlethalTakedown);
		}
	}

	public HashSet<FootprintAiIncapacitated> unconciousAIs { get; private set; }

	public int UnconciousCountNonReinforcements
	{
		get
		{
			return unconciousAIs.Count((FootprintAiIncapacitated x) => !x.reinforcement);
		}
	}

	/// <summary>
	/// Same accident filter as NonaccidentalKillCount, applied to the unconscious set.
	/// </summary>
	public int AssaultAndBatteryMult
	{
		get
		{
			return unconciousAIs.Count<FootprintAiIncapacitated>((FootprintAiIncapacitated unconciousAI) => !this.IsAccidentKill(unconciousAI.incapacitationType));
		}
	}

	public int AssaultAndBatteryFootprint
	{
		get
		{
			return AssaultAndBatteryMult * this.FootprintValuesDictionary[FootprintEvent.UnconsciousBody].footprintValue;
		}
	}

	/// <summary>
	/// Each broken object counts as one here, while PropertyDmgFootprint weights each kind.
	/// Example: 3 glass at weight 1 and 1 camera at weight 5 gives Mult 4 and Footprint 3 + 5 = 8.
	/// </summary>
	public int PropertyDmgMult
	{
		get
		{
			return brokenAlarms + brokenGlass + brokenLights + brokenSecCameras + brokenLocks + brokenSteamPipes + brokenTransformers + brokenMisc;
		}
	}

	public int PropertyDmgFootprint
	{
		get
		{
			return brokenAlarms * this.FootprintValuesDictionary[FootprintEvent.BrokenAlarm].footprintValue + brokenGlass * this.FootprintValuesDictionary[FootprintEvent.BrokenGlass].footprintValue + brokenLights * this.FootprintValuesDictionary[FootprintEvent.BrokenLight].footprintValue + brokenSecCameras * this.FootprintValuesDictionary[FootprintEvent.BrokenCamera].footprintValue + brokenLocks * this.FootprintValuesDictionary[FootprintEvent.BrokenLock].footprintValue + brokenSteamPipes * this.FootprintValuesDictionary[FootprintEvent.BrokenSteamPipe].footprintValue + brokenTransformers * this.FootprintValuesDictionary[FootprintEvent.BrokenTransfomer].footprintValue + brokenMisc * this.FootprintValuesDictionary[FootprintEvent.BrokenMisc].footprintValue;
		}
	}

	/// <summary>
	/// Plain sum of all nineteen forensic counters; ForensicEvidenceFootprint weights the same
	/// nineteen individually.
	/// </summary>
	public int ForensicEvidenceMult
	{
		get
		{
			return firedBall + firedAP + firedSalvo + firedRingAirfoil + firedUranium + thrownGrenadeSmoke + thrownGrenadeFlash + thrownGrenadeKO + thrownGrenadeFrag + thrownGrenadeNerve + usedRemoteFragMine + usedRemoteKnockoutMine + usedRemoteNerveGasMine + usedGadgetSpyCamera + gadgetSpyDroneAbandoned + gadgetSpyDroneDetonated + gadgetPacificationDroneAbandoned + deadDropAbandoned + hackerSniperKill;
		}
	}

	public int ForensicEvidenceFootprint
	{
		get
		{
			return firedBall * this.FootprintValuesDictionary[FootprintEvent.AmmoBall].footprintValue + firedAP * this.FootprintValuesDictionary[FootprintEvent.AmmoAP].footprintValue + firedSalvo * this.FootprintValuesDictionary[FootprintEvent.AmmoSalvo].footprintValue + firedRingAirfoil * this.FootprintValuesDictionary[FootprintEvent.AmmoRing].footprintValue + firedUranium * this.FootprintValuesDictionary[FootprintEvent.AmmoDU].footprintValue + thrownGrenadeSmoke * this.FootprintValuesDictionary[FootprintEvent.GrenadeSmoke].footprintValue + thrownGrenadeFlash * this.FootprintValuesDictionary[FootprintEvent.GrenadeFlash].footprintValue + thrownGrenadeKO * this.FootprintValuesDictionary[FootprintEvent.GrenadeKO].footprintValue + thrownGrenadeFrag * this.FootprintValuesDictionary[FootprintEvent.GrenadeFrag].footprintValue + thrownGrenadeNerve * this.FootprintValuesDictionary[FootprintEvent.GrenadeNerve].footprintValue + usedRemoteFragMine * this.FootprintValuesDictionary[FootprintEvent.RemoteFragMine].footprintValue + usedRemoteKnockoutMine * this.FootprintValuesDictionary[FootprintEvent.RemoteKnockoutMine].footprintValue + usedRemoteNerveGasMine * this.FootprintValuesDictionary[FootprintEvent.RemoteNerveGasMine].footprintValue + usedGadgetSpyCamera * this.FootprintValuesDictionary[FootprintEvent.GadgetSpyCamera].footprintValue + gadgetSpyDroneAbandoned * this.FootprintValuesDictionary[FootprintEvent.GadgetSpyDroneAbandoned].footprintValue + gadgetSpyDroneDetonated * this.FootprintValuesDictionary[FootprintEvent.GadgetSpyDroneDetonated].footprintValue + gadgetPacificationDroneAbandoned * this.FootprintValuesDictionary[FootprintEvent.GadgetPacificationDroneAbandoned].footprintValue + deadDropAbandoned * this.FootprintValuesDictionary[FootprintEvent.DeadDropAbandoned].footprintValue + hackerSniperKill * this.FootprintValuesDictionary[FootprintEvent.HackerSniperKill].footprintValue;
		}
	}

	/// <summary>
	/// Only SecCamSpottedPlayer goes through the setter, one step at a time.
	/// </summary>
	public int SpottedByCamera
	{
		get
		{
			return spottedByCamera;
		}

		private set
		{
			spottedByCamera = value;
		}
	}

	public int SurveilanceFootageMult
	{
		get
		{
			return SpottedByCamera;
		}
	}

	public int SurveilanceFootageFootprint
	{
		get
		{
			return SpottedByCamera * this.FootprintValuesDictionary[FootprintEvent.SpottedByCamera].footprintValue;
		}
	}

	/// <summary>
	/// Only AlarmTriggered goes through the setter; every call adds one, even for an alarm that was
	/// already counted.
	/// </summary>
	public int AlarmsTriggered
	{
		get
		{
			return alarmsTriggered;
		}

		private set
		{
			alarmsTriggered = value;
		}
	}

	public int AlarmsTriggeredFootprint
	{
		get
		{
			return AlarmsTriggered * this.FootprintValuesDictionary[FootprintEvent.AlarmsTriggered].footprintValue;
		}
	}

	public int DigitalEvidenceMult
	{
		get
		{
			return hackerCaught + hackerDDOS + hackerVirus + hackerCrash;
		}
	}

	public int DigitalEvidenceFootprint
	{
		get
		{
			return hackerCaught * this.FootprintValuesDictionary[FootprintEvent.HackerCaught].footprintValue + hackerDDOS * this.FootprintValuesDictionary[FootprintEvent.HackerDDOS].footprintValue + hackerVirus * this.FootprintValuesDictionary[FootprintEvent.HackerVirus].footprintValue + hackerCrash * this.FootprintValuesDictionary[FootprintEvent.HackerCrash].footprintValue;
		}
	}

	/// <summary>
	/// Read-only outside the class; changed by IncreaseMoney and LoadData.
	/// </summary>
	public int MoneyCollected
	{
		get
		{
			return moneyCollected;
		}
	}

	public int IntelObtained
	{
		get
		{
			return intelObtained;
		}
	}

	/// <summary>
	/// LoadData may add the saved intelObtained to the current value, but it copies this one
	/// outright or leaves it alone, so the two can differ after loading.
	/// </summary>
	public int IntelObtainedInLevel
	{
		get
		{
			return intelObtainedInLevel;
		}
	}

	/// <summary>
	/// Creates the three sets before anything can report to them, then builds the weight table that
	/// every footprint property needs.
	/// </summary>
	private void Awake()
	{
		instance = this;

		survivingWitnesses = new HashSet<FootprintAI>();
		killedAIs = new HashSet<FootprintAiIncapacitated>();
		unconciousAIs = new HashSet<FootprintAiIncapacitated>();

		CsvReader csvReader = new CsvReader();

		List<string> split = csvReader.ParsedFile("FootprintValues", true);
		FootprintValuesDictionary = new Dictionary<FootprintEvent, FootprintValues>();

		for (int i = 0; i < split.Count; i++)
		{
			// Each row is split on ';': column 1 is the FootprintEvent name, column 3 the integer
			// weight, and columns 0 and 2 are passed to FootprintValues as they are.
			string[] s = split[i].Split(';');

			// Rows with an empty first field are skipped; a row with fewer than four fields throws
			// IndexOutOfRangeException.
			if (s[0] == string.Empty)
			{
				continue;
			}

			// If parsing fails, the row is stored under SurvivingWitness. Dictionary.Add throws
			// ArgumentException when a key is already present, so two rows that resolve to the
			// same event stop the load.
			FootprintEvent footprintEvent = FootprintEvent.SurvivingWitness;
			try
			{
				footprintEvent = Enum<FootprintEvent>.Parse(s[1], false, true);
			}
			catch (Exception e)			
			{
				Debug.LogError("Error converting FootprintEvent in the CSV file into the enum: " + e.Message);
			}

			// The weight is parsed with the invariant culture; a non-numeric value throws
			// FormatException, which is not caught here.
			FootprintValuesDictionary.Add(footprintEvent, new FootprintValues(s[0], footprintEvent, s[2], int.Parse(s[3], CultureInfo.InvariantCulture)));
		}
	}

	/// <summary>
	/// Needs CheatManager.instance to exist by the time Start runs.
	/// </summary>
	private void Start()
	{
		CheatManager.instance.ValueDebuggingEnabled += this.InstanceOnValueDebuggingEnabled;
	}

	private void InstanceOnValueDebuggingEnabled()
	{
		debuggingEnabled = true;
	}

	public void Update()
	{
		if (debug)
		{
			debugKilledCount = killedAIs.Count;
			debugUncounciousCount = unconciousAIs.Count;
			debugWitnessCount = survivingWitnesses.Count;
			debugTotalFootprint = TotalFootprintValue;
		}

		// Once value debugging is on, pressing B posts the mission time to the chat log.
		if (debuggingEnabled && Input.GetKeyDown(KeyCode.B))
		{
			PostDebugInformation("mission time " + InfoLevel.instance.MissionGameplayTime);
		}
	}

	#region network
	/// <summary>
	/// Photon callback. Only the master client replies, and only to the new player, because a
	/// joining client's intel counters start at zero; nothing is sent while intelObtained is 0.
	/// </summary>
	private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (PhotonNetwork.isMasterClient)
		{
			if(intelObtained > 0)
				photonView.RPC("RPC_SyncIntelObtained", newPlayer, intelObtained, intelObtainedInLevel);
		}
	}
	#endregion

	#region Kill
	/// <summary>
	/// Records a death, then raises AIDiedEvent and, for lethal takedowns, AITakeDownEvent. Setting
	/// registerDeadEvent to false suppresses only AIDiedEvent. A GameObject without AIKnowledge is
	/// logged and not recorded.
	/// </summary>
	public void AiDead(GameObject dead, IncapacitationType incapacitationType, bool registerDeadEvent = true)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		AIKnowledge aiKnowledge = dead.GetComponent<AIKnowledge>();
		if (aiKnowledge)
		{
			FootprintAiIncapacitated ftAiIncap = new FootprintAiIncapacitated(aiKnowledge.id, aiKnowledge.reinforcement, incapacitationType);

			// Removes the AI from the witness and unconscious sets first, so it counts in one
			// category only. Example: a knocked-out AI that is later killed lowers
			// AssaultAndBatteryMult by one and raises NonaccidentalKillCount by one.
			UpdateListsIfAIKilled(ftAiIncap);

			// HashSet.Add returns false for an equal entry; the first record is kept, and the
			// events below still fire.
			bool success = killedAIs.Add(ftAiIncap);
			if (!success)
			{
				Debug.LogError("This shouldn't have happened, is the unit dead twice or what? AI name is: " + dead.name);
			}

			if (AIDiedEvent != null && registerDeadEvent)
			{
				AIDiedEvent(dead);
			}

			if (incapacitationType == IncapacitationType.LethalTakedown && AITakeDownEvent != null)
			{				
				// The second argument is passed as true because this branch handles a lethal
				// takedown.
				AITakeDownEvent(dead, true);
			}
		}
		else
		{
			Debug.LogError("This AI " + dead.name + " doesn't have a knowledge script?");
		}

		// Runs even when the AI had no AIKnowledge.
		if (debuggingEnabled)
		{
			PostDebugInformation(dead.name + " is dead (" + incapacitationType + ")");
		}
	}

	/// <summary>
	/// Lookups compare a FootprintAiIncapacitated against stored entries, so whether a match is
	/// found depends on those types' Equals and GetHashCode.
	/// </summary>
	private void UpdateListsIfAIKilled(FootprintAiIncapacitated ftAi)
	{
		if (survivingWitnesses.Contains(ftAi))
		{
			survivingWitnesses.Remove(ftAi);

			if (debuggingEnabled)
			{
				PostDebugInformation("Witness " + ftAi.aiId + " has been killed");
			}
		}

		if (unconciousAIs.Contains(ftAi))
		{
			unconciousAIs.Remove(ftAi);

			if (debuggingEnabled)
			{
				PostDebugInformation("Witness ID " + ftAi.aiId + " has been killed");
			}
		}
	}

	/// <summary>
	/// Has no readiness check of its own; the AIKnowledge overload it calls performs it.
	/// </summary>
	public void RemoveDeadAI(GameObject ai)
	{
		AIKnowledge aiKnowledge = ai.GetComponent<AIKnowledge>();
		if (aiKnowledge != null)
		{
			RemoveDeadAI(aiKnowledge);
		}
		else
		{
			Debug.LogError("Removing dead AI from footpring without AIKnowledge: " + ai);
		}
	}

	/// <summary>
	/// Removes every dead entry with this id, whatever its incapacitation type; removing an absent
	/// id does nothing.
	/// </summary>
	public void RemoveDeadAI(AIKnowledge aiKnowledge)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		killedAIs.RemoveWhere(dead => dead.aiId == aiKnowledge.id);
		if (debuggingEnabled)
		{
			PostDebugInformation("Witness " + aiKnowledge.name + " removed");
			PostDebugInformation("Witness " + aiKnowledge.name + " removed");
		}
	}

	/// <summary>
	/// Same removal as the AIKnowledge overload, keyed by the raw id.
	/// </summary>
	public void RemoveDeadAI(int aiId)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		killedAIs.RemoveWhere(dead => dead.aiId == aiId);
		if (debuggingEnabled)
		{
			PostDebugInformation("Witness ID " + aiId + " removed");
		}
	}

	/// <summary>
	/// Only Transformer and Steampipe count as accidents; both the dead and the unconscious counts
	/// use this test.
	/// </summary>
	public bool IsAccidentKill(IncapacitationType incapacitationType)
	{
		return incapacitationType == IncapacitationType.Transformer || incapacitationType == IncapacitationType.Steampipe;
	}
	#endregion

	#region Unconcious
	/// <summary>
	/// Adds the AI to the unconscious set without touching survivingWitnesses, so a knocked-out
	/// witness still counts as a witness unless the caller also removes it.
	/// </summary>
	public void AiUnconscious(GameObject unconsciousGo, IncapacitationType incapacitationType)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		AIKnowledge aiKnowledge = unconsciousGo.GetComponent<AIKnowledge>();
		if (aiKnowledge)
		{
			// A second report for an equal entry logs an error and keeps the original, so a later
			// report with a different type does not replace it.
			bool success = unconciousAIs.Add(new FootprintAiIncapacitated(aiKnowledge.id, aiKnowledge.reinforcement, incapacitationType));
			if (!success)
			{
				Debug.LogError("This shouldn't have happened, is the unit knocked out twice or what?");
			}

			if (AIKnockedDownEvent != null)
			{
				AIKnockedDownEvent(unconsciousGo);
			}

			// The takedown event fires with isLethal false only for NonlethalTakedown; other
			// knockout causes raise only AIKnockedDownEvent.
			if (incapacitationType == IncapacitationType.NonlethalTakedown && AITakeDownEvent != null)
			{
				AITakeDownEvent(unconsciousGo, false);
			}
		}
		else
		{
			Debug.LogError("This AI " + unconsciousGo.name + " doesn't have a knowledge script?");
		}
	}

	public void RemoveUnconsciousAI(GameObject ai)
	{
		AIKnowledge aiKnowledge = ai.GetComponent<AIKnowledge>();
		if (aiKnowledge != null)
		{
			RemoveUnconsciousAI(aiKnowledge);
		}
		else
		{
			Debug.LogError("Removing dead AI from footpring without AIKnowledge: " + ai);
		}
	}

	/// <summary>
	/// Removal by id, so the entry goes regardless of the incapacitation type it was stored with.
	/// </summary>
	public void RemoveUnconsciousAI(AIKnowledge aiKnowledge)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		unconciousAIs.RemoveWhere(unconcious => unconcious.aiId == aiKnowledge.id);
		if (debuggingEnabled)
		{
			PostDebugInformation("Witness " + aiKnowledge.name + " removed");
		}
	}

	public void RemoveUnconsciousAI(int aiId)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		unconciousAIs.RemoveWhere(unconcious => unconcious.aiId == aiId);
		if (debuggingEnabled)
		{
			PostDebugInformation("Witness ID " + aiId + " removed");
		}
	}
	#endregion

	#region witness
	/// <summary>
	/// The set ignores an equal entry, so an AI that sees the player repeatedly is counted once;
	/// the debug message is posted only on the first add.
	/// </summary>
	public void SetWitness(GameObject witness)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		ProdLog.Log("SetWitness: " + witness.name);
		AIKnowledge aiKnowledge = witness.GetComponent<AIKnowledge>();
		if (aiKnowledge)
		{
			if (survivingWitnesses.Add(new FootprintAI(aiKnowledge.id, aiKnowledge.reinforcement)) && debuggingEnabled)
			{
				PostDebugInformation("Witnessed by " + witness.name);
			}
		}
		else
		{
			Debug.LogError("This AI " + witness.name + " doesn't have a knowledge script?");
		}
	}

	/// <summary>
	/// Ungated wrapper; the AIKnowledge overload does the readiness check.
	/// </summary>
	public void RemoveWitness(GameObject witness)
	{
		AIKnowledge aiKnowledge = witness.GetComponent<AIKnowledge>();
		if (aiKnowledge)
		{
			RemoveWitness(aiKnowledge);
		}
		else
		{
			Debug.LogError("This AI " + witness.name + " doesn't have a knowledge script?");
		}
	}

	/// <summary>
	/// Removes by id rather than by equality, so the reinforcement flag does not affect the match.
	/// </summary>
	public void RemoveWitness(AIKnowledge aiKnowledge)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		survivingWitnesses.RemoveWhere(sw => sw.aiId == aiKnowledge.id);
		if (debuggingEnabled)
		{
			PostDebugInformation("Witnessed " + aiKnowledge.name + " removed");
		}
	}

	public void RemoveWitness(int aiId)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		survivingWitnesses.RemoveWhere(sw => sw.aiId == aiId);
		if (debuggingEnabled)
		{
			PostDebugInformation("Witnessed " + aiId + " removed");
		}
	}
	#endregion

	#region Alarm
	public void AlarmTriggered()
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		AlarmsTriggered++;
		if (debuggingEnabled)
		{
			PostDebugInformation("Alarm triggered");
		}
	}
	#endregion

	#region Camera
	/// <summary>
	/// Every reported sighting adds one, with no check for repeats by the same camera.
	/// </summary>
	public void SecCamSpottedPlayer()
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		SpottedByCamera++;

		if (debuggingEnabled)
		{
			PostDebugInformation("Spotted by camera");
		}
	}
	#endregion

	#region evidence
	/// <summary>
	/// Maps each ammunition type to its counter. An unhandled type is logged as an error and counts
	/// nothing, but the debug message is still posted.
	/// </summary>
	public void ForensicEvidenceLeft(AmmunitionType ammotype)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		switch (ammotype)
		{
			case AmmunitionType.Airfoil:
				firedRingAirfoil++;
				break;
			case AmmunitionType.AP:
				firedAP++;
				break;
			case AmmunitionType.Ball:
				firedBall++;
				break;
			case AmmunitionType.Salvo:
				firedSalvo++;
				break;
			case AmmunitionType.Uranium:
				firedUranium++;

				break;
			default:
				Debug.LogError("New type of ammunition? If so, add here. Used: " + ammotype);
				break;
		}

		if (debuggingEnabled)
		{
			PostDebugInformation("Left forensics " + ammotype + " ammo");
		}
	}

	/// <summary>
	/// Only the five grenade types change a counter; any other GadgetType passes through the switch
	/// without counting.
	/// </summary>
	public void ForensicEvidenceLeft(GadgetType gadgetType)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		switch (gadgetType)
		{
			case GadgetType.GrenadeFlashbang:
				thrownGrenadeFlash++;
				break;
			case GadgetType.GrenadeFragmentation:
				thrownGrenadeFrag++;
				break;
			case GadgetType.GrenadeKnockoutGas:
				thrownGrenadeKO++;
				break;
			case GadgetType.GrenadeNerveGas:
				thrownGrenadeNerve++;
				break;
			case GadgetType.GrenadeSmoke:
				thrownGrenadeSmoke++;
				break;
		}

		if (debuggingEnabled)
		{
			PostDebugInformation("Left forensics " + gadgetType + " gadget");
		}
	}
	#endregion

	#region hacker
	/// <summary>
	/// Each launch adds one to the digital evidence category.
	/// </summary>
	public void HackerLaunchedDDOS()
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		hackerDDOS++;

		if (debuggingEnabled)
		{
			PostDebugInformation("DDOS launched");
		}
	}

	public void HackerLaunchedVirus()
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		hackerVirus++;

		if (debuggingEnabled)
		{
			PostDebugInformation("Virus launched");
		}
	}

	/// <summary>
	/// Each report adds one, weighted by FootprintEvent.HackerCaught.
	/// </summary>
	public void HackerCaught()
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		hackerCaught++;

		if (debuggingEnabled)
		{
			PostDebugInformation("Hacker caught. They are onto me, ");
		}
	}
	#endregion

	#region money
	/// <summary>
	/// Adds the amount as given, so a negative amount lowers the total; money never enters the
	/// footprint score.
	/// </summary>
	public void IncreaseMoney(int amount)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		moneyCollected += amount;
	}
	#endregion

	#region iobj
	/// <summary>
	/// Raises PickedupIObjectEvent for every pickup type before checking the type.
	/// </summary>
	public void PickedupIObject(PickableIObject pickIO)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		if (PickedupIObjectEvent != null)
		{
			PickedupIObjectEvent(pickIO);
		}

		PickableObjectType iobType = pickIO.pickableType;

		switch (iobType)
		{
			case PickableObjectType.Intel:
			{
				intelObtained++;				
				intelObtainedInLevel++;
				// Sends this client's totals to the others, who overwrite their own values with
				// them rather than adding.
				photonView.RPC("RPC_SyncIntelObtained", PhotonTargets.Others, intelObtained, intelObtainedInLevel);
				break;
			}
		}

		if (debuggingEnabled)
		{
			PostDebugInformation("Picked up " + pickIO.name);
		}
	}

	/// <summary>
	/// Overwrites both counters with the sender's values, so the most recent message wins.
	/// </summary>
	[RPC]
	public void RPC_SyncIntelObtained(int intelObtained, int intelObtainedInLevel)
	{
		this.intelObtained = intelObtained;
		this.intelObtainedInLevel = intelObtainedInLevel;
	}

	/// <summary>
	/// Returns a fraction, not a percentage. Example: 3 of 12 intel gives 0.25. With a collectible
	/// count of 0, float division gives Infinity, or NaN when nothing was collected.
	/// </summary>
	public float GetIntelObtainedPercentage()
	{
		return this.IntelObtained / (float)InfoLevel.instance.CollectibleIntelCount;
	}

	/// <summary>
	/// Compares exact Type objects with ==, so a subclass of a listed type falls into brokenMisc.
	/// Example: typeof(DoorManager) increments brokenLocks.
	/// </summary>
	public void IncreaseIObjectBroken(Type brokenObject)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		if (brokenObject == typeof(AlarmInteractable))
		{
			brokenAlarms++;
		}
		else if (brokenObject == typeof(BreakableGlassIObject))
		{
			brokenGlass++;
		}
		else if (brokenObject == typeof(LightIObjectManager))
		{
			brokenLights++;
		}
		else if (brokenObject == typeof(SecurityCamInteractable))
		{
			brokenSecCameras++;
		}
		else if (brokenObject == typeof(DoorManager))
		{
			brokenLocks++;
		}
		else
		{
			brokenMisc++;
		}

		if (debuggingEnabled)
		{
			PostDebugInformation("Broken " + brokenObject);
		}
	}
	#endregion

	#region save
	/// <summary>
	/// Copies every counter into the save data, then the three sets as parallel lists. The lists
	/// are appended to, not cleared, so the caller has to supply empty ones. Each loop adds one
	/// item to every list of its category per entry, which keeps the indexes aligned even though
	/// HashSet order is unspecified.
	/// </summary>
	public void SaveData(ref MissionSaveData data)
	{
		data.moneyCollected =moneyCollected;
		data.intelObtained = intelObtained;
		data.intelObtainedInLevel = intelObtainedInLevel;

		data.firedBall = firedBall;
		data.firedAP = firedAP;
		data.firedSalvo = firedSalvo;
		data.firedRingAirfoil = firedRingAirfoil;
		data.firedDU = firedUranium;

		data.thrownGrenadeSmoke = thrownGrenadeSmoke;
		data.thrownGrenadeFlash = thrownGrenadeFlash;
		data.thrownGrenadeKO = thrownGrenadeKO;
		data.thrownGrenadeFrag = thrownGrenadeFrag;
		data.thrownGrenadeNerve = thrownGrenadeNerve;

		data.usedRemoteFragMine = usedRemoteFragMine;
		data.usedRemoteKnockoutMine = usedRemoteKnockoutMine;
		data.usedRemoteNerveGasMine = usedRemoteNerveGasMine;

		data.usedGadgetSpyCamera = usedGadgetSpyCamera;
		data.gadgetSpyDroneAbandoned = gadgetSpyDroneAbandoned;
		data.gadgetSpyDroneDetonated = gadgetSpyDroneDetonated;
		data.gadgetPacificationDroneAbandoned = gadgetPacificationDroneAbandoned;

		data.deadDropAbandoned = deadDropAbandoned;
		data.hackerSniperKill = hackerSniperKill;

		data.alarmsDestroyed = brokenAlarms;
		data.glassDestroyed = brokenGlass;
		data.lightsDestroyed = brokenLights;
		data.secCamerasDestroyed = brokenSecCameras;
		data.miscDestroyed = brokenMisc;
		data.locksDestroyed = brokenLocks;
		data.steamPipesDestroyed = brokenSteamPipes;
		data.transformerDestroyed = brokenTransformers;

		data.spottedByCamera = SpottedByCamera;
		data.alarmsTriggered = AlarmsTriggered;
		data.hackerCaught = hackerCaught;
		data.hackerDDOS = hackerDDOS;
		data.hackerVirus = hackerVirus;
		data.hackerCrash = hackerCrash;

		foreach (FootprintAI survivingWitness in survivingWitnesses)
		{
			data.witnessIds.Add(survivingWitness.aiId);
			data.witnessReinforcements.Add(survivingWitness.reinforcement);
		}

		foreach (FootprintAiIncapacitated unconsciousAI in unconciousAIs)
		{
			data.unconciousIds.Add(unconsciousAI.aiId);
			data.unconciousReinforcements.Add(unconsciousAI.reinforcement);
			data.unconciousType.Add(Enum<IncapacitationType>.ToString(unconsciousAI.incapacitationType));
		}

		foreach (FootprintAiIncapacitated deadAI in killedAIs)
		{
			data.deadIds.Add(deadAI.aiId);
			data.deadReinforcements.Add(deadAI.reinforcement);
			data.deadType.Add(Enum<IncapacitationType>.ToString(deadAI.incapacitationType));
		}

		data.aiPurgeCount = aiPurgeCount;
	}

	/// <summary>
	/// With clearExisting the value becomes the addition; otherwise the addition is added on.
	/// Example: firedAP 3 and saved 5 gives 5 when clearing and 8 when merging.
	/// </summary>
	private static void LoadIntVal(ref int value, int addition, bool clearExisting)
	{
		value = (clearExisting ? 0 : value) + addition;
	}

	/// <summary>
	/// Restores the counters and sets from a save. clearExistingData chooses between replacing the
	/// current values and adding the saved ones to them.
	/// </summary>
	public void LoadData(MissionSaveData data, bool clearExistingData)
	{
		LoadIntVal(ref moneyCollected, data.moneyCollected, clearExistingData);
		LoadIntVal(ref intelObtained, data.intelObtained, clearExistingData);
		// intelObtainedInLevel is copied, never summed, and only when the save version is at or
		// above a threshold and this load is not a level transition; otherwise the current value
		// is kept.
		if ((int)GameVersionUtil.StringToGV(data.gameVersion) >= 45 && MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition)
		{
			intelObtainedInLevel = data.intelObtainedInLevel;
		}
		// Syncs intel to the other clients as soon as both intel values are set; this needs a
		// PhotonView on this object.
		photonView.RPC("RPC_SyncIntelObtained", PhotonTargets.Others, intelObtained, intelObtainedInLevel);

		LoadIntVal(ref firedBall, data.firedBall, clearExistingData);
		LoadIntVal(ref firedAP, data.firedAP, clearExistingData);
		LoadIntVal(ref firedSalvo, data.firedSalvo, clearExistingData);
		LoadIntVal(ref firedRingAirfoil, data.firedRingAirfoil, clearExistingData);
		LoadIntVal(ref firedUranium, data.firedDU, clearExistingData);

		LoadIntVal(ref thrownGrenadeSmoke, data.thrownGrenadeSmoke, clearExistingData);
		LoadIntVal(ref thrownGrenadeFlash, data.thrownGrenadeFlash, clearExistingData);
		LoadIntVal(ref thrownGrenadeKO, data.thrownGrenadeKO, clearExistingData);
		LoadIntVal(ref thrownGrenadeFrag, data.thrownGrenadeFrag, clearExistingData);
		LoadIntVal(ref thrownGrenadeNerve, data.thrownGrenadeNerve, clearExistingData);

		LoadIntVal(ref usedRemoteFragMine, data.usedRemoteFragMine, clearExistingData);
		LoadIntVal(ref usedRemoteKnockoutMine, data.usedRemoteKnockoutMine, clearExistingData);
		LoadIntVal(ref usedRemoteNerveGasMine, data.usedRemoteNerveGasMine, clearExistingData);

		LoadIntVal(ref usedGadgetSpyCamera, data.usedGadgetSpyCamera, clearExistingData);
		LoadIntVal(ref gadgetSpyDroneAbandoned, data.gadgetSpyDroneAbandoned, clearExistingData);
		LoadIntVal(ref gadgetSpyDroneDetonated, data.gadgetSpyDroneDetonated, clearExistingData);
		LoadIntVal(ref gadgetPacificationDroneAbandoned, data.gadgetPacificationDroneAbandoned, clearExistingData);

		LoadIntVal(ref deadDropAbandoned, data.deadDropAbandoned, clearExistingData);
		LoadIntVal(ref hackerSniperKill, data.hackerSniperKill, clearExistingData);

		LoadIntVal(ref brokenAlarms, data.alarmsDestroyed, clearExistingData);
		LoadIntVal(ref brokenGlass, data.glassDestroyed, clearExistingData);
		LoadIntVal(ref brokenLights, data.lightsDestroyed, clearExistingData);
		LoadIntVal(ref brokenSecCameras, data.secCamerasDestroyed, clearExistingData);
		LoadIntVal(ref brokenMisc, data.miscDestroyed, clearExistingData);
		LoadIntVal(ref brokenLocks, data.locksDestroyed, clearExistingData);
		LoadIntVal(ref brokenSteamPipes, data.steamPipesDestroyed, clearExistingData);
		LoadIntVal(ref brokenTransformers, data.transformerDestroyed, clearExistingData);

		LoadIntVal(ref spottedByCamera, data.spottedByCamera, clearExistingData);
		LoadIntVal(ref alarmsTriggered, data.alarmsTriggered, clearExistingData);
		LoadIntVal(ref hackerCaught, data.hackerCaught, clearExistingData);
		LoadIntVal(ref hackerDDOS, data.hackerDDOS, clearExistingData);
		LoadIntVal(ref hackerVirus, data.hackerVirus, clearExistingData);
		LoadIntVal(ref hackerCrash, data.hackerCrash, clearExistingData);

		// Older saves leave aiPurgeCount untouched, even when clearExistingData is set.
		if ((int)GameVersionUtil.StringToGV(data.gameVersion) >= 47)
		{
			LoadIntVal(ref aiPurgeCount, data.aiPurgeCount, clearExistingData);
		}

		// When merging, re-added witnesses that equal existing entries are ignored by the set.
		if (clearExistingData)
		{
			survivingWitnesses.Clear();
		}

		for (int i = 0; i < data.witnessIds.Count; i++)
		{
			// The parallel lists are read at the same index; a reinforcement list shorter than the
			// id list throws ArgumentOutOfRangeException.
			FootprintAI witness = new FootprintAI(data.witnessIds[i], data.witnessReinforcements[i]);
			survivingWitnesses.Add(witness);
		}

		if (clearExistingData)
		{
			unconciousAIs.Clear();
		}

		for (int i = 0; i < data.unconciousIds.Count; i++)
		{
			// Converts the type names written by SaveData back into IncapacitationType values with
			// the same Enum helper.
			IncapacitationType incapacitationType = Enum<IncapacitationType>.Parse(data.unconciousType[i], false, true);
			FootprintAiIncapacitated unconciousAI = new FootprintAiIncapacitated(data.unconciousIds[i], data.unconciousReinforcements[i], incapacitationType);
			unconciousAIs.Add(unconciousAI);
		}

		if (clearExistingData)
		{
			killedAIs.Clear();
		}

		for (int i = 0; i < data.deadIds.Count; i++)
		{			
			IncapacitationType incapacitationType = Enum<IncapacitationType>.Parse(data.deadType[i], false, true);
			FootprintAiIncapacitated deadAI = new FootprintAiIncapacitated(data.deadIds[i], data.deadReinforcements[i], incapacitationType);
			killedAIs.Add(deadAI);
		}
	}
	#endregion

	/// <summary>
	/// Only forwards the bribe to subscribers; no footprint counter changes.
	/// </summary>
	public void HasSmallBribed()
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		if (BribeSmallEvent != null)
		{
			BribeSmallEvent();
		}
	}

	/// <summary>
	/// Sends the action only to other clients; this client does not run ActionOnDoor through this
	/// call.
	/// </summary>
	public void ActionOnDoorMC(string actionDoor)
	{
		photonView.RPC("ActionOnDoor", PhotonTargets.Others, actionDoor);
	}

	/// <summary>
	/// Compares the string with enum names: Opened raises OpenedDoorEvent, Unlocked raises
	/// UnlockedDoorEvent, and any other value, including Closed and Locked, raises nothing.
	/// </summary>
	[RPC]
	public void ActionOnDoor(string actionDoor)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		if (actionDoor == DoorState.Opened.ToString())
		{
			if (OpenedDoorEvent != null)
			{
				OpenedDoorEvent();
			}
		}
		else if (actionDoor == DoorState.Closed.ToString() || actionDoor == DoorSecurityState.Locked.ToString())
		{
			// closing or locking has no immediate footprint effect
		}
		else if (actionDoor == DoorSecurityState.Unlocked.ToString())
		{
			if (UnlockedDoorEvent != null)
			{
				UnlockedDoorEvent();
			}
		}
	}

	/// <summary>
	/// Raises CameraDisableEvent locally for any action string, without a readiness check, then
	/// forwards the action for the other clients to count.
	/// </summary>
	public void ActionOnCameraMC(string action)
	{
		if (CameraDisableEvent != null)
		{
			CameraDisableEvent();
		}

		photonView.RPC("ActionOnCamera", PhotonTargets.Others, action);
	}

	/// <summary>
	/// Only the literal strings "Alarm" and "Disabled" change a counter; anything else is ignored.
	/// </summary>
	[RPC]
	public void ActionOnCamera(string action)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		switch (action)
		{
			case "Alarm":
				amountCameraInAlarmMode++;
				break;
			case "Disabled":
				amountCameraDisabled++;
				break;
		}
	}

	public void TaggedEnemy()
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		if (TaggedEnemyEvent != null)
		{
			TaggedEnemyEvent();
		}

		// Unity's bool conversion skips the stat update when no achievements object is returned.
		SteamStatsAndAchievements steamStatsAndAchievements = GameAchievements.SteamAchievements();
		if (steamStatsAndAchievements)
		{
			steamStatsAndAchievements.IncreaseEnemiesTaggedStat();
		}

	}

	/// <summary>
	/// Only raises ReadDocumentEvent; reading adds nothing to the footprint.
	/// </summary>
	public void ReadIObject(ReadableIObjectManager readableIO)
	{
		if (!IsFootprintManagerReady)
		{
			return;
		}

		if (ReadDocumentEvent != null)
		{
			ReadDocumentEvent(readableIO);
		}
	}

	/// <summary>
	/// Mirrors MissionFlowManager.gameHasStarted. Gated methods drop their reports before the
	/// mission starts; SaveData, LoadData, the GameObject wrappers and ActionOnCameraMC do not
	/// check it.
	/// </summary>
	public bool IsFootprintManagerReady
	{
		get
		{
			return MissionFlowManager.gameHasStarted;
		}
	}

	public void PurgeAIFromFootprint(GameObject ai)
	{
		AIKnowledge aiKnowledge = ai.GetComponent<AIKnowledge>();
		if (aiKnowledge)
		{
			PurgeAIFromFootprint(aiKnowledge);
		}
		else
		{
			Debug.LogError("This AI " + ai + " doesn't have a knowledge script?");
		}
	}

	/// <summary>
	/// Clears the AI from all three sets. Each removal is gated on its own, but aiPurgeCount rises
	/// even when they all return early.
	/// </summary>
	public void PurgeAIFromFootprint(AIKnowledge ai)
	{
		RemoveDeadAI(ai);
		RemoveUnconsciousAI(ai);
		RemoveWitness(ai);
		aiPurgeCount++;
	}

	/// <summary>
	/// The same purge keyed by the raw id.
	/// </summary>
	public void PurgeAIFromFootprint(int aiId)
	{
		RemoveDeadAI(aiId);
		RemoveUnconsciousAI(aiId);
		RemoveWitness(aiId);
		aiPurgeCount++;
	}

	/// <summary>
	/// Prefixes each message with the current TotalFootprintValue, so posting reads every weight
	/// and needs AgentTextChatManager.instance to exist.
	/// </summary>
	public void PostDebugInformation(string msg)
	{
		AgentTextChatManager.instance.AddNewChatEntry("I: (" + TotalFootprintValue + ") [666666]" + msg + "[-]");
	}
}
