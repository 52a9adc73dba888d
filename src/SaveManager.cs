/*
 * Saves and restores game state for the current profile: a profile record, plus three mission
 * snapshots (headquarters, mission start and mission progress), each written to its own binary
 * file through IoUtil. To save, the code builds a fresh MissionSaveData and asks each scene system
 * and scene object to write its state into it, then serializes the whole thing. To load, callers
 * invoke many separate public Load* steps, and each reads from the snapshot that `saveData` picks
 * from MissionFlowManager.LoadingType, so the loading type must be set before those steps run.
 * Scene objects are paired between save and load by string GUIDs in the serialized guidLinks list,
 * and "Dynamic" marks runtime-spawned objects that are rebuilt from data instead of matched. Each
 * subsystem's save or load has its own try/catch that reports to ProdLog, so one failure does not
 * stop the rest.
 */
using AC;
using Dralavan.PlayStyleTracking;
using EnumOptimization.Generics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Scene component whose Awake publishes it as the static instance. The GUID helpers fall back to a
/// "SaveManager"-tagged object when that instance is not yet set.
/// </summary>
public class SaveManager : Photon.MonoBehaviour
{
	public const string ProfileSaveDataVariableName = "profileSaveData";

	public const string MissionProgressSaveDataVariableName = "missionProgressSaveData";

	public const string MissionStartSaveDataVariableName = "missionStartSaveData";

	public const string HqSaveDataVariableName = "hqSaveData";

	public const string GuidListVariableName = "guidLinks";

	/// <summary>
	/// SaveGenericGuidBased writes this same key as a literal "guid" and LoadGenericGuidBased reads
	/// it the same way, so all three spellings must stay identical.
	/// </summary>
	public const string GuidSerializedName = "guid";

	/// <summary>
	/// Assigned in Awake. GetGuidComponent and GetGuidLink search by tag while it is still null.
	/// </summary>
	public static SaveManager instance;

	/// <summary>
	/// Serialized pairs of GUID string and scene component. A pair whose component reads as null
	/// (Unity's overloaded equality) stands for a destroyed object.
	/// </summary>
	[SerializeField]
	private List<SaveManager.GuidLink> guidLinks;

	/// <summary>
	/// Cached profile record. Awake replaces it from disk, and SaveProfileData(string) replaces it
	/// with a freshly built one.
	/// </summary>
	[SerializeField]
	public ProfileSaveData profileSaveData = new ProfileSaveData();

	/// <summary>
	/// Cached progress snapshot. Each progress save overwrites it with the object that was just
	/// written to disk.
	/// </summary>
	[SerializeField]
	public MissionSaveData missionProgressSaveData = new MissionSaveData();

	/// <summary>
	/// Cached start snapshot. GetMissionSessionId reads its missionSession to tag later progress
	/// saves with the same session.
	/// </summary>
	[SerializeField]
	public MissionSaveData missionStartSaveData = new MissionSaveData();

	[SerializeField]
	public MissionSaveData hqSaveData = new MissionSaveData();

	/// <summary>
	/// Scratch list reused on every Update so that pruning links does not allocate a new list each
	/// frame.
	/// </summary>
	private readonly List<SaveManager.GuidLink> obsoleteLinks = new List<SaveManager.GuidLink>(1);

	/// <summary>
	/// CurrentVerbosity always returns Normal, so this is false and Log prints nothing.
	/// </summary>
	private static bool IsDebugVerbosity
	{
		get
		{
			return SaveManager.CurrentVerbosity == SaveManager.Verbosity.Debug;
		}
	}

	/// <summary>
	/// Selects the snapshot the Load* steps read. A level transition reads progress data. Any other
	/// loading type (NotLoading, for example) logs an error and still returns progress data, so
	/// callers never receive null from here.
	/// </summary>
	public MissionSaveData saveData
	{
		get
		{
			switch (MissionFlowManager.LoadingType)
			{
			case SaveManager.GameLoading.MissionStartData:
				return this.missionStartSaveData;
			case SaveManager.GameLoading.MissionProgressData:
				return this.missionProgressSaveData;
			case SaveManager.GameLoading.Headquarters:
				return this.hqSaveData;
			case SaveManager.GameLoading.LevelTransition:
				return this.missionProgressSaveData;
			}
			UnityEngine.Debug.LogError("Accessing save data outside of the loading sequence or when creating a new game, shouldn't happen!");
			return this.missionProgressSaveData;
		}
	}

	public static SaveManager.Verbosity CurrentVerbosity
	{
		get
		{
			return SaveManager.Verbosity.Normal;
		}
	}

	public List<SaveManager.GuidLink> GuidLinks
	{
		get
		{
			return this.guidLinks;
		}
	}

	/// <summary>
	/// Profile data is loaded for every role. A multiplayer MC stops after that, so its three
	/// mission fields keep the empty objects from their initializers. For each file that cannot be
	/// read, the out value is replaced with a new empty object so later reads never see null.
	/// </summary>
	private void Awake()
	{
		SaveManager.instance = this;
		uint number = ProfileManager.CurrentProfile.Number;
		if (!SaveManager.TryLoadProfileData(number, out this.profileSaveData))
		{
			this.profileSaveData = new ProfileSaveData();
		}
		if (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC)
		{
			return;
		}
		if (!SaveManager.TryLoadHqData(number, out this.hqSaveData))
		{
			this.hqSaveData = new MissionSaveData();
		}
		if (!SaveManager.TryLoadMissionStartData(number, out this.missionStartSaveData))
		{
			this.missionStartSaveData = new MissionSaveData();
		}
		if (!SaveManager.TryLoadMissionProgressData(number, out this.missionProgressSaveData))
		{
			this.missionProgressSaveData = new MissionSaveData();
		}
	}

	/// <summary>
	/// Prunes links whose component is gone and whose GUID is "Dynamic". Destroyed links with real
	/// GUIDs stay, so SaveDestroyedNondynamicIOs can record them. Removal happens in a second pass
	/// because removing entries during the forward scan would skip the element after each removal.
	/// </summary>
	private void Update()
	{
		if (this.obsoleteLinks.Count > 0)
		{
			this.obsoleteLinks.Clear();
		}
		for (int i = 0; i < this.guidLinks.Count; i++)
		{
			if (this.guidLinks[i].comp == null)
			{
				if (this.guidLinks[i].guid == "Dynamic")
				{
					this.obsoleteLinks.Add(this.guidLinks[i]);
				}
			}
		}
		for (int j = 0; j < this.obsoleteLinks.Count; j++)
		{
			this.guidLinks.Remove(this.obsoleteLinks[j]);
		}
	}

	/// <summary>
	/// Packs the clock time into a Vector3. For example, 14:05:09 becomes (14, 5, 9) before
	/// encoding.
	/// </summary>
	private static string GetEncodedTime(DateTime dt)
	{
		return SaveSerialization.EncodeVec3(new Vector3(dt.Hour, dt.Minute, dt.Second));
	}

	/// <summary>
	/// Same packing for the calendar date, as (year, month, day).
	/// </summary>
	private static string GetEncodedDate(DateTime dt)
	{
		return SaveSerialization.EncodeVec3(new Vector3(dt.Year, dt.Month, dt.Day));
	}

	/// <summary>
	/// Looks for a story save, preferring progress data over start data. A save on a challenge map
	/// does not count. When it returns true, progressionFileType names the file that matched. When
	/// it returns false, progressionFileType is NotLoading.
	/// </summary>
	public static bool HasStoryMissionProgression(out SaveManager.GameLoading progressionFileType, out MissionSaveData missionSaveData)
	{
		if (SaveManager.TryLoadMissionProgressData(ProfileManager.CurrentProfile.Number, out missionSaveData) && !GameInfo.IsChallengeMap(missionSaveData.gameLevel))
		{
			progressionFileType = SaveManager.GameLoading.MissionProgressData;
			return true;
		}
		if (SaveManager.TryLoadMissionStartData(ProfileManager.CurrentProfile.Number, out missionSaveData) && !GameInfo.IsChallengeMap(missionSaveData.gameLevel))
		{
			progressionFileType = SaveManager.GameLoading.MissionStartData;
			return true;
		}
		progressionFileType = SaveManager.GameLoading.NotLoading;
		return false;
	}

