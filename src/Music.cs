/*
 * Plays Intro once at start. As soon as the source stops playing, it switches to Loop and repeats
 * that clip indefinitely.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
	public AudioClip Intro;

	public AudioClip Loop;

	private AudioSource audioSource;

	private bool loopStarted;

	private void Start()
	{
		this.audioSource = base.gameObject.GetComponent<AudioSource>();
		this.audioSource.clip = this.Intro;
		this.audioSource.Play();
	}

	private void Update()
	{
		if (!this.loopStarted && !this.audioSource.isPlaying)
		{
			this.audioSource.clip = this.Loop;
			this.audioSource.loop = true;
			this.audioSource.Play();
		}
	}
}
