/*
 * Applies a gadget picked on the equipment wheel and keeps the wheel's current-gadget icon in step
 * with GadgetController. Picking a gadget sets the controller's type, copies the matching icon
 * onto both the wheel and the HUD, then closes the wheel. Refreshing shows the current gadget's
 * icon, or hides it when there is none.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gadget<T> : Equipment<T> where T : UISprite 
{
    private const string iconString = "Icon";

	public override void SetNewItem(List<T> listMagazines, GameObject selectedGO)
	{
        // The controller's type is set before the sprites because EnableSprite builds the sprite
        // name from the controller's current gadget.
        EnableGadget(selectedGO);
		EquipmentWheelManager.instance.DeactivateEquipmentWheel();
	}

    private void EnableGadget(GameObject selectedGO)
    {
        GadgetController.instance.SetGadgetType(selectedGO.GetComponent<NGUIButtonGadget>().gadgetType);
        EnableSprite(EquipmentWheelManager.instance.currentGadgetGrenadeGO.GetComponent<UISprite>());
        EnableSprite(AgentHUDManager.instance.IconSelectedGadget);
    }

    private void EnableSprite(UISprite sprite)
    {
        UISprite gadgetSprite = sprite;
        // For example, a gadget type of GadgetBanshee gives the sprite name IconGadgetBanshee.
        gadgetSprite.spriteName = iconString + GadgetController.instance.CurrentGadget.gadgetType;
        gadgetSprite.MakePixelPerfect();
        gadgetSprite.enabled = true;
    }

    public override void UpdateEquipmentTextures(List<T> iconList)
    {
        UISprite gadgetSprite = EquipmentWheelManager.instance.currentGadgetGrenadeGO.GetComponent<UISprite>();
        // With no current gadget the icon is hidden rather than left showing an earlier one.
        if (GadgetController.instance.CurrentGadget != null)
        {
            gadgetSprite.spriteName = iconString + GadgetController.instance.CurrentGadget.gadgetName;
            gadgetSprite.MakePixelPerfect();
            gadgetSprite.enabled = true;
        }
        else
        {
            gadgetSprite.enabled = false;
        }
    }
}
