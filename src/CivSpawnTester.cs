/*
 * Spawn creates one female civilian at this object's position and rotation, calling Spawn before
 * Init. In the editor, the spot is marked with a translucent green cube.
 */
using UnityEngine;

public class CivSpawnTester : Photon.MonoBehaviour
{
	public void Spawn()
	{
		CivilianAIData civilianAIData = new CivilianAIData(base.transform.position, base.transform.rotation, null, false, string.Empty, true, true, "OfficeDroneFemale04", AIGender.Female, AICivilianType.Neutral, true);
		civilianAIData.Spawn();
		civilianAIData.Init();
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
		Gizmos.DrawCube(base.transform.position + Vector3.up * 0.5f, Vector3.one);
	}
}
