/*
 * RPC setup that marks this spawned AI's knowledge as an enemy.
 */
using UnityEngine;

public class EnemySpawnController : AISpawnController {
	[RPC]
	public void EnemyAISetup(){
		knowledge.aiType = AIType.Enemy;
	}
}
