/*
 * Safe house controller whose ID comes from a serialized string and whose OnShow does nothing.
 */
using UnityEngine;

namespace Audio.Music
{
	public class SafeHouseMTC: MusicTrackController
	{
		[SerializeField] private string _id;
		
		public override string ID
		{
			get
			{
				return _id;
			}
		}

		[SerializeField] private int _walkingMusic;

		public override void OnShow()
		{

		}
	}
}
