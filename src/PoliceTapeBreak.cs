using System.Text;
using UnityEngine;

/// <summary>
/// Police tape across a passage that breaks when the avatar walks through it: the intact tape is
/// swapped for the broken one. Saved by GUID, so a loaded mission keeps the tape broken.
/// </summary>
public class PoliceTapeBreak : MonoBehaviour, ISaveGenericGuidBased
{
	public enum SavedPoliceTapeDict
	{
		isBroken
	}

	public GameObject intactTape;
	public GameObject brokenTape;

	private bool isBroken;

	void OnTriggerEnter(Collider col)
	{
		if (!isBroken && col.tag == "Player")
		{
			Break();
		}
	}

	private void Break()
	{
		isBroken = true;
		intactTape.SetActive(false);
		brokenTape.SetActive(true);
	}

	public StringBuilder GetSaveData()
	{
		StringBuilder builder = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append(ref builder, SavedPoliceTapeDict.isBroken.ToString(), isBroken);
		return builder;
	}

	public void LoadData(SaveDictionary saveDictionary, GameVersion gameVersion)
	{
		if (bool.Parse(saveDictionary[SavedPoliceTapeDict.isBroken.ToString()]))
		{
			Break();
		}
	}
}
