using UnityEngine;

/// <summary>
/// Firewall node. The hacker passes it once it is hacked; its locks
/// (NetworkViewIconInfoFirewallLock) open the firewall tool. The hacked state is kept the same on
/// every player's node.
/// </summary>
public class NetworkViewIconInfoFirewall : NetworkViewIconInfo
{
	public UIButton uiButton;

	protected bool isFirewallHacked;

	public bool IsFirewallHacked
	{
		get { return isFirewallHacked; }
	}

	protected override void Awake()
	{
		base.Awake();
		uiButton = GetComponent<UIButton>();
	}

	/// <summary>
	/// Sets the hacked state here and on the other players' node.
	/// </summary>
	public void SwitchHackedStateTo(bool isHacked)
	{
		ForceStateTo(isHacked);
		if (GameInfo.IsMulti())
		{
			MissionControllerManager.instance.photonView.RPC("UpdateFirewallHacked", PhotonTargets.Others, id, isHacked);
		}
	}

	/// <summary>
	/// Sets the hacked state on this node only.
	/// </summary>
	public void ForceStateTo(bool isHacked)
	{
		isFirewallHacked = isHacked;
		UpdateVisualization();
	}

	public virtual void UpdateVisualization()
	{
		buttonSprite.color = isFirewallHacked ? ColorHelper.HackedNode : Color.white;
	}

	public override void ResetStatus()
	{
		base.ResetStatus();
		SwitchHackedStateTo(false);
	}
}
