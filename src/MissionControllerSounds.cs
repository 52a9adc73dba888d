/*
 * Serializable set of SECTR_AudioCue fields, one per sound effect, so Unity can show and assign
 * them in the inspector wherever a component holds this set.
 */
using UnityEngine;

[System.Serializable]
public	class MissionControllerSounds {
	
	public SECTR_AudioCue tag;
	public SECTR_AudioCue bribe;
	public SECTR_AudioCue spawnItem;
	public SECTR_AudioCue hackingLoop;
	public SECTR_AudioCue hackingEnd;

	public SECTR_AudioCue cameraRotate;
	public SECTR_AudioCue cameraStart;
	public SECTR_AudioCue cameraStop;
	
	public SECTR_AudioCue lowHealth;
	public SECTR_AudioCue erraticHealth;
	
	public SECTR_AudioCue banshee;


}
