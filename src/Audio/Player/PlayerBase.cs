using UnityEngine;

namespace Audio.Player
{
	/// <summary>
	/// Lets a player component be fetched or added on a GameObject and bound to an asset in one
	/// call.
	/// </summary>
	public abstract class PlayerBase<T,A>: MonoBehaviour where T: MonoBehaviour where A: ScriptableObject
	{
		public static T GetPlayer(GameObject gameObject, A asset)
		{
			// An existing component is reused, so each GameObject keeps at most one player of type
			// T.
			T result = gameObject.GetComponent<T>();
			
			if(result == null)
				result = gameObject.AddComponent<T>();
			
			// T is only constrained to MonoBehaviour, so Init runs only when T actually derives
			// from this base. It runs on each call and rebinds reused players to the new asset.
			if(result is PlayerBase<T, A>)
				(result as PlayerBase<T,A>).Init(asset);
			
			return result;
		}
		
		protected abstract void Init(A asset);
	}
}
