using System;
using System.Collections.Generic;
using System.Linq;
using Lda.Common;
using UnityEngine;

/// <summary>
/// Script handling the updates of the play style labels in the mission selection screen.
/// To add additional playstyles, just add an item to the list styleVisualizationAssoc.
/// </summary>
public class MissionSelectionPlayerStyle : MonoBehaviour
{
    //! The styles are are mapped to the custocheckboxes here.
	public List<PlayStyleCheckboxAssoc> styleVisualizationAssoc = new List<PlayStyleCheckboxAssoc>();
	
    /// <summary>
    /// Checks for played levels and updates the visualization of the playstyles per level.
    /// </summary>
    /// <param name="selectedSceneName">Name of currently selected scene.</param>
    public void CheckPlayerStyle(string selectedSceneName)
	{
		DisableAllPlayerStylesDone();
		GameLevels selectedLevel;
		try
		{
			// A scene name that does not parse leaves every tick cleared and stops here.
			selectedLevel = selectedSceneName.ToEnum<GameLevels>();
		}
		catch (Exception)
		{
			Debug.LogError("Can't parse selected mission to GameLevels");
			return;
		}

	    foreach (var enumVal in Enum.GetValues(typeof(PlayStyle)))
		{
			var playStyle = (PlayStyle) enumVal;
			if (MissionObjectiveManager.instance.PlayStyleTracker.HasFinishedStyle(selectedLevel, playStyle))
			{
				//Find the association
				var associatedCheckbox = styleVisualizationAssoc.FirstOrDefault(style => style.Style == playStyle);
				if (associatedCheckbox != null)
				{
					PlayerStyleDone(associatedCheckbox);
				}
			}
		}  
	}
	
	private void PlayerStyleDone(PlayStyleCheckboxAssoc labelCheckboxAssoc)
	{
		if (labelCheckboxAssoc.Checkbox != null)
        {
			labelCheckboxAssoc.Checkbox.enabled = true;
        }
    }
	
	private void DisableAllPlayerStylesDone()
	{
		foreach (var playstyleAssoc in styleVisualizationAssoc)
		{
			if (playstyleAssoc.Checkbox != null)
			{
				playstyleAssoc.Checkbox.enabled = false;
			}
		}
    }
}
