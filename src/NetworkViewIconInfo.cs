using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EnumOptimization.Generics;
using UnityEngine;

/// <summary>
/// One node of the hacker's network map: its data from the level's network file, its links and
/// neighbours, its hack (crack) and virus timers, its sprites, its save data and its Photon sync.
/// NetworkViewLayout adds it to a node prefab whose UIButton shows the node sprite and whose
/// children "Input", "Output", "LeftIO", "RightIO" and "AccessPoint" are the link ports and the
/// remote access marker.
/// </summary>
public class NetworkViewIconInfo : Photon.MonoBehaviour
{
	/// <summary>
	/// Hacked is set once the node has been cracked; Disconnected nodes are cut off the network.
	/// </summary>
	public enum NodeState
	{
		Connected,
		Disconnected,
		Hacked
	}

	public NetWorkViewTypeIcons type;
	public string id;
	public string nodeName;
	public string userName;
	/// <summary>
	/// The node's tag from the network file, matching the tag of its interactable object in the
	/// level; not the Unity tag.
	/// </summary>
	public new string tag;
	/// <summary>
	/// Map position; y grows downwards, so the node sits at (x, -y) under the nodes parent.
	/// </summary>
	public Vector2 position;
	public NetworkViewIcon NetworkIcon;
	public NodeState nodeState;

	public List<NetworkViewIconInfo> connections = new List<NetworkViewIconInfo>();
	public List<NetworkViewIconInfo> connectors = new List<NetworkViewIconInfo>();
	public List<GameObject> allConnections = new List<GameObject>();
	public List<ConnectionLineInfo> connectionsLinesInfo = new List<ConnectionLineInfo>();
	public DepthGraphProperties graphProperties = new DepthGraphProperties();

	// Search state of the graph algorithms
	public float distance;
	public int islandNumber;
	public int depthNetworkView;
	public bool visited;
	public bool alarmVisited;
	public bool shortestPathVisited;
	public bool connectionVisited;
	public NetworkViewIconInfo previous;

	public int passwordStrength;
	public bool hackable;
	public bool hasVirus;

	// The neighbours the hacker moves to with the direction keys
	public NetworkViewIconInfo up;
	public NetworkViewIconInfo down;
	public NetworkViewIconInfo left;
	public NetworkViewIconInfo right;

	public GameObject closestConnector;
	public GameObject accessPoint;
	public GameObject input;
	public GameObject output;
	public GameObject leftIO;
	public GameObject rightIO;
	public UISprite inputSprite;
	public UISprite outputSprite;
	public UISprite leftIOSprite;
	public UISprite rightIOSprite;
	public UISprite buttonSprite;
	public UILabel buttonLabel;
	public NodeObjectiveMarker nodeObjectiveMarker;

	public Dictionary<string, string> localizedDateDic;
	/// <summary>
	/// The action the action key runs on this node: the first popup option.
	/// </summary>
	public string mainAction;

	public event Action OnPulseFinished;
	public event Action<NetworkViewIconInfo> OnHackStarted;
	public event Action<NetworkViewIconInfo> OnHackFinished;
	public event Action<NetworkViewIconInfo> OnHackAborted;

	protected string[] popupOptions;
	protected Vector3 pulseScale = new Vector3(1.25f, 1.25f, 1.25f);
	protected InteractableObject relatedInteractableObject;

	[SerializeField]
	private bool hasRemoteModem;
	[SerializeField]
	private bool isAdminNode;

	private GameObject selectionMarker;
	private Vector3 normalScale = Vector3.one;
	private float pulseDuration = 0.2f;

	private bool isCracking;
	private float crackTimeLeft;
	private float virusTimeLeft;
	private bool isVirusPaused;

	/// <summary>
	/// Setting it here also sets it on the other players' node.
	/// </summary>
	public bool HasRemoteModem
	{
		get { return hasRemoteModem; }
		set
		{
			AssignRemoteModemLocally(value);
			if (GameInfo.IsMulti())
			{
				MissionControllerManager.instance.photonView.RPC("UpdateNodeRemoteModem", PhotonTargets.Others, id, value);
			}
		}
	}

	/// <summary>
	/// The node the network administrator starts on.
	/// </summary>
	public bool IsAdminNode
	{
		get { return isAdminNode; }
	}

	protected virtual void Awake()
	{
		SetPopupOptions();
		mainAction = popupOptions[0];
	}

	protected virtual void Start()
	{
		relatedInteractableObject = GetRelatedInteractableObject();
	}

