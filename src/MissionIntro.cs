using System;
using UnityEngine;

/// <summary>
/// The level intro: the screen stays black while the mission's location, date and time are typed,
/// then FadeIn shows the level. On a fresh start the level script or its conversation decides
/// when to fade in; the server passes its fade in on to the client.
/// </summary>
public class MissionIntro : Photon.MonoBehaviour
{
	public const float IntroTime = 6f;

	public static MissionIntro instance;

	[Tooltip("Clients wait for the server's fade in instead of fading in themselves after the intro")]
	public bool waitForServerToFadeIn;
	public float fadeInTime = 1f;

	// Only a screen blacked out by the intro is faded in, and only once.
	private bool isFadedIn = true;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Returns how long the intro lasts.
	/// </summary>
	public float StartIntro(SaveManager.GameLoading loadingType)
	{
		Debug.Log("Starting the mission intro, loading type: " + loadingType);
		isFadedIn = false;
		ScreenEffects.FadeScreen.SetFullOpacity();

		InfoLevel missionInfo = InfoLevel.instance;
		string introText = missionInfo.missionLocation + Environment.NewLine + missionInfo.missionDate + Environment.NewLine + missionInfo.missionTimeCVSFile;
		ScreenEffects.TypeOnScreen.TypeText(introText, IntroTime - 1.5f);
		return IntroTime;
	}

	public void FadeIn()
	{
		if (GameInfo.IsMulti() && GameInfo.isServer)
		{
			photonView.RPC("FadeInScreen", PhotonTargets.Others);
		}
		FadeInScreen();
	}

	[RPC]
	void FadeInScreen()
	{
		if (isFadedIn)
		{
			return;
		}
		isFadedIn = true;
		ScreenEffects.FadeScreen.Fade(FadeScreen.Direction.FromColor, fadeInTime, Color.black);
	}

	public bool WaitForServerToFadeIn()
	{
		return waitForServerToFadeIn;
	}
}
