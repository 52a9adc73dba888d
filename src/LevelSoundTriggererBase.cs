using UnityEngine;

/// <summary>
/// Triggers depend on a LevelSound on the same object, which RequireComponent ensures.
/// </summary>
[RequireComponent (typeof(LevelSound))]
public abstract class LevelSoundTriggererBase : MonoBehaviour
{
	public LevelSound levelSound;
	
	/// <summary>
	/// Lazily fills the serialized field from the LevelSound on this object when the inspector left it empty.
	/// </summary>
	public LevelSound LevelSound
	{
		get
		{
			if(levelSound == null)
			{
				levelSound			= GetComponent<LevelSound>();
			}
			
			return levelSound;
		}
	}
}
