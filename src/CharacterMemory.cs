using System;
using System.Text;
using UnityEngine;

/// <summary>
/// What one AI remembers of one other character: where and when it was last seen, what it was
/// doing and how much of a threat it is. Memories are kept in a sorted list and are the same
/// memory when they are of the same character: both the sort order and Equals go by the
/// character's name, so a memory read back from a save still matches its list entry.
/// </summary>
[Serializable]
public class CharacterMemory : IComparable<CharacterMemory>
{
	public GameObject gameObject;
	public Transform transform;
	public string name;
	public Joints joints;

	public bool isVisible;
	public bool isArmed;
	public bool isAiming;
	public bool isInCombat;
	public bool isConscious;
	public bool trespassing;
	public bool lockpicking;
	public bool seenDeadBody;

	public Vector3 lastKnownPosition;
	public Vector3 velocity;
	public float timeLastSeen;
	public float timeTrespassing;
	public float arrestTime;
	public float arrestDistanceMoved;

	public Faction faction;
	public ThreatLevel threatLevel;

	public CharacterMemory(GameObject character)
	{
		gameObject = character;
		transform = character.transform;
		name = character.name;
		joints = character.GetComponent<Joints>();
	}

	private CharacterMemory()
	{
	}

	/// <summary>
	/// Finds the character by name again (after a load); false when it is no longer in the scene.
	/// </summary>
	public bool Init(string name)
	{
		this.name = name;
		gameObject = GameObject.Find(name);
		if (gameObject == null)
			return false;

		transform = gameObject.transform;
		joints = gameObject.GetComponent<Joints>();
		return true;
	}

	public CharacterMemory Clone()
	{
		return (CharacterMemory)MemberwiseClone();
	}

	public int CompareTo(CharacterMemory other)
	{
		if (other == null)
			return 1;
		return string.CompareOrdinal(name, other.name);
	}

	public override bool Equals(object obj)
	{
		CharacterMemory other = obj as CharacterMemory;
		return other != null && name == other.name;
	}

	public override int GetHashCode()
	{
		return name == null ? 0 : name.GetHashCode();
	}

	public static void SerializeCharacterMemory(ref StringBuilder sb, CharacterMemory memory, string key)
	{
		SaveSerialization.Append(ref sb, key + "name", memory.name);
		SaveSerialization.Append(ref sb, key + "isVisible", memory.isVisible);
		SaveSerialization.Append(ref sb, key + "isArmed", memory.isArmed);
		SaveSerialization.Append(ref sb, key + "isAiming", memory.isAiming);
		SaveSerialization.Append(ref sb, key + "isInCombat", memory.isInCombat);
		SaveSerialization.Append(ref sb, key + "isConscious", memory.isConscious);
		SaveSerialization.Append(ref sb, key + "trespassing", memory.trespassing);
		SaveSerialization.Append(ref sb, key + "lockpicking", memory.lockpicking);
		SaveSerialization.Append(ref sb, key + "seenDeadBody", memory.seenDeadBody);
		SaveSerialization.AppendVec3(ref sb, key + "lastKnownPosition", memory.lastKnownPosition);
		SaveSerialization.AppendVec3(ref sb, key + "velocity", memory.velocity);
		SaveSerialization.Append(ref sb, key + "timeLastSeen", memory.timeLastSeen.ToString(SaveSerialization.DefaultCultureInfo));
		SaveSerialization.Append(ref sb, key + "timeTrespassing", memory.timeTrespassing.ToString(SaveSerialization.DefaultCultureInfo));
		SaveSerialization.Append(ref sb, key + "arrestTime", memory.arrestTime.ToString(SaveSerialization.DefaultCultureInfo));
		SaveSerialization.Append(ref sb, key + "arrestDistanceMoved", memory.arrestDistanceMoved.ToString(SaveSerialization.DefaultCultureInfo));
		SaveSerialization.Append(ref sb, key + "faction", memory.faction);
		SaveSerialization.Append(ref sb, key + "threatLevel", memory.threatLevel);
	}

	/// <summary>
	/// Null when nothing was saved under the key (no target). The character is looked up by name;
	/// Init can look again once the level's characters are all there.
	/// </summary>
	public static CharacterMemory DeserializeCharacterMemory(string key, SaveDictionary data)
	{
		if (!data.ContainsKey(key + "name"))
			return null;

		CharacterMemory memory = new CharacterMemory();
		memory.Init(data[key + "name"]);
		memory.isVisible = bool.Parse(data[key + "isVisible"]);
		memory.isArmed = bool.Parse(data[key + "isArmed"]);
		memory.isAiming = bool.Parse(data[key + "isAiming"]);
		memory.isInCombat = bool.Parse(data[key + "isInCombat"]);
		memory.isConscious = bool.Parse(data[key + "isConscious"]);
		memory.trespassing = bool.Parse(data[key + "trespassing"]);
		memory.lockpicking = bool.Parse(data[key + "lockpicking"]);
		memory.seenDeadBody = bool.Parse(data[key + "seenDeadBody"]);
		memory.lastKnownPosition = SaveSerialization.ParseVec3(data, key + "lastKnownPosition");
		memory.velocity = SaveSerialization.ParseVec3(data, key + "velocity");
		memory.timeLastSeen = float.Parse(data[key + "timeLastSeen"], SaveSerialization.DefaultCultureInfo);
		memory.timeTrespassing = float.Parse(data[key + "timeTrespassing"], SaveSerialization.DefaultCultureInfo);
		memory.arrestTime = float.Parse(data[key + "arrestTime"], SaveSerialization.DefaultCultureInfo);
		memory.arrestDistanceMoved = float.Parse(data[key + "arrestDistanceMoved"], SaveSerialization.DefaultCultureInfo);
		memory.faction = (Faction)Enum.Parse(typeof(Faction), data[key + "faction"]);
		memory.threatLevel = (ThreatLevel)Enum.Parse(typeof(ThreatLevel), data[key + "threatLevel"]);
		return memory;
	}
}
