/*
 * Keeps the current difficulty preset consistent with five per-option difficulty values in
 * GameOptions. Picking a preset writes it to every option, and changing one option recomputes the
 * preset. GetLowestDifficulty reports the smallest option value.
 */
using UnityEngine;

public static class LADifficultySettings
{
	private static DifficultyLevel currentDifficultyPreset = DifficultyLevel.Custom;
	public static DifficultyLevel CurrentDifficultyPreset { get { return currentDifficultyPreset; } }

	public static void ApplyNewPreset(DifficultyLevel newPresetVal)
	{
		currentDifficultyPreset = newPresetVal;
		// Choosing Custom only records the preset and leaves every option value as it is.
		if(currentDifficultyPreset != DifficultyLevel.Custom)
		{
			GameOptions.instance.DifficultyOptions.PlayerHealth.Value = newPresetVal;
			GameOptions.instance.DifficultyOptions.EnemyHealth.Value = newPresetVal;
			GameOptions.instance.DifficultyOptions.EnemyAwareness.Value = newPresetVal;
			GameOptions.instance.DifficultyOptions.EnemySightRange.Value = newPresetVal;
			GameOptions.instance.DifficultyOptions.AdminSpeed.Value = newPresetVal;
			GameOptions.instance.DifficultyOptions.DifficultyPreset.Value = newPresetVal;
		}
	}
	
	public static DifficultyLevel IntToDifficulty(int val)
	{
		return (DifficultyLevel)val;
	}

	/// <summary>
	/// When all five options are equal, that value becomes the preset, e.g. every option at Insane
	/// makes the preset Insane. One differing option makes it Custom. Both the static field and the
	/// stored preset option are updated.
	/// </summary>
	public static void AppliedCustomSetting()
	{
		DifficultyLevel biggestVal = GameOptions.instance.DifficultyOptions.PlayerHealth.Value;
		
		if(biggestVal == GameOptions.instance.DifficultyOptions.EnemyHealth.Value && 
		biggestVal == GameOptions.instance.DifficultyOptions.EnemyAwareness.Value &&
		biggestVal == GameOptions.instance.DifficultyOptions.EnemySightRange.Value &&
		biggestVal == GameOptions.instance.DifficultyOptions.AdminSpeed.Value)
		{
			currentDifficultyPreset = biggestVal;
			GameOptions.instance.DifficultyOptions.DifficultyPreset.Value = biggestVal;
		}
		else
		{
			currentDifficultyPreset = DifficultyLevel.Custom;
			GameOptions.instance.DifficultyOptions.DifficultyPreset.Value = DifficultyLevel.Custom;
		}
	}
	
	public static DifficultyLevel GetLowestDifficulty()
	{
		// Starts at Insane and lowers through the five options by enum order, so the result stays
		// Insane unless some option compares lower.
		DifficultyLevel lowestDifficulty = DifficultyLevel.Insane;
		SetDifficultyIfLower(ref lowestDifficulty, GameOptions.instance.DifficultyOptions.PlayerHealth.Value);
		SetDifficultyIfLower(ref lowestDifficulty, GameOptions.instance.DifficultyOptions.EnemyHealth.Value);
		SetDifficultyIfLower(ref lowestDifficulty, GameOptions.instance.DifficultyOptions.EnemyAwareness.Value);
		SetDifficultyIfLower(ref lowestDifficulty, GameOptions.instance.DifficultyOptions.EnemySightRange.Value);
		SetDifficultyIfLower(ref lowestDifficulty, GameOptions.instance.DifficultyOptions.AdminSpeed.Value);
		
		return lowestDifficulty;
	}
	
	public static void SetDifficultyIfLower(ref DifficultyLevel a, DifficultyLevel b)
    {
        // Only lowers a; an equal or higher b leaves it unchanged.
        if (b < a) a = b;
	}
}
