/*
 * Kills the local avatar once when it falls to a height of -100 or below, reporting the death as
 * falling through geometry.
 */
using UnityEngine;

// ReSharper disable CheckNamespace
public class DeathFromBelow : MonoBehaviour
// ReSharper restore CheckNamespace
{
	private Transform katya;
	private bool hasKilledKatya;
	private const float killDepth = -100;
	
	void Awake()
	{
		GameObject myAvatar = GameInfoHelper.GetMyAvatar();
		katya = myAvatar.transform;
	}

	void Update()
	{
		if (hasKilledKatya)
		{
			return;
		}
		
		if (katya != null)
		{
			if (katya.position.y <= killDepth)
			{
				PlayerHealth katyaHealth = katya.GetComponent<PlayerHealth>();
				if (katyaHealth != null)
				{
					// The flag is set before Kill, so Update does nothing on later frames even if
					// the avatar stays below the depth.
					hasKilledKatya = true;
					katyaHealth.Kill(IncapacitationType.FallThroughGeometry);
				}
			}
		}
	}

	public bool testDeathFromBelow;
}
