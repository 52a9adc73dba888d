/*
 * Holds the state of one mission in progress for saving and loading. This includes session and
 * level identifiers, player position and inventory, objective, security, enemy and hacker state,
 * and per-mission statistics. Each field carries a SaveSerializedValue key. The SaveData base
 * walks the public fields by reflection, writing each one under that key and reading it back in
 * the deserialization constructor. Most complex state is kept as strings or string lists that this
 * class never parses; it only stores and returns them. A new public field with the attribute is
 * picked up without further registration.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;


	/// <summary>
	/// SerializableAttribute is not inherited from SaveData, so this derived class needs its own
	/// for the runtime serializer to accept it.
	/// </summary>
	[Serializable]
	public class MissionSaveData : SaveData
	{
		/// <summary>
		/// The attribute string, not the field name, is the stored key. Renaming the field keeps
		/// old saves readable. Changing the key string makes old saves miss the value, so they get
		/// the attribute's fallback or null.
		/// </summary>
		[SaveSerializedValue("missionSession", null)] public string missionSession;

		[SaveSerializedValue("gameLevel", null)] public string gameLevel;

		[SaveSerializedValue("missionType", null)] public string missionType;
		
		[SaveSerializedValue("gameplayTime", null)] public float gameplayTime;

		[SaveSerializedValue("missionDate", null)] public string missionDate;

		[SaveSerializedValue("missionTime", null)] public string missionTime;
		
		
		

		//objective data
		[SaveSerializedValue("missionObjectiveManager", null)] public string objectives;

		[SaveSerializedValue("objectiveMarkers", null)] public List<string> objectiveMarkers;

		/// <summary>
		/// These initializers only help freshly built saves. On load, derived field initializers
		/// run before the base constructor, which assigns null to any list whose key the save
		/// lacks, because no fallback is given.
		/// </summary>
		[SaveSerializedValue("activeObjectiveTriggers", null)] public List<string> activeObjectiveTriggers = new List<string>();


		//player data
		[SaveSerializedValue("playerPos", null)] public string playerPos;

		[SaveSerializedValue("playerRot", null)] public string playerRot;

		[SaveSerializedValue("playerWeaponController", null)] public string agentWeaponController;

		[SaveSerializedValue("isCrouching", null)] public string isCrouching;

		/// <summary>
		/// The fallback is handed to SetValue unconverted, so it must already be of the field's
		/// type. It is used whenever reading the key throws, as for an absent key; a stored null
		/// stays null.
		/// </summary>
		[SaveSerializedValue("agentOutfit", "KatyaCovertOpsWarm")] public string agentOutfit;

		[SaveSerializedValue("playerHealth", null)] public float playerHealth;



		[SaveSerializedValue("inventoryHasBanshee", null)] public string inventoryHasBanshee;
		
		/// <summary>
		/// Older saves without this key load with the fallback string shown here instead of null.
		/// </summary>
		[SaveSerializedValue("inventoryGadgetInfo", "numberOfGadgets=0")] public string inventoryGadgetInfo;

		[SaveSerializedValue("inventoryHolsterInfo", null)] public string inventoryHolsterInfo;

		[SaveSerializedValue("inventoryMagazineInfo", null)] public string inventoryMagazineInfo;

		[SaveSerializedValue("inventorySliderMagazineInfo", null)] public string inventorySliderMagazineInfo;

		[SaveSerializedValue("inventoryUiMagazineInfo", null)] public string inventoryUiMagazineInfo;


		// level
		[SaveSerializedValue("checkpointInfo", null)] public List<string> checkpointInfo = new List<string>();

		[SaveSerializedValue("randomObjectSpawners", null)] public List<string> randomObjectSpawners = new List<string>();

		[SaveSerializedValue("ccLevelsInfo", null)] public string ccLevelsInfo;
		
		
		// alarms and security
		[SaveSerializedValue("secZoneManager", null)] public string secZoneManager;

		[SaveSerializedValue("secZoneVisualizerInfo", null)] public List<string> secZoneVisualizerInfo = new List<string>();

		[SaveSerializedValue("secZones", null)] public List<string> secZones = new List<string>();

		
		// Place Objects 
		[SaveSerializedValue("ioInfo", null)] public List<string> ioInfo = new List<string>();

		[SaveSerializedValue("destroyedIos", null)] public List<string> destroyedIos = new List<string>();

		
		
		// enemy ai
		[SaveSerializedValue("enemyIdCount", null)] public int enemyIdCount;
		
        [SaveSerializedValue("localStoryDictionary", null)] public string localStoryDictionary;

		[SaveSerializedValue("networkViewLogic", null)] public string networkViewLogic;

		/// <summary>
		/// The key is matched exactly as spelled, so changing its spelling would leave existing
		/// saves without this value.
		/// </summary>
		[SaveSerializedValue("showhHackerIcon", null)] public string showhHackerIcon;

		[SaveSerializedValue("enemiesInfo", null)] public List<string> enemiesInfo = new List<string>();

		[SaveSerializedValue("detectedEnemies", null)] public List<int> detectedEnemies = new List<int>();

		[SaveSerializedValue("networkViewIconInfo", null)] public List<string> networkViewIconInfo = new List<string>();

		
		//hacker
		[SaveSerializedValue("hackerChargesAmmo", null)] public int hackerChargesAmmo;

		[SaveSerializedValue("hackerChargesHealthKit", null)] public int hackerChargesHealthKit;

		[SaveSerializedValue("hackerChargesBribe", null)] public int hackerChargesBribe;

		[SaveSerializedValue("hackerChargesVirus", null)] public int hackerChargesVirus;

		[SaveSerializedValue("hackerChargesDdos", null)] public int hackerChargesDdos;

		[SaveSerializedValue("hackerChargesSocialEngineer", null)] public int hackerChargesSocialEngineer;

		[SaveSerializedValue("hackerChargesCleaner", null)] public int hackerChargesCleaner;
		
		
		
		// mini map
		[SaveSerializedValue("tapes", null)] public List<string> tapes = new List<string>();

		[SaveSerializedValue("deadDrops", null)] public List<string> deadDrops = new List<string>();

		
		
		// stats

		// FIELD RESULTS
		[SaveSerializedValue("aiPurgeCount", null)] public int aiPurgeCount;
		[SaveSerializedValue("moneyCollected", null)] public int moneyCollected;

		[SaveSerializedValue("intelObtained", null)] public int intelObtained;
		[SaveSerializedValue("intelObtainedInLevel", null)] public int intelObtainedInLevel;
		/// <summary>
		/// The stored keys differ from the field names here: intelCountInMission reads
		/// intelTotalInLvl, and intelValueInMission reads amountOfIntelInMission.
		/// </summary>
		[SaveSerializedValue("intelTotalInLvl", null)] public int intelCountInMission;
		[SaveSerializedValue("intelTotalInScene", null)] public int intelCountInScene;
		[SaveSerializedValue("amountOfIntelInMission", null)] public int intelValueInMission;

		[SaveSerializedValue("activePlayStyles", null)] public string activePlayStyles;

		// SABOTAGE
		[SaveSerializedValue("firedBall", null)] public int firedBall;
		[SaveSerializedValue("firedAP", null)] public int firedAP;
		[SaveSerializedValue("firedSalvo", null)] public int firedSalvo;
		[SaveSerializedValue("firedRingAirfoil", null)] public int firedRingAirfoil;
		[SaveSerializedValue("firedDU", null)] public int firedDU;

		[SaveSerializedValue("alarmsDestroyed", null)] public int alarmsDestroyed;
		[SaveSerializedValue("glassDestroyed", null)] public int glassDestroyed;
		[SaveSerializedValue("lightsDestroyed", null)] public int lightsDestroyed;
		[SaveSerializedValue("secCamerasDestroyed", null)] public int secCamerasDestroyed;
		[SaveSerializedValue("miscDestroyed", null)] public int miscDestroyed;
		[SaveSerializedValue("locksDestroyed", null)] public int locksDestroyed;
		[SaveSerializedValue("steamPipesDestroyed", null)] public int steamPipesDestroyed;
		[SaveSerializedValue("transformerDestroyed", null)] public int transformerDestroyed;

		// GADGET USE
		[SaveSerializedValue("thrownGrenadeSmoke", null)] public int thrownGrenadeSmoke;
		[SaveSerializedValue("thrownGrenadeFlash", null)] public int thrownGrenadeFlash;
		[SaveSerializedValue("thrownGrenadeKO", null)] public int thrownGrenadeKO;
		[SaveSerializedValue("thrownGrenadeFrag", null)] public int thrownGrenadeFrag;
		[SaveSerializedValue("thrownGrenadeNerve", null)] public int thrownGrenadeNerve;

		[SaveSerializedValue("usedRemoteFragMine", null)] public int usedRemoteFragMine;
		[SaveSerializedValue("usedRemoteKnockoutMine", null)] public int usedRemoteKnockoutMine;
		[SaveSerializedValue("usedRemoteNerveGasMine", null)] public int usedRemoteNerveGasMine;

		[SaveSerializedValue("usedGadgetSpyCamera", null)] public int usedGadgetSpyCamera;
		[SaveSerializedValue("gadgetSpyDroneAbandoned", null)] public int gadgetSpyDroneAbandoned;
		[SaveSerializedValue("gadgetSpyDroneDetonated", null)] public int gadgetSpyDroneDetonated;
		[SaveSerializedValue("gadgetPacificationDroneAbandoned", null)] public int gadgetPacificationDroneAbandoned;
		
		[SaveSerializedValue("deadDropAbandoned", null)] public int deadDropAbandoned;

		[SaveSerializedValue("remoteModemIds", null)] public List<string> remoteModemIds = new List<string>();

		// STEALTH
		[SaveSerializedValue("hackerSniperKill", null)] public int hackerSniperKill;
		[SaveSerializedValue("spottedByCamera", null)] public int spottedByCamera;
		[SaveSerializedValue("alarmsTriggered", null)] public int alarmsTriggered;
		[SaveSerializedValue("hackerCaught", null)] public int hackerCaught;
		[SaveSerializedValue("hackerDDOS", null)] public int hackerDDOS;
		[SaveSerializedValue("hackerVirus", null)] public int hackerVirus;
		[SaveSerializedValue("hackerCrash", null)] public int hackerCrash;

		[SaveSerializedValue("witnessIds", null)] public List<int> witnessIds = new List<int>();
		/// <summary>
		/// Witness, unconscious and dead records are split into separate id, reinforcement and type
		/// lists, each saved under its own key. Nothing here ties their lengths together.
		/// </summary>
		[SaveSerializedValue("witnessReinforcements", null)] public List<bool> witnessReinforcements = new List<bool>();

		[SaveSerializedValue("unconciousIds", null)] public List<int> unconciousIds = new List<int>();
		[SaveSerializedValue("unconciousReinforcements", null)] public List<bool> unconciousReinforcements = new List<bool>();
		[SaveSerializedValue("unconciousType", null)] public List<string> unconciousType = new List<string>();

		[SaveSerializedValue("deadIds", null)] public List<int> deadIds = new List<int>();
		[SaveSerializedValue("deadReinforcements", null)] public List<bool> deadReinforcements = new List<bool>();
		[SaveSerializedValue("deadType", null)] public List<string> deadType = new List<string>();
		

		/// <summary>
		/// Used when building a new save: field initializers fill the lists and the base records
		/// the running game version.
		/// </summary>
		public MissionSaveData()
		{
		}


		/// <summary>
		/// Called by the formatter on load; the base constructor does all field assignment.
		/// Constructors are not inherited, so without this one the class could not be deserialized
		/// through ISerializable.
		/// </summary>
		public MissionSaveData(SerializationInfo info, StreamingContext context)
				: base(info, context)
		{
		}
	}
