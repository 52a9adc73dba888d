/*
 * Tracks which play styles the player kept during a mission and records them across missions. Each
 * PlayStyle enum value carries a StyleClass attribute naming its checker component and may carry a
 * StyleRole naming the game role it belongs to. On a fresh start every style's component is added
 * to this object; when loading from a save, LoadData adds back only the styles that were still
 * valid when saved. EvaluateAndSaveStyles asks each component whether it succeeded and appends the
 * current mission number to that style's persistent list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class PlayStyleTracker : MonoBehaviour
{
    public const string GLOBAL_DIC_KEY_PREFIX = "PlayerStyle_";
    public const string PLAY_STYLE_LOCALIZATION_PREFIX = "PlayStyle";

    /// <summary>
    /// Put on PlayStyle enum fields to name the component type that judges that style.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StyleClass : System.Attribute
    {
        public StyleClass(Type playerStyle)
        {
            Value = playerStyle;
        }

        public Type Value { get; private set; }
    }

    /// <summary>
    /// Put on PlayStyle enum fields to tie a style to a game role; multiplayer saving and
    /// SaveRelevantAchievedStyles only record styles whose role matches the local one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StyleRole : System.Attribute
    {
        public StyleRole(GameRole gameRole)
        {
            Value = gameRole;
        }

        public GameRole Value { get; private set; }
    }

    /// <summary>
    /// Setting this runs one evaluation on the next Update, after which it is cleared.
    /// </summary>
    public bool test = false;

    private readonly List<Tuple<PlayStyle, IPlayStyle>> activePlayStyles = new List<Tuple<PlayStyle, IPlayStyle>>();

    /// <summary>
    /// Static and only ever set to true, so once enabled it stays on.
    /// </summary>
    private static bool debuggingEnabled = false;

    private void Start()
    {
        var allPlayStyles = Enum.GetValues(typeof(PlayStyle));
        MissionNumber missionNumber;
        // Skipped when loading from a save, because LoadData rebuilds only the saved styles. Also
        // skipped when the level has no mission number.
        if (!MissionFlowManager.IsLoadingFromSave
            && GameInfoHelper.TryGetCurrentLevelNumber(out missionNumber))
        {
            foreach (PlayStyle playStyle in allPlayStyles)
            {
                SetupPlaystyleTracking(playStyle);
            }
        }

        CheatManager.instance.ValueDebuggingEnabled += InstanceOnValueDebuggingEnabled;
    }

    private void InstanceOnValueDebuggingEnabled()
    {
        debuggingEnabled = true;
    }

    /// <summary>
    /// A style with no StyleClass attribute is logged and gets no component, so it is never
    /// evaluated.
    /// </summary>
    private void SetupPlaystyleTracking(PlayStyle playStyle)
    {
        var styleAttr = MiscUtils.GetAttributeOfType<StyleClass>(playStyle);
        if (styleAttr != null)
        {
            var newComponent = gameObject.AddComponent(styleAttr.Value);
            var playStyleComponent = (IPlayStyle)newComponent;
            

            activePlayStyles.Add(new Tuple<PlayStyle, IPlayStyle>(playStyle, playStyleComponent));
        }
        else
        {
            Debug.LogError("PlayStyle with unassociated style class");
        }
    }

    private void Update()
    {
        if (test)
        {
            test = false;
            EvaluateAndSaveStyles();
        }
    }

    public List<PlayStyle> EvaluateAndSaveStyles()
    {
        return RunAndSaveEvaluation(activePlayStyles);
    }

    /// <summary>
    /// Returns every succeeded style when a mission number exists. Singleplayer always records it;
    /// multiplayer records only styles whose StyleRole matches the local game role. The profile is
    /// saved even when nothing was added.
    /// </summary>
    private List<PlayStyle> RunAndSaveEvaluation(List<Tuple<PlayStyle, IPlayStyle>> evaluatedPlayerStyles)
    {
        var evaluatedPlayStyles = new List<PlayStyle>(0);

        for (int i = 0; i < evaluatedPlayerStyles.Count; i++)
        {
            MissionNumber missionNumber;
            if (evaluatedPlayerStyles[i].Item2.HasSucceeded())
            {
                if (GameInfoHelper.TryGetCurrentLevelNumber(out missionNumber))
                {
                    evaluatedPlayStyles.Add(evaluatedPlayerStyles[i].Item1);

                    var roleForStyle = MiscUtils.GetAttributeOfType<StyleRole>(evaluatedPlayerStyles[i].Item1);

                    if (GameInfo.IsSingle()
                        || (roleForStyle != null && GameInfo.IsMulti() && roleForStyle.Value == GameInfo.gameRole))
                    {
                        TrackingSerialization.TryAdd(GetGlobalDictionaryKey(evaluatedPlayerStyles[i].Item1), missionNumber);
                    }
                }
            }
        }

        SaveManager.instance.SaveProfileData();
        return evaluatedPlayStyles;
    }

    private static string GetGlobalDictionaryKey(PlayStyle playStyle)
    {
        return GLOBAL_DIC_KEY_PREFIX + playStyle.ToString();
    }

    /// <summary>
    /// Returns false when the level has no mission number; otherwise it checks the style's stored
    /// list for that number.
    /// </summary>
    public bool HasFinishedStyle(GameLevels level, PlayStyle style)
    {
        MissionNumber lvlNumber;
        if (GameInfoHelper.TryGameLevelsToLevelNumber(level, out lvlNumber))
        {
            var finishedMissions = TrackingSerialization.FinishedMissions(GetGlobalDictionaryKey(style));
            return finishedMissions.Any(lvl => lvl.Value == lvlNumber.Value);
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Styles without a StyleRole are logged and skipped, and styles for another role are ignored.
    /// For the MC role in multiplayer, each recorded style also checks the Anonymous hacker
    /// achievement, and any failure there is only logged.
    /// </summary>
    public static void SaveRelevantAchievedStyles(List<PlayStyle> achievedPlayStyles)
    {
        for (int i = 0; i < achievedPlayStyles.Count; i++)
        {
            var roleForStyle = MiscUtils.GetAttributeOfType<StyleRole>(achievedPlayStyles[i]);
            if (roleForStyle != null)
            {
                MissionNumber missionNumber;
                if (roleForStyle.Value == GameInfo.gameRole
                    && GameInfoHelper.TryGetCurrentLevelNumber(out missionNumber))
                {
                    TrackingSerialization.TryAdd(GetGlobalDictionaryKey(achievedPlayStyles[i]), missionNumber);

                    try
                    {
                        if (GameInfo.gameRole == GameRole.MC && GameInfo.IsMulti())
                        {
                            if (AccAchievementsTracking.HasFinishedAllMissionsInPlayStyle(PlayStyle.Anonymous)
                                || (GameAchievements.instance && GameAchievements.instance.HasCompletedAnonymous()))
                            {
                                GameAchievements.instance.UnlockAnonymousHackerAchievementFromServer();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
            else
            {
                Debug.LogError("PlayStyle with unassociated style role");
            }
        }
    }

    /// <summary>
    /// Nothing is written when the game version is before LivingAlone. Otherwise still-valid styles
    /// are stored as names, each followed by ';', for example "Ghost;Pacifist;".
    /// </summary>
    public void SaveData(ref MissionSaveData missionSaveData)
    {
        if (GameInfo.GameVersion < GameVersion.LivingAlone)
        {
            return;
        }

        var seriBuilder = SaveSerialization.GetNewSerializer();

        for (int i = 0; i < activePlayStyles.Count; i++)
        {
            if (activePlayStyles[i].Item2.IsStillValid())
            {
                seriBuilder.Append(activePlayStyles[i].Item1.ToString() + ';');
            }
        }

        missionSaveData.activePlayStyles = seriBuilder.ToString();
    }

    /// <summary>
    /// The trailing ';' leaves an empty last entry, which the loop skips; each name left is parsed
    /// back to a PlayStyle and its tracking component is added.
    /// </summary>
    public void LoadData(MissionSaveData missionSaveData)
    {
        if (GameVersionUtil.StringToGV(missionSaveData.gameVersion) < GameVersion.LivingAlone)
        {
            return;
        }

        if (!string.IsNullOrEmpty(missionSaveData.activePlayStyles))
        {
            var entries = missionSaveData.activePlayStyles.Split(';');
            for (int i = 0; i < entries.Length; i++)
            {
                if (string.IsNullOrEmpty(entries[i]))
                {
                    continue;
                }

                var playStyle = EnumOptimization.Generics.Enum<PlayStyle>.Parse(entries[i], false, true);
                SetupPlaystyleTracking(playStyle);
            }
        }
    }

    /// <summary>
    /// Messages only reach the chat after value debugging has been enabled.
    /// </summary>
    public static void ReportChange(string msg)
    {
        if (debuggingEnabled)
        {
            AgentTextChatManager.instance.AddNewChatEntry("I: [666666]" + msg + "[-]");
        }
    }
}
