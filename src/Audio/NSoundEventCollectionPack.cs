/*
 * Asset that groups sound event collections. It starts empty rather than null.
 */
using UnityEngine;

namespace Audio
{
	public class NSoundEventCollectionPack : ScriptableObject
	{
		public NSoundEventCollection[] SoundEventCollections = new NSoundEventCollection[0];
	}
}
