/*
 * Builds the mission results screen: it lists the shown objectives, totals intel points, names the
 * play styles achieved and counts each value up in turn. Init runs play-style and difficulty
 * evaluation, checks achievements, then calls InitStats, which fills the rows and totals and, on
 * the server, sends the achieved styles and collectible count to the other clients. Those clients
 * rebuild the same screen from that payload in LoadStatsMC. LoadStatsHUD then animates the values
 * one row at a time through CountUpRow, and Skip stops that animation and writes every final value
 * at once.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Audio.Player;
using UnityEngine;

public class MissionEvaluationResults : MissionEvaluationScreen
{
    /// <summary>
    /// Pause added to the count-up time between rows, so each row waits 0.15 + 0.5 = 0.65 seconds
    /// before the next one starts.
    /// </summary>
    private const float SWITCH_TIME = 0.15f;
    private const float COUNT_UP_TIME = 0.5f;

    public UIGrid primaryObjectiveGrid;
    public UIGrid secondaryObjectiveGrid;
    public EvaluationObjectiveRow objectiveRow;
    public UILabel collectibleIntelCount;
    public UILabel collectibleIntelValueLbl;
    public UILabel totalValueLabel;
    public UILabel achievedPlayStylesLabel;

    [SerializeField] private ProgressBarAudioDef _countProgressSound;

    private ProgressPlayer _progressPlayer;

    /// <summary>
    /// Filled by InitStats and read by LoadStatsHUD and Skip, which only count rows whose objective
    /// was completed and worth intel.
    /// </summary>
    public List<EvaluationResultsRowData> primaryObjRows = new List<EvaluationResultsRowData>();
    public List<EvaluationResultsRowData> secondaryObjRows = new List<EvaluationResultsRowData>();

    /// <summary>
    /// Pairs a spawned UI row with the objective it shows, so later passes can write that
    /// objective's points into that row's label.
    /// </summary>
    [Serializable]
    public struct EvaluationResultsRowData
    {
        public readonly EvaluationObjectiveRow row;
        public readonly Objective objective;

        public EvaluationResultsRowData(EvaluationObjectiveRow row, Objective objective)
        {
            this.row = row;
            this.objective = objective;
        }
    }

    /// <summary>
    /// Sum of intel points from completed objectives plus the collectible intel value; it is shown
    /// last in the count-up.
    /// </summary>
    public int totalValue;
    public int collectedIntelVal;
    public int possibleCollectibleIntelValue;

    public override bool HasInitialized { get; set; }

    protected void Awake()
    {
        // Gets the progress-bar audio player for this object; CountUpRow brackets each count with
        // Begin and End, and Skip aborts it.
        _progressPlayer = PlayerBase<ProgressPlayer, ProgressBarAudioDef>.GetPlayer(gameObject, _countProgressSound);
    }

    protected override void Start()
    {
        base.Start();

        // Started by name so that Skip can stop it with StopCoroutine("LoadStatsHUD").
        StartCoroutine("LoadStatsHUD");
    }

    /// <summary>
    /// Each evaluation sits in its own try block, so a failure in play styles or difficulty is
    /// logged and InitStats still runs. HasInitialized is set last, which lets the base class's
    /// click-to-skip start working.
    /// </summary>
    public void Init()
    {
        var achievedPlayStyles = new List<PlayStyle>(0);
        try
        {
            achievedPlayStyles = MissionObjectiveManager.instance.PlayStyleTracker.EvaluateAndSaveStyles();

            CheckPlayStyleAchievements();
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong while evaluationg play styles: " + e);

        }

        try
        {
            MissionObjectiveManager.instance.DifficultyTracker.EvaluateAndSave();
        }
        catch (Exception e)
        {
            Debug.LogError("Something went wrong while evaluationg difficulty: " + e);
        }

        InitStats(achievedPlayStyles);

        HasInitialized = true;
    }

    /// <summary>
    /// First unlocks the achievements tied to the current level, then the ones that need every
    /// mission finished in a style. Any exception is logged, not rethrown.
    /// </summary>
    public static void CheckPlayStyleAchievements()
    {
        try
        {
            GameLevels currentLevel;
            if (GameInfo.TryGetCurrentLevel(out currentLevel))
            {
                var objeMan = MissionObjectiveManager.instance;
                // The tracker is null-checked before each query; if it is missing, only the
                // all-missions checks below run.
                if (objeMan.PlayStyleTracker && objeMan.PlayStyleTracker.HasFinishedStyle(currentLevel, PlayStyle.MacGyver))
                {
                    GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.WellDoItLive);
                }
                if (objeMan.PlayStyleTracker && objeMan.PlayStyleTracker.HasFinishedStyle(currentLevel, PlayStyle.Ghost))
                {
                    GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.Ghost);
                }
            }
            if (AccAchievementsTracking.HasFinishedAllMissionsInPlayStyle(PlayStyle.Anonymous))
            {
                GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.Anonymous);
            }
            GameAchievements.instance.CheckAnonymousHackerAchievement();

            if (AccAchievementsTracking.HasFinishedAllMissionsInPlayStyle(PlayStyle.Blitz))
            {
                GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.IMF);
            }
            if (AccAchievementsTracking.HasFinishedAllMissionsInPlayStyle(PlayStyle.Pacifist))
            {
                GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.Adinatha);
            }
            if (AccAchievementsTracking.HasFinishedAllMissionsInPlayStyle(PlayStyle.Ghost))
            {
                GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.Ethereal);
            }
            if (AccAchievementsTracking.HasFinishedAllMissionsInPlayStyle(PlayStyle.MacGyver))
            {
                GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.MacGyver);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    public void InitStats(List<PlayStyle> achievedPlayStyles)
    {
        // Only the server sends the results; the payload is the achieved styles and the
        // collectible intel count, and LoadStatsMC on each other client unpacks it in that order.
        if (GameInfo.isServer)
        {
            MissionObjectiveManager.instance.photonView
                .RPC("InitializeResultsMC",
                    PhotonTargets.Others, MiscUtils.ObjectToByteArray(
                        new object[] { achievedPlayStyles, InfoLevel.instance.CollectibleIntelCount }, true)
                );
        }

        var objectives = MissionObjectiveManager.instance.listObjectives;

        collectedIntelVal = FootprintManager.instance.IntelObtained;
        possibleCollectibleIntelValue = InfoLevel.instance.CollectibleIntelCount;

        collectibleIntelCount.text = collectedIntelVal + "/" + possibleCollectibleIntelValue;

        primaryObjRows = new List<EvaluationResultsRowData>();
        secondaryObjRows = new List<EvaluationResultsRowData>();
        for (var index = 0; index < objectives.Count; index++)
        {
            var objective = objectives[index];
            // Hidden objectives and those for a different mission type are left off; objectives
            // marked MissionType.ALL always pass the type test.
            if (objective.status == Objective.Status.NotShown)
            {
                continue;
            }

            if (objective.missionType != InfoLevel.instance.missionType && objective.missionType != Objective.MissionType.ALL)
            {
                continue;
            }
            // The condition reduces to: on a challenge map every objective gets a row, and
            // elsewhere only objectives worth more than zero intel points do.
            if (GameInfo.IsChallengeMap() || (!GameInfo.IsChallengeMap() && objective.intelPoints > 0))
            {
                // Optional objectives go to the secondary grid and list, required ones to the
                // primary grid and list.
                var grid = objective.optional ? secondaryObjectiveGrid : primaryObjectiveGrid;
                var newRow = NGUITools.AddChild(grid.gameObject, objectiveRow.gameObject);
                var evaluationObjectiveRow = newRow.GetComponent<EvaluationObjectiveRow>();

                var statusVal = objective.status;
                // An objective still active at evaluation is shown as failed and adds no points.
                if (objective.status == Objective.Status.Active)
                {
                    Debug.Log("Objective " + objective.name + "/" + objective.idObjective + " is still active");
                    statusVal = Objective.Status.Failed;
                }
                string statusStr = statusVal == Objective.Status.Completed
                    ? LocalizationGUI.instance.Localized_Data["ObjectiveCompleted"]
                    : LocalizationGUI.instance.Localized_Data["ObjectiveFailed"];

                EvaluationResultsRowData newRowData = new EvaluationResultsRowData(evaluationObjectiveRow, objective);
                List<EvaluationResultsRowData> rows = objective.optional ? secondaryObjRows : primaryObjRows;
                rows.Add(newRowData);


                string collectedIntel;
                if (GameInfo.IsChallengeMap())
                {
                    collectedIntel = LocalizationGUI.instance.Localized_Data["NotApplicable"];
                }
                else
                {
                    // Starts at "0" on normal maps; LoadStatsHUD later counts the label up to the
                    // objective's points.
                    collectedIntel = "0";
                }

                // Shading alternates by each list's own count: the first row in a grid gets false,
                // the second gets true, and so on.
                evaluationObjectiveRow.Init(objective.name, statusStr, collectedIntel, rows.Count % 2 == 0);

                if (statusVal == Objective.Status.Completed)
                {
                    totalValue += objective.intelPoints;
                }
            }
        }

        // When both counts are zero the ratio is not computed and the collectible value is 0.
        if (FootprintManager.instance.IntelObtained == 0 && InfoLevel.instance.CollectibleIntelCount == 0)
        {
            collectedIntelVal = 0;
        }
        else
        {
            // Scales the level's collectible value by the fraction of intel found and rounds up.
            // For example, a value of 100 with 1 of 3 found gives 33.33, which rounds to 34.
            collectedIntelVal = Mathf.Clamp(Mathf.CeilToInt(InfoLevel.instance.collectibleIntelValue * ((float)FootprintManager.instance.IntelObtained / possibleCollectibleIntelValue)), 0, Int32.MaxValue);
        }
        totalValue += collectedIntelVal;

        achievedPlayStylesLabel.text = string.Empty;
        // Builds a comma-separated, upper-cased list of localized style names such as "GHOST,
        // PACIFIST". Styles with no localization entry are left out, and if none were achieved the
        // label shows the localized "none" text.
        if (achievedPlayStyles.Count > 0)
        {
            for (int i = 0; i < achievedPlayStyles.Count; i++)
            {
                var playStyle = achievedPlayStyles[i];
                string camelCaseName;
                if (LocalizationGUI.instance.Localized_Data.TryGetValue(
                    PlayStyleTracker.PLAY_STYLE_LOCALIZATION_PREFIX + playStyle.ToString(), out camelCaseName))
                {
                    if (achievedPlayStylesLabel.text.Length > 0)
                    {
                        achievedPlayStylesLabel.text += ", ";
                    }

                    achievedPlayStylesLabel.text += camelCaseName.ToUpperInvariant();
                }
            }
        }
        else
        {
            string none;
            if (LocalizationGUI.instance.Localized_Data.TryGetValue("PlayStyleNone", out none))
            {
                achievedPlayStylesLabel.text = none;
            }
        }

        Reposition();
    }

    /// <summary>
    /// The grids are repositioned first so that the scroll view resets against the final row
    /// layout.
    /// </summary>
    private void Reposition()
    {
        primaryObjectiveGrid.Reposition();
        secondaryObjectiveGrid.Reposition();
        var uiScrollView = GetComponentsInChildren<UIScrollView>(true).FirstOrDefault();
        if (uiScrollView != null)
        {
            uiScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Re-lays out the grids whenever the screen is shown again, for example after coming back from
    /// the next screen.
    /// </summary>
    private void OnEnable()
    {
        Reposition();
    }

    public IEnumerator LoadStatsHUD()
    {
        // On a challenge map the objective loops break at once, so only the collectible and total
        // labels count up.
        foreach (var primaryObjRow in primaryObjRows)
        {
            if (GameInfo.IsChallengeMap())
            {
                break;
            }
            if (primaryObjRow.objective.intelPoints == 0 || primaryObjRow.objective.status != Objective.Status.Completed)
            {
                continue;
            }

            // Each completed row with points counts up in turn, and the next one waits 0.65
            // seconds. CountUpRow is started by name so Skip can stop it.
            StartCoroutine("CountUpRow", new object[] { primaryObjRow.row.objectiveValue, primaryObjRow.objective.intelPoints });
            yield return new WaitForSeconds(SWITCH_TIME + COUNT_UP_TIME);
        }

        foreach (var objRow in secondaryObjRows)
        {
            if (GameInfo.IsChallengeMap())
            {
                break;
            }
            if (objRow.objective.intelPoints == 0 || objRow.objective.status != Objective.Status.Completed)
            {
                continue;
            }
            StartCoroutine("CountUpRow", new object[] { objRow.row.objectiveValue, objRow.objective.intelPoints });
            if (objRow.objective.intelPoints > 0)
            {
                yield return new WaitForSeconds(SWITCH_TIME + COUNT_UP_TIME);
            }
        }
        // The collectible value always gets a count, but the pause only happens when there is
        // something to count.
        StartCoroutine("CountUpRow", new object[] { collectibleIntelValueLbl, collectedIntelVal });
        if (collectedIntelVal > 0)
        {
            yield return new WaitForSeconds(SWITCH_TIME + COUNT_UP_TIME);
        }
        StartCoroutine("CountUpRow", new object[] { totalValueLabel, totalValue });
        yield return new WaitForSeconds(SWITCH_TIME + COUNT_UP_TIME);
    }

    /// <summary>
    /// para[0] is the label to fill and para[1] the final integer; they travel as one object array
    /// because a coroutine started by name takes a single argument.
    /// </summary>
    private IEnumerator CountUpRow(object[] para)
    {
        var intelPointsLabel = (UILabel)para[0];
        var totalIntelPoints = (int)para[1];

        _progressPlayer.Begin();

        // A value of zero or less is written at once with no animation.
        if (totalIntelPoints > 0)
        {
            float timer = 0;
            while (timer <= COUNT_UP_TIME)
            {
                yield return null;
                // Lerp's factor is clamped to 0..1. For example, with 50 points and the timer at
                // 0.2, it gives 20 and shows "20".
                int intermediateVal = Mathf.CeilToInt(Mathf.Lerp(0, totalIntelPoints, timer / COUNT_UP_TIME));
                if (intermediateVal > totalIntelPoints)
                {
                    intermediateVal = totalIntelPoints;
                }
                intelPointsLabel.text = intermediateVal.ToString();
                timer += Time.deltaTime;
                // Called on every pass of the loop, so MiscUtils is told about each iteration of
                // this while loop.
                MiscUtils.RegisterWhileLoop(this);
            }
            intelPointsLabel.text = totalIntelPoints.ToString(); // 100% at end
        } else
        {
            intelPointsLabel.text = totalIntelPoints.ToString();
        }

        _progressPlayer.End();
    }

    /// <summary>
    /// Stops both coroutines and the sound, then writes the final values with the same filters
    /// LoadStatsHUD uses, so a skipped screen matches a fully animated one.
    /// </summary>
    protected override void Skip() {
        base.Skip();

        StopCoroutine("LoadStatsHUD");
        StopCoroutine("CountUpRow");
        _progressPlayer.Abort();

        foreach (var primaryObjRow in primaryObjRows)
        {
            if (GameInfo.IsChallengeMap())
            {
                break;
            }
            if (primaryObjRow.objective.intelPoints == 0 || primaryObjRow.objective.status != Objective.Status.Completed)
            {
                continue;
            }
            primaryObjRow.row.objectiveValue.text = primaryObjRow.objective.intelPoints.ToString();
        }

        foreach (var objRow in secondaryObjRows)
        {
            if (GameInfo.IsChallengeMap())
            {
                break;
            }
            if (objRow.objective.intelPoints == 0 || objRow.objective.status != Objective.Status.Completed)
            {
                continue;
            }
            objRow.row.objectiveValue.text = objRow.objective.intelPoints.ToString();
        }

        collectibleIntelValueLbl.text = collectedIntelVal.ToString();
        totalValueLabel.text = totalValue.ToString();
    }

    /// <summary>
    /// Client side of the server's RPC. The server's collectible count is stored before InitStats
    /// so the intel ratio uses the same total. The received styles are then saved for this player's
    /// role and the profile is written.
    /// </summary>
    public void LoadStatsMC(byte[] data)
    {
        var info = MiscUtils.ByteArrayToObject<object[]>(data);
        var achievedPlayStyles = (List<PlayStyle>)info[0];

        InfoLevel.instance.CollectibleIntelCount = (int)info[1];

        InitStats(achievedPlayStyles);

        PlayStyleTracker.SaveRelevantAchievedStyles(achievedPlayStyles);
        SaveManager.instance.SaveProfileData();
    }
}
