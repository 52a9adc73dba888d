/*
 * Mission briefing controller that plays one serialized MusicTrack asset when shown.
 */
using UnityEngine;

namespace Audio.Music
{
	public class MissionBriefingMTC : MusicTrackController
	{
		[SerializeField] private MusicTrack _briefingMusic;
		
		public override string ID
		{
			get
			{
				return "Briefing";
			}
		}
		
		
		public override void OnShow()
		{
			MusicController.ChangeMusicTrack(_briefingMusic);
		}
	}
}
