/*
 * Base spawn setup: an RPC fills in the AI's knowledge flags, animation gender and marker, and
 * numbers each AI from a shared static counter.
 */
using System.Linq;
using UnityEngine;

public class AISpawnController : Photon.MonoBehaviour {

	protected AIKnowledge knowledge;
	private static int idCounter;
	
	public static int IdCounter{
		get{
			return idCounter;
		}
		set{
			idCounter = value;
		}
	}
	
	[RPC]
	public void GeneralAISetup(bool takedownable, bool isFemale, bool hasMarker){
		// knowledge stays null until this RPC runs, so subclass setup RPCs that write to it must
		// come after it.
		knowledge = GetComponent<AIKnowledge>();
		
		// A fresh id is drawn unless a save is loading for a reason other than a level transition.
		if(!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition){
			knowledge.id = idCounter;
			idCounter++;
		}
		
		knowledge.takedownable = takedownable;
		knowledge.hasMarker = hasMarker;
		
		var animControl = GetComponent<AIAnimationController>();
		animControl.gender = isFemale ? AIGender.Female : AIGender.Male;
		
		var setMarker = GetComponentsInChildren<SetMarker>(true).FirstOrDefault();
		
		if(setMarker != null) setMarker.SetMarkerActive(hasMarker);
	}
}
