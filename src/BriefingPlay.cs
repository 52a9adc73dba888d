/*
 * Plays a movie texture taken from this object's GUITexture, with its sound on the same object's
 * AudioSource; Awake gives that source the movie's audio clip, so Play and Stop drive picture and
 * sound together.
 */
using UnityEngine;

public class BriefingPlay : MonoBehaviour 
{
	private MovieTexture briefingMovieTexture = null;
	private AudioSource movieAS = null;
	
	public MovieTexture BriefingMovieTexture
	{
		get{return this.briefingMovieTexture;}
	}
	
	void Awake()
	{
		movieAS = GetComponent<AudioSource>();
		briefingMovieTexture = guiTexture.texture as MovieTexture;
		movieAS.clip = briefingMovieTexture.audioClip;
	}
	
	public void Stop()
	{
		briefingMovieTexture.Stop();
		movieAS.Stop();
	}
	
	public void Play()
	{
		this.guiTexture.texture = briefingMovieTexture;
        briefingMovieTexture.Play();
		movieAS.Play();
	}
}
