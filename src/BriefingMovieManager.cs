/*
 * Starts and stops a briefing movie played by a BriefingPlay child component and tracks whether it
 * is playing. PlayBriefing hides the object named HQScreen before starting playback. A missing
 * HQScreen or BriefingPlay only logs an error.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PhotonView))]
public class BriefingMovieManager : MonoBehaviour
{
	public static BriefingMovieManager instance;
	
	private bool isPlaying = false;
	private float startTime;
	
	private int movieDuration = 153;
	
	public bool IsPlaying
	{
        get { return this.isPlaying; } 
        set { this.isPlaying = value; }
    }
	
	// Use this for initialization
	void Start ()
    {
        // Assigned in Start, so scripts reading instance earlier in the same frame see null.
        instance = this;
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	/// <summary>
	/// Stops the briefing, instantiates the loading screen prefab from Resources, then waits half a
	/// second.
	/// </summary>
	IEnumerator StopAndLoadLevel()
	{
		StopBriefing();
		GameObject loadingScreen = (GameObject)Instantiate(Resources.Load("LoadingScreen/LoadingScreen", typeof(GameObject)));
		yield return new WaitForSeconds(0.5f);
		
		if(PhotonNetwork.isMasterClient)
		{
		}
	}
	
	public void StopBriefing()
	{
		if(GetComponentInChildren<BriefingPlay>() != null)
		{
			GetComponentInChildren<BriefingPlay>().Stop();
		}
		else
		{
			Debug.LogError("Missing component in children BriefingPlay");
		}
		
		this.isPlaying = false;
	}
	
	public void PlayBriefing()
	{
		this.startTime = Time.time;
		this.isPlaying = true;
		GameObject hqScreen = GameObject.Find("HQScreen");
		if(hqScreen != null)
		{
			// GameObject.Find only finds active objects, so once HQScreen is hidden, a second call
			// logs the error.
			hqScreen.SetActive(false);
		}
		else
		{
			Debug.LogError("HQ not found");
		}
		
		
		if(GetComponentInChildren<BriefingPlay>() != null)
		{
			GetComponentInChildren<BriefingPlay>().Play();
		}
		else
		{
			Debug.LogError("Missing component in children BriefingPlay");
		}
	}
}
