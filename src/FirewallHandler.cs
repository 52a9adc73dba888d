using UnityEngine;

/// <summary>
/// Opens the firewall tool window, creating it from its prefab the first time.
/// </summary>
public class FirewallHandler : MonoBehaviour
{
	public static FirewallHandler instance;

	public GameObject firewallToolPrefab;
	public FirewallTool FirewallTool;

	public bool IsFireWallHudOpen
	{
		get { return FirewallTool != null && NGUITools.GetActive(FirewallTool.gameObject); }
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Runs the tool against the firewall for the given seconds.
	/// </summary>
	public void CreateOrRunFirewallHUD(NetworkViewIconInfoFirewall firewallNode, float delay)
	{
		if (FirewallTool == null)
		{
			FirewallTool = NGUITools.AddChild(gameObject, firewallToolPrefab).GetComponent<FirewallTool>();
		}
		FirewallTool.Run(firewallNode, delay);
	}
}
