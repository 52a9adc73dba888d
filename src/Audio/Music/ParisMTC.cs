/*
 * Paris controller with two configured track IDs and a FixedUpdate that waits for game start and
 * current status.
 */
using UnityEngine;

namespace Audio.Music
{
	public class ParisMTC : MusicTrackController
	{
		[SerializeField] private int _lowIntensityTrackId;

		[SerializeField] private int _tantalusSpawnedTrackId;

		private void FixedUpdate()
		{
			if (!MissionFlowManager.gameHasStarted)
				return;
			
			if (!IsCurrent)
				return;
		}

	}

}
