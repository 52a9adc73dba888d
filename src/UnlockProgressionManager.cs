using UnityEngine;

/// <summary>
/// Which hacker tools the story has unlocked: a tool is unlocked once its mission is completed.
/// </summary>
public class UnlockProgressionManager : MonoBehaviour
{
	public static UnlockProgressionManager instance;

	public GameLevels virusUnlockedBy = GameLevels.Mission01_Christiansborg;
	public GameLevels ddosUnlockedBy = GameLevels.Mission02_London;

	void Awake()
	{
		instance = this;
	}

	public bool IsVirusUnlocked()
	{
		return LevelTransition.HasCompletedLevel(virusUnlockedBy);
	}

	public bool IsDDosUnlocked()
	{
		return LevelTransition.HasCompletedLevel(ddosUnlockedBy);
	}
}
