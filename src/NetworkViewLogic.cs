using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The controller of the hacker's network view, on the "ContextMenu" object: the node the hacker
/// acts on, node actions, hacked security cameras, the reboot after the administrator catches the
/// hacker and the maximized tool window.
/// </summary>
public class NetworkViewLogic : MonoBehaviour
{
	public static NetworkViewLogic instance;

	public delegate void CameraHackedHandler();
	public event CameraHackedHandler CameraAccessedEvent;

	public delegate void CameraDisconnectedHandler();
	public event CameraDisconnectedHandler CameraDisconnectedEvent;

	/// <summary>
	/// Raised when the hacker has hacked a node, which draws the administrator's attention.
	/// </summary>
	public delegate void AdminSuspiciousHandler(NetworkViewIconInfo node);
	public event AdminSuspiciousHandler AdminSuspiciousEvent;

	public Action<NetworkViewLogic, ControlView> OnCurrentMaximizedWindowChanged;

	/// <summary>
	/// Seconds a node takes to crack.
	/// </summary>
	public float crackTime = 3f;

	/// <summary>
	/// The node the next action runs on.
	/// </summary>
	public NetworkViewIconInfo ClickedIcon;
	/// <summary>
	/// Set while the console posts a node scan; no action runs meanwhile.
	/// </summary>
	public bool isLocked;

	private bool isDoneRebooting = true;
	private ControlView currentMaximeWindow;
	private EmailClientReferences emailClient;

	public SecurityCamInteractable HackedCamera { get; private set; }

	/// <summary>
	/// True once the hacker has looked through a security camera instead of the agent's feed.
	/// </summary>
	public bool HasEverSwitchedToOtherCamera { get; private set; }

	/// <summary>
	/// The first hacking tool window, the email client.
	/// </summary>
	public EmailClientReferences EmailClient
	{
		get { return emailClient; }
	}

	public ControlView CurrentMaximeWindow
	{
		get { return currentMaximeWindow; }
		set
		{
			currentMaximeWindow = value;
			if (OnCurrentMaximizedWindowChanged != null)
			{
				OnCurrentMaximizedWindowChanged(this, value);
			}
		}
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		emailClient = GameObject.FindGameObjectWithTag("HackingTools").transform.GetChild(0).GetComponent<EmailClientReferences>();
	}

	/// <summary>
	/// Runs the action on ClickedIcon. A node hacked by it raises AdminSuspiciousEvent once its
	/// crack is done.
	/// </summary>
	public bool ExecuteAction(string actionToExecute)
	{
		NetworkViewIconInfo node = ClickedIcon;
		if (node == null || isLocked)
		{
			return false;
		}

		node.OnHackFinished += NodeHacked;
		bool performed = node.ExecuteAction(actionToExecute, crackTime);
		if (!performed)
		{
			node.OnHackFinished -= NodeHacked;
		}
		return performed;
	}

	private void NodeHacked(NetworkViewIconInfo node)
	{
		node.OnHackFinished -= NodeHacked;
		if (AdminSuspiciousEvent != null)
		{
			AdminSuspiciousEvent(node);
		}
	}

	/// <summary>
	/// True while no tool window (firewall, file transfer, password nuker) is open.
	/// </summary>
	public bool IsHUDClosed()
	{
		return !FirewallHandler.instance.IsFireWallHudOpen
			&& !FileTransferManager.instance.IsFileTransferHUDOpen
			&& (PasswordNukerBruteForceAttack.instance == null || !PasswordNukerBruteForceAttack.instance.IsVisible);
	}

	public bool IsDoneRebooting()
	{
		return isDoneRebooting;
	}

	public void DoneRebooting()
	{
		isDoneRebooting = true;
	}

	/// <summary>
	/// The administrator caught the hacker: the camera feed drops and the reboot screen runs until
	/// RebootingNetViewHUD calls DoneRebooting.
	/// </summary>
	public void RebootNetworkView()
	{
		isDoneRebooting = false;
		if (HackedCamera != null)
		{
			DeactivateCamera();
		}
		MissionControllerManager.instance.StartRebootScreenCoroutine();
	}

	public NetworkViewIconInfo GetNodeByTag(string tag)
	{
		return NetworkViewLayout.instance.FindNodeWithTag(tag);
	}

