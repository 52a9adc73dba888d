using System;

/// <summary>
/// One mission goal. Replicated to the other player as bytes over RPC and saved per mission by
/// field name, so the enum value names must stay as they are.
/// </summary>
[Serializable]
public class Objective
{
	/// <summary>
	/// Who the objective is shown to; it is always shown to the MC.
	/// </summary>
	public enum Owner
	{
		Agent,
		Hacker,
		Both,
		None
	}

	public enum Status
	{
		Active,
		Completed,
		Failed,
		Hidden,
		NotShown,
		Watched
	}

	public enum MissionType
	{
		ALL,
		Story,
		Looping,
		Exfiltrate,
		Overwatch,
		SmashAndGrab,
		Cleaner,
		Survivor
	}

	public enum GameMode
	{
		All,
		Single,
		Multi,
		None
	}

	public string idObjective;
	public string name;
	public string description;
	public Status status;
	public Owner owner;
	public bool optional;
	public int intelPoints;
	public bool hasMarker;
	public bool saveOnCompleted;
	public bool respawnOnFailure;
	public MissionType missionType;
	public GameMode gameMode;
}
