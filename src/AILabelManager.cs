/*
 * Holds a set of inspector bool switches, several defaulting to true, and publishes itself through
 * a static instance field that is assigned in Awake, so the last instance to wake wins.
 */
using UnityEngine;

public class AILabelManager : MonoBehaviour {

	public static AILabelManager instance;

	public bool showLabels;
	public bool showFaction;
	public bool ShowPlayerAwareness;
	public bool showRelocateTimer;
	public bool showLocoState;
	public bool showTargetInfo;
	public bool showSeesPlayer;
	public bool showSeesEnemy;
	public bool showSeeFriendlyInCombat;
	public bool showGender;
	public bool showType = true;
	public bool showAmmoCount = true;
	public bool showCuriousInvestigationInfo = true;
	public bool showSuspiciousInvestigation = true;
	public bool showOrderInfo = true;
	public bool showPlayerMemoryInfo = true;
	public bool showWaitForConv = true;
	public bool showReinforcement = true;
	public bool showStunned = true;
	public bool showDialogInfo = true;

	void Awake(){
		instance = this;
	}
}
