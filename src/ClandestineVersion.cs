/*
 * On Awake, fills this object's UILabel with the GameVersionFullname value that
 * MiscUtils.GetAttributeOfType finds for the enum value GameInfo.GameVersion.
 */
using UnityEngine;
using NetStuff;
using System;


public class ClandestineVersion : MonoBehaviour
{

	// Use this for initialization
	void Awake ()
	{
		UILabel myText = GetComponent<UILabel>();
		Enum gameVer = GameInfo.GameVersion;

		string verText = MiscUtils.GetAttributeOfType<GameVersionFullname>(gameVer).Value;
		myText.text = verText;
	}
}