	/// <summary>
	/// Shows the feed of the security camera with that tag in the camera feed window.
	/// </summary>
	public void ConnectToCamera(string tag)
	{
		SecurityCamInteractable securityCamera = MiscUtils.GetFirstInteractableObjectByTag<SecurityCamInteractable>(tag);
		if (securityCamera == null)
		{
			Debug.LogError("No security camera with tag: " + tag);
			return;
		}

		HackedCamera = securityCamera;
		HasEverSwitchedToOtherCamera = true;
		ManualCameraController.instance.CurrentCamera = securityCamera;
		NGUITools.SetActive(ManualCameraController.instance.gameObject, true);
		SetFeedLabelsCamera(securityCamera);
		HackersControls.instance.EnableCameraFeed();

		if (CameraAccessedEvent != null)
		{
			CameraAccessedEvent();
		}
	}

	/// <summary>
	/// Back to the agent's feed.
	/// </summary>
	public void DeactivateCamera()
	{
		HackedCamera = null;
		ManualCameraController.instance.CurrentCamera = null;
		NGUITools.SetActive(ManualCameraController.instance.gameObject, false);
		SetFeedLabelsCamera(null);

		if (CameraDisconnectedEvent != null)
		{
			CameraDisconnectedEvent();
		}
	}

	private void SetFeedLabelsCamera(SecurityCamInteractable securityCamera)
	{
		SetCameraFeedLabels feedLabels = FindObjectOfType<SetCameraFeedLabels>();
		if (feedLabels != null)
		{
			feedLabels.currentCamera = securityCamera;
		}
	}
}

/// <summary>
/// Size and corner points of the network graph; dimensions are stored as given, not derived from
/// min and max.
/// </summary>
public struct NetworkViewBounds {
	/// <summary>
	/// The physical dimensions of the graph.
	/// </summary>
	public Vector2 dimensions;

	/// <summary>
	/// The min point of the graph (left down)
	/// </summary>
	public Vector2 min;

	/// The max point of the graph (right up).
	///
	public Vector2 max;

	public NetworkViewBounds (Vector2 dim, Vector2 min, Vector2 max)
	{
		dimensions = dim;
		this.min = min;
		this.max = max;
	}


	public override string ToString ()
	{
		return string.Format (@"[NetworkViewBounds] dimensions: " + dimensions.x + ", " + dimensions.y +
		                      " min point " + min.x + ", " + min.y + 
		                      " max point " + max.x + ", " + max.y);
	}
}
#region EDGES INFO CLASSES

/// <summary>
/// A target node and the node list of one path leading to it.
/// </summary>
public class NetworkViewPathsTo {
	public NetworkViewIconInfo target;
	public List<NetworkViewIconInfo> path;

	public NetworkViewPathsTo (NetworkViewIconInfo target, List<NetworkViewIconInfo> path)
	{
		this.target = target;
		this.path = path;
	}
}


/// <summary>
/// All stored paths from one node, one entry per target.
/// </summary>
public class NetworkViewPaths {
	public NetworkViewIconInfo currentNode;
	public List<NetworkViewPathsTo> pathStack;

	public NetworkViewPaths (NetworkViewIconInfo currentNode, List<NetworkViewPathsTo> pathStack)
	{
		this.pathStack = pathStack;
		this.currentNode = currentNode;
	}
}

/// <summary>
/// The nodes found at one radius from a node.
/// </summary>
public class NetworkViewNodesRadiusAux {
	public int radius;
	public List<NetworkViewIconInfo> nodesInRadius;

	public NetworkViewNodesRadiusAux (int radius, List<NetworkViewIconInfo> nodesInRadius)
	{
		this.radius = radius;
		this.nodesInRadius = nodesInRadius;
	}

}

/// <summary>
/// Nodes around one node, grouped by radius.
/// </summary>
public class NetworkViewNodesRadius {
	public NetworkViewIconInfo currentNode;
	public List<NetworkViewNodesRadiusAux> radiusList;

	public NetworkViewNodesRadius (NetworkViewIconInfo currentNode, List<NetworkViewNodesRadiusAux> radiusList)
	{
		this.currentNode = currentNode;
		this.radiusList = radiusList;
	}
}

#endregion
