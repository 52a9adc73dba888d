/*
 * Base for gadgets. The constructor caches the local avatar, the AI coordinator and the avatar's
 * animation and trajectory components. ActivateAction records each use in the inventory, and
 * prefab paths come from the gadget type's enum name.
 */
using UnityEngine;

public class PlayerGadget {

	protected const string gadgetsPrefabPath = "Items/Gadgets/";
	
	protected AICoordinator aiCoordinator;
	protected AgentAnimationController playerAnimation;
	protected GameObject player;
	protected TrajectorySimulation trajectorySim;

	public string gadgetName;
	public GadgetType gadgetType;
	public bool IsThrowable;
	public bool IsDestroyable;
	public bool CancelThrowing;

	protected float duration = 5.0f;
	private Transform currentHand;

	public PlayerGadget() {
		// When GameInfo.IsAlnevan is set, the constructor returns early and every cached reference
		// stays null.
		if(GameInfo.IsAlnevan) return;
		this.player = GameInfoHelper.GetMyAvatar();
		this.aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
		this.playerAnimation = this.player.GetComponent<AgentAnimationController>();
		this.trajectorySim = this.player.GetComponent<TrajectorySimulation>();
	}

	public virtual void ActivateAction(GameObject gadget) {
		Inventory.instance.GadgetsUsed.Add(this.gadgetType);
		// Equality means the unlock is requested at the moment the count reaches five, not on
		// later uses.
		if(Inventory.instance.GadgetsUsed.Count == 5) {
			GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.FirstEchelon);
		}
	}

	public virtual string GetCurrentPrefabString() {
		// Concatenating an enum uses its member name: GrenadeNerveGas gives
		// "Items/Gadgets/GrenadeNerveGas".
		return gadgetsPrefabPath + this.gadgetType;
	}

	public static string GetPrefabString(GadgetType gadgetTypePar) {
		return gadgetsPrefabPath + gadgetTypePar;
	}

	public virtual void GadgetEffect(GameObject enemy) {
	}

	protected virtual void ParticleEffect(GameObject gadgetInstance) {
	}

	public bool IsCanceledThrowing() {
		return this.CancelThrowing;
	}

	public float DotRelativeToPeekCorner(Vector3 grenadeDir, Vector3 playerDir) {
		float dot = 0.0f;
		// The reference direction is mirrored outside right peeks: with unit vectors and
		// grenadeDir equal to playerDir, this returns 1 in a right peek and -1 otherwise.
		if(this.playerAnimation.InRightPeek()) {
			dot = Vector3.Dot(playerDir, grenadeDir);
		} else {
			dot = Vector3.Dot(-playerDir, grenadeDir);
		}
		return dot;
	}

	public Transform GetCurrentHand() {
		return this.currentHand;
	}

	public void SetCurrentHand(Transform hand) {
		this.currentHand = hand;
	}
}
