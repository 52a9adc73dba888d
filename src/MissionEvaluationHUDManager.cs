/*
 * Shows a simple mission-end stats panel. On start it hides other UI through the base class and
 * shows the title. For the MC role only, it reveals three counters one at a time, taking kills and
 * takedowns from FootprintManager. Each counter ticks up from zero every NUMBER_TIME seconds.
 */
using UnityEngine;
using System.Collections;

public class MissionEvaluationHUDManager : MissionEvaluationScreen
{   
	private const float NUMBER_TIME = 0.2f;
	private bool showingStats;
	
    public override bool HasInitialized{ get; set; }
	
	public GameObject panelStats;
	public GameObject panelEndMission;
	public UILabel title;
	
	public UILabel numNonLethalTakedown;
	public UILabel numLethalTakedown;
	public UILabel numEnemiesKilled;
	
	public UILabel labelNonLethalTakedown;
	public UILabel labelLethalTakedown;
	public UILabel labelEnemiesKilled;

	public int waitingTimeToNextLevel = 10;
	
	protected override void Start()
	{
		
		base.DisableOtherUI();
		title.enabled = true;

		if( GameInfo.gameRole == GameRole.MC )
		{
			StartCoroutine("LoadStatsHUD");
		}
		
	}			
		
	/// <summary>
	/// Hides the mission-control and agent HUD objects when they are present in the scene, and
	/// deactivates the objective message screen.
	/// </summary>
	protected override void DisableOtherUI(){
		
		//disable the specops ui if it is turned on.
		if(GameObject.FindGameObjectWithTag("MissionControlInterface") != null){
			GameObject	.FindGameObjectWithTag("MissionControlInterface")
						.SetActive(false);
		}
		
		//disable the agent hud ui if it is turned on.
		if(GameObject.FindGameObjectWithTag("AgentHUDElements") != null){
			GameObject	.FindGameObjectWithTag("AgentHUDElements")
						.SetActive(false);
		}
		
		ObjectiveMessageScreen.instance.Deactivate();
		
	}
	
	private IEnumerator LoadStatsHUD()
    {
		yield return new WaitForSeconds(1);
				
		showingStats = true;
		
		labelEnemiesKilled.enabled = true;
		yield return new WaitForSeconds(1);
		int numKilled = 0;
		numEnemiesKilled.enabled = true;
		// The bound is inclusive, so a count of 3 shows 0, 1, 2 and 3, waiting 0.2 seconds before
		// each. That makes 0.8 seconds in all, and a count of zero still shows "0".
		while (numKilled <= FootprintManager.instance.NonaccidentalKillCount) 
	    {
	        yield return new WaitForSeconds(NUMBER_TIME);
	        numEnemiesKilled.text = numKilled.ToString();
	
	        numKilled++;
			
			MiscUtils.RegisterWhileLoop(this);
		}
		
		yield return new WaitForSeconds(1);		
		labelLethalTakedown.enabled = true;	
		yield return new WaitForSeconds(1);
		int numlethal = 0;
		numLethalTakedown.enabled = true;
		while (numlethal <= FootprintManager.instance.LethalTakedownCount) 
	    {
	        yield return new WaitForSeconds(NUMBER_TIME);
	        numLethalTakedown.text = numlethal.ToString();
	
	        numlethal++;		
			
			MiscUtils.RegisterWhileLoop(this);
		}

		yield return new WaitForSeconds(1);		
		labelNonLethalTakedown.enabled = true;	
		yield return new WaitForSeconds(1);
		int numnonlethal = 0;
		numNonLethalTakedown.enabled = true;
		while (numnonlethal <= FootprintManager.instance.NonlethalTakedownCount) 
	    {
	        yield return new WaitForSeconds(NUMBER_TIME);
	        numNonLethalTakedown.text = numnonlethal.ToString();
	
	        numnonlethal++;
			
			MiscUtils.RegisterWhileLoop(this);
		}
		
	}
	
	/// <summary>
	/// Waits waitingTimeToNextLevel seconds, frees unused assets, then loads headquarters.
	/// </summary>
	private IEnumerator LoadMainMenuAfterPause(){
		
		yield return new WaitForSeconds(waitingTimeToNextLevel);
		Resources.UnloadUnusedAssets();
		Debug.LogError("Loading Level");
		LevelTransition.instance.LoadHq(true);
		
	}
	
}
