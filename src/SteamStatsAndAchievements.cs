/*
 * Keeps the player's Steam achievements and stats in step with game progress. Once Steam is
 * initialized, OnEnable registers three Steam callbacks. Update then asks Steam for the current
 * stats until the request is accepted. OnUserStatsReceived marks the data valid and copies
 * achievement flags and counters into the m_Achievements table and the int fields. From then on,
 * each frame Update runs EvaluateAchievements, which unlocks achievements from PlayerPrefs markers
 * or story flags, and calls StoreStats whenever m_bStoreStats was raised. The public
 * Increase...Stat methods each bump one counter, push it to Steam with SetStat and raise the same
 * flag, so every upload happens in a later Update.
 */
using UnityEngine;
using Steamworks;

/// <summary>
/// Unity component that relies on SteamManager having initialized Steam before OnEnable. Without
/// that, no callbacks are registered and the Increase...Stat methods return early.
/// </summary>
public class SteamStatsAndAchievements : MonoBehaviour {
	/// <summary>
	/// Member names double as Steam API names: UnlockAchievement and OnUserStatsReceived pass
	/// ToString() of the value to SteamUserStats, so renaming a member changes which Steam
	/// achievement it addresses.
	/// </summary>
	public enum Achievement : int {
		Conquistador,
		Viking,
		OccupyWallStreet,
		LaFemmeNikita,
		SetecAstronomy,
		SafeHouse,
		Disavowed,
		GoneHome,
		FullCircle,
		CleanSlate,
		ZeroFootprint,
		Whisper,
		OmegaSector,
		AlphaTeam,
		Leon,
		EthanHunt,
		JasonBourne,
		BravoProtocol,
		TheFox,
		Sidetracked,
		IMF,
		Adinatha,
		Ghost,
		Ethereal,
		WellDoItLive,
		MacGyver,
		Treadstone,
		OneTrueKeeper,
		ExecutiveOutcomes,
		TheCleaner,
		Haywire,
		LordProtector,
		Keymaster,
		TheDarkKnight,
		Morrigan,
		FirstEchelon,
		NoWitnesses,
		SafetyFirst,
		MozambiqueDrill,
		CatchMeIfYouCan,
		Anonymous,
		NothingToHide,
		AcidBurn,
		ThePlague,
		PerfectDark,
		FlyOnTheWall,
		HanselAndGretel,
		TheMossadSpecial,
		WatchDog,
		Fourchan,
		DodgeThis,
		INeedGuns,
		GarbageCollector,
		OperationDinnerOut,
		Year1984,
		GhostFeed,
		Uplink,
		Sneakers,
		LadiesFirst,
        AsYouWish,
    };

    /// <summary>
    /// Chooses whether an unlock is also forwarded to clients. Inside the private UnlockAchievement
    /// only Both leads to GameAchievements.UnlockAchievementClient, and that method's default is
    /// Agent.
    /// </summary>
    public enum Owner : int {
        Both,
        Agent,
        Hacker,
    };

    /// <summary>
    /// Appended to per-mission key prefixes in HasCompletedSocialEngineering; for example
    /// "Mission02_London" plus this gives "Mission02_LondonSocialEngineering".
    /// </summary>
    public static string SOCIALENGINEER_SUFIX = "SocialEngineering";

