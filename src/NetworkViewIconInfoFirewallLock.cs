/*
 * Firewall lock icon: acting on it opens the firewall HUD for the firewall node it connects to.
 * Its button sprites follow the hacked flag, and a reset returns it to unhacked.
 */
using UnityEngine;
using Realtime.Messages;

/// <summary>
/// Firewall lock.
/// </summary>
public class NetworkViewIconInfoFirewallLock : NetworkViewIconInfoFirewall
{
	private const string hackedSprite = "FirewallLockHacked";
	private const string normalSprite = "FirewallLock";

	public override bool ExecuteAction (string actionToExecute, float delayTime)
	{
		// Refuses while a tool window is open, while the view is rebooting, or once the firewall
		// is hacked.
		if (!NetworkViewLogic.instance.IsHUDClosed () || !NetworkViewLogic.instance.IsDoneRebooting () || isFirewallHacked)
			return false;

		NetworkViewIconInfoFirewall firewallNode = null;

		foreach (NetworkViewIconInfo node in connectors)
		{
			// This is an exact type match, so subclasses of NetworkViewIconInfoFirewall, this lock
			// included, are skipped. The first match wins.
			if (node.GetType () == typeof(NetworkViewIconInfoFirewall))
			{
				firewallNode = (NetworkViewIconInfoFirewall)node;
				break;
			}

		}
		// Only logs; the null node is still handed to the HUD call below.
		if (firewallNode == null)
			Debug.LogError ("ERROR: firewallNode is null. Is firewallLock not connected to a firewall icon?");
		FirewallHandler.instance.CreateOrRunFirewallHUD (firewallNode, delayTime);

		return true;
	}

	public override void UpdateVisualization ()
	{
		switch (isFirewallHacked)
		{
			case false:
				uiButton.tweenTarget.GetComponent<UISprite> ().spriteName = normalSprite;
				uiButton.normalSprite = normalSprite;
				uiButton.hoverSprite = "FirewallLockHover";
				uiButton.pressedSprite = "FirewallLockHover";
				break;
			// When hacked, the same sprite is used for every button state, so hover and press show
			// no change.
			case true:
				uiButton.tweenTarget.GetComponent<UISprite> ().spriteName = hackedSprite;
				uiButton.normalSprite = hackedSprite;
				uiButton.hoverSprite = hackedSprite;
				uiButton.pressedSprite = hackedSprite;
				break;
		}
	}

	public override void ResetStatus ()
	{
		base.ResetStatus ();
		SwitchHackedStateTo (false);
	}
}
