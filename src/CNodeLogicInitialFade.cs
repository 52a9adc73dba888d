/*
 * Starts the mission intro's fade-in when an InitialFadeIn node begins.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

[CNodeLogicBinding(NodeType = CName.InitialFadeIn)]
public class CNodeLogicInitialFade : CNodeLogic {
	public override void Start(float elapsedTime) {
		MissionIntro.instance.FadeIn();
	}
}