    /// <summary>
    /// Achievements this component tracks, a subset of the Achievement enum. EvaluateAchievements
    /// and the public UnlockAchievement act only on entries present here. The name string is also
    /// the PlayerPrefs key that marks a local unlock.
    /// </summary>
    private Achievement_t[] m_Achievements = {
		new Achievement_t(Achievement.Conquistador, "Conquistador", ""),
		new Achievement_t(Achievement.Viking, "Viking", ""),
		new Achievement_t(Achievement.OccupyWallStreet, "OccupyWallStreet", ""),
		new Achievement_t(Achievement.LaFemmeNikita, "LaFemmeNikita", ""),
		new Achievement_t(Achievement.SetecAstronomy, "SetecAstronomy", ""),
		new Achievement_t(Achievement.SafeHouse, "SafeHouse", ""),
		new Achievement_t(Achievement.Disavowed, "Disavowed", ""),
		new Achievement_t(Achievement.GoneHome, "GoneHome", ""),
		new Achievement_t(Achievement.FullCircle, "FullCircle", ""),
		new Achievement_t(Achievement.CleanSlate, "CleanSlate", ""),
		new Achievement_t(Achievement.ZeroFootprint, "ZeroFootprint", ""),
		new Achievement_t(Achievement.Whisper, "Whisper", ""),
		new Achievement_t(Achievement.OmegaSector, "OmegaSector", ""),
		new Achievement_t(Achievement.AlphaTeam, "AlphaTeam", ""),
		new Achievement_t(Achievement.Leon, "Leon", ""),
		new Achievement_t(Achievement.EthanHunt, "EthanHunt", ""),
		new Achievement_t(Achievement.JasonBourne, "JasonBourne", ""),
		new Achievement_t(Achievement.BravoProtocol, "BravoProtocol", ""),
		new Achievement_t(Achievement.TheFox, "TheFox", ""),
		new Achievement_t(Achievement.Sidetracked, "Sidetracked", ""),
		new Achievement_t(Achievement.IMF, "IMF", ""),
		new Achievement_t(Achievement.Adinatha, "Adinatha", ""),
		new Achievement_t(Achievement.Ghost, "Ghost", ""),
		new Achievement_t(Achievement.Ethereal, "Ethereal", ""),
		new Achievement_t(Achievement.WellDoItLive, "WellDoItLive", ""),
		new Achievement_t(Achievement.MacGyver, "MacGyver", ""),
		new Achievement_t(Achievement.OneTrueKeeper, "OneTrueKeeper", ""),
		new Achievement_t(Achievement.ExecutiveOutcomes, "ExecutiveOutcomes", ""),
		new Achievement_t(Achievement.TheCleaner, "TheCleaner", ""),
		new Achievement_t(Achievement.Haywire, "Haywire", ""),
		new Achievement_t(Achievement.LordProtector, "LordProtector", ""),
		new Achievement_t(Achievement.Keymaster, "Keymaster", ""),
		new Achievement_t(Achievement.Morrigan, "Morrigan", ""),
		new Achievement_t(Achievement.FirstEchelon, "FirstEchelon", ""),
		new Achievement_t(Achievement.SafetyFirst, "SafetyFirst", ""),
		new Achievement_t(Achievement.Anonymous, "Anonymous", ""),
		new Achievement_t(Achievement.AcidBurn, "AcidBurn", ""),
		new Achievement_t(Achievement.ThePlague, "ThePlague", ""),
		new Achievement_t(Achievement.PerfectDark, "PerfectDark", ""),
		new Achievement_t(Achievement.FlyOnTheWall, "FlyOnTheWall", ""),
		new Achievement_t(Achievement.WatchDog, "WatchDog", ""),
		new Achievement_t(Achievement.Fourchan, "Fourchan", ""),
		new Achievement_t(Achievement.DodgeThis, "DodgeThis", ""),
		new Achievement_t(Achievement.INeedGuns, "INeedGuns", ""),
		new Achievement_t(Achievement.GarbageCollector, "GarbageCollector", ""),
		new Achievement_t(Achievement.OperationDinnerOut, "OperationDinnerOut", ""),
		new Achievement_t(Achievement.Year1984, "Year1984", ""),
		new Achievement_t(Achievement.Uplink, "Uplink", ""),
		new Achievement_t(Achievement.Sneakers, "Sneakers", ""),
		new Achievement_t(Achievement.LadiesFirst, "LadiesFirst", ""),
	};

	/// <summary>
	/// Targets passed to ShowAchvmntProgression, which shows Steam's progress notice when a counter
	/// reaches half of its target.
	/// </summary>
	private const int MAX_DOSSIERCOLLECTED = 30;
	private const int MAX_KILLED_ENEMIES = 100;
	private const int MAX_HEADSHOTS = 50;
	private const int MAX_TAKEDOWN = 50;
	private const int MAX_AIRFOIL_KNOCKOUT = 25;
	private const int MAX_LOCKPICKS = 10;
	private const int MAX_NODESCRACKED = 100;
	private const int MAX_VIRUSESINSTALLED = 50;
	private const int MAX_ALARMSCANCELED = 10;
	private const int MAX_ENEMIESTAGGED = 50;
	private const int MAX_ENEMIESNEUTRALISED_PIPES = 20;
	private const int MAX_DDOSUSED = 20;
	private const int MAX_ADMINEVASIONS = 100;
	private const int MAX_SPAWNEDDEADROPS = 20;
	private const int MAX_CLEANEDBODIES = 15;
	private const int MAX_BRIBES = 10;
	/// <summary>
	/// ShowAchvmntProgression shows its notice when the counter equals 1800, that is, after that
	/// many IncreaseCameraFeedTimeStat calls.
	/// </summary>
	private const int MAX_CAMFEEDTIME = 3600; // 1 hour
	private const int MAX_LASERSDISABLED = 20;
	
