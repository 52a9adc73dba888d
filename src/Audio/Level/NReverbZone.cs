/*
 * Gives cached access to the AudioReverbZone that RequireComponent keeps on the same GameObject.
 */
using UnityEngine;

namespace Audio.Level
{
	[RequireComponent(typeof(AudioReverbZone))]
	public class NReverbZone : MonoBehaviour
	{
		private AudioReverbZone _audioReverbZone;

		public AudioReverbZone AudioReverbZone
		{
			get
			{
				if (_audioReverbZone == null)
				{
					// Fetched once and then reused.
					_audioReverbZone = GetComponent<AudioReverbZone>();
				}
				return _audioReverbZone;
			}
		}
	}
}
