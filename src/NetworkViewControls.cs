using Achievements;
using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Class used to handle Network View Controls
/// </summary>

public class NetworkViewControls : MissionControllerControls
{

    /// <summary>
    /// Returns or sets the current hacker node
    /// </summary>
    public NetworkViewIconInfo currentHackerNode;
    /// <summary>
    /// Returns the hacker icon
    /// </summary>
    public GameObject hackerIcon;
    /// <summary>
    /// Returns the network logic
    /// </summary>
    public NetworkViewLogic networkLogic;
    /// <summary>
    /// Found by the "ContextMenu" tag in the constructor; CenterViewOnPlayer reads a
    /// CenterOnNetworkviewNode from it.
    /// </summary>
    private GameObject dragPanel;
    private ShowHackerIcon _showHackeIcon;
    /// <summary>
    /// Delegate used by an event to indicate that the ShowHackerIcon (aka the Marco) has moved to a new node
    /// </summary>
    public Action<ShowHackerIcon> OnMcMoved;

    /// <summary>
    /// Delegate used by an event to indicate that the ShowHackerIcon has teleported (due to a VPN link action)
    /// </summary>
    public Action<ShowHackerIcon> OnMcVpnTeleport;
    
    /// <summary>
    /// Delegate used to indicate that the MC has interacted with a node (I.e. the positive action was selected on a particular node
    /// </summary>
    public Action<NetworkViewLogic, NetworkViewIconInfo, bool> OnMcExceuteAction;
    
    //Constructor
    public NetworkViewControls()
    {
        // The tagged lookups run when the object is built, so the "ContextMenu", "HackerIcon" and
        // "Hacker" objects must already be in the scene at that point, or the GetComponent calls
        // that follow will throw.
        dragPanel = GameObject.FindGameObjectWithTag("ContextMenu");
        hackerIcon = GameObject.FindGameObjectWithTag("HackerIcon");
        networkLogic = NetworkViewLogic.instance;
        _showHackeIcon = hackerIcon.GetComponent<ShowHackerIcon>();
        // A freshly built instance has no field initialiser for this, so the test always passes
        // and the node is copied from HackersControls.
        if (currentHackerNode == null)
        {
            currentHackerNode = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackersControls>().CurrentHackerNode;
        }
    }

    /// <summary>
    /// A VPN jump is only allowed from a node in the remote modem list. It is refused when the only
    /// candidate is the node already occupied, or when the admin is on it or heading for it.
    /// </summary>
    public override void NextVPNNode()
    {
        // This local hides the field of the same name; the live node comes from HackersControls,
        // not from the cached field.
        var currentHackerNode = HackersControls.instance.CurrentHackerNode;
        if (NetworkViewLayout.instance.RemoteModemList.Contains(currentHackerNode))
        {
            var nextVpnNode = VPNTunneling.instance.GetNextVPNNode(currentHackerNode);
            // If the next VPN node is the icon's own node, there is no other modem to jump to.
            if (_showHackeIcon.currentNode == nextVpnNode)
            {
                HackerController.instance.FuckUpMessages.LocalizeAndPostMessage("Error_VPNNoOtherNodeToJumpTo");
                return; // no vpn nodes but itself is the answer
            }
            if (CheckIfAdminisOnNode(nextVpnNode))
            {
                HackerController.instance.FuckUpMessages.LocalizeAndPostMessage("Error_VPNAdmin");
                return; // it is blocked
            }
            // PlaceHacker also writes HackersControls.CurrentHackerNode and sends the position to
            // the other players, so this jump needs no further state updates.
            _showHackeIcon.PlaceHacker(nextVpnNode);
            if (OnMcVpnTeleport != null)
            {
                // make sure the camera follows
                OnMcVpnTeleport(_showHackeIcon);
            }
        }
        else
        {
            HackerController.instance.FuckUpMessages.LocalizeAndPostMessage("Error_VPNNotHomenode");
        }
    }

    /// <summary>
    /// Centers the network view around the marco's current position. Useful when you drag the view around as you then lose your current position
    /// </summary>
    public override void CenterViewOnPlayer()
    {
        dragPanel.GetComponent<CenterOnNetworkviewNode>().Center(HackersControls.instance.CurrentHackerNode);
        FindNetworkViewHelper.StabilizeCamera(false);
    }

    /// <summary>
    /// Performs the Positive action 
    /// </summary>
    public override void DoAction()
    {
        // ClickedIcon is set before ExecuteAction runs, and the event hands on the same
        // ClickedIcon, so both see the node the action ran on.
        networkLogic.ClickedIcon = HackersControls.instance.CurrentHackerNode;
        bool actionPerformed = networkLogic.ExecuteAction(HackersControls.instance.CurrentHackerNode.mainAction);
        FindNetworkViewHelper.StabilizeCamera(false);
        if (OnMcExceuteAction != null)
            OnMcExceuteAction(networkLogic, networkLogic.ClickedIcon, actionPerformed);
    }

