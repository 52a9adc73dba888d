/*
 * Starts the end-of-mission evaluation and holds a static reference to itself.
 */
using UnityEngine;

public class MissionEvaluationManager : Photon.MonoBehaviour
{
	public static MissionEvaluationManager instance;
	
	public MissionEvaluationResults missionEvaluationResults;
	public MissionEvaluationFootprints missionEvaluationFootprints;	
    public bool isShowingEvaluation;
 	
	public void Awake()
	{
		instance = this;
	}
		
	public void RunEvaluation(){
	
		// Only the server initializes both screens and activates the display. Other machines only
		// check play-style achievements.
		if(GameInfo.isServer){
			missionEvaluationResults.Init();
			missionEvaluationFootprints.Init();
			DisplayEvaluation();	
		}else{
			MissionEvaluationResults.CheckPlayStyleAchievements();
		}
	
		isShowingEvaluation = true;
	}
	
	public void DisplayEvaluation(){
		
		this.gameObject.SetActive(true);				
		missionEvaluationResults.gameObject.SetActive(true);		
		
	}
	
	
}
