/*
 * Forwards NGUI click and hover messages on this object to the EquipmentWheelManager singleton.
 */
using UnityEngine;

public class EquipmentButtonClick : MonoBehaviour {

	public EquipmentType itemtype;

	void OnClick()
	{
		EquipmentWheelManager.instance.SetNewItem (this.gameObject, itemtype);
	}
	
	void OnHover(bool isOver)
	{
		if (isOver) 
		{
			EquipmentWheelManager.instance.ShowPromptMessage (this.gameObject);
		} 
		else 
		{
			EquipmentWheelManager.instance.RemovePromptMessage(this.gameObject);
		}
	}
}
