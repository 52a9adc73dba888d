/*
 * Base for AI orders linked into chains through followUpOrder, where each order names the one that
 * runs after it. Static helpers build the common chains. GetSaveData writes the concrete type name
 * under orderType, and subclasses append their own keys under the same prefix.
 */
using EnumOptimization.Generics;
using System.Text;
using UnityEngine;

[System.Serializable]
public abstract class Order
{
	[SerializeField]
	public Order followUpOrder;

	protected Order(Order followUpOrder)
	{
		this.followUpOrder = followUpOrder;
	}

	/// <summary>
	/// The load constructor restores nothing itself, so followUpOrder stays null for loaded orders.
	/// </summary>
	protected Order(SaveDictionary saveDictionary, string prefix)
	{
	}

	public static Order CreateTriggeredAlarmOrderChainA(AlarmInteractable alarm)
	{
		HeatMapInvestigationOrder followUpOrder = new HeatMapInvestigationOrder();
		TurnOffAlarmOrder followUpOrder2 = new TurnOffAlarmOrder(alarm, followUpOrder);
		// Chain A runs to half a unit in front of the alarm, along its root's forward axis, turns
		// the alarm off, then investigates the heat map.
		Vector3 position = alarm.transform.position + alarm.transform.root.forward * 0.5f;
		RunToOrder runToOrder = new RunToOrder(position, followUpOrder2);
		return runToOrder;
	}

	public static Order CreateTriggeredAlarmOrderChainB(GameObject alarm)
	{
		HeatMapInvestigationOrder followUpOrder = new HeatMapInvestigationOrder();
		// Chain B stops two units in front of the alarm and skips turning it off.
		Vector3 position = alarm.transform.position + alarm.transform.root.forward * 2f;
		RunToOrder runToOrder = new RunToOrder(position, followUpOrder);
		return runToOrder;
	}

	public static Order CreateArrestOrderChain(GameObject ai)
	{
		PerformArrestOrder followUpOrder = new PerformArrestOrder();
		ApproachArrestOrder approachArrestOrder = new ApproachArrestOrder(ai, followUpOrder);
		return approachArrestOrder;
	}

	public static Order CreateFleeOrderChain(GameObject ai)
	{
		AIDespawner nearestDespawner = AIDespawner.GetNearestDespawner(ai.transform.position);
		// Returns null instead of an order when no despawner exists, so callers must handle a
		// missing chain.
		if (nearestDespawner == null)
		{
			Debug.LogError("Could not find a despawner for " + ai.name);
			return null;
		}
		// The flee chain ends at the despawner, with no follow-up and the default stopping
		// distance of -1.
		RunToOrder runToOrder = new RunToOrder(nearestDespawner.transform.position, null);
		return runToOrder;
	}

	public virtual StringBuilder GetSaveData(string prefix)
	{
		StringBuilder result = new StringBuilder();
		// The type name identifies the subclass in saved data; overrides call this first and
		// append to the result.
		SaveSerialization.Append(ref result, prefix + Enum<SavedOrder>.ToString(SavedOrder.orderType), GetType().Name);
		return result;
	}

	public enum SavedOrder
	{
		orderType
	}
}
