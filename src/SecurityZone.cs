/*
 * Tracks which AI- and Player-tagged objects are inside this object's trigger collider, and
 * carries a security level that is saved and loaded. Membership comes only from trigger enter and
 * exit events and is not part of the save data.
 */
using EnumOptimization.Generics;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class SecurityZone : MonoBehaviour, ISaveGenericGuidBased
{
	public SecurityLevel securityLevel;

	private HashSet<GameObject> characterInSector;

	private void Awake()
	{
		characterInSector = new HashSet<GameObject>();
		// Membership depends on trigger enter and exit events, which require a trigger collider,
		// so a non-trigger collider is reported at startup.
		if (!GetComponent<Collider>().isTrigger)
		{
			Debug.LogError("Security sector collider is not set to isTrigger");
		}
	}

	public bool Contains(GameObject character)
	{
		return characterInSector.Contains(character);
	}

	private void OnTriggerEnter(Collider other)
	{
		// The tag is checked on the collider's own object, and that object is what gets stored.
		// Because the store is a set, repeated enters add it only once.
		if (other.CompareTag("AI") || other.CompareTag("Player"))
		{
			characterInSector.Add(other.gameObject);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("AI") || other.CompareTag("Player"))
		{
			// A single exit removes the object even after several enters, and an exit for an
			// absent object does nothing.
			characterInSector.Remove(other.gameObject);
		}
	}

	public StringBuilder GetSaveData()
	{
		StringBuilder newSerializer = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append(ref newSerializer, Enum<SavedSecZone>.ToString(SavedSecZone.securityLevel), securityLevel);
		return newSerializer;
	}

	public void LoadData(SaveDictionary saveDictionary, GameVersion version)
	{
		securityLevel = Enum<SecurityLevel>.Parse(saveDictionary[Enum<SavedSecZone>.ToString(SavedSecZone.securityLevel)], false, true);
	}

	public enum SavedSecZone
	{
		securityLevel
	}
}
