/*
 * Base for music track controllers, which a MusicController picks by ID and notifies through
 * OnShow.
 */
using UnityEngine;
using System.Linq;

namespace Audio.Music
{
	public abstract class MusicTrackController : MonoBehaviour
	{
		public virtual string ID
		{
			get
			{
				// Example: type Audio.Music.ParisMTC gives the ID "ParisMTC".
				return GetType().ToString().Split('.').LastOrDefault();
			}
		}
		
		public MusicController MusicController { get; set; }
		
		public bool IsCurrent
		{
			get
			{
				// MusicController must be assigned first, or this throws a NullReferenceException.
				return MusicController.CurrentMTCID == ID;
			}
		}

		protected virtual void Awake()
		{
			// On clients the component removes itself, so overrides of Awake must call base to
			// keep this.
			if (GameInfo.isClient)
				Destroy(this);
		}

		public virtual void OnShow()
		{

		}
	}
}
