/*
 * Main menu track controller that switches to one configured track ID when shown.
 */
using UnityEngine;

namespace Audio.Music
{
	public class MainMenuMTC : MusicTrackController
	{
		[SerializeField] private int _musicTrackId;

		public override string ID
		{
			get
			{
				return "MainMenu";
			}
		}
		
		public override void OnShow()
		{
			// Goes through MusicController.Instance instead of the assigned MusicController
			// property.
			MusicController.Instance.ChangeMusicTrack(_musicTrackId);
		}

	}
}
