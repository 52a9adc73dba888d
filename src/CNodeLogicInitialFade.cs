using UnityEngine;

[CNodeLogicBinding(NodeType = CName.InitialFadeIn)]
public class CNodeLogicInitialFade : CNodeLogic {
	public override void Start(float elapsedTime) {
		// Assumes MissionIntro.instance exists.
		MissionIntro.instance.FadeIn();
	}
}
