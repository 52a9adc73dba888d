/*
 * An order holding the position of a dead character to investigate, with a heat-map investigation
 * as its follow-up. Saving always writes the position. Loading prefers that key and otherwise
 * falls back to finding the character by a saved name.
 */
using EnumOptimization.Generics;
using System;
using System.Text;
using UnityEngine;

[Serializable]
public class DeadBodyInvestigationOrder : Order
{
	[SerializeField]
	public Vector3 deadCharacterPosition;

	public DeadBodyInvestigationOrder(Vector3 deadCharacterPosition, HeatMapInvestigationOrder followUpOrder) : base(followUpOrder)
	{
		this.deadCharacterPosition = deadCharacterPosition;
	}

	public DeadBodyInvestigationOrder(SaveDictionary saveDictionary, string prefix) : base(saveDictionary, prefix)
	{
		string key = prefix + Enum<SavedDeadBodyOrder>.ToString(SavedDeadBodyOrder.deadCharacterPos);
		// The position key is tried first. The name fallback key is read without the prefix. If
		// neither key exists, the position stays at Vector3.zero.
		if (saveDictionary.ContainsKey(key))
		{
			string serializedVec = saveDictionary[key];
			deadCharacterPosition = SaveSerialization.DecodeVec3(serializedVec);
		}
		else
		{
			string key2 = Enum<SavedDeadBodyOrder>.ToString(SavedDeadBodyOrder.deadCharacterName);
			if (!saveDictionary.ContainsKey(key2))
			{
				return;
			}
			// If no object has the saved name, dereferencing the null result throws. The exception
			// is caught and logged, and the position stays at zero.
			try
			{
				string name = saveDictionary[key2];
				GameObject gameObject = GameObject.Find(name);
				deadCharacterPosition = gameObject.transform.position;
			}
			catch
			{
				Debug.LogError("We are probably an old save file and no character was found");
			}
		}
	}

	public override StringBuilder GetSaveData(string prefix)
	{
		StringBuilder saveData = base.GetSaveData(prefix);
		// Only the position is written, so the name fallback applies only to data without that
		// key.
		SaveSerialization.Append(ref saveData, prefix + Enum<SavedDeadBodyOrder>.ToString(SavedDeadBodyOrder.deadCharacterPos), SaveSerialization.EncodeVec3(deadCharacterPosition));
		return saveData;
	}

	public enum SavedDeadBodyOrder
	{
		deadCharacterPos,
		deadCharacterName
	}
}
