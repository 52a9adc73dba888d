/*
 * Gives each audio subsystem type T one shared instance, created on first access. The getter
 * returns default while no AudioManager exists. Otherwise it reuses an instance found in the
 * scene, or creates a new child object under the AudioManager's transform.
 */
using System.Linq;
using UnityEngine;

namespace Audio
{
	public abstract class AudioManagerMember<T> : MonoBehaviour 
		where T : MonoBehaviour
	{
		#region Static Attributes
		
		private static T _instance;
		
		#endregion
		
		#region Static Properties
		
		public static T Instance
		{
			get
			{
				if(AudioManager.Instance == null)
				{
					return default(T);
				}
				
				if(_instance == null)
				{
					// If several are found, the first one returned is used and an error is logged.
					var instances = FindObjectsOfType<T>();
					
					// Make sure we have reference by kind of random if there are multiple instances in the scene
					_instance = instances.FirstOrDefault();
					
					if(instances.Length > 1)
						Debug.LogError("Scene contains several instances of: " + typeof(T));
					
					if(_instance == null)
					{
						var o = new GameObject();
						o.transform.parent = AudioManager.Instance.Transform;
						o.transform.position = AudioManager.Instance.Transform.position;
						
						// The new component's object is named from HumanReadableName when T
						// derives from this class, and from the type name otherwise.
						_instance = o.AddComponent<T>();
						
						if(_instance is AudioManagerMember<T>)
						{
							o.name = (_instance as AudioManagerMember<T>).HumanReadableName;
						}
						else
						{
							o.name = typeof(T).ToString();
						}
					}
				}
				
				return _instance;
			}
		}
		
		public static bool IsInstantiated
		{
			// Never creates anything: it stays false until Instance has resolved or created an
			// instance.
			get { return _instance != null && AudioManager.IsInstantiated; }
		}
		
		#endregion

		#region Virtual Properties
		
		protected virtual string HumanReadableName 
		{ 
			get { return "(Audio Manager Member) " + typeof(T).ToString(); }
		}
		
		#endregion
	}
}
