// MissionControllerInit.cs

using UnityEngine;

public class MissionControllerInit : MonoBehaviour
{
	// Destroys every other MissionControlInterface instance so that only this one remains
	void Awake ()
	{
		// Tags are found only on active objects, so an inactive duplicate is left in place.
		GameObject[] missionControllerInterfaces = GameObject.FindGameObjectsWithTag( "MissionControlInterface" );

		for ( int i = 0; i < missionControllerInterfaces.Length; ++i )
		{
			// Objects other than this one are destroyed, so whichever Awake runs first removes the
			// rest, including ones placed in the scene.
			if ( missionControllerInterfaces[i] != gameObject )
			{
				Debug.LogError( "Another instance of MissionControlInterface found. Destroying it since this is a coop game" );
				Destroy( missionControllerInterfaces[i] );
			}
		}
	}
}
