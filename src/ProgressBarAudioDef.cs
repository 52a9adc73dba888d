/*
 * Asset holding a progress bar's four audio cues: start, loop, end and abort.
 */
using System;
using UnityEngine;

[Serializable]
public class ProgressBarAudioDef : ScriptableObject 
{
	[SerializeField]
	public SECTR_AudioCue start;

	[SerializeField]
	public SECTR_AudioCue loop;

	[SerializeField]
	public SECTR_AudioCue end;

	[SerializeField]
	public SECTR_AudioCue abort;
}
