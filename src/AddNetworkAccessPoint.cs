/*
 * Shows or hides remote-modem access points on network-view nodes and keeps NetworkViewLayout's
 * RemoteModemList in step with them. Start clears or enables access points from each node's
 * HasRemoteModem flag, except in the KBE HQ levels. SetRemoteModemToNetworkView finds the PC node
 * whose tag matches an interactable object and registers it through SetAccessPoint.
 * RemoveRemoteModemToNetworkView reverses this. If the removed node was the current VPN node, the
 * VPNTunneling component found in Awake is moved to the previous modem in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddNetworkAccessPoint : MonoBehaviour {

	public GameObject noConnectionLabel;
	private bool initialized =false;
	
	private GameObject admin;
	private HomeNodesController homeNodeCtrl;

	private VPNTunneling vpntunneling;

	void Awake()
	{
		// Looked up in Awake so it is ready before any removal call reads currentVPNNode.
		vpntunneling = GameObject.FindGameObjectWithTag("HackingTools").GetComponent<VPNTunneling>();
	}

	
	// Use this for initialization
	void Start () {
		//KBE no longer count and therfore do not sent their modem support for the tunneling.

		if(GameInfo.IsKBEHQ() || GameInfo.GetLevelName() == GameLevels.KBEHQSub.ToString())
		{
			// Leaves every access point as it is on these levels.
			return;
		}

        ResetAccessPoints();
	
	}
	
	
	/// <summary>
	/// Registers the node as a modem. In co-op mode it also pulses the icon and resets the
	/// network-view collider.
	/// </summary>
	private void InitHomeNode(NetworkViewIconInfo pcButton)
	{
        Debug.Log("InitHomeNode");
        SetAccessPoint(pcButton);

		if(GameInfo.gameMode == GameMode.MultiCoop)
		{
			pcButton.PulseIcon ();
			
			FindNetworkViewHelper.ResetNetworkViewCollider();
		}
	}
	
    // Set Remote modem for the matching computer node
    public void SetRemoteModemToNetworkView(PCInteractableObject interObj)
	{
		if(noConnectionLabel.activeSelf)
		{
			noConnectionLabel.SetActive(false);
		}
		
		// Only PC-type nodes can match, so home nodes and other icons are never given a modem
		// here.
		List<NetworkViewIconInfo> computerNetworkNodes = new List<NetworkViewIconInfo>();
		List<NetworkViewIconInfo> networkNodes = NetworkViewLayout.instance.listNetworkNodes;
		for(int i= 0;i < networkNodes.Count; i++)
		{
			if(networkNodes[i].type == NetWorkViewTypeIcons.PC)
			{
				computerNetworkNodes.Add(networkNodes[i]);
			}
		}

		 Debug.Log("How many computer have we found "+ computerNetworkNodes.Count );
		for(int i =0; i < computerNetworkNodes.Count; i++)
		{
			
            // Matches on the Unity tag string. If several PC nodes share a tag, only the first in
            // layout order is used because of the break.
            if (interObj.tag == computerNetworkNodes[i].tag)
			{

				InitHomeNode(computerNetworkNodes[i]);

				break;
			}
		}
		
	}
    //Disable remote modem access. This is used in the SC pallette,
    public void RemoveRemoteModemToNetworkView(PCInteractableObject interObj)
    {

        List<NetworkViewIconInfo> networkNodes = NetworkViewLayout.instance.listNetworkNodes;
        List<NetworkViewIconInfo> computerNetworkNodes = new List<NetworkViewIconInfo>();
        for (int i = 0; i < networkNodes.Count; i++)
        {
            if (networkNodes[i].type == NetWorkViewTypeIcons.PC)
            {
                computerNetworkNodes.Add(networkNodes[i]);
            }
        }
        List<NetworkViewIconInfo> remotemodemlist = NetworkViewLayout.instance.RemoteModemList;
        Debug.LogError("How many computer have we found " + computerNetworkNodes.Count);
        for (int i = 0; i < computerNetworkNodes.Count; i++)
        {
            if (interObj.tag == computerNetworkNodes[i].tag)
            {
                // Hides the access point and makes the node unhackable again, undoing
                // SetAccessPoint.
                computerNetworkNodes[i].accessPoint.SetActive(false);
                computerNetworkNodes[i].HasRemoteModem = false;
                computerNetworkNodes[i].hackable = false;
                // When the removed node is the current VPN node, the previous entry is chosen
                // before the node leaves the list, so the index still refers to the list as it
                // was.
                if(vpntunneling.currentVPNNode == computerNetworkNodes[i])
                {
                    int index = remotemodemlist.IndexOf(vpntunneling.currentVPNNode);
                    vpntunneling.currentVPNNode = null;
                    // A node missing from the list gives index -1, which passes this test and
                    // throws at index - 1; the exit is left null only when the list is shorter
                    // than the index or the node is the only modem.
                    if(remotemodemlist.Count > index && remotemodemlist.Count > 1)
                    {
                        
                        // Wraps to the end of the list. With three modems and index 0, index
                        // becomes 3 and entry 2, the last, is chosen.
                        if (index == 0) //If Vpnnode is first in the list.
                        {
                            index = remotemodemlist.Count;
                        }

                        vpntunneling.currentVPNNode = remotemodemlist[index - 1];
                    }
                    
                    remotemodemlist.Remove(computerNetworkNodes[i]);
                    break;

                }
                else
                {
                    remotemodemlist.Remove(computerNetworkNodes[i]);
                    break;
                }
                
            }
        }
    }
    //Should be synced automatic whith the Serverobject
    public void ResetAccessPoints()
    {
        // Collects non-null nodes that are hackable or are home nodes.
        List<NetworkViewIconInfo> networkNodes = new List<NetworkViewIconInfo>();
        List<NetworkViewIconInfo> hackableNodes = NetworkViewLayout.instance.listNetworkNodes;
        for (int i = 0; i < hackableNodes.Count; i++)
        {
            if(hackableNodes[i] == null)
            {
                continue;
            }

            if (hackableNodes[i].isHackable() || hackableNodes[i].type == NetWorkViewTypeIcons.PCHomenode)
            {
                networkNodes.Add(hackableNodes[i]);
            }
        }
        for (int i = 0; i < networkNodes.Count; i++)
        {
            if (!networkNodes[i].HasRemoteModem)
            {
                // Nodes without a modem lose their access point and hackability.
                networkNodes[i].accessPoint.SetActive(false);
                networkNodes[i].hackable = false;
                
            }
            else if (networkNodes[i].type != NetWorkViewTypeIcons.PCHomenode)
            {
                Debug.Log(networkNodes[i].type + " set to true access point");
                networkNodes[i].accessPoint.SetActive(true);
                networkNodes[i].hackable = true;
                networkNodes[i].HasRemoteModem = true;
            }
            
        }
    }

    /// <summary>
    /// Can be called again for the same node. The Contains check keeps RemoteModemList free of
    /// duplicates.
    /// </summary>
    public void SetAccessPoint(NetworkViewIconInfo clickedNode)
	{

		if (noConnectionLabel.activeSelf)
		{
			noConnectionLabel.SetActive(false);
		}

		if (!NetworkViewLayout.instance.RemoteModemList.Contains (clickedNode)) {

			Debug.Log ("Adding network modem: " + clickedNode);

			NetworkViewLayout.instance.AddRemoteAccess (clickedNode);
			clickedNode.HasRemoteModem = true; 
		}

        // The node is made hackable even if it was already in the list.
        clickedNode.hackable = true;
		
		if (!clickedNode.HasRemoteModem) {
			clickedNode.HasRemoteModem = true;
        }
		
		// The flag has just been set true by the steps above, so the access point is shown.
		clickedNode.accessPoint.SetActive (clickedNode.HasRemoteModem);
	}
	
	
}