	// Our GameID
	private CGameID m_GameID;
	
	// Did we get the stats from Steam?
	private bool m_bRequestedStats;
	/// <summary>
	/// Set only by OnUserStatsReceived after an OK result for this game. Until it is true, Update
	/// stops after the request step, so no achievement is evaluated or stored before Steam's values
	/// are loaded.
	/// </summary>
	private bool m_bStatsValid;
	
	// Should we store stats this frame?
	private bool m_bStoreStats;
	
	// Current Stat details
	private float m_flGameFeetTraveled;
	private float m_ulTickCountGameStart;
	private double m_flGameDurationSeconds;
	
	private int m_nTotalGamesPlayed;
	private int m_nTotalNumWins;
	private int m_nTotalNumLosses;
	private float m_flTotalFeetTraveled;
	private float m_flMaxFeetTraveled;
	private float m_flAverageSpeed;
	
	// Persisted Stat details
	private int amountDossiers;
	/// <summary>
	/// Cached copies of Steam stats. OnUserStatsReceived overwrites them from Steam, and each
	/// Increase...Stat method increments one of them and writes it back with SetStat.
	/// </summary>
	private int enemiesKilled;
	private int enemiesKilledHeadshot;
	private int meleeTakedowns;
	private int airfoilKnockouts;
	private int pickedLocks;
	private int enemiesEvaded;
	private int nodesCracked;
	private int virusInstalled;
	private int alarmsCancelled;
	private int enemiesTagged;
	private int enemiesNeutralizedPipesTrans;
	private int ddosUses;
	private int adminEvasions;
	private int pickupsSpawned;
	private int removedBodies;
	private int bribes;
	private int cameraFeedTime;
	private int lasersDisabled;
    private int hackingKills;

    /// <summary>
    /// Makes MissionEvaluationResults.CheckPlayStyleAchievements run once per component instance,
    /// on the first evaluation pass after stats are valid; OnEnable does not reset it.
    /// </summary>
    private bool checkedPlayStyles = false;

	// Our Callbacks
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
	
	// --------------------------------------------------------------------------
	void OnEnable() {
        // Without Steam, the callbacks and m_GameID stay unset. Update checks the same condition
        // first, so nothing Steam-related runs later either.
        if (!SteamManager.Initialized) {
            Debug.Log("Steam not initialized");
            return;
        }

        Debug.Log("Steam Initialized");
        // The app ID is wrapped in a CGameID so each callback can be filtered by comparing its
        // ulong value with the callback's m_nGameID.
        m_GameID = new CGameID(SteamUtils.GetAppID());
		
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
		
		// Resetting both flags makes Update request fresh stats after each enable and blocks
		// evaluation until OnUserStatsReceived answers.
		m_bRequestedStats = false;
		m_bStatsValid = false;
	}
	
	// --------------------------------------------------------------------------
	void Update() {
        // Every Steam call below needs an initialized client. This check also covers the case
        // where OnEnable skipped registering callbacks.
        if (!SteamManager.Initialized)
            return;
		
		// Get info from Steam
		if (!m_bRequestedStats) {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized) {
                m_bRequestedStats = true;
                return;
            }

            
			// If yes, request our stats
			bool bSuccess = SteamUserStats.RequestCurrentStats();
			
			// This function should only return false if we weren't logged in, and we already checked that.
			// But handle it being false again anyway, just ask again later.
			m_bRequestedStats = bSuccess;
		}
		
		// Stats arrive asynchronously, so each frame stops here until OnUserStatsReceived runs. If
		// RequestCurrentStats returned false, m_bRequestedStats stays false and the next frame
		// retries it.
		if (!m_bStatsValid)
			return;
		
