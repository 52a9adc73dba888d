using UnityEngine;

/// <summary>
/// The sound set of one gun model, assigned to its GunSoundEffects.
/// </summary>
public class WeaponSounds : ScriptableObject
{
	public SECTR_AudioCue fire;
	public SECTR_AudioCue fireSilenced;
	public SECTR_AudioCue slideInMagazine;
	public SECTR_AudioCue releaseMagazine;
	public SECTR_AudioCue slideBackSlide;
	public SECTR_AudioCue hitCharacter;
	public SECTR_AudioCue hitPlaster;
	public SECTR_AudioCue hitWood;
	public SECTR_AudioCue hitMetal;
	public SECTR_AudioCue hitGlass;
	public SECTR_AudioCue hitStone;
}
