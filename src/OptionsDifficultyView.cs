/*
 * Hides the difficulty options behind a not-available notice while the local player is the MC in a
 * multiplayer game, outside the lobby and not alone in coop.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionsDifficultyView : MonoBehaviour
{
	public GameObject difficultyNotAvailable;
	private bool isMCinMP = false;
	private List<Transform> normalDifficultyOptions = new List<Transform>();
	
	private void Awake()
	{
		foreach(Transform child in transform)
		{
			if(child != difficultyNotAvailable.transform)
			{
				normalDifficultyOptions.Add(child);
			}
		}
	}
	
	private void Update()
	{
		bool isMCinMult = GameInfo.GetLevelName() != "Lobby" && GameInfo.IsMulti() && !GameInfo.IsOnlyPlayerInCoop && GameInfo.gameRole == GameRole.MC;
		// Objects are toggled only when the condition changes. It starts false, so scene states
		// stay as authored until it first becomes true.
		if(isMCinMP != isMCinMult)
		{
			NGUITools.SetActive(difficultyNotAvailable, isMCinMult);
			for(int i = 0; i < normalDifficultyOptions.Count; i++)
			{
				Transform normalDiff = normalDifficultyOptions[i];
				NGUITools.SetActive(normalDiff.gameObject, !isMCinMult);
			}
		}
		isMCinMP = isMCinMult;
	}
}