	/// <summary>
	/// Rebuilds the profile from live game state and writes it to the current profile's file.
	/// </summary>
	public void SaveProfileData()
	{
		this.SaveProfileData(GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.Profile));
	}

	/// <summary>
	/// Rewrites only the stored global story dictionary of the given profile and leaves every other
	/// field as read from disk. Nothing happens if the profile file cannot be loaded. File errors
	/// are not caught here.
	/// </summary>
	public static void OverrideGlobalDictionary(uint profileNumber, string globalStoryDictionary)
	{
		ProfileSaveData profileSaveData;
		if (!SaveManager.TryLoadProfileData(profileNumber, out profileSaveData))
		{
			return;
		}
		SaveManager.Log("Override global dictionary | OverrideGlobalDictionary()");
		profileSaveData.globalStoryDictionary = globalStoryDictionary;
		IoUtil.SerializeToBinaryFile(profileSaveData, GamePaths.GetSaveFilepath(profileNumber, GamePaths.SaveType.Profile));
	}

	/// <summary>
	/// Writes a brand-new profile file with an empty story dictionary and the current time. It does
	/// not touch the cached profileSaveData.
	/// </summary>
	public static void SaveNewProfileData()
	{
		SaveManager.Log("Saving profile data | SaveProfileData()");
		try
		{
			ProfileSaveData profileSaveData = new ProfileSaveData();
			DateTime now = DateTime.Now;
			profileSaveData.timeLastPlayed = SaveManager.GetEncodedTime(now);
			profileSaveData.dateLastPlayed = SaveManager.GetEncodedDate(now);
			profileSaveData.globalStoryDictionary = GlobalStoryDictionary.SerializeGlobalDictionary(new Dictionary<string, object>(0));
			profileSaveData.profileName = ProfileManager.CurrentProfile.Name;
			IoUtil.SerializeToBinaryFile(profileSaveData, GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.Profile));
			MemoryManager.ReleaseUnusedMemory();
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("SaveProfileData failed: " + e);
		}
	}

	/// <summary>
	/// Writes a profile record supplied by the caller. Failures are logged and swallowed.
	/// </summary>
	public static void SaveProfileData(uint profileNumber, ProfileSaveData newProfileSaveData)
	{
		SaveManager.Log("Saving profile data | SaveProfileData()");
		try
		{
			IoUtil.SerializeToBinaryFile(newProfileSaveData, GamePaths.GetSaveFilepath(profileNumber, GamePaths.SaveType.Profile));
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("SaveProfileData failed: " + e);
		}
	}

	/// <summary>
	/// Keeps the cached profile as it is, refreshes only its last-played time and date, and writes
	/// it back.
	/// </summary>
	public void SaveProfileLastPlayedDate()
	{
		try
		{
			DateTime now = DateTime.Now;
			this.profileSaveData.timeLastPlayed = SaveManager.GetEncodedTime(now);
			this.profileSaveData.dateLastPlayed = SaveManager.GetEncodedDate(now);
			IoUtil.SerializeToBinaryFile(this.profileSaveData, GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.Profile));
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("SaveProfileLastPlayedDate failed: " + e);
		}
	}

	/// <summary>
	/// The headquarters check comes first, so in HQ a request for start data still writes the HQ
	/// file. The new object is assigned to the matching cached field before it is filled, so after
	/// the save the cache and the file hold the same data.
	/// </summary>
	public void SaveMissionData(bool isStartLevelData = false)
	{
		try
		{
			string saveFilepath;
			MissionSaveData missionSaveData;
			if (GameInfo.IsKBEHQ())
			{
				missionSaveData = (this.hqSaveData = new MissionSaveData());
				saveFilepath = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.Headquarters);
			}
			else if (isStartLevelData)
			{
				missionSaveData = (this.missionStartSaveData = new MissionSaveData());
				saveFilepath = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionStart);
			}
			else
			{
				missionSaveData = (this.missionProgressSaveData = new MissionSaveData());
				saveFilepath = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionProgress);
			}
			// The session id is computed after the cache has been replaced. For progress saves,
			// GetMissionSessionId reads missionStartSaveData, which this branch leaves untouched.
			this.SaveMissionData(ref missionSaveData, this.GetMissionSessionId(ProfileManager.CurrentProfile.Number, isStartLevelData), saveFilepath, null, null);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Saving failed: " + e);
		}
	}

	/// <summary>
	/// Checkpoint save: always writes the progress file, and records the given pose in place of the
	/// avatar's current one.
	/// </summary>
	public void SaveMissionData(Vector3 checkoointPosition, Quaternion checkppointRotation)
	{
		try
		{
			this.missionProgressSaveData = new MissionSaveData();
			this.SaveMissionData(ref this.missionProgressSaveData, this.GetMissionSessionId(ProfileManager.CurrentProfile.Number, false), GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionProgress), new Vector3?(checkoointPosition), new Quaternion?(checkppointRotation));
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Saving failed: " + e);
		}
	}

	/// <summary>
	/// Writes a snapshot into the given directory under the debug file name. The returned object
	/// may be only partly filled if the save threw partway through.
	/// </summary>
	public MissionSaveData SaveMissionDebugData(string pathToSaveTo)
	{
		MissionSaveData result = new MissionSaveData();
		try
		{
			this.SaveMissionData(ref result, this.GetMissionSessionId(ProfileManager.CurrentProfile.Number, false), pathToSaveTo + IoUtil.DirectorySeparator + GamePaths.GetSaveFilename(GamePaths.SaveType.MissionDebugData), null, null);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Saving failed: " + e);
		}
		return result;
	}

	/// <summary>
	/// HQ saves share the fixed id "KBE". A new mission start gets a fresh GUID. Progress saves
	/// reuse the start snapshot's session, so TryGetProgressOtherwiseStartData can tell whether a
	/// progress file belongs to the current run. If neither the cache nor the start file yields an
	/// id, a fresh GUID is returned, and it will not match any start session.
	/// </summary>
	private string GetMissionSessionId(uint profileNumber, bool isStartLevelData)
	{
		if (GameInfo.IsKBEHQ())
		{
			return "KBE";
		}
		if (isStartLevelData)
		{
			return Guid.NewGuid().ToString();
		}
		if (!string.IsNullOrEmpty(this.missionStartSaveData.missionSession))
		{
			return this.missionStartSaveData.missionSession;
		}
		UnityEngine.Debug.LogError("Was loading mission session id from the cached start data but it was null or empty, trying to read it from the save file instead!");
		if (!SaveManager.TryLoadMissionStartData(profileNumber, out this.missionStartSaveData))
		{
			UnityEngine.Debug.LogError("Failed loading mission data from the start of the level!");
			return Guid.NewGuid().ToString();
		}
		return this.missionStartSaveData.missionSession;
	}

	/// <summary>
	/// Resources.FindObjectsOfTypeAll also returns inactive objects, which is why callers test
	/// activeInHierarchy for some object types.
	/// </summary>
	private static T[] GetAllMBsInLvl<T>() where T : MonoBehaviour
	{
		return UnityEngine.Resources.FindObjectsOfTypeAll<T>();
	}

	/// <summary>
	/// Writes the cached progress snapshot as it stands, without gathering state from the scene. A
	/// null profile number means the current profile.
	/// </summary>
	public void Debug_SaveProgressDataWithoutFetching(uint? profileNum)
	{
		IoUtil.SerializeToBinaryFile(this.missionProgressSaveData, GamePaths.GetSaveFilepath((profileNum != null) ? profileNum.Value : ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionProgress));
	}

	/// <summary>
	/// Same as above, for the cached profile record.
	/// </summary>
	public void Debug_SaveProfileDataWithoutFetching(uint? profileNum)
	{
		UnityEngine.Debug.Log(profileNum);
		IoUtil.SerializeToBinaryFile(this.profileSaveData, GamePaths.GetSaveFilepath((profileNum != null) ? profileNum.Value : ProfileManager.CurrentProfile.Number, GamePaths.SaveType.Profile));
	}

	/// <summary>
	/// Core save routine. It fills the given object in a fixed order and then serializes it to
	/// filePath. Header fields (session, level name, mission type) are set first and outside any
	/// try, so a failure there aborts the whole save.
	/// </summary>
	private void SaveMissionData(ref MissionSaveData missionDataToSaveTo, string sessionId, string filePath, Vector3? playerPositionOverride = null, Quaternion? playerRotationOverride = null)
	{
		SaveManager.Log("Saving mission data | SaveMissionData()");
		missionDataToSaveTo.missionSession = sessionId;
		missionDataToSaveTo.gameLevel = Application.loadedLevelName;
		missionDataToSaveTo.missionType = Enum<Objective.MissionType>.ToString(InfoLevel.instance.missionType);
		try
		{
			MissionObjectiveManager.instance.SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		try
		{
			InfoLevel.instance.SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		GameObject myAvatar = GameInfoHelper.GetMyAvatar();
		try
		{
			myAvatar.GetComponent<PlayerSaveLoadData>().SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		// The overrides are applied after PlayerSaveLoadData has written the avatar's pose, so
		// they replace it. With a checkpoint, the file stores the checkpoint position rather than
		// where the player is standing.
		if (playerPositionOverride != null)
		{
			missionDataToSaveTo.playerPos = SaveSerialization.EncodeVec3(playerPositionOverride.Value);
		}
		if (playerRotationOverride != null)
		{
			missionDataToSaveTo.playerRot = SaveSerialization.EncodeQuaternion(playerRotationOverride.Value);
		}
		try
		{
			myAvatar.GetComponent<AgentWeaponController>().SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		try
		{
			myAvatar.GetComponent<Inventory>().SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		try
		{
			AgentCameraController.instance.SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		try
		{
			FootprintManager.instance.SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		// SaveAIs catches errors per AI internally. The id counter is stored alongside so
		// LoadEnemies can restore it and new spawns continue the same numbering.
		this.SaveAIs(ref missionDataToSaveTo);
		missionDataToSaveTo.enemyIdCount = AISpawnController.IdCounter;
		try
		{
			this.SaveDetectedEnemies(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		this.SaveGenericGuidBased<RandomObjectSpawner>(ref missionDataToSaveTo.randomObjectSpawners);
		this.SaveInteractableObjects(ref missionDataToSaveTo);
		this.SaveGenericGuidBased<CheckPoint>(ref missionDataToSaveTo.checkpointInfo);
		this.SaveGenericGuidBased<SecurityZoneVisualisation>(ref missionDataToSaveTo.secZoneVisualizerInfo);
		// These sections are written only when the running game version is at least the gated
		// version. LoadMostGenericGuidBased applies the same gates to the file's stored version.
		if (GameInfo.GameVersion >= GameVersion.v2_0_0)
		{
			this.SaveGenericGuidBased<PoliceTapeBreak>(ref missionDataToSaveTo.tapes);
			this.SaveGenericGuidBased<DeadDropLogic>(ref missionDataToSaveTo.deadDrops);
		}
		if (GameInfo.GameVersion >= GameVersion.v2_1_2)
		{
			this.SaveGenericGuidBased<SecurityZone>(ref missionDataToSaveTo.secZones);
			try
			{
				SecurityZoneManager.instance.SaveData(ref missionDataToSaveTo);
			}
			catch (Exception e)
			{
				SaveManager.ReportSaveException(e);
			}
		}
		if (GameInfo.GameVersion >= GameVersion.v2_6_0)
		{
			try
			{
				MissionObjectiveManager.instance.PlayStyleTracker.SaveData(ref missionDataToSaveTo);
			}
			catch (Exception e)
			{
				SaveManager.ReportSaveException(e);
			}
		}
		missionDataToSaveTo.intelCountInMission = InfoLevel.instance.CollectibleIntelCount;
		missionDataToSaveTo.intelValueInMission = InfoLevel.instance.collectibleIntelValue;
		missionDataToSaveTo.intelCountInScene = InfoLevel.instance.CollectibleIntelInScene;
		try
		{
			NetworkViewSaveData.instance.SaveNetworkViewIconData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		try
		{
			HackersControls.instance.hacker.GetComponent<ShowHackerIcon>().SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		try
		{
			HackerController.instance.SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		try
		{
			LocalStoryDictionary.instance.SaveData(ref missionDataToSaveTo);
		}
		catch (Exception e)
		{
			SaveManager.ReportSaveException(e);
		}
		// Recorded last, after every live object has saved, and read back first by
		// LoadInteractableObjects on newer files.
		this.SaveDestroyedNondynamicIOs(ref missionDataToSaveTo);
		IoUtil.SerializeToBinaryFile(missionDataToSaveTo, filePath);
		string savingProgressText;
		// The confirmation message appears only if the localization table has the "SavingProgress"
		// key. The save itself does not depend on it.
		if (LocalizationGUI.instance.Localized_Data.TryGetValue("SavingProgress", out savingProgressText))
		{
			PlayerMessageManager.instance.ShowPlayerMessage(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Positive, savingProgressText);
		}
		MemoryManager.ReleaseUnusedMemory();
	}

	/// <summary>
	/// Replaces the cache with a new record, so any profile field not set here or by
	/// GlobalStoryDictionary.SaveData returns to its default.
	/// </summary>
	private void SaveProfileData(string filePath)
	{
		SaveManager.Log("Saving profile data | SaveProfileData()");
		this.profileSaveData = new ProfileSaveData();
		DateTime now = DateTime.Now;
		this.profileSaveData.timeLastPlayed = SaveManager.GetEncodedTime(now);
		this.profileSaveData.dateLastPlayed = SaveManager.GetEncodedDate(now);
		GlobalStoryDictionary.instance.SaveData(ref this.profileSaveData);
		this.profileSaveData.profileName = ProfileManager.CurrentProfile.Name;
		IoUtil.SerializeToBinaryFile(this.profileSaveData, filePath);
	}

	/// <summary>
	/// Saves every object tagged "AI" except those whose conversation bind name is "Alnevan". The
	/// data class is chosen by exact spawn-controller type (==, not is), so a controller subclass
	/// needs its own branch. Each AI has its own try, so one bad AI does not stop the others.
	/// </summary>
	private void SaveAIs(ref MissionSaveData dataToSaveTo)
	{
		GameObject[] aiObjects = GameObject.FindGameObjectsWithTag("AI");
		for (int i = 0; i < aiObjects.Length; i++)
		{
			try
			{
				AIConversationInfo conversationInfo = aiObjects[i].GetComponent<AIConversationInfo>();
				if (conversationInfo == null || conversationInfo.BindName != "Alnevan")
				{
					AIData aiData = null;
					AISpawnController spawnController = aiObjects[i].GetComponent<AISpawnController>();
					Type spawnControllerType = spawnController.GetType();
					if (spawnControllerType == typeof(SecurityGuardSpawnController))
					{
						aiData = new SecurityGuardAIData(aiObjects[i]);
					}
					else if (spawnControllerType == typeof(DanishPoliceSpawnController))
					{
						aiData = new DanishPoliceAIData(aiObjects[i]);
					}
					else if (spawnControllerType == typeof(PartyGuardSpawnController))
					{
						aiData = new PartyGuardAIData(aiObjects[i]);
					}
					else if (spawnControllerType == typeof(MexicanFederaleSpawnController))
					{
						aiData = new MexicanFederaleAIData(aiObjects[i]);
					}
					else if (spawnControllerType == typeof(MercenaryFrenchSpawnController))
					{
						aiData = new MercenaryFrenchAIData(aiObjects[i]);
					}
					else if (spawnControllerType == typeof(FrenchPoliceSpawnController))
					{
						aiData = new FrenchPoliceAIData(aiObjects[i]);
					}
					else if (spawnControllerType == typeof(MercenarySpawnController))
					{
						aiData = new MercenaryAIData(aiObjects[i]);
					}
					else if (spawnControllerType == typeof(TantalusSpawnController))
					{
						aiData = new TantalusAIData(aiObjects[i]);
					}
					else if (spawnControllerType == typeof(CivilianSpawnController))
					{
						aiData = new CivilianAIData(aiObjects[i]);
					}
					else
					{
						UnityEngine.Debug.LogError("UnknownSpawnController: " + spawnControllerType);
					}
					aiData.SaveData(ref dataToSaveTo);
				}
			}
			catch (Exception e)
			{
				SaveManager.ReportSaveException(e);
			}
		}
	}

	/// <summary>
	/// Delegates detected-enemy state to CameraEnemyDetection.
	/// </summary>
	public void SaveDetectedEnemies(ref MissionSaveData dataToSaveTo)
	{
		CameraEnemyDetection.instance.SaveData(ref dataToSaveTo);
	}

	/// <summary>
	/// Intel and weapon pickups are saved only while active in the hierarchy, and other IOs are
	/// saved even when inactive. Dialog cameras are never saved. A pickable that has been thrown is
	/// skipped unless it is a pager. For example, a thrown frag grenade is left out and a thrown
	/// pager is kept.
	/// </summary>
	private void SaveInteractableObjects(ref MissionSaveData dataToSaveTo)
	{
		InteractableObject[] interactableObjects = SaveManager.GetAllMBsInLvl<InteractableObject>();
		for (int i = 0; i < interactableObjects.Length; i++)
		{
			try
			{
				if (!(interactableObjects[i] is IntelPickupIObject) && !(interactableObjects[i] is WeaponPickableIObject) || interactableObjects[i].gameObject.activeInHierarchy)
				{
					if (!(interactableObjects[i] is DialogCameraIObject) && (!(interactableObjects[i] is PickableIObject) || !((PickableIObject)interactableObjects[i]).HasBeenThrown || interactableObjects[i] is PagerIObject))
					{
						interactableObjects[i].SaveData(ref dataToSaveTo);
					}
				}
			}
			catch (Exception e)
			{
				SaveManager.ReportSaveException(e);
			}
		}
	}

	/// <summary>
	/// Records the GUID of every link whose component is gone. HandleDestroyedNondynamicIOs
	/// destroys the matching objects again on load.
	/// </summary>
	private void SaveDestroyedNondynamicIOs(ref MissionSaveData missionDataToSaveTo)
	{
		for (int i = 0; i < this.guidLinks.Count; i++)
		{
			try
			{
				if (this.guidLinks[i].comp == null)
				{
					missionDataToSaveTo.destroyedIos.Add(this.guidLinks[i].guid);
				}
			}
			catch (Exception e)
			{
				SaveManager.ReportSaveException(e);
			}
		}
	}

	/// <summary>
	/// Each object returns its own encoded fields, and the object's GUID is appended under "guid"
	/// as the key LoadGenericGuidBased matches on. An object without a link gets a null GUID from
	/// GetGuid.
	/// </summary>
	private void SaveGenericGuidBased<T>(ref List<string> listToAddTo) where T : MonoBehaviour, ISaveGenericGuidBased
	{
		T[] guidBasedObjects = SaveManager.GetAllMBsInLvl<T>();
		for (int i = 0; i < guidBasedObjects.Length; i++)
		{
			try
			{
				StringBuilder saveData = guidBasedObjects[i].GetSaveData();
				SaveSerialization.Append(ref saveData, "guid", SaveManager.GetGuid(guidBasedObjects[i]));
				listToAddTo.Add(saveData.ToString());
			}
			catch (Exception e)
			{
				SaveManager.ReportSaveException(e);
			}
		}
	}

	/// <summary>
	/// Adds one encoded AI record. The AppendTo helpers below extend the most recent record.
	/// </summary>
	public void SaveEnemyInformation(ref MissionSaveData dataToSaveTo, string codifiedAI_Info)
	{
		dataToSaveTo.enemiesInfo.Add(codifiedAI_Info);
	}

	/// <summary>
	/// Requires at least one record already present, because Last throws on an empty list. The
	/// joined string replaces the last entry in place.
	/// </summary>
	public void AppendToLastAI(ref MissionSaveData dataToSaveTo, string appendix)
	{
		string value = dataToSaveTo.enemiesInfo.Last<string>() + appendix;
		dataToSaveTo.enemiesInfo[dataToSaveTo.enemiesInfo.Count - 1] = value;
	}

	/// <summary>
	/// Same in-place append as AppendToLastAI, but for any string list.
	/// </summary>
	public static void AppendToLastListItem(ref MissionSaveData data, ref List<string> list, string appendix)
	{
		string value = list.Last<string>() + appendix;
		list[list.Count - 1] = value;
	}

	/// <summary>
	/// Deletes both mission files for the current profile. The cached snapshots in memory are left
	/// as they are.
	/// </summary>
	public void RemoveMissionSaves()
	{
		this.RemoveCurrentMissionProgress();
		this.RemoveCurrentMissionStart();
	}

	public void RemoveCurrentMissionProgress()
	{
		string saveFilepath = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionProgress);
		if (IoUtil.FileExists(saveFilepath))
		{
			IoUtil.FileDelete(saveFilepath);
		}
	}

	/// <summary>
	/// A missing start file is logged as an error, whereas a missing progress file above is
	/// silently accepted.
	/// </summary>
	private void RemoveCurrentMissionStart()
	{
		string saveFilepath = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionStart);
		if (IoUtil.FileExists(saveFilepath))
		{
			IoUtil.FileDelete(saveFilepath);
		}
		else
		{
			UnityEngine.Debug.LogError("Can't delete start mission data as there is none, there should always be this save file!");
		}
	}

	/// <summary>
	/// Existence here means the file deserializes, so a corrupt file counts as absent.
	/// </summary>
	public static bool DoesProfileSaveExist(uint profileNumber)
	{
		ProfileSaveData profileSaveData;
		return SaveManager.TryLoadProfileData(profileNumber, out profileSaveData);
	}

	/// <summary>
	/// Each TryLoad reads the profile's file of one save type. It returns false when
	/// deserialization fails, and the out value then must not be trusted.
	/// </summary>
	public static bool TryLoadProfileData(uint profileNumber, out ProfileSaveData loadedData)
	{
		SaveManager.Log("LoadProfileData()");
		return IoUtil.DeserializeFromBinaryFile<ProfileSaveData>(GamePaths.GetSaveFilepath(profileNumber, GamePaths.SaveType.Profile), out loadedData, false);
	}

	public static bool TryLoadMissionStartData(uint profileNumber, out MissionSaveData loadedData)
	{
		SaveManager.Log("LoadMissionStartData()");
		return IoUtil.DeserializeFromBinaryFile<MissionSaveData>(GamePaths.GetSaveFilepath(profileNumber, GamePaths.SaveType.MissionStart), out loadedData, false);
	}

	public static bool TryLoadMissionProgressData(uint profileNumber, out MissionSaveData loadedMissionData)
	{
		SaveManager.Log("LoadMissionProgressData()");
		return IoUtil.DeserializeFromBinaryFile<MissionSaveData>(GamePaths.GetSaveFilepath(profileNumber, GamePaths.SaveType.MissionProgress), out loadedMissionData, false);
	}

	/// <summary>
	/// Only the master client loads. Others get false and null. It returns true only when the
	/// cached progress and start sessions match and the progress file loads. Otherwise it falls
	/// back to the start file, and finally to the cached start snapshot, returning false in both
	/// cases so the caller knows start data was used. The session test compares cached fields, not
	/// the file contents.
	/// </summary>
	public bool TryGetProgressOtherwiseStartData(uint profileNumber, out MissionSaveData dataToLoadFrom)
	{
		dataToLoadFrom = null;
		if (!PhotonNetwork.isMasterClient)
		{
			return false;
		}
		SaveManager.Log("Loading from checkpoint | LoadFromCheckpoint()");
		if (this.missionProgressSaveData.missionSession == this.missionStartSaveData.missionSession && SaveManager.TryLoadMissionProgressData(profileNumber, out dataToLoadFrom))
		{
			return true;
		}
		if (SaveManager.TryLoadMissionStartData(profileNumber, out dataToLoadFrom))
		{
			return false;
		}
		UnityEngine.Debug.LogError("Well this sucks, can't read any save file! Using fallback to mission start without reading the file");
		dataToLoadFrom = this.missionStartSaveData;
		return false;
	}

	public static bool DoesHqSaveExist(uint profileNumber)
	{
		MissionSaveData missionSaveData;
		return SaveManager.TryLoadHqData(profileNumber, out missionSaveData);
	}

	/// <summary>
	/// Private, so outside callers check HQ data through DoesHqSaveExist.
	/// </summary>
	private static bool TryLoadHqData(uint profileNumber, out MissionSaveData loadedData)
	{
		SaveManager.Log("LoadHqData()");
		return IoUtil.DeserializeFromBinaryFile<MissionSaveData>(GamePaths.GetSaveFilepath(profileNumber, GamePaths.SaveType.Headquarters), out loadedData, false);
	}

	/// <summary>
	/// Restores the avatar in order: transform data, weapons, then inventory. Magazine assignment
	/// comes after inventory because it takes the first entry of the loaded magazines. Camera state
	/// is skipped on level transitions.
	/// </summary>
	public void LoadPlayer()
	{
		GameObject myAvatar = GameInfoHelper.GetMyAvatar();
		try
		{
			myAvatar.GetComponent<PlayerSaveLoadData>().LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
		AgentWeaponController weaponController = myAvatar.GetComponent<AgentWeaponController>();
		try
		{
			weaponController.LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
		try
		{
			myAvatar.GetComponent<Inventory>().LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
		try
		{
			if (weaponController.currentWeapon)
			{
				weaponController.currentWeapon.currentMagazine = Inventory.instance.AllMagazines[0];
			}
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
		if (MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition)
		{
			try
			{
				SaveDictionary data = SaveSerialization.DecodeSaveData(this.saveData.ccLevelsInfo);
				AgentCameraController.instance.LoadData(data);
			}
			catch (Exception e)
			{
				SaveManager.ReportLoadException(e);
			}
		}
	}

	/// <summary>
	/// The second argument is false during a level transition and true for any other loading type.
	/// </summary>
	public void LoadFootprint()
	{
		try
		{
			FootprintManager.instance.LoadData(this.saveData, MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	/// <summary>
	/// Each of these Load* wrappers passes the selected snapshot to a single subsystem and reports
	/// any exception instead of throwing.
	/// </summary>
	public void LoadPlayStyles()
	{
		try
		{
			MissionObjectiveManager.instance.PlayStyleTracker.LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	public void LoadLocalDictionary()
	{
		try
		{
			LocalStoryDictionary.instance.LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	/// <summary>
	/// Reads from the profile record, not the mission snapshot, so story flags persist across
	/// missions.
	/// </summary>
	public void LoadGlobalDictionary()
	{
		try
		{
			UnityEngine.Debug.Log("Load global dictionary");
			GlobalStoryDictionary.instance.LoadData(this.profileSaveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	/// <summary>
	/// Rebuilds AI data objects from the encoded records. The class is resolved from its stored
	/// type name with Type.GetType and matched exactly. The counter is restored after all records
	/// are read, so later spawns get ids after the saved ones. The caller receives the list and
	/// spawns from it.
	/// </summary>
	public List<AIData> LoadEnemies()
	{
		List<AIData> enemies = new List<AIData>();
		for (int i = 0; i < this.saveData.enemiesInfo.Count; i++)
		{
			try
			{
				SaveDictionary data = SaveSerialization.DecodeSaveData(this.saveData.enemiesInfo[i]);
				GameVersion gameVersion = GameVersionUtil.StringToGV(this.saveData.gameVersion);
				string typeString = data[Enum<AIData.SavedAIData>.ToString(AIData.SavedAIData.aiDataType)];
				Type aiDataType = Type.GetType(typeString);
				AIData aiData = null;
				if (aiDataType == typeof(CivilianAIData))
				{
					aiData = new CivilianAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(DanishPoliceAIData))
				{
					aiData = new DanishPoliceAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(MercenaryAIData))
				{
					aiData = new MercenaryAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(MercenaryFrenchAIData))
				{
					aiData = new MercenaryFrenchAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(FrenchPoliceAIData))
				{
					aiData = new FrenchPoliceAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(MexicanFederaleAIData))
				{
					aiData = new MexicanFederaleAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(PartyGuardAIData))
				{
					aiData = new PartyGuardAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(SecurityGuardAIData))
				{
					aiData = new SecurityGuardAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(TantalusAIData))
				{
					aiData = new TantalusAIData(data, gameVersion);
				}
				else if (aiDataType == typeof(AIData) || aiDataType == typeof(EnemyAIData))
				{
					UnityEngine.Debug.LogError("These shouldn't be saved as these can't be instantiated");
				}
				else
				{
					UnityEngine.Debug.LogError("AIData was null, shouldn't be! AIDataType: " + aiDataType);
				}
				enemies.Add(aiData);
			}
			catch (Exception e)
			{
				SaveManager.ReportLoadException(e);
			}
		}
		AISpawnController.IdCounter = this.saveData.enemyIdCount;
		return enemies;
	}

	public void LoadDetectedEnemies()
	{
		try
		{
			CameraEnemyDetection.instance.LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	public void LoadInfoLevel()
	{
		try
		{
			InfoLevel.instance.LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	/// <summary>
	/// Objectives get the same level-transition flag as LoadFootprint.
	/// </summary>
	public void LoadObjectivesManager()
	{
		try
		{
			MissionObjectiveManager.instance.LoadData(this.saveData, MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	public void CopyObjectives()
	{
		try
		{
			MissionObjectiveManager.instance.CopyObjectivesFromSaveFile(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	/// <summary>
	/// Restores scene-placed IOs by GUID. Files at or above the gated version first have their
	/// destroyed objects removed again. Candidates use the same activity filter as
	/// SaveInteractableObjects. "Dynamic" records are skipped here and recreated by LoadPickables.
	/// Each matched object leaves the candidate list, so a repeated GUID in the file finds no
	/// object and is logged. Objects left unmatched at the end are reported.
	/// </summary>
	public void LoadInteractableObjects()
	{
		if (GameVersionUtil.StringToGV(this.saveData.gameVersion) >= GameVersion.v2_1_2)
		{
			this.HandleDestroyedNondynamicIOs(this.saveData);
		}
		List<InteractableObject> ios = (from io in SaveManager.GetAllMBsInLvl<InteractableObject>()
		where io.GetType() != typeof(DialogCameraIObject) && SaveManager.GetGuid(io) != "Dynamic" && (!(io is IntelPickupIObject) && !(io is WeaponPickableIObject) || io.gameObject.activeInHierarchy)
		select io).ToList<InteractableObject>();
		for (int i = 0; i < this.saveData.ioInfo.Count; i++)
		{
			try
			{
				SaveDictionary saveDictionary = SaveSerialization.DecodeSaveData(this.saveData.ioInfo[i]);
				string guid = saveDictionary[InteractableObject.SavedIOData.guid.ToString()];
				string typeName = saveDictionary[InteractableObject.SavedIOData.typeName.ToString()];
				if (guid != "Dynamic" && typeName != InteractableObjectType.ConversationCamera.ToString())
				{
					InteractableObject interactableObject = null;
					for (int j = 0; j < ios.Count; j++)
					{
						if (SaveManager.GetGuid(ios[j]) == guid)
						{
							interactableObject = ios[j];
							break;
						}
					}
					SaveManager.Log(string.Concat(new object[]
					{
						"Loading GUID: ",
						guid,
						" | ",
						interactableObject
					}));
					if (interactableObject != null)
					{
						interactableObject.LoadData(saveDictionary);
						ios.Remove(interactableObject);
					}
					else
					{
						string errorMessage = "Seems like the interactable object with guid " + guid + " is in the save file but not in scene, yet it is not Dynamic IO, shouldn't happen!";
						errorMessage += Environment.NewLine;
						errorMessage += "--------------------------";
						errorMessage += Environment.NewLine;
						errorMessage += saveDictionary.GetDebugInformation();
						UnityEngine.Debug.LogError(errorMessage, this);
						ProdLog.Log(errorMessage);
					}
				}
			}
			catch (Exception e)
			{
				SaveManager.ReportLoadException(e);
			}
		}
		for (int k = 0; k < ios.Count; k++)
		{
			if (!(ios[k] is DialogCameraIObject))
			{
				UnityEngine.Debug.LogError("There was a leftover IO that is NOT dynamic and NOT random spawned, shouldn't happen: " + ios[k].gameObject.name);
			}
		}
	}

	/// <summary>
	/// For each saved GUID, finds its link and destroys the linked component itself, not its
	/// GameObject. GUIDs with no link or an already-missing component are ignored.
	/// </summary>
	private void HandleDestroyedNondynamicIOs(MissionSaveData savedData)
	{
		for (int i = 0; i < savedData.destroyedIos.Count; i++)
		{
			SaveManager.GuidLink guidLink = Enumerable.FirstOrDefault<SaveManager.GuidLink>(this.guidLinks, (SaveManager.GuidLink link) => link.guid == savedData.destroyedIos[i]);
			if (guidLink != null && guidLink.comp != null)
			{
				UnityEngine.Object.Destroy(guidLink.comp);
			}
		}
	}

	/// <summary>
	/// Uses the same version gates as the save side, but tested against the file's stored version,
	/// so older files skip sections they never contained. Random object spawners are loaded
	/// separately through LoadRandomObjectSpawners.
	/// </summary>
	public void LoadMostGenericGuidBased()
	{
		try
		{
			this.LoadGenericGuidBased<SecurityZoneVisualisation>(ref this.saveData.secZoneVisualizerInfo, GameVersionUtil.StringToGV(this.saveData.gameVersion));
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
		try
		{
			this.LoadGenericGuidBased<CheckPoint>(ref this.saveData.checkpointInfo, GameVersionUtil.StringToGV(this.saveData.gameVersion));
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
		if (GameVersionUtil.StringToGV(this.saveData.gameVersion) >= GameVersion.v2_0_0)
		{
			try
			{
				this.LoadGenericGuidBased<PoliceTapeBreak>(ref this.saveData.tapes, GameVersionUtil.StringToGV(this.saveData.gameVersion));
			}
			catch (Exception e)
			{
				SaveManager.ReportLoadException(e);
			}
			try
			{
				this.LoadGenericGuidBased<DeadDropLogic>(ref this.saveData.deadDrops, GameVersionUtil.StringToGV(this.saveData.gameVersion));
			}
			catch (Exception e)
			{
				SaveManager.ReportLoadException(e);
			}
		}
		if (GameVersionUtil.StringToGV(this.saveData.gameVersion) >= GameVersion.v2_1_2)
		{
			try
			{
				this.LoadGenericGuidBased<SecurityZone>(ref this.saveData.secZones, GameVersionUtil.StringToGV(this.saveData.gameVersion));
			}
			catch (Exception e)
			{
				SaveManager.ReportLoadException(e);
			}
		}
	}

	/// <summary>
	/// Not version-gated here, so a file without this section reaches DecodeSaveData and any
	/// resulting exception is reported.
	/// </summary>
	public void LoadSecZoneManager()
	{
		try
		{
			SaveDictionary data = SaveSerialization.DecodeSaveData(this.saveData.secZoneManager);
			SecurityZoneManager.instance.LoadData(data);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	public void LoadRandomObjectSpawners()
	{
		try
		{
			this.LoadGenericGuidBased<RandomObjectSpawner>(ref this.saveData.randomObjectSpawners, GameVersionUtil.StringToGV(this.saveData.gameVersion));
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	/// <summary>
	/// Same match-by-GUID scheme as LoadInteractableObjects, for any type that implements
	/// ISaveGenericGuidBased. The file's game version is passed on so each object can read older
	/// layouts. Matched objects leave the list, and any left over are logged.
	/// </summary>
	private void LoadGenericGuidBased<T>(ref List<string> dataToLoad, GameVersion gameVersion) where T : MonoBehaviour, ISaveGenericGuidBased
	{
		List<T> guidBasedObjects = SaveManager.GetAllMBsInLvl<T>().ToList<T>();
		for (int i = 0; i < dataToLoad.Count; i++)
		{
			try
			{
				SaveDictionary data = SaveSerialization.DecodeSaveData(dataToLoad[i]);
				string guid = data["guid"];
				T guidObject = null;
				for (int j = 0; j < guidBasedObjects.Count; j++)
				{
					if (SaveManager.GetGuid(guidBasedObjects[j]) == guid)
					{
						guidObject = guidBasedObjects[j];
						break;
					}
				}
				SaveManager.Log("Loading GUID: " + guid + " | " + guidObject);
				if (guidObject != null)
				{
					guidObject.LoadData(data, gameVersion);
					guidBasedObjects.Remove(guidObject);
				}
				else
				{
					string errorMessage = "Seems like the object with guid " + guid + " is in the save file but not in scene, yet it is not Dynamic IO, shouldn't happen!";
					errorMessage += Environment.NewLine;
					errorMessage += "--------------------------";
					errorMessage += Environment.NewLine;
					errorMessage += data.GetDebugInformation();
					UnityEngine.Debug.LogError(errorMessage, this);
					ProdLog.Log(errorMessage);
				}
			}
			catch (Exception e)
			{
				SaveManager.ReportLoadException(e);
			}
		}
		for (int k = 0; k < guidBasedObjects.Count; k++)
		{
			UnityEngine.Debug.LogError("There was a leftover GUID object, shouldn't happen: " + guidBasedObjects[k].gameObject.name);
		}
	}

	/// <summary>
	/// Network-destroys every "Dynamic" IO except dialog cameras and Semtex. When the IO has an
	/// IORoot, the root is destroyed so the whole pickup goes, not only the child holding the
	/// component.
	/// </summary>
	public void RemoveAllPickables()
	{
		List<InteractableObject> dynamicIOs = (from ios in SaveManager.GetAllMBsInLvl<InteractableObject>()
		where ios.GetType() != typeof(DialogCameraIObject) && ios.GetType() != typeof(SemtexIObject) && SaveManager.GetGuid(ios) == "Dynamic"
		select ios).ToList<InteractableObject>();
		for (int i = 0; i < dynamicIOs.Count; i++)
		{
			if (dynamicIOs[i].IORoot != null)
			{
				PhotonNetwork.Destroy(dynamicIOs[i].IORoot.transform.gameObject);
			}
			else
			{
				PhotonNetwork.Destroy(dynamicIOs[i].transform.gameObject);
			}
		}
	}

	/// <summary>
	/// Respawns only "Dynamic" records. The IO type is tested before the pickable type, so intel is
	/// always created through LoadPickableIntel. Semtex records are ignored, which matches
	/// RemoveAllPickables leaving Semtex in place.
	/// </summary>
	public void LoadPickables()
	{
		for (int i = 0; i < this.saveData.ioInfo.Count; i++)
		{
			try
			{
				SaveDictionary saveDictionary = SaveSerialization.DecodeSaveData(this.saveData.ioInfo[i]);
				string guid = saveDictionary[InteractableObject.SavedIOData.guid.ToString()];
				InteractableObjectType ioType = Enum<InteractableObjectType>.Parse(saveDictionary[InteractableObject.SavedIOData.typeName.ToString()], false, true);
				if (guid == "Dynamic")
				{
					PickableObjectType pickableType = Enum<PickableObjectType>.Parse(saveDictionary[PickableIObject.SavedPickableData.pickableType.ToString()], false, true);
					if (ioType == InteractableObjectType.IntelPickup)
					{
						this.LoadPickableIntel(saveDictionary);
					}
					else
					{
						switch (pickableType)
						{
						case PickableObjectType.Pager:
							this.LoadPickablePager(saveDictionary);
							break;
						case PickableObjectType.Ammo:
						case PickableObjectType.Health:
							this.LoadDeadDrop(saveDictionary);
							break;
						case PickableObjectType.FlashbangGrenade:
							this.LoadPickableGadget(saveDictionary, PlayerGadget.GetPrefabString(GadgetType.GrenadeFlashbang));
							break;
						case PickableObjectType.FragGrenade:
							this.LoadPickableGadget(saveDictionary, PlayerGadget.GetPrefabString(GadgetType.GrenadeFragmentation));
							break;
						case PickableObjectType.KnockoutGrenade:
							this.LoadPickableGadget(saveDictionary, PlayerGadget.GetPrefabString(GadgetType.GrenadeKnockoutGas));
							break;
						case PickableObjectType.NervegasGrenade:
							this.LoadPickableGadget(saveDictionary, PlayerGadget.GetPrefabString(GadgetType.GrenadeNerveGas));
							break;
						case PickableObjectType.RemoteModem:
							this.LoadPickableGadget(saveDictionary, PlayerGadget.GetPrefabString(GadgetType.GadgetRemoteModem));
							break;
						case PickableObjectType.Semtex:
							break;
						case PickableObjectType.AssetDossier:
							this.LoadDossier(saveDictionary);
							break;
						case PickableObjectType.Intel:
							UnityEngine.Debug.LogError("This should have already been loaded!");
							break;
						case PickableObjectType.Weapon:
							this.LoadPickableGun(saveDictionary);
							break;
						default:
							UnityEngine.Debug.LogError("Is there an uknown pickable object type?: " + pickableType);
							break;
						}
					}
				}
			}
			catch (Exception e)
			{
				SaveManager.ReportLoadException(e);
			}
		}
	}

	/// <summary>
	/// Only the position and the ammo or health kind are restored. Other pickable types reaching
	/// here spawn nothing.
	/// </summary>
	private void LoadDeadDrop(SaveDictionary infoIO)
	{
		try
		{
			PickableObjectType pickableObjectType = Enum<PickableObjectType>.Parse(infoIO[PickableIObject.SavedPickableData.pickableType.ToString()], false, true);
			Vector3 pos = SaveSerialization.ParseVec3(infoIO, Enum<InteractableObject.SavedIOData>.ToString(InteractableObject.SavedIOData.pos));
			if (pickableObjectType == PickableObjectType.Ammo)
			{
				DeadDropLogic.SpawnAmmo(pos);
			}
			else if (pickableObjectType == PickableObjectType.Health)
			{
				DeadDropLogic.SpawnHealth(pos);
			}
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	/// <summary>
	/// The stored tag field is passed as the info device id.
	/// </summary>
	private void LoadPickableIntel(SaveDictionary infoIO)
	{
		IntelObject intelType = Enum<IntelObject>.Parse(infoIO[IntelPickupIObject.SavedIntelData.intelObjectType.ToString()], false, true);
		string id = infoIO[InteractableObject.SavedIOData.tag.ToString()];
		Vector3 pos = SaveSerialization.ParseVec3(infoIO, Enum<InteractableObject.SavedIOData>.ToString(InteractableObject.SavedIOData.pos));
		InfoDeviceSpawner.CreateInfoDevice(intelType, pos, id, null);
	}

	public void LoadPickableGun(SaveDictionary infoIO)
	{
		Vector3 pos = SaveSerialization.ParseVec3(infoIO, Enum<InteractableObject.SavedIOData>.ToString(InteractableObject.SavedIOData.pos));
		Quaternion rot = SaveSerialization.ParseQuaternion(infoIO, Enum<InteractableObject.SavedIOData>.ToString(InteractableObject.SavedIOData.rot));
		GunSpawner.SpawnFromLoad(pos, rot, infoIO);
	}

	/// <summary>
	/// Initialize runs after LoadPickableGadget has applied the saved data to the pager.
	/// </summary>
	public void LoadPickablePager(SaveDictionary infoIO)
	{
		GameObject pagerObject = this.LoadPickableGadget(infoIO, PagerGadget.PrefabString);
		pagerObject.GetComponentInChildren<PagerIObject>().Initialize();
	}

	/// <summary>
	/// Spawns the gadget prefab at the saved pose. The saved fields go to the first
	/// InteractableObject found in its children, inactive ones included.
	/// </summary>
	public GameObject LoadPickableGadget(SaveDictionary infoIO, string gadgetString)
	{
		Vector3 pos = SaveSerialization.ParseVec3(infoIO, Enum<InteractableObject.SavedIOData>.ToString(InteractableObject.SavedIOData.pos));
		Quaternion rot = SaveSerialization.ParseQuaternion(infoIO, Enum<InteractableObject.SavedIOData>.ToString(InteractableObject.SavedIOData.rot));
		GameObject gadgetObject = GadgetController.InstantiateGadget(gadgetString, pos, rot);
		InteractableObject interactableObject = gadgetObject.GetComponentsInChildren<InteractableObject>(true).FirstOrDefault<InteractableObject>();
		if (interactableObject != null)
		{
			interactableObject.LoadData(infoIO);
		}
		return gadgetObject;
	}

	/// <summary>
	/// IsDeactivated is forced to false after the saved data is applied, so the respawned dossier
	/// is usable whatever the record held.
	/// </summary>
	public GameObject LoadDossier(SaveDictionary infoIO)
	{
		GameObject dossierObject = this.LoadGenericPickable(infoIO, "Items/Pickups/AssetDossierPickup");
		AssetDossierIObject assetDossierIObject = dossierObject.GetComponentsInChildren<AssetDossierIObject>(true).FirstOrDefault<AssetDossierIObject>();
		if (assetDossierIObject != null)
		{
			assetDossierIObject.IsDeactivated = false;
		}
		return dossierObject;
	}

	/// <summary>
	/// Spawns over the network in group 0, then applies the saved fields to the first
	/// InteractableObject under it.
	/// </summary>
	public GameObject LoadGenericPickable(SaveDictionary infoIO, string prefabString)
	{
		Vector3 pos = SaveSerialization.ParseVec3(infoIO, Enum<InteractableObject.SavedIOData>.ToString(InteractableObject.SavedIOData.pos));
		Quaternion rot = SaveSerialization.ParseQuaternion(infoIO, Enum<InteractableObject.SavedIOData>.ToString(InteractableObject.SavedIOData.rot));
		GameObject pickableObject = PhotonNetwork.Instantiate(prefabString, pos, rot, 0);
		InteractableObject interactableObject = pickableObject.GetComponentsInChildren<InteractableObject>(true).FirstOrDefault<InteractableObject>();
		if (interactableObject != null)
		{
			interactableObject.LoadData(infoIO);
		}
		return pickableObject;
	}

	public void LoadNetworkView()
	{
		try
		{
			NetworkViewSaveData.instance.LoadNetworkViewIconData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
		try
		{
			HackersControls.instance.hacker.GetComponent<ShowHackerIcon>().LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	public void LoadHackerController()
	{
		try
		{
			HackerController.instance.LoadData(this.saveData);
		}
		catch (Exception e)
		{
			SaveManager.ReportLoadException(e);
		}
	}

	public void LoadIntelCountInMission()
	{
		InfoLevel.instance.CollectibleIntelCount = this.saveData.intelCountInMission;
	}

	/// <summary>
	/// Files below the gated version do not carry this count, so the live value is kept.
	/// </summary>
	public void LoadIntelCountInScene()
	{
		if (GameVersionUtil.StringToGV(this.saveData.gameVersion) >= GameVersion.v2_3_2)
		{
			InfoLevel.instance.CollectibleIntelInScene = this.saveData.intelCountInScene;
		}
	}

	/// <summary>
	/// Files below the gated version report 0 collected intel value.
	/// </summary>
	public int GetPreviousAmountOfIntel()
	{
		return (GameVersionUtil.StringToGV(this.saveData.gameVersion) < GameVersion.v2_1_2) ? 0 : this.saveData.intelValueInMission;
	}

	/// <summary>
	/// The payload is a serialized List&lt;string&gt;. The version arrives as an int and is cast
	/// back to the enum.
	/// </summary>
	[RPC]
	public void SyncNetworkViewIconData(byte[] loadedData, int gameVersion)
	{
		List<string> nvData = (List<string>)MiscUtils.ByteArrayToObject(loadedData, true);
		NetworkViewSaveData.instance.SyncNetworkViewData(nvData, (GameVersion)gameVersion);
	}

	[RPC]
	public void SyncNetworkViewHackerIconData(string nodeId)
	{
		UnityEngine.Debug.Log("received SyncNetworkViewHackerIconData " + nodeId);
		HackersControls.instance.hacker.GetComponent<ShowHackerIcon>().SyncData(nodeId);
	}

	/// <summary>
	/// Looks up a component by GUID. It returns null when no SaveManager exists yet, and logs and
	/// returns null when the GUID has no link.
	/// </summary>
	public static Component GetGuidComponent(string target)
	{
		SaveManager saveManager;
		if (SaveManager.instance == null)
		{
			GameObject saveManagerObject = GameObject.FindGameObjectWithTag("SaveManager");
			if (saveManagerObject == null)
			{
				return null;
			}
			saveManager = saveManagerObject.GetComponent<SaveManager>();
		}
		else
		{
			saveManager = SaveManager.instance;
		}
		SaveManager.GuidLink guidLink = saveManager.guidLinks.FirstOrDefault((SaveManager.GuidLink info) => info.guid == target);
		if (guidLink == null)
		{
			UnityEngine.Debug.LogError("GuidLink is null while searching for: " + target);
			return null;
		}
		return guidLink.comp;
	}

	/// <summary>
	/// Matches by component reference and returns null when the component has no link.
	/// </summary>
	public static SaveManager.GuidLink GetGuidLink(Component target)
	{
		SaveManager saveManager;
		if (SaveManager.instance == null)
		{
			GameObject saveManagerObject = GameObject.FindGameObjectWithTag("SaveManager");
			if (saveManagerObject == null)
			{
				return null;
			}
			saveManager = saveManagerObject.GetComponent<SaveManager>();
		}
		else
		{
			saveManager = SaveManager.instance;
		}
		return saveManager.guidLinks.FirstOrDefault((SaveManager.GuidLink info) => info.comp == target);
	}

	/// <summary>
	/// Returns null for a component with no link.
	/// </summary>
	public static string GetGuid(Component target)
	{
		SaveManager.GuidLink guidLink = SaveManager.GetGuidLink(target);
		if (guidLink != null)
		{
			return guidLink.guid;
		}
		return null;
	}

	/// <summary>
	/// Requires an existing link for the component. Otherwise GetGuidLink returns null and the
	/// assignment throws.
	/// </summary>
	public static void SetGuid(Component target, string guid)
	{
		SaveManager.GuidLink guidLink = SaveManager.GetGuidLink(target);
		guidLink.guid = guid;
	}

	/// <summary>
	/// Prefixes messages with the loaded level name. It only prints when debug verbosity is on.
	/// </summary>
	private static void Log(string log)
	{
		if (SaveManager.IsDebugVerbosity)
		{
			string message = "[Save system] " + log + " | " + Application.loadedLevelName;
			UnityEngine.Debug.Log(message);
		}
	}

	public static void ReportLoadException(Exception e)
	{
		ProdLog.Log("[Save system] Loading error: " + e);
	}

	public static void ReportSaveException(Exception e)
	{
		ProdLog.Log("[Save system] Saving error: " + e);
	}

	/// <summary>
	/// Runs through a coroutine so the save happens one frame after the call. The profile is
	/// written before the start snapshot.
	/// </summary>
	public void SaveMissionStartData()
	{
		base.StartCoroutine(this.SaveMissionStartDataCor());
	}

	private IEnumerator SaveMissionStartDataCor()
	{
		yield return null;
		this.SaveProfileData();
		this.SaveMissionData(true);
		yield break;
	}

	/// <summary>
	/// Serializable creation stamp kept on each GuidLink, split into separate integer fields.
	/// </summary>
	[Serializable]
	public class GuidTimestamp
	{
		[SerializeField]
		private int year;

		[SerializeField]
		private int month;

		[SerializeField]
		private int day;

		[SerializeField]
		private int hour;

		[SerializeField]
		private int minute;

		[SerializeField]
		private int second;

		public GuidTimestamp()
		{
		}

		public void SetFromNow()
		{
			this.Set(DateTime.Now);
		}

		public void Set(DateTime dt)
		{
			this.year = dt.Year;
			this.month = dt.Month;
			this.day = dt.Day;
			this.hour = dt.Hour;
			this.minute = dt.Minute;
			this.second = dt.Second;
		}
	}

	/// <summary>
	/// Pairs a GUID with the component it identifies. guid and comp are the field names the
	/// constants above spell out.
	/// </summary>
	[Serializable]
	public class GuidLink
	{
		public const string GuidVariableName = "guid";

		public const string CompVariableName = "comp";

		[SerializeField]
		public string guid;

		[SerializeField]
		public Component comp;

		[SerializeField]
		public SaveManager.GuidTimestamp timeGenerated;

		/// <summary>
		/// Stamps a new link with the current time. Unity's serializer overwrites the stamp with
		/// the stored value when it loads an existing link.
		/// </summary>
		public GuidLink()
		{
			if (this.timeGenerated == null)
			{
				this.timeGenerated = new SaveManager.GuidTimestamp();
				this.timeGenerated.SetFromNow();
			}
		}
	}

	/// <summary>
	/// Picks which cached snapshot `saveData` returns. NotLoading is also what
	/// HasStoryMissionProgression reports when no usable story save exists.
	/// </summary>
	public enum GameLoading
	{
		NotLoading,
		MissionStartData,
		MissionProgressData,
		Headquarters,
		LevelTransition
	}

	/// <summary>
	/// Only Debug enables Log output, and CurrentVerbosity currently returns Normal.
	/// </summary>
	public enum Verbosity
	{
		Normal,
		Debug
	}
}
