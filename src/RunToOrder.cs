/*
 * An order to run to a position with a stopping distance, which defaults to -1 when none is given.
 * Both values are saved under prefixed keys, and the distance is parsed back with invariant
 * culture.
 */
using EnumOptimization.Generics;
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

[Serializable]
public class RunToOrder : Order
{
	[SerializeField]
	public Vector3 position;

	[SerializeField]
	public float stoppingDistance;

	public RunToOrder(Vector3 position, Order followUpOrder, float stoppingDistance = -1f) : base(followUpOrder)
	{
		this.position = position;
		this.stoppingDistance = stoppingDistance;
	}

	public RunToOrder(SaveDictionary saveDictionary, string prefix) : base(saveDictionary, prefix)
	{
		position = SaveSerialization.ParseVec3(saveDictionary, prefix + Enum<SavedRunToOrder>.ToString(SavedRunToOrder.runToPosition));
		stoppingDistance = float.Parse(saveDictionary[prefix + Enum<SavedRunToOrder>.ToString(SavedRunToOrder.runToStoppingDistance)], CultureInfo.InvariantCulture);
	}

	public override StringBuilder GetSaveData(string prefix)
	{
		StringBuilder saveData = base.GetSaveData(prefix);
		SaveSerialization.AppendVec3(ref saveData, prefix + Enum<SavedRunToOrder>.ToString(SavedRunToOrder.runToPosition), position);
		SaveSerialization.Append(ref saveData, prefix + Enum<SavedRunToOrder>.ToString(SavedRunToOrder.runToStoppingDistance), stoppingDistance);
		return saveData;
	}

	public enum SavedRunToOrder
	{
		runToPosition,
		runToStoppingDistance
	}
}
