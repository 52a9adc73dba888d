/*
 * Places a zone reference on a collider so that the collider can trigger that zone without
 * carrying the zone component itself.
 */
using UnityEngine;

namespace ZoneSystem
{
	public abstract class ZoneActivator<T> : MonoBehaviour
		where T : MonoBehaviour
	{
		[SerializeField]
		private T					_zone;
		public T					Zone { get { return _zone; } set { _zone = value; } }
	}
}
