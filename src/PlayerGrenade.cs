/*
 * Base for thrown grenades. It marks them throwable and destroyable, gives GadgetEffect an empty
 * default, and by default plays the effect by starting GrenadeExplosion's Explode coroutine.
 */
using UnityEngine;

public class PlayerGrenade : PlayerGadget 
{
	public PlayerGrenade()
	{
		IsThrowable = IsDestroyable = true;
	}

	public override void GadgetEffect(GameObject enemy)
	{
		
	}

	protected override void ParticleEffect(GameObject gadgetInstance)
	{
		GrenadeExplosion ge = gadgetInstance.GetComponent<GrenadeExplosion>();
		ge.StartCoroutine(ge.Explode());
	}
}
