/*
 * Civilian reactions: Generic civilians flee from alarming noise, visual events, dead bodies and
 * passing bullets, while any civilian except Special flees when hit; takedowns are ignored.
 */
using UnityEngine;

public class AISensorsCivilian : AISensors {
	/// <summary>
	/// Ignored entirely under the deafAI cheat or while stunned; non-alarming noise causes no
	/// reaction.
	/// </summary>
	public override void ProcessNoise (Noise noise) {
		if(CheatManager.instance.deafAI) {
			return;
		}
		if(animationController.InStunnedState ()) {
			return;
		}

		if (noise.noiseType == NoiseType.Alarming)
		{
			if (knowledge.civType == AICivilianType.Generic) {
				knowledge.Flee();
			}
			
		}
	}

	public override void ProcessVisualEvent ( VisualEvent visualEvent, GameObject character ) {
		if(animationController.InStunnedState ()) {
			return;
		}
		if (knowledge.civType == AICivilianType.Generic) {
			knowledge.Flee();
		}
	}
	
	public override void OnSeeDeadBody ( GameObject character ) {
		if (knowledge.civType == AICivilianType.Generic) {
			knowledge.Flee();
		}
	}
	
	/// <summary>
	/// Unlike the other handlers, this one makes every non-Special civilian flee, Friendly
	/// included.
	/// </summary>
	public override void OnImpact ( GameObject shooter ) {
		if(knowledge.civType == AICivilianType.Special) {
			return;
		}

		knowledge.Flee();
	}

	public override void OnPartialAwareness ()
	{
		base.OnPartialAwareness ();
	}

	public override void OnFullAwareness ()
	{
		base.OnFullAwareness ();
	}

	public override void OnBulletPassby ( GameObject shooter ) {
		if(knowledge.civType == AICivilianType.Generic) {
			knowledge.Flee();
		}
	}

	public override void OnSeeTakedown() {}
}
