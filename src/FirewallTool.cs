using UnityEngine;

/// <summary>
/// The firewall tool window: it breaks the firewall in the given time, updated by
/// MissionControllerManager, then the firewall and its locks are hacked for every player.
/// </summary>
public class FirewallTool : MonoBehaviour, IUpdateLoop
{
	private NetworkViewIconInfoFirewall firewall;
	private float duration;
	private float elapsed;

	public void Run(NetworkViewIconInfoFirewall firewallNode, float time)
	{
		firewall = firewallNode;
		duration = time;
		elapsed = 0f;
		NGUITools.SetActive(gameObject, true);
		MissionControllerManager.instance.StartFirewall(this, time);
	}

	public void UpdateLoop()
	{
		elapsed += Time.deltaTime;
		if (elapsed < duration)
		{
			return;
		}

		Close();
		// The lock that opened the tool may have no firewall linked to it.
		if (firewall != null)
		{
			firewall.SwitchHackedStateTo(true);
			foreach (NetworkViewIconInfo node in firewall.connections)
			{
				NetworkViewIconInfoFirewall firewallLock = node as NetworkViewIconInfoFirewall;
				if (firewallLock != null)
				{
					firewallLock.SwitchHackedStateTo(true);
				}
			}
		}
	}

	/// <summary>
	/// Closes the tool; the firewall stays as it was.
	/// </summary>
	public void Abort()
	{
		Close();
	}

	private void Close()
	{
		MissionControllerManager.instance.RemoveUpdateFunction(this);
		NGUITools.SetActive(gameObject, false);
	}
}
