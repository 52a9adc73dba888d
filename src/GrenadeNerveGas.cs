/*
 * Lethal variant of the knockout grenade. It reuses GrenadeKnockout's activation and particle
 * effect, reads its own stats, and applies LethalGassed for a random time between the stat bounds.
 */
using UnityEngine;

public class GrenadeNerveGas : GrenadeKnockout
{
	/// <summary>
	/// The GrenadeKnockout constructor runs first and loads the knockout stats, then this body
	/// overwrites them with the nerve gas values.
	/// </summary>
	public GrenadeNerveGas()
	{
		gadgetType = GadgetType.GrenadeNerveGas;
		flashbangPrefab = Resources.Load("Items/Gadgets/GrenadeFlashbang") as GameObject;
		GadgetInfo gadgetInfo = GameObject.FindGameObjectWithTag ("ItemsInfo").GetComponent<GadgetsInfo> ().GetGadgetStats (gadgetType);
		radius = gadgetInfo.radius;
		stunnedDurationMin = gadgetInfo.durationMin;
		stunnedDurationMax = gadgetInfo.durationMax;
		noise = 0;
	}

	public override void GadgetEffect(GameObject enemy)
	{
		float lethalDuration = UnityEngine.Random.Range ((float)stunnedDurationMin, (float)stunnedDurationMax);
		enemy.GetComponent<AIHealth>().LethalGassed(lethalDuration);
	}
}
