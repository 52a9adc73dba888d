/*
 * Shows a level-transition countdown dialog ticking once per second; when time runs out it answers
 * the transition with true.
 */
using UnityEngine;

public class LevelTransitionMCDialogController : MonoBehaviour {
	public static LevelTransitionMCDialogController instance;

	public GameObject levelTransitionPanel;

	public UILabel levelTransitionCountDown;

	private int secLeft;

	public int maxSeconds=10;
	void Awake(){
		instance=this;
	}
	// Use this for initialization
	void Start () {
		gameObject.SetActive(false);
	}

	public void Deactivate(){
		CancelInvoke("CountDown");
		gameObject.SetActive(false);
	}

	public void Activate(){

		gameObject.SetActive(true);
		levelTransitionPanel.SetActive(true);
		
		secLeft=maxSeconds;
		
		// The first tick runs at once, so with maxSeconds 10 the label shows 10 down to 1 and the
		// answer fires ten seconds later.
		InvokeRepeating("CountDown",0,1.0f);
	}

	void CountDown(){
		if(secLeft==0){
			LevelTransition.instance.AnswerLevelTransitionToAgent(true);
		}else{
			
			levelTransitionCountDown.text=secLeft+" seconds left";
		}
		
		secLeft-=1;
	}
}