	void Update()
	{
		if (isCracking)
		{
			crackTimeLeft -= Time.deltaTime;
			if (crackTimeLeft <= 0f)
			{
				isCracking = false;
				MissionControllerManager.instance.IsHackingNode = false;
				OnFinishCrackNode();
				if (OnHackFinished != null)
				{
					OnHackFinished(this);
				}
			}
		}

		if (hasVirus && !isVirusPaused && virusTimeLeft > 0f)
		{
			virusTimeLeft = Mathf.Max(0f, virusTimeLeft - Time.deltaTime);
		}
	}

	#region Setup

	/// <summary>
	/// Finds the sprites and ports of the node prefab; runs before UpdateIcon.
	/// </summary>
	public void InitSprites()
	{
		UIButton button = GetComponent<UIButton>();
		buttonSprite = (button.tweenTarget != null ? button.tweenTarget : gameObject).GetComponent<UISprite>();
		buttonLabel = GetComponentsInChildren<UILabel>(true).FirstOrDefault();
		normalScale = buttonSprite.transform.localScale;

		input = transform.Find("Input").gameObject;
		output = transform.Find("Output").gameObject;
		leftIO = transform.Find("LeftIO").gameObject;
		rightIO = transform.Find("RightIO").gameObject;
		accessPoint = transform.Find("AccessPoint").gameObject;
		inputSprite = input.GetComponent<UISprite>();
		outputSprite = output.GetComponent<UISprite>();
		leftIOSprite = leftIO.GetComponent<UISprite>();
		rightIOSprite = rightIO.GetComponent<UISprite>();

		nodeObjectiveMarker = GetComponentsInChildren<NodeObjectiveMarker>(true).FirstOrDefault();
		NetworkViewIconSelectionSprite selection = GetComponentsInChildren<NetworkViewIconSelectionSprite>(true).FirstOrDefault();
		if (selection != null)
		{
			selectionMarker = selection.gameObject;
		}
	}

	/// <summary>
	/// Takes the node's data from the parsed network file. The link lists are the icon's own, so
	/// the layout fills them through either object.
	/// </summary>
	public void UpdateIcon(NetworkViewIcon icon)
	{
		NetworkIcon = icon;
		id = icon.id;
		nodeName = icon.id;
		type = icon.type;
		position = icon.position;
		tag = icon.tag;
		userName = icon.userName;
		hasRemoteModem = icon.hasRemoteModem;
		isAdminNode = icon.isAdminStart;
		connections = icon.connections;
		connectors = icon.connectors;
		allConnections = icon.allConnections;

		UpdateNodeIcon();
	}

	/// <summary>
	/// Names and places the node object and shows its type's sprite and its localized name.
	/// </summary>
	public virtual void UpdateNodeIcon()
	{
		gameObject.name = nodeName;
		transform.localPosition = new Vector3(position.x, -position.y, 0);

		buttonSprite.spriteName = type.ToString();
		GetComponent<UIButton>().normalSprite = type.ToString();

		string localizedName;
		if (localizedDateDic != null && localizedDateDic.TryGetValue(id, out localizedName))
		{
			buttonLabel.text = localizedName;
		}
		else
		{
			buttonLabel.text = nodeName;
		}

		accessPoint.SetActive(hasRemoteModem);
		UpdateIconSprite(this);
	}

	/// <summary>
	/// Picks the nearest linked node in each direction as the up, down, left and right neighbour.
	/// A link that runs through a firewall leads to the firewall, so moving on is checked there.
	/// </summary>
	public void SetCloseByNodes()
	{
		up = down = left = right = null;
		foreach (ConnectionLineInfo line in connectionsLinesInfo)
		{
			NetworkViewIconInfo node = line.connectsTo.GetComponent<NetworkViewIconInfo>();
			if (line.connectors != null)
			{
				NetworkViewIconInfo firewall = line.connectors.FirstOrDefault(c => c.type == NetWorkViewTypeIcons.Firewall);
				if (firewall != null)
				{
					node = firewall;
				}
			}
			if (node == this)
			{
				continue;
			}

			float dx = node.position.x - position.x;
			float dy = position.y - node.position.y;
			float nodeDistance = dx * dx + dy * dy;
			if (Mathf.Abs(dx) >= Mathf.Abs(dy))
			{
				if (dx > 0)
				{
					right = Closer(right, node, nodeDistance);
				}
				else
				{
					left = Closer(left, node, nodeDistance);
				}
			}
			else if (dy > 0)
			{
				up = Closer(up, node, nodeDistance);
			}
			else
			{
				down = Closer(down, node, nodeDistance);
			}
		}
	}

