/*
 * Swaps the intact van for the destroyed one and plays the explosion and smoulder particles. When
 * called on the MC role, it relays the same call to all other players.
 */
using UnityEngine;

// ReSharper disable CheckNamespace
public class HackerVanDestroyable : Photon.MonoBehaviour
// ReSharper restore CheckNamespace
{
	public GameObject vanIntact;
	public GameObject vanDestroyed;
	public ParticleSystem particlesExplosion;
	public ParticleSystem particlesSmolder;

	private void Awake()
	{
		// The destroyed model starts hidden, so only the intact van shows until the RPC runs.
		vanDestroyed.SetActive(false);
	}

	[RPC]
	public void BlowThatFuckerUp()
	{
		particlesExplosion.Play();
		vanIntact.SetActive(false);
		vanDestroyed.SetActive(true);
		particlesSmolder.Play();

		// Only the MC forwards the call; other peers run it locally and send nothing further.
		if (GameInfo.gameRole == GameRole.MC)
		{
			photonView.RPC("BlowThatFuckerUp", PhotonTargets.Others);
		}
	}
}
