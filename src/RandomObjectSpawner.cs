/*
 * Keeps one object per group of children, chosen by percentage weights, and disables the rest.
 * Init collects children carrying SpawningPropability into objList. Entries up to an endOfSet
 * entry, or to the list end, form a group. Spawn runs in single player or for the co-op agent and
 * draws one winner per group. The MC asks for the winners' view IDs to mirror them, and save data
 * stores winners as objList indexes.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using System.Text;
using System.Globalization;

[RequireComponent(typeof(PhotonView))]
public class RandomObjectSpawner : Photon.MonoBehaviour, ISaveGenericGuidBased
{
	[System.Serializable]
	public enum SavedRandomObjectSpawner
	{
		activated,
	}

	[SerializeField, HideInInspector]
	[Obsolete("Used in the old GUID system, only kept here for potential backward compatibility if such reason arises")]
	string guid;


	// Local stuff
	public List<RandomObjectInstance> objList;
	/// <summary>
	/// Set only by Spawn or LoadData, and RequestActiveObjects reads it, so one of those must run
	/// first.
	/// </summary>
	List<RandomObjectInstance> activeObjectList; // List of AI that are active
	int childCount;

	public void SpawnRandomly()
	{
		if (GameInfo.gameMode == GameMode.Single ||
		(GameInfo.gameMode == GameMode.MultiCoop && GameInfo.gameRole == GameRole.Agent))
		{
			Spawn();
		}
	}

	public void SyncObjectsOnMC()
	{
		if (GameInfo.gameMode == GameMode.MultiCoop && GameInfo.gameRole == GameRole.MC)
		{
			photonView.RPC("RequestActiveObjects", PhotonTargets.Others);
		}
	}

	/// <summary>
	/// Runs on the agent side. It gathers the first PhotonView under each winner, skips duplicates
	/// and winners without one, and sends the IDs to the other players.
	/// </summary>
	[RPC]
	public void RequestActiveObjects()
	{
		List<int> activeObjectsViewIDList = new List<int>();

		for (int i = 0; i < activeObjectList.Count; i++)
		{
			int viewID;

			PhotonView temp = activeObjectList[i].objs.GetComponentInChildren<PhotonView>();

			if (temp != null)
			{
				viewID = temp.viewID;
				if (!activeObjectsViewIDList.Contains(viewID))
				{
					activeObjectsViewIDList.Add(viewID);
				}
			}
		}

		photonView.RPC("GetActiveObjects", PhotonTargets.Others, activeObjectsViewIDList.ToArray());
	}

	/// <summary>
	/// Any objList entry whose view ID is missing from the array is disabled; entries with no
	/// PhotonView are left as they are.
	/// </summary>
	[RPC]
	public void GetActiveObjects(int[] viewIDArray)
	{
		for (int i = 0; i < objList.Count; i++)
		{
			PhotonView temp = objList[i].objs.GetComponentInChildren<PhotonView>();
			if (temp != null)
			{
				int viewID = temp.viewID;
				if (!viewIDArray.Contains(viewID))
				{
					objList[i].objs.gameObject.SetActive(false);
				}
			}
		}
	}

	public void Init()
	{
		// Existing entries are kept and all of them are switched on before the scan, so a repeated
		// Init starts from a fully visible set.
		if (objList == null) objList = new List<RandomObjectInstance>();

		ActivateSpawnersGO(objList);

		childCount = gameObject.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			GameObject objGO = gameObject.transform.GetChild(i).gameObject;
			SpawningPropability spawningPropability = objGO.GetComponent<SpawningPropability>();
			if (spawningPropability == null)
				continue;
			float propability = spawningPropability.possibility;
			RandomObjectInstance objectData = new RandomObjectInstance(objGO, propability, false);

			// Contains matches on the GameObject, so rescanning never adds a child twice. New
			// entries have endOfSet false and join whichever group ends at the next endOfSet entry
			// or the list end.
			if (!objList.Contains(objectData))
			{
				objList.Add(objectData);
			}
		}
	}

	void Spawn()
	{
		activeObjectList = new List<RandomObjectInstance>();
		int objListIdx = 0;
		for (int i = 0; i < objList.Count; i++)
		{
			RandomObjectInstance obj = objList[i];
			// Example: with five entries and endOfSet on index 2, the groups are indexes 0-2 and
			// 3-4; the last entry always closes a group.
			if (obj.endOfSet || i == objList.Count - 1)
			{
				List<RandomObjectInstance> subObjList = new List<RandomObjectInstance>();
				subObjList.AddRange(objList.GetRange(objListIdx, i - objListIdx + 1));

				DeactiveSpawnerGroups(subObjList);

				objListIdx = i + 1;
			}
		}
	}

	/// <summary>
	/// Normalises each group's weights. True gives every member an equal share, e.g. three members
	/// get 33.33 each. False spreads the gap to 100 over the adjustable members.
	/// </summary>
	public void AutocalculateProbabilities(bool isAutoCalculated)
	{
		int objListIdx = 0;
		for (int i = 0; i < objList.Count; i++)
		{
			RandomObjectInstance obj = objList[i];
			if (obj.endOfSet || (i == objList.Count - 1))
			{
				List<RandomObjectInstance> subObjList = new List<RandomObjectInstance>();
				subObjList.AddRange(objList.GetRange(objListIdx, (i - objListIdx) + 1));

				//Needs to modify the probabilities
				if (isAutoCalculated)
				{
					CalculateEqualPercent(subObjList);
				}
				else
				{
					CalculatePrecent(subObjList);
				}

				objListIdx = i + 1;
			}
		}
	}

	void CalculatePrecent(List<RandomObjectInstance> objGroup)
	{
		float probabilityTotal = 0;
		for (int i = 0; i < objGroup.Count; i++)
		{
			probabilityTotal += objGroup[i].probability;
		}

		// Example: adjustable weights 30 and 50 total 80, so each gains 10, giving 40 and 60.
		// Totals above 100 use sign -1 and still end at 100: 70 and 50 give a remaining 20, so
		// each loses 10.
		if (probabilityTotal <= 100)
		{
			DistributeProbabilities(objGroup, probabilityTotal, 1);
		}
		else
		{
			Debug.Log("total > 100  watch out..");
			DistributeProbabilities(objGroup, probabilityTotal, -1);
		}
	}

	void DistributeProbabilities(List<RandomObjectInstance> objGroup, float probabilityTotal, float sign)
	{
		float changableProps = 0;

		for (int i = 0; i < objGroup.Count; i++)
		{
			if (objGroup[i].canChange)
				changableProps++;
		}

		float totalRemaining = sign * (100 - probabilityTotal);
		for (int i = 0; i < objGroup.Count; i++)
		{
			if (objGroup[i].canChange)
			{
				objGroup[i].probability = objGroup[i].probability + (sign * (totalRemaining / changableProps));
			}
		}
	}

	void CalculateEqualPercent(List<RandomObjectInstance> objGroup)
	{
		for (int i = 0; i < objGroup.Count; i++)
		{
			objGroup[i].probability = 100f / objGroup.Count;
		}
	}

	void DeactiveSpawnerGroups(List<RandomObjectInstance> objGroup)
	{
		ActivateSpawnersGO(objGroup);

		//Calculate the cumulative density function
		List<RandomObjectInstance> activeObjectList = new List<RandomObjectInstance>();

		// cdf holds the running sum, e.g. weights 20, 30, 50 give 20, 50, 100.
		float offSet = 0;
		for (int i = 0; i < objGroup.Count; i++)
		{
			offSet += objGroup[i].probability;
			objGroup[i].cdf = offSet;
		}

		//Select one object to spawn from the cdf
		float rand = UnityEngine.Random.value;

		for (int i = 0; i < objGroup.Count; i++)
		{
			float probabilityRange = objGroup[i].cdf / 100;
			if (rand < probabilityRange)
			{
				activeObjectList.Add(objGroup[i]);
				break;
			}
		}

		this.activeObjectList.AddRange(activeObjectList);

		//Disable the object if it doesn't get selected
		for (int i = 0; i < objGroup.Count; i++)
		{
			if (!activeObjectList.Contains(objGroup[i]))
			{
				activeObjectList.Remove(objGroup[i]);
				objGroup[i].objs.SetActive(false);
			}
		}
	}

	void CalculateGroupProbs(List<RandomObjectInstance> group)
	{
		foreach (var item in group)
		{
			item.probability = (100f / group.Count);
		}
	}

	void ActivateSpawnersGO(List<RandomObjectInstance> objGroup)
	{
		if (objGroup != null)
		{
			for (int i = 0; i < objGroup.Count; i++)
			{
				objGroup[i].objs.SetActive(true);
			}
		}
	}

	public void Clear()
	{
		if (objList != null)
		{
			objList.Clear();
		}
	}

	/// <summary>
	/// Winners are saved as positions in objList, so loading only matches when objList keeps the
	/// same order.
	/// </summary>
	public StringBuilder GetSaveData()
	{
		StringBuilder saveData = new StringBuilder();

		List<int> activeIndexes = new List<int>();

		if (activeObjectList != null)
		{
			for (int i = 0; i < activeObjectList.Count; i++)
			{
				int index = objList.IndexOf(activeObjectList[i]);
				activeIndexes.Add(index);
			}
		}

		SaveSerialization.AppendList(ref saveData, SavedRandomObjectSpawner.activated.ToString(), activeIndexes);

		return saveData;
	}

	/// <summary>
	/// Rebuilds activeObjectList from the saved indexes and sets every objList entry active or
	/// inactive to match.
	/// </summary>
	public void LoadData(SaveDictionary saveDictionary, GameVersion gameVersion)
	{
		List<string> list = SaveSerialization.ParseList(saveDictionary, SavedRandomObjectSpawner.activated.ToString());

		List<int> activeIndexes = list.ConvertAll(x => int.Parse(x, CultureInfo.InvariantCulture));

		activeObjectList = new List<RandomObjectInstance>();

		for (int i = 0; i < objList.Count; i++)
		{
			bool isActive = activeIndexes.Contains(i);

			objList[i].objs.gameObject.SetActive(isActive);

			if (isActive)
				activeObjectList.Add(objList[i]);
		}
	}
}
