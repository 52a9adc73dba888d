using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Monocontainer which checks if any difficulty was achieved.
/// It is done by checking if the MissionObjetiveManager has syncronized the lowest difficulty setting in a coroutine provided by its sub-classes.
/// This class also gives consumers information about already achieved difficulty levels.
/// </summary>
public class DifficultyTracker : MonoBehaviour
{
    //The key Singleton<TrackingSerialization>() uses for the global dictionary.
    private const string GLOBAL_DIC_KEY_PREFIX = "Difficulty_";

    //The lowest difficulty level of the list of difficulty settings which were set since the mission has started.
    DifficultyLevel lowestDifficultyLevel = DifficultyLevel.Insane;

    #region Public Methods

    /// <summary>
    /// Check the current settings and mark the current mission as completed with them, if the mission was completed.
    /// </summary>
    /// <returns></returns>
    public bool EvaluateAndSave()
    {
        // The save uses the lowest level seen, so switching down once during the mission lowers
        // the recorded result.
        bool newWasSet = EvaluateAndSave(lowestDifficultyLevel);
        MissionObjectiveManager.instance.SyncAchievedDifficultyLevel(lowestDifficultyLevel);

        return newWasSet;
    }

    /// <summary>
    /// Checks the current mission level by saving the specified difficulty for current mission.
    /// Returns true if the current level wasn't added before and the completion status of the mission therefore has been changed with the levels.
    /// </summary>
    public static bool EvaluateAndSave(DifficultyLevel difficultyLevel)
    {
        // Returns false when the current level number is unknown or already recorded at this
        // difficulty.
        bool newWasSet = false;
        MissionNumber missionNumber;
        //Setting the achieved difficultyLevel of the current level.
        if (GameInfoHelper.TryGetCurrentLevelNumber(out missionNumber))
        {
            //Evaluates if the current level was saved before. 
            if (!TrackingSerialization.ContainsValue(GetSerializationKey(difficultyLevel), missionNumber))
            {
                //Save the current difficulty level with the MissionNumber in the TrackingSerialization.
                TrackingSerialization.TryAdd(GetSerializationKey(difficultyLevel), missionNumber);
                newWasSet = true;
            }
        }

        //Always save the progress in the file
        SaveManager.instance.SaveProfileData();
        return newWasSet;
    }

    /// <summary>
    /// <para>The <paramref name="level"/> is used to evaluate completion for saved values, where <see cref="MissionControllerLevel"/> would be an unknown range.</para>
    /// </summary>
    /// <param name="level"></param>
    /// <returns>Returns the <see cref="DifficultyLevel"/> only if the <paramref name="level"/> is finished completely</returns>
    public DifficultyLevel? GetHighestAchievedDifficulty(GameLevels level)
    {
        MissionNumber missionNumber;
        if (GameInfoHelper.TryGameLevelsToLevelNumber(level, out missionNumber))
        {
            // Checked from Insane down, so the highest recorded difficulty wins.
            if (TrackingSerialization.ContainsValue(GetSerializationKey(DifficultyLevel.Insane), missionNumber))
            {
                return DifficultyLevel.Insane;
            }
            else if (TrackingSerialization.ContainsValue(GetSerializationKey(DifficultyLevel.Hard), missionNumber))
            {
                return DifficultyLevel.Hard;
            }
            else if (TrackingSerialization.ContainsValue(GetSerializationKey(DifficultyLevel.Normal), missionNumber))
            {
                return DifficultyLevel.Normal;
            }
            else if (TrackingSerialization.ContainsValue(GetSerializationKey(DifficultyLevel.Easy), missionNumber))
            {
                return DifficultyLevel.Easy;
            }
        }

        return null;
    }

    /// <summary>
    /// <para>Checks if the given difficulty was achieved in all missions, without checking the difficulty of a specific mission.</para>
    /// </summary>
    /// <param name="difficultyLevel"></param>
    /// <returns></returns>
    public static bool HasFinishedAllMission(DifficultyLevel difficultyLevel)
    {
        return TrackingSerialization.HasFinishedAllMissions(GetSerializationKey(difficultyLevel));
    }

    #endregion

    #region Private

    private static string GetSerializationKey(DifficultyLevel difficultyLevel)
    {
        // Gives keys such as "Difficulty_Hard".
        return GLOBAL_DIC_KEY_PREFIX + difficultyLevel.ToString();
    }

    void Update()
    {
        // Difficulty changes are sampled only during unpaused play, outside the pause and options
        // menus.
        if (MissionFlowManager.gameHasStarted && Time.timeScale > 0 && !PlayerControls.instance.IsPausemenuVisible && !PlayerControls.instance.OptionsVisible)
        {
            LADifficultySettings.SetDifficultyIfLower(ref lowestDifficultyLevel, LADifficultySettings.GetLowestDifficulty());
        }
    }

    #endregion
}
