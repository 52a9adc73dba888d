/*
 * Generic controller with an ID set in the inspector that plays one track ID when shown.
 */
using UnityEngine;

namespace Audio.Music
{
	public class SimpleMTC : MusicTrackController
	{
		[SerializeField] private int _musicTrackID;
		
		[SerializeField] private string _id;
		public override string ID
		{
			get
			{
				return _id;
			}
		}
		
		public override void OnShow()
		{
			// Uses the MusicController property, so it must be assigned before OnShow.
			MusicController.ChangeMusicTrack(_musicTrackID);
		}
	}
}
