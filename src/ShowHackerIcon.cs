/*
 * Keeps a sprite marker on the network view node where the hacker currently is. PlaceHacker moves
 * the marker, writes the node back to HackersControls, raises MoveHackerEvent and sends the node
 * id to other players by RPC. Start subscribes to NetworkViewControls.OnMcExceuteAction, so a
 * performed action plays a short scale and colour pulse, after which the sprite prefix is reset
 * for the node type. The current node id is saved as a key/value string and restored by looking
 * that id up in NetworkViewLayout.
 */
using Atreides;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Class used to show where the hacker (Marco) is in the Network View, and switch on the appropriate icon and highlight
/// </summary>
public class ShowHackerIcon : MonoBehaviour, ISaveMissionData
{
    /// <summary>
    /// Raised with no arguments at the end of each PlaceHacker call; listeners read currentNode for
    /// the new position.
    /// </summary>
    public delegate void MoveHackerHandler();
    public event MoveHackerHandler MoveHackerEvent;

    /// <summary>
    /// Returns the current node the Hacker Icon is on
    /// </summary>
    public NetworkViewIconInfo currentNode;
        
    /// <summary>
    /// Multiplied per axis with the current scale for the pulse; from unit scale, the tween goes to
    /// 1.25 on each axis and back.
    /// </summary>
    public Vector3 pulseScale = new Vector3(1.25f, 1.25f, 1.25f);
    CameraNetworkView cameraNetworkvView;

    /// <summary>
    /// Name prefixes for the UISpriteAnimation frames: normal for non-device nodes, working for
    /// device nodes, and action briefly during a pulse on a device.
    /// </summary>
    string normalIcon = "HASymbiote-";
    string actionIcon = "HASymbioteAction";
    string workingIcon = "HASymbioteWorking-";

    /// <summary>
    /// Length of each pulse tween, in seconds.
    /// </summary>
    float duration = 0.2f;

    /// <summary>
    /// Subscribe to event
    /// </summary>
    void Start()
    {
        // PlaceHacker null-checks this field because it can be called before Start has run.
        cameraNetworkvView = GameObject.FindGameObjectWithTag("NetworkViewCamera").GetComponent<CameraNetworkView>();

        var controls = HackersControls.instance.GetControls<NetworkViewControls>() as NetworkViewControls;
        controls.OnMcExceuteAction += OnMcExceuteAction;
    }

    void OnMcExceuteAction(NetworkViewLogic networkViewLogic, NetworkViewIconInfo networkViewIconInfo, bool arg3)
    {
        // The third argument reports whether the action was performed; a failed action gives no
        // pulse.
        if (arg3)
            OnReturnAction();
    }

    /// <summary>
    /// Parents the MC to a NetworkViewIconInfo and moves it to (0,0,-11)
    /// </summary>
    public void PlaceHacker(NetworkViewIconInfo node)
    {
        if(!node.isDevice())
        {
            GetComponent<UISpriteAnimation>().namePrefix = normalIcon;
        }
        else
        {
            GetComponent<UISpriteAnimation>().namePrefix = workingIcon;
        }
        if(cameraNetworkvView != null)
        {
            cameraNetworkvView.enableCamera = true;
        }
        currentNode = node;
        // Kept in step with HackersControls, so both report the same node after any placement,
        // including one made on load.
        HackersControls.instance.CurrentHackerNode = currentNode;

        // The marker is first parented to the node so that the local position below is measured
        // from the node. It is then reparented to the node's parent, which keeps the world
        // position, so the marker ends up as a sibling of the node, in front of it on z.
        transform.parent = node.gameObject.transform;
        transform.localScale = Vector3.one;

        //Gets the brackets arround selected icon to be visible otherwise it will be behind the selectd icon
        transform.localPosition = new Vector3(0, 0, -11);
        transform.parent = node.gameObject.transform.parent;

        transform.active = false;
        transform.active = true;

        if (MoveHackerEvent != null)
        { 
            // some people listen to this to be kept in sync
            MoveHackerEvent();
        }

        // Only the node id crosses the network, and it is sent on every placement, including the
        // one made while loading.
        MissionControllerManager.instance.photonView.RPC("UpdateHackerPosition", PhotonTargets.Others, currentNode.id);
    }

