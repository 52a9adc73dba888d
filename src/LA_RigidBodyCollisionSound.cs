/*
 * Plays a positional collision sound on the level SFX bus when this rigidbody hits an untagged
 * object on the Default or Reflected layer, with volume scaled by impact speed.
 */
using UnityEngine;

public class LA_RigidBodyCollisionSound : MonoBehaviour
{
	const string Layer_Default 			= "Default";
	const string Layer_Reflected		= "Reflected";
	const float RelativeVelo_MagicNumber	= 8f;
	public SECTR_AudioCue collisionSound;
	public bool onlyPlayOnce;
	bool _played;
	
	void OnCollisionEnter(Collision collision)
	{
		if(_played && onlyPlayOnce)
		{
			return;
		}
		
		if(collision.gameObject.CompareTag("Untagged"))
		{
			if(
				collision.gameObject.layer == LayerMask.NameToLayer(Layer_Default) ||
				collision.gameObject.layer == LayerMask.NameToLayer(Layer_Reflected)
				)
			{
				// Volume is relative speed divided by 8, clamped to 0..1. A speed of 4 plays at
				// 0.5, and a speed of 12 plays at 1.
				JallaTec.Factory
					.NewWithLowestPriority(collisionSound, transform.position)
					.SetAudioBus(AudioBusManager.GetLevelSFXBus())
					.SetVolume(Mathf.Clamp01(collision.relativeVelocity.magnitude / RelativeVelo_MagicNumber))
					.InstantiateAndPlay();
					
				// _played is set only when a sound actually plays, so with onlyPlayOnce,
				// collisions that don't match do not use up the single play.
				_played = true;
			}
		}
	}
}
