using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Performance Stats screen, which is displayed at the finale of a mission. 
/// This screen also then allows the players to restart the mission, or return to headquarters.
/// </summary>
public class MissionEvaluationPerformance : MissionEvaluationScreen
{
	// Variable declarations
	private GameObject popUpWindow;
	
	#region Gameplay-StatsUI
	
	public UILabel mShotsFired;
	public UILabel mAccuracy;
	public UILabel mTimesCompromised;
	public UILabel mAlarmsTriggered;
	public UILabel mEnemiesShotDead;
	public UILabel mEnemiesShotUnconcious;
	public UILabel mLethalTD;
	public UILabel mNonLethalTD;
	public UILabel mTimeTakenTotal;
	public UILabel mTimeSpentInCover;
	public UILabel mTimeSpentHunted;
	public UILabel mComputersHacked;
	public UILabel mTimesArousedAdminSusp;
	public UILabel mTimeSpentTraced;
    public UILabel mIntelFound;

    public UILabel ltShotsFired;
    public UILabel ltAccuracy;
    public UILabel ltTimesCompromised;
    public UILabel ltAlarmsTriggered;
    public UILabel ltEnemiesShotDead;
    public UILabel ltEnemiesShotUnconcious;
    public UILabel ltLethalTD;
    public UILabel ltNonLethalTD;
    public UILabel ltTimeTakenTotal;
    public UILabel ltTimeSpentInCover;
    public UILabel ltTimeSpentHunted;
    public UILabel ltComputersHacked;
    public UILabel ltTimesArousedAdminSusp;
    public UILabel ltTimeSpentTraced;
    public UILabel ltIntelFound;

    #endregion

    #region ButtonUpdates

    public List<GameObject> ButtonGameObjects;

	#endregion
	
	public float timeIncrement = 0.2f;
	public float timeSwitching = 0.5f;
  
    public override bool HasInitialized { get; set; }

    /// <summary>
    /// Ignores clicks while any popup is open so that only one exists. Buttons are disabled so they
    /// cannot fire behind it.
    /// </summary>
    public override void OnClick()
    {
		
		if(GameObject.FindGameObjectWithTag("PopupWindow")){ return; }
		
		foreach(GameObject button in ButtonGameObjects)
		{
			button.collider.enabled = false;	
		}
		
		popUpWindow = (GameObject)Instantiate(Resources.Load("PopupWindow", typeof(GameObject)));
		
		// Offers restart or return to headquarters. The OK button is labelled Restart and the
		// Cancel button Main Menu, and each label is wired to its own handler below.
		popUpWindow.GetComponent<PopupController>().Initalize(
			PopupButton.Two, //Which buttons the popup shows.
			false, //To be used for single use buttons.
			PopupBlock.Tinted, //Choice to block player movement or not.
			false, //Use for 3 second warning decay hint.
			true, //Whether to use Time Scale to influence game world systems in the MM. True = Idle. False = Normal.
			false //Whether to use custom block and, therefore, have special coordinates.
			); 
	
		popUpWindow.GetComponent<PopupController>().buttonOK_Cancel.GetComponent<PopupButtons>().Cancel_Button.GetComponentInChildren<UILabel>().text = LocalizationGUI.instance.Localized_Data["Popup_MainMenu"];
		popUpWindow.GetComponent<PopupController>().SecondButtonPressedEvent += new PopupController.SecondButtonHandler(GoBackToMMButtonPressed);
		popUpWindow.GetComponent<PopupController>().buttonOK_Cancel.GetComponent<PopupButtons>().OK_Button.GetComponentInChildren<UILabel>().text = LocalizationGUI.instance.Localized_Data["Popup_RestartButton"];
		popUpWindow.GetComponent<PopupController>().FirstButtonPressedEvent += new PopupController.FirstButtonHandler(RestartLevelButtonPressed);
		popUpWindow.GetComponent<PopupController>().UiLabel.text = LocalizationGUI.instance.Localized_Data["Popup_RestartMessage"];
		

		
	}	
	
	private void RestartLevelButtonPressed()
	{
		
		LevelTransition.instance.RestartLevelFromStart();	
		
	}
	
	private void GoBackToMMButtonPressed () 
	{
		
		LevelTransition.instance.LoadHq(true);
		
	}
	
}