    /// <summary>
    /// Returns true when the target is the admin's node and the admin is not mid-animation, or when
    /// the admin is moving toward the hacker's current node and the target is the admin's node,
    /// or when the admin is moving toward the target.
    /// </summary>
    private bool CheckIfAdminisOnNode(NetworkViewIconInfo movingToNode)
    {
        if (movingToNode == AdminMovementManager.instance.CurrentNode
            && AdminMovementManager.instance.CurrentState != AdminMovementManager.State.MovingAnimation)
        {
            // you can't go here, admin is here or admin is moving here
            return true;
        }
        if (AdminMovementManager.instance.Movingtowards(HackersControls.instance.CurrentHackerNode)
            && movingToNode == AdminMovementManager.instance.CurrentNode)
        {
            // Admin is moving towards you
            return true;
        }
        if (AdminMovementManager.instance.Movingtowards(movingToNode))
        {
            // Admin is moving to the target node
            return true;
        }
        return false;
    }

    /// <summary>
    /// Call this only while the hacker stands on a FirewallLock node, since the cast result is used
    /// without a null check. Once the lock is hacked, any neighbour is allowed; before that, only
    /// non-Firewall neighbours are.
    /// </summary>
    private bool IsValidMoveInFirewall(NetworkViewIconInfo movingToNode)
    {
        var firewallNode = HackersControls.instance.CurrentHackerNode as NetworkViewIconInfoFirewallLock;
        // if hacked, always allow movement
        return firewallNode.IsFirewallHacked ||
            (!firewallNode.IsFirewallHacked && movingToNode.type != NetWorkViewTypeIcons.Firewall);
    }

    public override void UpMovement()
    {
        ExecuteMovementToNode(HackersControls.instance.CurrentHackerNode.up);
    }
    public override void DownMovement()
    {
        ExecuteMovementToNode(HackersControls.instance.CurrentHackerNode.down);
    }
    public override void LeftMovement()
    {
        ExecuteMovementToNode(HackersControls.instance.CurrentHackerNode.left);
    }
    public override void RightMovement()
    {
        ExecuteMovementToNode(HackersControls.instance.CurrentHackerNode.right);
    }

    /// <summary>
    /// Does nothing while a HUD is open or when there is no neighbour in that direction. Movement
    /// is also blocked while a pressure control or transformer node under the hacker is still in
    /// the Hacking state.
    /// </summary>
    private void ExecuteMovementToNode(NetworkViewIconInfo desiredMovementNode)
    {
        if (networkLogic.IsHUDClosed() && desiredMovementNode != null)
        {
            if (HackersControls.instance.CurrentHackerNode.type == NetWorkViewTypeIcons.FirewallLock)
            {
                if (!IsValidMoveInFirewall(desiredMovementNode))
                    return;
            }
            // if you're hacking and you're a transformer or pressure controler you can't move
            if (HackersControls.instance.CurrentHackerNode.type == NetWorkViewTypeIcons.PressureControl)
            {
                var pressureControlNode = (NetworkViewIconInfoPressureControl)HackersControls.instance.CurrentHackerNode;
                if (pressureControlNode != null && pressureControlNode.CurrentState == NetworkViewIconInfoPressureControl.State.Hacking)
                    return;
            }
            if (HackersControls.instance.CurrentHackerNode.type == NetWorkViewTypeIcons.Power)
            {
                var powerNode = (NetworkViewIconInfoTransformer)HackersControls.instance.CurrentHackerNode;
                if (powerNode != null && powerNode.CurrentState == NetworkViewIconInfoTransformer.State.Hacking)
                    return;
            }
            NetworkViewIconInfo nextNode = desiredMovementNode;
            // A Firewall node is not a resting place. The hacker is carried through it to the
            // first connection that is not the node being left.
            if (desiredMovementNode.type == NetWorkViewTypeIcons.Firewall)
            {
                foreach (var connected in desiredMovementNode.connections)
                {
                    if (connected != HackersControls.instance.CurrentHackerNode)
                    {
                        Debug.Log("Found next firewall lock node. We move to it as the firewall is hacked");
                        nextNode = connected;
                        break; // found a valid node. Move to that
                    }
                }
            }
            // PlaceHacker assigns the node again, but the current node is set first so that
            // PlaceHacker receives the new node.
            HackersControls.instance.CurrentHackerNode = nextNode;
            _showHackeIcon.PlaceHacker(HackersControls.instance.CurrentHackerNode);
            if (OnMcMoved != null)
                OnMcMoved(_showHackeIcon);
            else
                Debug.Log("OnMcMoved was null");
        }
    }
}
