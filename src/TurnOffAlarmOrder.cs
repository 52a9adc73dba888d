/*
 * An order to turn off a specific alarm before its follow-up runs. The alarm is saved by its tag
 * and restored as the first alarm interactable found with that tag, so alarms sharing a tag all
 * load as that first one.
 */
using EnumOptimization.Generics;
using System;
using System.Text;

[Serializable]
public class TurnOffAlarmOrder : Order
{
	public AlarmInteractable alarm;

	public TurnOffAlarmOrder(AlarmInteractable alarm, Order followUpOrder) : base(followUpOrder)
	{
		this.alarm = alarm;
	}

	public TurnOffAlarmOrder(SaveDictionary saveDictionary, string prefix) : base(saveDictionary, prefix)
	{
		string tag = saveDictionary[prefix + Enum<SavedTurnOffAlarmOrder>.ToString(SavedTurnOffAlarmOrder.alarmTag)];
		alarm = MiscUtils.GetFirstInteractableObjectByTag<AlarmInteractable>(tag);
	}

	public override StringBuilder GetSaveData(string prefix)
	{
		StringBuilder saveData = base.GetSaveData(prefix);
		SaveSerialization.Append(ref saveData, prefix + Enum<SavedTurnOffAlarmOrder>.ToString(SavedTurnOffAlarmOrder.alarmTag), alarm.tag);
		return saveData;
	}

	public enum SavedTurnOffAlarmOrder
	{
		alarmTag
	}
}
