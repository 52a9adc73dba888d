/*
 * Plays the assigned clip through NGUI at the set volume and pitch.
 */
using UnityEngine;

public class DoubleClickSound : MonoBehaviour {
	
	public AudioClip audioClip;
	
	public float volume;
	public float pitch;
	
	void PlayDoubleClickSound(){
		NGUITools.PlaySound(audioClip, volume, pitch);
	}
}
