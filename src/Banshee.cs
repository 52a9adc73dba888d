/*
 * Banshee is a gadget whose activation plays its animation and sound, spends one charge from the
 * inventory and refreshes the HUD. It then stuns every enemy within radius of the player, and
 * unlocks an achievement when a single use stuns five or more.
 */
using UnityEngine;
using System.Collections.Generic;

public class Banshee : PlayerGadget
{	
    [HideInInspector]
    public SECTR_AudioCue soundClip;
    public float radius = 10f;

    private void Awake () 
    {
    }

	public override void ActivateAction(GameObject gadget)
	{
		base.ActivateAction(gadget);

        playerAnimation.ActivateRadioGadget();
        UISounds.Instance.PlayBansheeSound();
		Inventory.instance.PlayerGadgetsDictionary[GadgetType.GadgetBanshee]--;
		Inventory.instance.UpdateEquipmentHUD(GadgetType.GadgetBanshee,false);
        List<GameObject> allEnemies = aiCoordinator.GetEnemies();
        int stunnedEnemies = 0;
        for (int i = 0; i < allEnemies.Count; i++)
        {
            // The distance is measured from the player, not from the gadget object passed in, so
            // the stun is centred on whoever used it.
            if (MiscUtils.WithinDistance(allEnemies[i].transform.position, player.transform.position, radius))
            {
                allEnemies[i].GetComponent<AIHealth>().Stun(duration);
                ++stunnedEnemies;
            }
        }

        // The counter covers one activation only, so it takes five enemies stunned at once to
        // reach the threshold.
        if (stunnedEnemies >= 5)
        {
            GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.Morrigan);
        }
	}
}