		// EvaluateAchievements reads story flags from GlobalStoryDictionary, so it is skipped on
		// frames where no instance exists.
		if (GlobalStoryDictionary.instance) 
			EvaluateAchievements();
		
		// Store stats in the Steam database if necessary
		if (m_bStoreStats) {
			// UnlockAchievement and the Increase...Stat methods only set values through
			// SteamUserStats and raise m_bStoreStats. The single StoreStats call here uploads
			// those changes, and a false return keeps the flag set so the next frame tries again.
			Debug.Log("Setting stat");
			// already set any achievements in UnlockAchievement

			bool bSuccess = SteamUserStats.StoreStats();
			// If this failed, we never sent anything to the server, try
			// again later.
			m_bStoreStats = !bSuccess;
		}
	}
	
	/// <summary>
	/// Runs every frame once stats are valid. Entries already achieved are skipped. For the rest, a
	/// PlayerPrefs key equal to the entry's name unlocks it at once; otherwise a per-achievement
	/// rule is checked against GlobalStoryDictionary. Entries with no case in the switch can be
	/// unlocked only through the PlayerPrefs marker or a direct UnlockAchievement call.
	/// </summary>
	private void EvaluateAchievements() {
		if (! checkedPlayStyles) {
			MissionEvaluationResults.CheckPlayStyleAchievements();
			checkedPlayStyles = true;
		}

		foreach (Achievement_t achievement in m_Achievements) {
			if (!achievement.m_bAchieved) {
				// The marker check runs before any rule, so an unlock recorded earlier on this
				// machine is replayed to Steam even when the story condition is not met.
				if (PlayerPrefs.HasKey(achievement.m_strName)) {
					UnlockAchievement(achievement);
				} else {
					switch (achievement.m_eAchievementID) {
						// Story-mission achievements unlock only on the server, once the matching
						// MissionNN_Done key exists. The keys are not consecutive: SetecAstronomy
						// checks Mission05_Done, right after LaFemmeNikita's Mission03_Done.
						case Achievement.Conquistador:
							if (GameInfo.isServer && GlobalStoryDictionary.instance.HasKey("Mission00_Done"))
								UnlockAchievement(achievement);
							break;
						case Achievement.Viking:
							if (GameInfo.isServer && GlobalStoryDictionary.instance.HasKey("Mission01_Done"))
								UnlockAchievement(achievement);
							break;
						case Achievement.OccupyWallStreet:
							if (GameInfo.isServer && GlobalStoryDictionary.instance.HasKey("Mission02_Done"))
								UnlockAchievement(achievement);
							break;
						case Achievement.LaFemmeNikita:
							if (GameInfo.isServer && GlobalStoryDictionary.instance.HasKey("Mission03_Done"))
								UnlockAchievement(achievement);
							break;
						case Achievement.SetecAstronomy:
							if (GameInfo.isServer && GlobalStoryDictionary.instance.HasKey("Mission05_Done"))
								UnlockAchievement(achievement);
							break;
						case Achievement.TheFox:
							// Threshold on the accumulated TotalIntelCollectedInGame value: 299999
							// keeps the achievement locked, and 300000 or more unlocks it. This
							// case has no server check.
							if (GlobalStoryDictionary.instance && GlobalStoryDictionary.instance.GetInt("TotalIntelCollectedInGame") >= 300000)
								UnlockAchievement(achievement);
							break;
						case Achievement.Sneakers:
							// Needs all four conditions of HasCompletedSocialEngineering. Unlike
							// the other cases, it also notifies clients directly through
							// GameAchievements.UnlockAchievementClient, right after the local
							// unlock.
							if (GameInfo.isServer && GlobalStoryDictionary.instance && HasCompletedSocialEngineering()) {
								UnlockAchievement(achievement);
								GameAchievements.instance.UnlockAchievementClient(achievement.m_eAchievementID);
							}
							break;
						case Achievement.Anonymous:
							// Unlocks only when the stored PlayerStyle_Anonymous string equals
							// this exact text; any other order, spacing or extra mission leaves it
							// locked. It goes through the public enum overload, which searches
							// m_Achievements again for the entry.
							if (GlobalStoryDictionary.instance && GlobalStoryDictionary.instance.GetString("PlayerStyle_Anonymous") == "Missions:0,1,2,3,5,7,9,10") {
								Debug.Log("Anonymous Unlocked in SteamStatsAndAchievements "); 
								UnlockAchievement(Achievement.Anonymous);
							}
							break;
						default:
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// True when the London and Warsaw flags are both set and, for Copenhagen and for California,
	/// either the suffixed mission key or the alternate ...SocialEngineeringSuccess key is set. It
	/// dereferences GlobalStoryDictionary.instance; its caller in this file runs only when that
	/// instance exists.
	/// </summary>
	public bool HasCompletedSocialEngineering() {
		return (GlobalStoryDictionary.instance.GetBool("Mission01_Copenhagen" + SOCIALENGINEER_SUFIX) || GlobalStoryDictionary.instance.GetBool("CopenhagenSocialEngineeringSuccess")) && 
				GlobalStoryDictionary.instance.GetBool("Mission02_London" + SOCIALENGINEER_SUFIX) && 
				GlobalStoryDictionary.instance.GetBool("Mission03_Warsaw" + SOCIALENGINEER_SUFIX) && 
				(GlobalStoryDictionary.instance.GetBool("Mission05_California"+SOCIALENGINEER_SUFIX) || GlobalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringSuccess"));
	}
	
	// --------------------------------------------------------------------------
	public void AddDistanceTraveled(float flDistance) {
		// Adds to the per-game distance total with no clamping, so a negative argument lowers it.
		m_flGameFeetTraveled += flDistance;
	}
	
	/// <summary>
	/// Linear search by enum value that unlocks the first matching entry and stops. If the value
	/// has no entry in m_Achievements, nothing happens. It does not check SteamManager.Initialized
	/// itself; exceptions from the Steam or PlayerPrefs calls are logged by the private overload.
	/// </summary>
	public void UnlockAchievement(Achievement achievement) {
		foreach (Achievement_t a in m_Achievements) {
			if (a.m_eAchievementID == achievement) {
				UnlockAchievement(a);
				break;
			}
		}
	}
	
	/// <summary>
	/// Marks the entry achieved in memory, sets the Steam achievement under the enum's name, writes
	/// a PlayerPrefs marker under the display name, and raises m_bStoreStats so Update uploads it.
	/// Because m_bAchieved is set first, EvaluateAchievements does not retry this entry even if a
	/// later step throws.
	/// </summary>
	private void UnlockAchievement(Achievement_t achievement, Owner owner = Owner.Agent) {
		ProdLog.Log("Unlocking achievement: " + achievement.m_eAchievementID);
		Debug.Log("Unlocking achievement: " + achievement.m_eAchievementID);

		try {
			achievement.m_bAchieved = true;
			
			// mark it down
			SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

			string key = achievement.m_strName;
			// An existing marker is left as it is; EvaluateAchievements only tests whether the key
			// exists, not its value.
			if (!PlayerPrefs.HasKey(key)) {
				PlayerPrefs.SetString(key, "true");
			}
				
			// Store stats next time we can
			m_bStoreStats = true;

			// Forwarding to clients happens only for Owner.Both, only on the server, and only
			// while a GameAchievements instance exists.
			if (owner == Owner.Both && GameInfo.isServer && GameAchievements.instance) {
				GameAchievements.instance.UnlockAchievementClient(achievement.m_eAchievementID);
			}
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}
	
	// --------------------------------------------------------------------------
	private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
        // Also entered from OnUserStatsStored with a callback built there, to re-read Steam's
        // values after a store was partly rejected.
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID) {
			// On an OK result, the achievement flags and counters are replaced by what Steam
			// reports. Any other result is only logged and leaves m_bStatsValid as it was.
			if (EResult.k_EResultOK == pCallback.m_eResult) {
				Debug.Log("Received stats and achievements from Steam\n");

				m_bStatsValid = true;

				// load achievements
				foreach (Achievement_t ach in m_Achievements) {
					// The out argument writes straight into the table entry's m_bAchieved, so
					// achievements already earned on Steam are skipped by EvaluateAchievements
					// afterwards. The description is fetched only when Steam knows the
					// achievement.
					bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
					if (ret) {
						ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
					} else {
						Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
					}
				}

				// Load stats
				SteamUserStats.GetStat("DossiersCollected", out amountDossiers);
                Debug.Log("amountDossiers: " + amountDossiers);

                // Each stat name here must equal the one passed to SetStat in the matching
                // Increase...Stat method; otherwise a counter would load from one stat and save to
                // another.
                SteamUserStats.GetStat("EnemiesKilled", out enemiesKilled);
                Debug.Log("EnemiesKilled: " + enemiesKilled);

                SteamUserStats.GetStat("EnemiesKilledHeadshot", out enemiesKilledHeadshot);
                Debug.Log("enemiesKilledHeadshot: " + enemiesKilledHeadshot);

                SteamUserStats.GetStat("MeleeTakedowns", out meleeTakedowns);
                Debug.Log("MeleeTakedowns: " + meleeTakedowns);

                SteamUserStats.GetStat("AirfoilKnockouts", out airfoilKnockouts);
                Debug.Log("AirfoilKnockouts: " + airfoilKnockouts);

                SteamUserStats.GetStat("PickedLocks", out pickedLocks);
                Debug.Log("PickedLocks: " + pickedLocks);

                SteamUserStats.GetStat("EnemiesEvaded", out enemiesEvaded);
                Debug.Log("EnemiesEvaded: " + enemiesEvaded);

                SteamUserStats.GetStat("NodesCracked", out nodesCracked);
                Debug.Log("NodesCracked: " + nodesCracked);

                SteamUserStats.GetStat("VirusesInstalled", out virusInstalled);
                Debug.Log("VirusesInstalled: " + virusInstalled);

                SteamUserStats.GetStat("AlarmsCancelled", out alarmsCancelled);
                Debug.Log("AlarmsCancelled: " + alarmsCancelled);

                SteamUserStats.GetStat("EnemiesTagged", out enemiesTagged);
                Debug.Log("EnemiesTagged: " + enemiesTagged);

                SteamUserStats.GetStat("EnemiesNeutralisedPipes", out enemiesNeutralizedPipesTrans);
                Debug.Log("EnemiesNeutralisedPipes: " + enemiesNeutralizedPipesTrans);

                SteamUserStats.GetStat("DDOSUses", out ddosUses);
                Debug.Log("DDOSUses: " + ddosUses);

                SteamUserStats.GetStat("AdminEvasions", out adminEvasions);
                Debug.Log("AdminEvasions: " + adminEvasions);

                SteamUserStats.GetStat("PickupsSpawned", out pickupsSpawned);
                Debug.Log("PickupsSpawned: " + pickupsSpawned);

                SteamUserStats.GetStat("RemovedBodies", out removedBodies);
                Debug.Log("RemovedBodies: " + removedBodies);

                SteamUserStats.GetStat("Bribes", out bribes);
                Debug.Log("Bribes: " + bribes);

                SteamUserStats.GetStat("CameraFeedTime", out cameraFeedTime);
                Debug.Log("CameraFeedTime: " + cameraFeedTime);

                SteamUserStats.GetStat("LasersDisabled", out lasersDisabled);
                Debug.Log("LasersDisabled: " + lasersDisabled);

                SteamUserStats.GetStat("HackingKills", out hackingKills);
                Debug.Log("HackingKills: " + hackingKills);

            }
			else {
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	// This function will update dossier stat after we collect a dossier
	public void IncreaseSteamDossierStat() {
		// Every Increase...Stat method below follows the same pattern: return without Steam,
		// increment the cached counter, write it with SetStat, maybe show progress, and raise
		// m_bStoreStats. The counter starts from Steam's value only once OnUserStatsReceived has
		// run; before that it counts up from the field's default of zero.
		try {
			if (!SteamManager.Initialized)
				return;

			amountDossiers++; // increment amount
			SteamUserStats.SetStat("DossiersCollected", amountDossiers);

			// Reports progress toward BravoProtocol. With a target of 30, the notice appears when
			// the dossier count becomes 15.
			ShowAchvmntProgression(Achievement.BravoProtocol.ToString(), amountDossiers, MAX_DOSSIERCOLLECTED);

			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	/// <summary>
	/// Shows Steam's progress notice only when the count equals maxamount / 2 in integer division;
	/// for example, a target of 25 gives 12 and a target of 3600 gives 1800. Because the test is
	/// equality, the notice fires once as a counter passes that value, and a counter loaded above
	/// it never triggers it.
	/// </summary>
	private void ShowAchvmntProgression(string achvID, int currentamount, int maxamount) {
		// Only show if we are half way done with the achievement.
		if (currentamount == maxamount / 2) {
			SteamUserStats.IndicateAchievementProgress(achvID, (uint)currentamount, (uint)maxamount);
		}
	}

	public void IncreaseEnemiesKilledStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			enemiesKilled++;
            SteamUserStats.SetStat("EnemiesKilled", enemiesKilled);
			// Kills report progress toward ExecutiveOutcomes; the halfway notice appears at 50 of
			// 100.
			ShowAchvmntProgression(Achievement.ExecutiveOutcomes.ToString(), enemiesKilled, MAX_KILLED_ENEMIES);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseEnemiesKilledHeadShotStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			enemiesKilledHeadshot++;
			SteamUserStats.SetStat("EnemiesKilledHeadshot", enemiesKilledHeadshot);
			// Headshots report progress toward TheCleaner; with a target of 50, the notice appears
			// at 25.
			ShowAchvmntProgression(Achievement.TheCleaner.ToString(), enemiesKilledHeadshot, MAX_HEADSHOTS);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseMeleeTakedownsStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			meleeTakedowns++;
			SteamUserStats.SetStat("MeleeTakedowns", meleeTakedowns);
			ShowAchvmntProgression(Achievement.Haywire.ToString(), meleeTakedowns, MAX_TAKEDOWN);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseAirfoilKnockoutsStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			airfoilKnockouts++;
			SteamUserStats.SetStat("AirfoilKnockouts", airfoilKnockouts);
			// With an odd target of 25, integer division puts the notice at the 12th knockout.
			ShowAchvmntProgression(Achievement.LordProtector.ToString(), airfoilKnockouts, MAX_AIRFOIL_KNOCKOUT);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreasePickedLocksStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			pickedLocks++;
			SteamUserStats.SetStat("PickedLocks", pickedLocks);
			// With a target of 10, the notice appears at the fifth picked lock.
			ShowAchvmntProgression(Achievement.Keymaster.ToString(), pickedLocks, MAX_LOCKPICKS);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseNodesCrackedStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			nodesCracked++;
			SteamUserStats.SetStat("NodesCracked", nodesCracked);
			ShowAchvmntProgression(Achievement.AcidBurn.ToString(), nodesCracked, MAX_NODESCRACKED);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseVirusesInstalledStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			virusInstalled++;
			SteamUserStats.SetStat("VirusesInstalled", virusInstalled);
			ShowAchvmntProgression(Achievement.ThePlague.ToString(), virusInstalled, MAX_VIRUSESINSTALLED);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseAlarmsCancelledStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			alarmsCancelled++;
			SteamUserStats.SetStat("AlarmsCancelled", alarmsCancelled);
			ShowAchvmntProgression(Achievement.PerfectDark.ToString(), alarmsCancelled, MAX_ALARMSCANCELED);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseEnemiesTaggedStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			enemiesTagged++;
			SteamUserStats.SetStat("EnemiesTagged", enemiesTagged);
			ShowAchvmntProgression(Achievement.FlyOnTheWall.ToString(), enemiesTagged, MAX_ENEMIESTAGGED);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseEnemiesNeutralisedPipesStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			enemiesNeutralizedPipesTrans++;
			SteamUserStats.SetStat("EnemiesNeutralisedPipes", enemiesNeutralizedPipesTrans);
			ShowAchvmntProgression(Achievement.WatchDog.ToString(), enemiesNeutralizedPipesTrans, MAX_ENEMIESNEUTRALISED_PIPES);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseDDOSUsesStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			ddosUses++;
			SteamUserStats.SetStat("DDOSUses", ddosUses);
			ShowAchvmntProgression(Achievement.Fourchan.ToString(), ddosUses, MAX_DDOSUSED);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseAdminEvasionsStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			adminEvasions++;
			SteamUserStats.SetStat("AdminEvasions", adminEvasions);
			ShowAchvmntProgression(Achievement.DodgeThis.ToString(), adminEvasions, MAX_ADMINEVASIONS);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreasePickupsSpawnedStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			pickupsSpawned++;
			SteamUserStats.SetStat("PickupsSpawned", pickupsSpawned);
			ShowAchvmntProgression(Achievement.INeedGuns.ToString(), pickupsSpawned, MAX_SPAWNEDDEADROPS);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseRemovedBodiesStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			removedBodies++;
			SteamUserStats.SetStat("RemovedBodies", removedBodies);
			// The target here is the literal 20, so the halfway notice appears at 10 removed
			// bodies.
			ShowAchvmntProgression(Achievement.GarbageCollector.ToString(), removedBodies, 20);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseBribesStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			bribes++;
			SteamUserStats.SetStat("Bribes", bribes);
			ShowAchvmntProgression(Achievement.OperationDinnerOut.ToString(), bribes, MAX_BRIBES);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseCameraFeedTimeStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			cameraFeedTime++;
			SteamUserStats.SetStat("CameraFeedTime", cameraFeedTime);
			// Each call adds one unit of camera-feed time, so 1800 calls are needed before the
			// halfway notice.
			ShowAchvmntProgression(Achievement.Year1984.ToString(), cameraFeedTime, MAX_CAMFEEDTIME);
			m_bStoreStats = true;
			Debug.Log("Increasing camera feed: " + cameraFeedTime);
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	public void IncreaseLasersDisabledStat() {
		try {
			if (!SteamManager.Initialized)
				return;

			lasersDisabled++;
			SteamUserStats.SetStat("LasersDisabled", lasersDisabled);
			ShowAchvmntProgression(Achievement.LadiesFirst.ToString(), lasersDisabled, MAX_LASERSDISABLED);
			m_bStoreStats = true;
		}
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Stats Stored
	//-----------------------------------------------------------------------------
	private void OnUserStatsStored(UserStatsStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			// Handles the result of StoreStats uploads started by Update; callbacks for other game
			// IDs are dropped by the check above.
			if (EResult.k_EResultOK == pCallback.m_eResult) {
				Debug.Log("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult) {
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				callback.m_eResult = EResult.k_EResultOK;
				// The ID must be this game's, or OnUserStatsReceived would drop the built callback
				// as another game's and nothing would be reloaded.
				callback.m_nGameID = (ulong)m_GameID;
				OnUserStatsReceived(callback);
			}
			else {
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Callback from Steam for an achievement being stored
	//-----------------------------------------------------------------------------
	private void OnAchievementStored(UserAchievementStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			// Steam reports a full unlock with m_nMaxProgress 0 and a progress notice, such as the
			// one from ShowAchvmntProgression, with a non-zero maximum. Both branches only log.
			if (0 == pCallback.m_nMaxProgress) {
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else {
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Our achievement class
	//-----------------------------------------------------------------------------
	private class Achievement_t {
		/// <summary>
		/// Enum value whose ToString() is the Steam API name used by SetAchievement, GetAchievement
		/// and the description lookup.
		/// </summary>
		public Achievement m_eAchievementID;
		/// <summary>
		/// Display name; this file also uses it as the PlayerPrefs key for the local unlock marker.
		/// </summary>
		public string m_strName;
		/// <summary>
		/// Empty in the m_Achievements table until OnUserStatsReceived fills it from Steam's "desc"
		/// attribute.
		/// </summary>
		public string m_strDescription;
		/// <summary>
		/// Mirrors Steam's unlocked state after OnUserStatsReceived and is set true by
		/// UnlockAchievement; EvaluateAchievements skips entries where it is true.
		/// </summary>
		public bool m_bAchieved;

		/// <summary>
		/// Creates an Achievement. You must also mirror the data provided here in
		/// https://partner.steamgames.com/apps/achievements/yourappid
		/// </summary>
		/// <param name="achievementID">The "API Name Progress Stat" used to uniquely
		/// identify the achievement.</param>
		/// <param name="name">The "Display Name" that will be shown to players in game
		/// and on the Steam Community.</param>
		/// <param name="desc">The "Description" that will be shown to players in game
		/// and on the Steam Community.</param>
		public Achievement_t(Achievement achievementID, string name, string desc) {
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
	}
}
