/*
 * RPC setup that marks this spawned AI's knowledge as a civilian of the given type.
 */
using UnityEngine;

public class CivilianSpawnController : AISpawnController {
	public string PrefabName { get; set; }

	[RPC]
	public void SetupCivilian(int civType){
		knowledge.aiType = AIType.Civilian;
		knowledge.civType = (AICivilianType)civType;
	}
}
