using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The on-screen list of active objectives: one row (an ObjectivePrefabInit) per objective in the
/// objective table. The MC sees every objective; the agent in co-op sees the agent's and both
/// players' ones, and LimitToSameRoleObjectives narrows a single player to the current role's.
/// </summary>
public class ObjectiveMessageScreen : MonoBehaviour
{
	public static ObjectiveMessageScreen instance;

	public UITable objectiveTable;
	public GameObject objectivePrefab;

	private Dictionary<string, GameObject> messages = new Dictionary<string, GameObject>();

	public bool LimitToSameRoleObjectives { get; set; }

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Shows a row for every active objective this player may see and removes the others.
	/// </summary>
	public void RefreshObjectives()
	{
		foreach (Objective objective in MissionObjectiveManager.instance.listObjectives)
		{
			if (objective.status == Objective.Status.Active)
			{
				ShowObjectiveMessage(objective.idObjective);
			}
			else
			{
				DestroyMessage(objective.idObjective);
			}
		}
	}

	public void ShowObjectiveMessage(string goalId)
	{
		Objective objective;
		if (!MissionObjectiveManager.instance.MissionObjectivesDict.TryGetValue(goalId, out objective) || !IsShownToMe(objective))
		{
			DestroyMessage(goalId);
			return;
		}

		if (!messages.ContainsKey(goalId))
		{
			GameObject row = NGUITools.AddChild(objectiveTable.gameObject, objectivePrefab);
			row.name = "Objective_" + goalId;
			messages.Add(goalId, row);
			row.GetComponent<ObjectivePrefabInit>().ShowObjective();
			objectiveTable.Reposition();
		}
		UpdateObjectiveText(goalId, objective.name);
	}

	public void DestroyMessage(string objectiveId)
	{
		GameObject row;
		if (messages.TryGetValue(objectiveId, out row))
		{
			messages.Remove(objectiveId);
			Destroy(row);
			objectiveTable.repositionNow = true;
		}
	}

	public void UpdateObjectiveText(string goalId, string text)
	{
		GameObject row;
		if (messages.TryGetValue(goalId, out row))
		{
			row.GetComponent<ObjectivePrefabInit>().ObjectiveLabel.text = text;
		}
	}

	public void EnableObjectives()
	{
		NGUITools.SetActive(objectiveTable.gameObject, true);
	}

	public void Deactivate()
	{
		NGUITools.SetActive(objectiveTable.gameObject, false);
	}

	private bool IsShownToMe(Objective objective)
	{
		Objective.Owner myOwner = GameInfo.gameRole == GameRole.MC ? Objective.Owner.Hacker : Objective.Owner.Agent;
		if (objective.owner == myOwner || objective.owner == Objective.Owner.Both)
		{
			return true;
		}
		return !LimitToSameRoleObjectives && (GameInfo.gameRole == GameRole.MC || GameInfo.IsSingle());
	}
}
