/*
 * Fills one evaluation row by setting its three label texts and showing or hiding the background
 * sprite. All four UI references must be assigned before Init is called.
 */
using System;
using UnityEngine;

[Serializable]
public class EvaluationObjectiveRow : MonoBehaviour
{

    //UI Components
    public UILabel objectiveName;
    public UILabel objectiveStatus;
    public UILabel objectiveValue;

    public UISprite backgroundSprite;

    public void Init(string objectiveName, string objectiveStatus, string objectiveValue, bool hasBackgroundSprite)
    {
        this.objectiveName.text = objectiveName;
        this.objectiveStatus.text = objectiveStatus;
        this.objectiveValue.text = objectiveValue;
        this.backgroundSprite.enabled = hasBackgroundSprite;
    }
}
