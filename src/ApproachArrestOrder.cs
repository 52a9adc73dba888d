/*
 * An order that sends an AI to a point 1.8 units from its target's last known position, on the
 * side where the AI stands, followed by another order. The AI is saved by name and found again
 * with GameObject.Find on load, so the scene needs an object with that exact name.
 */
using EnumOptimization.Generics;
using System;
using System.Text;
using UnityEngine;

[Serializable]
public class ApproachArrestOrder : Order
{
	[SerializeField]
	public GameObject ai;

	private AIKnowledge knowledge;

	public ApproachArrestOrder(GameObject ai, Order followUpOrder) : base(followUpOrder)
	{
		this.ai = ai;
		knowledge = ai.GetComponent<AIKnowledge>();
	}

	public ApproachArrestOrder(SaveDictionary saveDictionary, string prefix) : base(saveDictionary, prefix)
	{
		string text = saveDictionary[prefix + Enum<SavedApproachArrestOrder>.ToString(SavedApproachArrestOrder.aiName)];
		ai = GameObject.Find(text);
		knowledge = ai.GetComponent<AIKnowledge>();
	}

	public Vector3 GetApproachPosition()
	{
		// The offset is flattened onto XZ and points from target to AI. For example, an AI at
		// (5,0,0) and a target at the origin give (1.8,0,0). knowledge.target must be set.
		Vector3 normalized = MiscUtils.NormalizeXZ(ai.transform.position - knowledge.target.lastKnownPosition);
		Vector3 result = knowledge.target.lastKnownPosition + normalized * 1.8f;
		return result;
	}

	public override StringBuilder GetSaveData(string prefix)
	{
		StringBuilder saveData = base.GetSaveData(prefix);
		SaveSerialization.Append(ref saveData, prefix + Enum<SavedApproachArrestOrder>.ToString(SavedApproachArrestOrder.aiName), ai.name);
		return saveData;
	}

	public enum SavedApproachArrestOrder
	{
		aiName
	}
}
