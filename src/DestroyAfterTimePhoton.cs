/*
 * Counts down and destroys the object over the network, but only on the MC role or in
 * single-player mode.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class DestroyAfterTimePhoton : Photon.MonoBehaviour
{
	public float time = 10f;

	private void Update()
	{
		if (GameInfo.gameRole == GameRole.MC || GameInfo.gameMode == GameMode.Single)
		{
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				PhotonNetwork.Destroy(gameObject);
			}
		}
	}
}