    /// <summary>
    /// Does a pulsing animation on the icon of the hacker to indicate that the action has been performed.
    /// Called by an event subcribed to by the NetworkViewControls.OnMCExecuteAction
    /// </summary>
    void OnReturnAction()
    {
        if (currentNode.isDevice())
        {
            GetComponent<UISpriteAnimation>().namePrefix = actionIcon;
        }
        else
        {
            GetComponent<UISpriteAnimation>().namePrefix = normalIcon;
        }
        // Caps the scale vector's length at 2 before pulsing, so a pulse begun while the scale is
        // enlarged starts from at most that size; Vector3.one, at about 1.73, passes unchanged.
        transform.localScale = Vector3.ClampMagnitude(transform.localScale, 2.0f);
        TweenScale tween = TweenScale.Begin(gameObject, duration, Vector3.Scale(transform.localScale, pulseScale));
        TweenColor tweenColor = TweenColor.Begin(gameObject, duration, Color.white);
        // With PingPongOnce, both tweens go to their target and return once.
        tween.style = UITweener.Style.PingPongOnce;
        tweenColor.style = UITweener.Style.PingPongOnce;
        EventDelegate del = new EventDelegate(SetNormalIcon);
        System.Collections.Generic.List<EventDelegate> list = new System.Collections.Generic.List<EventDelegate>();
        list.Add(del);
        // SetNormalIcon runs when the colour tween finishes, replacing the action prefix with the
        // one for the node's type.
        tweenColor.onFinished = list;
    }

    /// <summary>
    /// Plays the same pulse, but sets the working prefix whatever the node type.
    /// </summary>
    void OnSpaceAction()
    {
        transform.localScale = Vector3.ClampMagnitude(transform.localScale, 2.0f);
        TweenScale tween = TweenScale.Begin(gameObject, duration, Vector3.Scale(transform.localScale, pulseScale));
        TweenColor tweenColor = TweenColor.Begin(gameObject, duration, Color.white);
        GetComponent<UISpriteAnimation>().namePrefix = workingIcon;
        tween.style = UITweener.Style.PingPongOnce;
        tweenColor.style = UITweener.Style.PingPongOnce;
        EventDelegate del = new EventDelegate(SetNormalIcon);
        System.Collections.Generic.List<EventDelegate> list = new System.Collections.Generic.List<EventDelegate>();
        list.Add(del);
    }

    void SetNormalIcon()
    {
        if (!currentNode.isDevice())
        {

            GetComponent<UISpriteAnimation>().namePrefix = normalIcon;
        }
        else
        {
            GetComponent<UISpriteAnimation>().namePrefix = workingIcon;
        }
    }

    public void SaveData(ref MissionSaveData data)
    {
        StringBuilder sb = SaveSerialization.GetNewSerializer();
        // With no current node, the literal string "null" is stored, which LoadData treats as no
        // saved position.
        if (currentNode != null)
        {
            SaveSerialization.Append(ref sb, SavedData.hackerIconId.ToString(), currentNode.id);
        }
        else
        {
            SaveSerialization.Append(ref sb, SavedData.hackerIconId.ToString(), "null");
        }
        data.showhHackerIcon = sb.ToString();
    }

    public void LoadData(MissionSaveData data)
    {
        SaveDictionary showHackerIconData = SaveSerialization.DecodeSaveData(data.showhHackerIcon);
        var id = showHackerIconData[SavedData.hackerIconId.ToString()];
        // For a saved "null", nothing is moved and nothing is sent to other players.
        if (id != "null")
        {
            SyncData(id);
            if(GameInfo.IsMulti())
            {
                // Forwards only the id, so other clients resolve the node in their own layout.
                SaveManager.instance.photonView.RPC("SyncNetworkViewHackerIconData", PhotonTargets.Others, id);
            }
        }
    }

    public void SyncData(string newNodeId)
    {
        // An id with no matching node leaves the marker and the view untouched.
        NetworkViewIconInfo node = NetworkViewLayout.instance.listNetworkNodes.FirstOrDefault(x => x.id == newNodeId);
        if(node != null)
        {
            this.PlaceHacker(node);
            // Searches inactive children as well and centres the view on the restored node.
            NetworkViewLayout.instance.GetComponentsInChildren<CenterOnNetworkviewNode>(true).FirstOrDefault().Center(node);
        }
    }

    /// <summary>
    /// Key for the single value this component saves.
    /// </summary>
    public enum SavedData
    {
        hackerIconId
    }
}