	private NetworkViewIconInfo Closer(NetworkViewIconInfo current, NetworkViewIconInfo node, float nodeDistance)
	{
		if (current == null)
		{
			return node;
		}
		float dx = current.position.x - position.x;
		float dy = current.position.y - position.y;
		return nodeDistance < dx * dx + dy * dy ? node : current;
	}

	#endregion

	#region Node kinds

	public bool isConnector()
	{
		return type == NetWorkViewTypeIcons.Connector;
	}

	/// <summary>
	/// Nodes the hacker can stand on; connectors and firewalls are only passed through.
	/// </summary>
	public bool isForMovement()
	{
		return type != NetWorkViewTypeIcons.Connector && type != NetWorkViewTypeIcons.Firewall;
	}

	/// <summary>
	/// Nodes that work a device in the level.
	/// </summary>
	public bool isDevice()
	{
		switch (type)
		{
			case NetWorkViewTypeIcons.Server:
			case NetWorkViewTypeIcons.SurveillanceCamera:
			case NetWorkViewTypeIcons.Door:
			case NetWorkViewTypeIcons.Elevator:
			case NetWorkViewTypeIcons.Printer:
			case NetWorkViewTypeIcons.Alarm:
			case NetWorkViewTypeIcons.Lights:
			case NetWorkViewTypeIcons.Ventilation:
			case NetWorkViewTypeIcons.Power:
			case NetWorkViewTypeIcons.PressureControl:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Nodes the hacker can run an action on: devices, computers and firewall locks.
	/// </summary>
	public bool isHackable()
	{
		return isDevice() || type == NetWorkViewTypeIcons.PC || type == NetWorkViewTypeIcons.Computer || type == NetWorkViewTypeIcons.FirewallLock;
	}

	public bool isHighSecuritySystem()
	{
		return type == NetWorkViewTypeIcons.Server || type == NetWorkViewTypeIcons.Domain;
	}

	/// <summary>
	/// Remote access points, the home node among them, are safe from the administrator.
	/// </summary>
	public bool IsHomeNode()
	{
		return HasRemoteModem;
	}

	public bool HackerIconOnNode()
	{
		return HackersControls.instance.CurrentHackerNode == this;
	}

	#endregion

	#region Connection state

	public bool isHacked()
	{
		return nodeState == NodeState.Hacked;
	}

	public bool isCracked()
	{
		return nodeState == NodeState.Hacked;
	}

	public bool isConnected()
	{
		return nodeState == NodeState.Connected;
	}

	public bool IsDisconnected()
	{
		return nodeState == NodeState.Disconnected;
	}

	public bool isConnectable()
	{
		return hackable && !IsDisconnected();
	}

	/// <summary>
	/// True when a hacked neighbour gives a way in.
	/// </summary>
	public bool HackableViaOther()
	{
		return connections.Any(node => node.isHacked());
	}

	public void SwitchToDisconnected()
	{
		nodeState = NodeState.Disconnected;
	}

	public void SwitchToUnhacked()
	{
		if (nodeState == NodeState.Hacked)
		{
			nodeState = NodeState.Connected;
		}
	}

	/// <summary>
	/// A disconnected node joins again through a connection that is not cut off; returns whether
	/// that connection is still on the network.
	/// </summary>
	public bool SetConnectionState(NetworkViewIconInfo connection)
	{
		bool connectionIsOn = !connection.IsDisconnected();
		if (connectionIsOn && IsDisconnected())
		{
			nodeState = NodeState.Connected;
		}
		return connectionIsOn;
	}

	/// <summary>
	/// Colours the node's sprite for its state: hacked, cut off or normal.
	/// </summary>
	public void UpdateIconSprite(NetworkViewIconInfo node)
	{
		if (node.isHacked())
		{
			node.buttonSprite.color = ColorHelper.HackedNode;
		}
		else if (node.IsDisconnected())
		{
			node.buttonSprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
		else
		{
			node.buttonSprite.color = Color.white;
		}
	}

	/// <summary>
	/// Draws the line from one node to another as their states call for.
	/// </summary>
	public void ShowLines(NetworkViewIconInfo from, NetworkViewIconInfo to, float delay, int index)
	{
		ConnectionLinesAnimation linesAnimation = FindNetworkViewHelper.GetConnectionAnimation();
		switch (ConnectionLinesBehaviour.GetAnimationLineType(from, to))
		{
			case AnimationLines.Animated:
				ConnectionLinesBehaviour.ProcessAnimatedLines(linesAnimation, from, to, delay, index);
				break;
			case AnimationLines.AnimatedInverted:
				ConnectionLinesBehaviour.ProcessAnimatedLines(linesAnimation, to, from, delay, index);
				break;
			case AnimationLines.ImmediateConnect:
				ConnectionLinesBehaviour.ProcessImmediateLines(linesAnimation, from, to, delay);
				break;
			default:
				ConnectionLinesBehaviour.ProcessImmediateDisconnectLines(linesAnimation, from, to, delay);
				break;
		}
	}

	#endregion

	#region Actions

	/// <summary>
	/// The popup actions of the node; the first one is its main action.
	/// </summary>
	protected virtual void SetPopupOptions()
	{
		popupOptions = new string[] { "Connect", "Scan IP" };
	}

	public int GetActionsPopupCount()
	{
		return popupOptions.Length;
	}

	public virtual void UpdateHackedPopUpMenu()
	{
		SetPopupOptions();
	}

	/// <summary>
	/// Shows one popup button per action, labelled with it.
	/// </summary>
	public void CreatePopupMenu()
	{
		UpdateHackedPopUpMenu();
		Transform buttons = NetworkViewLogic.instance.GetComponent<ContextMenuLogic>().contextPopupMenu.GetComponent<PopIconMenuBackgroundResize>().buttons.transform;
		for (int i = 0; i < buttons.childCount; i++)
		{
			Transform button = buttons.GetChild(i);
			button.gameObject.SetActive(i < popupOptions.Length);
			if (i < popupOptions.Length)
			{
				button.GetChild(0).GetComponent<UILabel>().text = popupOptions[i];
			}
		}
	}

	public void SynchroniseWithInteractableObject()
	{
		relatedInteractableObject = GetRelatedInteractableObject();
		UpdateIconSprite(this);
	}

	/// <summary>
	/// The interactable object in the level with the node's tag; for a door, its keypad first.
	/// </summary>
	public InteractableObject GetRelatedInteractableObject()
	{
		if (string.IsNullOrEmpty(tag))
		{
			return null;
		}
		if (type == NetWorkViewTypeIcons.Door)
		{
			SecurityKeyPad keypad = MiscUtils.GetFirstInteractableObjectByTag<SecurityKeyPad>(tag);
			if (keypad != null)
			{
				return keypad;
			}
		}
		return MiscUtils.GetFirstInteractableObjectByTag(tag);
	}

	public string GetPassword()
	{
		return GetComponent<NetworkViewIPAddress>().password;
	}

	/// <summary>
	/// Starts cracking the node for delayTime seconds; a camera node opens its feed at once.
	/// Refused while a tool window is open, while the view reboots, on a node that takes no action
	/// and while a crack runs.
	/// </summary>
	public virtual bool ExecuteAction(string actionToExecute, float delayTime)
	{
		if (!NetworkViewLogic.instance.IsHUDClosed() || !NetworkViewLogic.instance.IsDoneRebooting() || !isHackable() || isCracking)
		{
			return false;
		}

		if (type == NetWorkViewTypeIcons.SurveillanceCamera)
		{
			NetworkViewLogic.instance.ConnectToCamera(tag);
			return true;
		}

		CrackNode(delayTime, false);
		return true;
	}

	/// <summary>
	/// Cracks the node for the given seconds, then runs OnFinishCrackNode. Unless localOnly, the
	/// other players' node cracks too (MissionControllerManager.SetCrackTiming calls back with
	/// localOnly set).
	/// </summary>
	public void CrackNode(float seconds, bool localOnly)
	{
		bool wasCracking = isCracking;
		isCracking = true;
		crackTimeLeft = seconds;

		if (!localOnly)
		{
			MissionControllerManager.instance.IsHackingNode = true;
			MissionControllerManager.instance.SetCrackTiming(seconds, tag);
		}

		if (!wasCracking && OnHackStarted != null)
		{
			OnHackStarted(this);
		}
	}

	/// <summary>
	/// The node is hacked. The hacker's side works the related object, tells the conversation
	/// and the other player and counts the stat; every side shows the hacked state.
	/// </summary>
	protected virtual void OnFinishCrackNode()
	{
		nodeState = NodeState.Hacked;
		UpdateIconSprite(this);

		if (GameInfo.IsSingle() || GameInfo.gameRole == GameRole.MC)
		{
			InteractableObject io = GetRelatedInteractableObject();
			if (io != null)
			{
				io.TriggerActionFromMC();
			}
			MissionControllerManager.instance.NodeHasBeenCracked(tag);

			SteamStatsAndAchievements steamAchievements = GameAchievements.SteamAchievements();
			if (steamAchievements)
			{
				steamAchievements.IncreaseNodesCrackedStat();
			}
		}
	}

	/// <summary>
	/// Back to the unhacked state, as after a reboot; a running crack is aborted.
	/// </summary>
	public virtual void ResetStatus()
	{
		if (isCracking)
		{
			isCracking = false;
			if (OnHackAborted != null)
			{
				OnHackAborted(this);
			}
		}
		nodeState = NodeState.Connected;
		UpdateIconSprite(this);
	}

	/// <summary>
	/// Double-clicking the node the hacker stands on runs its action, as the action key does.
	/// </summary>
	public virtual void OnDoubleClick()
	{
		if (HackerIconOnNode())
		{
			HackersControls.instance.GetControls<NetworkViewControls>().DoAction();
		}
	}

	/// <summary>
	/// Shows the node's object on the tactical map, as a click on the node does.
	/// </summary>
	public void SelectFromTacticalMap()
	{
		gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	public void AssignRemoteModemLocally(bool value)
	{
		hasRemoteModem = value;
	}

	#endregion

	#region Virus

	/// <summary>
	/// The virus on the node goes off for the given seconds.
	/// </summary>
	public void LaunchVirus(float seconds)
	{
		hasVirus = true;
		isVirusPaused = false;
		virusTimeLeft = seconds;

		FootprintManager.instance.HackerLaunchedVirus();
		SteamStatsAndAchievements steamAchievements = GameAchievements.SteamAchievements();
		if (steamAchievements)
		{
			steamAchievements.IncreaseVirusesInstalledStat();
		}
	}

	public void PauseVirus()
	{
		isVirusPaused = true;
	}

	public void ResumeVirus()
	{
		isVirusPaused = false;
	}

	public float GetVirusRemainingTime()
	{
		return virusTimeLeft;
	}

	public void DisableVirus()
	{
		hasVirus = false;
		virusTimeLeft = 0f;
	}

	#endregion

	#region View

	public void CenterNetworkViewCamera()
	{
		CameraNetworkView networkViewCamera = GameObject.FindGameObjectWithTag("NetworkViewCamera").GetComponent<CameraNetworkView>();
		networkViewCamera.CenterIn(networkViewCamera.panel.InverseTransformPoint(transform.position));
	}

	public void ShowSelectionMarker()
	{
		NetworkViewLayout.instance.GetComponent<NetworkViewSelection>().SetActive(selectionMarker);
	}

	public void HideSelectionMarker()
	{
		selectionMarker.SetActive(false);
	}

	/// <summary>
	/// Grows the node sprite by pulseScale and back, then raises OnPulseFinished.
	/// </summary>
	public void PulseIcon()
	{
		buttonSprite.transform.localScale = normalScale;
		TweenScale tween = TweenScale.Begin(buttonSprite.gameObject, pulseDuration, Vector3.Scale(normalScale, pulseScale));
		tween.style = UITweener.Style.PingPongOnce;
		tween.onFinished.Add(new EventDelegate(PulseFinished));
	}

	private void PulseFinished()
	{
		if (OnPulseFinished != null)
		{
			OnPulseFinished();
		}
	}

	public void PulseReset()
	{
		TweenScale.Begin(buttonSprite.gameObject, pulseDuration, normalScale);
	}

	public void KeepPulsingFor(float seconds)
	{
		StartCoroutine(PulseFor(seconds));
	}

	private IEnumerator PulseFor(float seconds)
	{
		float end = Time.time + seconds;
		while (Time.time < end)
		{
			PulseIcon();
			yield return new WaitForSeconds(pulseDuration * 2f);
		}
	}

	#endregion

	#region Save and sync

	public void SaveData(ref MissionSaveData data)
	{
		StringBuilder sb = SaveSerialization.GetNewSerializer();
		SaveSerialization.Append(ref sb, NetworkViewIconSavedData.id.ToString(), id);
		SaveSerialization.Append(ref sb, NetworkViewIconSavedData.objectName.ToString(), gameObject.name);
		SaveSerialization.Append(ref sb, NetworkViewIconSavedData.currentState.ToString(), (Enum)nodeState);
		SaveSerialization.Append(ref sb, NetworkViewIconSavedData.visibility.ToString(), gameObject.activeSelf);
		data.networkViewIconInfo.Add(sb.ToString());
	}

	public void LoadData(SaveDictionary data, GameVersion version)
	{
		nodeState = Enum<NodeState>.Parse(data[NetworkViewIconSavedData.currentState.ToString()], false, true);
		gameObject.SetActive(bool.Parse(data[NetworkViewIconSavedData.visibility.ToString()]));
		UpdateIconSprite(this);
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext((int)nodeState);
			stream.SendNext(hackable);
		}
		else
		{
			nodeState = (NodeState)(int)stream.ReceiveNext();
			hackable = (bool)stream.ReceiveNext();
		}
	}

	#endregion
}
