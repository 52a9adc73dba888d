/*
 * Component that only holds a private SECTR_AudioCue field and defines no behaviour.
 */
using UnityEngine;

public class AudioAssetAmbienceVolume : MonoBehaviour {

	private SECTR_AudioCue AudioAsset;

}
