/*
 * Routes the mission controller player's input to whichever view has focus and keeps the main
 * windows in step with that focus. Awake builds one controls object per MissionControllerControls
 * subclass, and Start subscribes to PlayerControls input events and finds the window components by
 * tag. activeMCView decides which controls object gets movement and centering input. ChangeToView
 * broadcasts a disable event for the other views and an enable event for the chosen one. The
 * current hacker node is shared over Photon: the MC side sends its tag and other clients look the
 * node up again by that tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities;

public class HackersControls : Photon.MonoBehaviour
{
  /// <summary>
  /// Read directly by HighlightNode; assign through CurrentHackerNode so the RPC and change event
  /// fire.
  /// </summary>
  private NetworkViewIconInfo currentHackerNode;

  [HideInInspector]
  public GameObject hacker;
  [HideInInspector]
  public GameObject networkviewCamera;
  [HideInInspector]
  public NetworkViewLogic networkLogic;
  [HideInInspector]
  public ControlFloorPopupMenu helpMenu;

  public EmailManager emailManager;//This is a simple way to be able to manage email stuff 
  public delegate void NetworkViewEnableHandler();
  public delegate void CameraFeedEnableHandler();
  public delegate void TacticalMapEnableHandler();
  public delegate void ConsoleEnableHandler();
  public delegate void NetworkViewDisableHandler();
  public delegate void CameraFeedDisableHandler();
  public delegate void TacticalMapDisableHandler();
  public delegate void PasswordNukerEnableHandler();
  public delegate void HashRipperEnableHandler();
  public delegate void LocalAssetListEnableHandler();
  public delegate void NetworkPCEnableHandler();
  public delegate void NetworkPCDisableHandler();
  public delegate void PasswordNukerDisableHandler();
  public delegate void HashRipperDisableHandler();
  public delegate void LocalAssetListDisableHandler();
  public delegate void CenterViewOnPlayerHandler();
  public delegate void CurrentHackerNodeChangedHandler(NetworkViewIconInfo node);

  /// <summary>
  /// Set in Awake; the per-view controls reach emailManager through it.
  /// </summary>
  public static HackersControls instance;
  /// <summary>
  /// Start takes the first entry as currentCamera, so this list needs at least one element by then.
  /// </summary>
  public List<UICamera> cameraList;

  [HideInInspector]
  public UICamera currentCamera;
  [HideInInspector]
  public int cameraCount;
  public MC_View activeMCView;
  [HideInInspector]
  public List<MC_View> previousMainMCView;
  [HideInInspector]
  public bool notAllowedToSwitchView;
  [HideInInspector]
  public bool toolsEnabled;

  /// <summary>
  /// Filled lazily from the children of DebugMissionController, including inactive ones, by Start
  /// or SetMaximizeButtonsActive if still null.
  /// </summary>
  private MCMaximizeButton[] maximizeButtons;

  private NetworkviewMaximizeInfo networkWindow;
  private ConsoleMaximizeInfo consoleWindow;
  private TacticalMapMaximizeInfo tacticalMapWindow;
  private CameraFeedMaximizeInfo cameraWindow;
  private CameraFollow cameraFollow;
  private bool maximizingEnabled = true;
  private GameObject tacSelection;

  /// <summary>
  /// One instance per controls subclass, built in Awake; GetControls and CurrentControls both
  /// search this array rather than creating new objects.
  /// </summary>
  protected MissionControllerControls[] hackerControls { get; private set; }

  /// <summary>
  /// Gets or sets whether the player is able to maximize/minimize windows.
  /// </summary>
  public bool MaximizingEnabled
  {
    get { return maximizingEnabled; }
    // Storing the flag and updating the buttons go together, so the buttons' look matches whether
    // the maximize methods, which all return early on false, will act.
    set
    {
      maximizingEnabled = value;
      SetMaximizeButtonsActive(value);
    }
  }

  public NetworkViewIconInfo CurrentHackerNode
  {
    get { return currentHackerNode; }
    set
    {
      currentHackerNode = value;

      // Only the MC side broadcasts; clients receiving the RPC run this setter too but do not send
      // again unless they also have the MC role.
      if (GameInfo.gameRole == GameRole.MC)
      {
        // The node is identified by its tag, since the receiver looks the object up in its own
        // NetworkViewLayout list.
        photonView.RPC("SyncCurrentHackerNode", PhotonTargets.Others, currentHackerNode.tag);
      }

      // Raised on every assignment, including repeats of the same node and the null that
      // SyncCurrentHackerNode can pass when no tag matches.
      if (CurrentHackerNodeChanged != null)
      {
        CurrentHackerNodeChanged(value);
      }
    }
  }

  /////////////////////////////////////
  /// Subscribe to these events from other scripts to get the current state of the hacker system
  ////////////////////////////////////
  public event NetworkViewEnableHandler NetworkViewEnableEvent;
  public event CameraFeedEnableHandler CameraFeedEnableEvent;
  public event TacticalMapEnableHandler TacticalMapEnableEvent;
  public event ConsoleEnableHandler ConsoleEnableEvent;
  public event NetworkViewDisableHandler NetworkViewDisableEvent;
  public event CameraFeedDisableHandler CameraFeedDisableEvent;
  public event TacticalMapDisableHandler TacticalMapDisableEvent;
  public event PasswordNukerEnableHandler PasswordNukerEnableEvent;
  public event HashRipperEnableHandler HashRipperEnableEvent;
  public event LocalAssetListEnableHandler LocalAssetListEnableEvent;
  public event NetworkPCEnableHandler NetworkPCEnableEvent;
  public event NetworkPCDisableHandler NetworkPCDisableEvent;
  public event PasswordNukerDisableHandler PasswordNukerDisableEvent;
  public event HashRipperDisableHandler HashRipperDisableEvent;
  public event LocalAssetListDisableHandler LocalAssetListDisableEvent;
  public event CenterViewOnPlayerHandler CenteredViewOnPlayer;
  public event CurrentHackerNodeChangedHandler CurrentHackerNodeChanged;

  private void Awake()
  {
    instance = this;
    hacker = GameObject.FindGameObjectWithTag("HackerIcon");
    tacSelection = GameObject.FindGameObjectWithTag("TacticalMap");
    // Activator.CreateInstance needs a public parameterless constructor on each listed type; the
    // subclasses here rely on the default one.
    hackerControls = ClassHelper<MissionControllerControls>.Subclasses.Select(c => Activator.CreateInstance(c) as MissionControllerControls).ToArray();
  }

  public void Start()
  {
    // if the maximize buttons are null (might happen in the debug mission controller)
    if (maximizeButtons == null)
    {
      // Passing true includes inactive children, so buttons hidden at startup are still found.
      maximizeButtons = DebugMissionController.instance.GetComponentsInChildren<MCMaximizeButton>(true);
    }

    // Input events from PlayerControls reach this class through these subscriptions; the handlers
    // then pick the controls object for the active view.
    PlayerControls.instance.PastePasswordEvent += OnPaste;
    PlayerControls.instance.CopyPasswordEvent += OnCopy;
    PlayerControls.instance.NodeInteractEvent += DoAction;
    PlayerControls.instance.NextVPNTunnelEvent += OnNextVPNNode;
    PlayerControls.instance.CenterOnViewEvent += OnCenterView;
    PlayerControls.instance.HighlightEvent += HighlightNode;
    PlayerControls.instance.UpButtonPressedEvent += UpMovement;
    PlayerControls.instance.DownButtonPressedEvent += DownMovement;
    PlayerControls.instance.LeftButtonPressedEvent += LeftMovement;
    PlayerControls.instance.RightButtonPressedEvent += RightMovement;
    PlayerControls.instance.HelpButtonPressedEvent += ShowHelpText;
    PlayerControls.instance.EnableFloorEvent += OnShowFloor;
    PlayerControls.instance.CycleWindowsButtonPressedEvent += ChangeFocusWindow;
    PlayerControls.instance.MaximizeButtonPressedEvent += MaximizeWindow;
    PlayerControls.instance.NetworkMaximizeButtonPressedEvent += NetworkMaximizeWindow;
    PlayerControls.instance.CameraMaximizeButtonPressedEvent += CameraMaximizeWindow;
    PlayerControls.instance.TacticalMapMaximizeButtonPressedEvent += TacticalMapMaximizeWindow;

    // These tagged objects must be in the scene when Start runs, since GetComponent is called on
    // each lookup's result.
    networkWindow = GameObject.FindGameObjectWithTag("NetworkviewLogic").GetComponent<NetworkviewMaximizeInfo>();
    tacticalMapWindow = GameObject.FindGameObjectWithTag("TacticalMap").GetComponent<TacticalMapMaximizeInfo>();
    cameraWindow = GameObject.FindGameObjectWithTag("CameraFeed").GetComponent<CameraFeedMaximizeInfo>();
    consoleWindow = GameObject.FindGameObjectWithTag("Console").GetComponent<ConsoleMaximizeInfo>();
    helpMenu = GameObject.FindGameObjectWithTag("NetworkviewLogic").GetComponentInChildren<ControlFloorPopupMenu>();
    // Created before ChangeToView and filled after it; ChangeToView does not read the list.
    previousMainMCView = new List<MC_View>();
    networkviewCamera = GameObject.FindGameObjectWithTag("NetworkViewCamera");
    networkLogic = GameObject.FindGameObjectWithTag("ContextMenu").GetComponent<NetworkViewLogic>();
    // Raises the network view's enable event and every other view's disable event, so subscribers
    // start from a known state.
    ChangeToView(MC_View.NetworkView);

    activeMCView = MC_View.NetworkView;

    cameraFollow = GameObject.FindGameObjectWithTag("MinimapCamera").GetComponent<CameraFollow>();

    // This order sets both the cycling order and the meaning of cameraCount.
    previousMainMCView.Add(MC_View.NetworkView);
    previousMainMCView.Add(MC_View.CameraFeed);
    previousMainMCView.Add(MC_View.TacticalMap);

    currentCamera = cameraList[0];
  }

  /// <summary>
  /// Matches with 'is', so a subclass of T also qualifies; returns null when no instance fits.
  /// </summary>
  public T GetControls<T>()
    where T : MissionControllerControls
  {
    return hackerControls.FirstOrDefault(c => c is T) as T;
  }

  /// <summary>
  /// Runs on the other clients; if no node has the tag, the property is set to null.
  /// </summary>
  [RPC]
  void SyncCurrentHackerNode(string tag)
  {
    CurrentHackerNode = NetworkViewLayout.instance.listNetworkNodes.FirstOrDefault(node => node.tag == tag);
  }

  /// <summary>
  /// Changes focus without ChangeToView, so no enable or disable events are raised and
  /// notAllowedToSwitchView is not consulted.
  /// </summary>
  public void EnableCameraFeed()
  {
    if (activeMCView != MC_View.CameraFeed)
    {
      cameraCount = 1;
      activeMCView = MC_View.CameraFeed;
    }
  }

  public void MaximizeWindow()
  {
    if (!maximizingEnabled)
    {
      return;
    }

    // Only the three main windows can be maximized; with any other view focused this does nothing.
    if (activeMCView == MC_View.NetworkView)
    {
      NetworkMaximizeWindow();
    }
    else if (activeMCView == MC_View.CameraFeed)
    {
      CameraMaximizeWindow();
    }
    else if (activeMCView == MC_View.TacticalMap)
    {
      TacticalMapMaximizeWindow();
    }
  }

  public void NetworkMaximizeWindow()
  {
    if (!maximizingEnabled)
    {
      return;
    }

    // Toggles this window, focuses its view, then restores any other window that is maximized, and
    // finally redraws the network lines.
    networkWindow.ToggleMaximiseView();
    ChangeToView(MC_View.NetworkView);
    if (cameraWindow.isInMaximizedView)
    {
      cameraWindow.ResetCameraView();
    }
    if (tacticalMapWindow.isInMaximizedView)
    {
      tacticalMapWindow.ResetCameraView();
    }


    networkviewCamera.GetComponent<CameraPostRender>().RedrawNetworkLines();
  }

  public void CameraMaximizeWindow()
  {
    if (!maximizingEnabled)
    {
      return;
    }

    cameraWindow.ToggleMaximiseView();
    ChangeToView(MC_View.CameraFeed);

    if (networkWindow.isInMaximizedView)
    {
      networkWindow.ResetCameraView();
    }

    if (tacticalMapWindow.isInMaximizedView)
    {
      tacticalMapWindow.ResetCameraView();
    }

    networkviewCamera.GetComponent<CameraPostRender>().RedrawNetworkLines();
  }

  public void TacticalMapMaximizeWindow()
  {
    if (!maximizingEnabled)
    {
      return;
    }

    // Same steps as the other two maximize methods, except the network lines are redrawn before
    // the other windows are restored.
    tacticalMapWindow.ToggleMaximiseView();
    ChangeToView(MC_View.TacticalMap);

    networkviewCamera.GetComponent<CameraPostRender>().RedrawNetworkLines();

    if (networkWindow.isInMaximizedView)
    {
      networkWindow.ResetCameraView();
    }

    if (cameraWindow.isInMaximizedView)
    {
      cameraWindow.ResetCameraView();
    }
  }

  public void ConsoleMaximizeWindow()
  {
    // Only the flag check exists here; the console window has no maximize step.
    if (!maximizingEnabled)
    {
      return;
    }
  }

  private void OnShowFloor(int floor)
  {
    // Clears the network view selection and, only when one existed, the tactical map selection as
    // well, then cancels camera auto-follow before switching floor.
    GameObject obj = FindNetworkViewHelper.GetNetworkviewLayout().gameObject;
    if (obj.GetComponent<NetworkViewSelection>().currentSelection != null)
    {
      obj.GetComponent<NetworkViewSelection>().currentSelection.SetActive(false);
      if (tacSelection.GetComponent<TacticalMapSelection>().currentSelection != null)
      {
        tacSelection.GetComponent<TacticalMapSelection>().currentSelection.SetActive(false);
      }
    }
    Singleton<CameraFollow>.Instance.AutoFollowCancel();
    Singleton<FloorSelector>.Instance.CurrentFloor = floor;
  }

  public void ShowHelpText()
  {
    // calls the help menu popup code, not this one
    helpMenu.PopupCommand();
  }

  public void ChangeToNextWindow()
  {
    // Wraps cameraCount into range without advancing it: with three entries, 4 becomes 1 and shows
    // the camera feed.
    cameraCount = cameraCount % previousMainMCView.Count;
    ChangeToView(previousMainMCView[cameraCount]);
  }

  public void ChangeFocusWindow()
  {


    // In the network PC view the cycle key moves between input fields instead of windows.
    if (activeMCView != MC_View.NetworkPC)
    {
      // The same input event serves both directions, so the key that was pressed decides which
      // way to cycle.
      if (LAInput.GetKeyDown(Controls.Hacker.CycleActiveWindow))
      {
        cameraCount = cameraCount + 1;
        // Example: at 2 (tactical map), 3 % 3 gives 0, the network view.
        cameraCount = cameraCount % previousMainMCView.Count;
        // When a window is maximized the next one is chosen from which window that is, going
        // network, camera feed, tactical map, and its maximize method restores the previous one;
        // cameraCount only drives the unmaximized case.
        if (networkWindow.isInMaximizedView)
        {
          CameraMaximizeWindow();
        }
        else if (cameraWindow.isInMaximizedView)
        {
          TacticalMapMaximizeWindow();
        }
        else if (tacticalMapWindow.isInMaximizedView)
        {
          NetworkMaximizeWindow();
        }
        else
        {
          ChangeToView(previousMainMCView[cameraCount]);
        }
      } else if (LAInput.GetKeyDown(Controls.Hacker.CycleActiveWindowBackwards))
      {
        cameraCount = cameraCount - 1;
        // C#'s % keeps the sign of the left operand, so adding Count before the second % keeps the
        // index positive: from 0, -1 becomes (-1 + 3) % 3 = 2, the tactical map.
        cameraCount = (cameraCount % previousMainMCView.Count + previousMainMCView.Count) % previousMainMCView.Count;
        // Maximized windows step backwards: network to tactical map, camera feed to network,
        // tactical map to camera feed.
        if (networkWindow.isInMaximizedView)
        {
          TacticalMapMaximizeWindow();
        }
        else if (cameraWindow.isInMaximizedView)
        {
          NetworkMaximizeWindow();
        }
        else if (tacticalMapWindow.isInMaximizedView)
        {
          CameraMaximizeWindow();
        }
        else
        {
          ChangeToView(previousMainMCView[cameraCount]);
        }
      }
    }
    else
    {
      ChangeWindowFields();
    }
  }

  void OnCopy()
  {
    // Copy and paste act only when the network PC view has focus; in any other view they are
    // ignored.
    if (activeMCView == MC_View.NetworkPC)
    {
      GetControls<NetworkPCControls>().CopyPassword();
    }
  }

  void OnPaste()
  {
    if (activeMCView == MC_View.NetworkPC)
    {
      GetControls<NetworkPCControls>().PastePassword();
    }
  }

  void ChangeWindowFields()
  {
    GetControls<NetworkPCControls>().SelectField();
  }

  // switches the current view to the given view
  public void ChangeToView(MC_View view)
  {
    // Events fire even when view already matches activeMCView, so calling with the current view
    // re-broadcasts its enable and the others' disable events.
    if (notAllowedToSwitchView)
    {
      return;
    }

    if (activeMCView != view)
    {
      activeMCView = view;
    }

    SetActiveMC_View();
  }

  private void DoAction()
  {
    // Goes to the network view controls whatever view has focus, and only for the MC role.
    if (GameInfo.gameRole == GameRole.MC)
    {
      GetControls<NetworkViewControls>().DoAction();
    }
  }

  void OnNextVPNNode()
  {
    if (GameInfo.gameRole == GameRole.MC)
    {
      GetControls<NetworkViewControls>().NextVPNNode();
    }
  }

  void OnCenterView()
  {
    if (GameInfo.gameRole == GameRole.MC)
    {
      // Uses the focused view's controls; views that don't override CenterViewOnPlayer make this a
      // no-op, yet the event is still raised.
      CurrentControls.CenterViewOnPlayer();

      if (CenteredViewOnPlayer != null)
      {
        CenteredViewOnPlayer();
      }
    }
  }

  public void CenterView()
  {
    // Always uses the network view controls, with no role check and no CenteredViewOnPlayer event,
    // unlike OnCenterView.
    GetControls<NetworkViewControls>().CenterViewOnPlayer();
  }

  private void HighlightNode()
  {
    // Acts on the node stored through CurrentHackerNode; it must have been set before this input
    // arrives.
    currentHackerNode.SelectFromTacticalMap();
  }

  // sets the active view to allow us to interact with the correct game object user controls
  private void SetActiveMC_View()
  {
    // Each case raises the disable events of the six other views before the chosen view's enable
    // event, each only if it has subscribers, since invoking a null delegate throws; a value with
    // no case raises nothing.
    switch (activeMCView)
    {
      case MC_View.NetworkView:

        toolsEnabled = false;
        // Called before any event here, so subscribers react after the collider reset.
        FindNetworkViewHelper.ResetNetworkViewCollider();
        if (CameraFeedDisableEvent != null)
        {
          CameraFeedDisableEvent();
        }
        if (TacticalMapDisableEvent != null)
        {
          TacticalMapDisableEvent();
        }
        if (HashRipperDisableEvent != null)
        {
          HashRipperDisableEvent();
        }
        if (PasswordNukerDisableEvent != null)
        {
          PasswordNukerDisableEvent();
        }
        if (LocalAssetListDisableEvent != null)
        {
          LocalAssetListDisableEvent();
        }
        if (NetworkPCDisableEvent != null)
        {
          NetworkPCDisableEvent();
        }
        if (NetworkViewEnableEvent != null)
        {
          NetworkViewEnableEvent();
        }
        break;
      case MC_View.CameraFeed:
        if (NetworkViewDisableEvent != null)
        {
          NetworkViewDisableEvent();
        }
        if (TacticalMapDisableEvent != null)
        {
          TacticalMapDisableEvent();
        }
        if (HashRipperDisableEvent != null)
        {
          HashRipperDisableEvent();
        }
        if (PasswordNukerDisableEvent != null)
        {
          PasswordNukerDisableEvent();
        }
        if (LocalAssetListDisableEvent != null)
        {
          LocalAssetListDisableEvent();
        }
        if (NetworkPCDisableEvent != null)
        {
          NetworkPCDisableEvent();
        }
        if (CameraFeedEnableEvent != null)
        {
          CameraFeedEnableEvent();
        }
        break;
      case MC_View.TacticalMap:
        if (NetworkViewDisableEvent != null)
        {
          NetworkViewDisableEvent();
        }
        if (CameraFeedDisableEvent != null)
        {
          CameraFeedDisableEvent();
        }
        if (HashRipperDisableEvent != null)
        {
          HashRipperDisableEvent();
        }
        if (PasswordNukerDisableEvent != null)
        {
          PasswordNukerDisableEvent();
        }
        if (LocalAssetListDisableEvent != null)
        {
          LocalAssetListDisableEvent();
        }
        if (NetworkPCDisableEvent != null)
        {
          NetworkPCDisableEvent();
        }

        if (TacticalMapEnableEvent != null)
        {
          TacticalMapEnableEvent();
        }
        break;
      case MC_View.PasswordNuker:
        if (NetworkViewDisableEvent != null)
        {
          NetworkViewDisableEvent();
        }
        if (CameraFeedDisableEvent != null)
        {
          CameraFeedDisableEvent();
        }
        if (HashRipperDisableEvent != null)
        {
          HashRipperDisableEvent();
        }
        if (LocalAssetListDisableEvent != null)
        {
          LocalAssetListDisableEvent();
        }
        if (TacticalMapDisableEvent != null)
        {
          TacticalMapDisableEvent();
        }
        if (NetworkPCDisableEvent != null)
        {
          NetworkPCDisableEvent();
        }
        if (PasswordNukerEnableEvent != null)
        {
          PasswordNukerEnableEvent();
        }

        // Unity calls DisableHackerTool by name after 0.1 s, so toolsEnabled keeps its old value
        // for that moment after a tool view takes focus.
        Invoke("DisableHackerTool", 0.1f);
        break;
      case MC_View.LocalAssetList:
        if (NetworkViewDisableEvent != null)
        {
          NetworkViewDisableEvent();
        }
        if (CameraFeedDisableEvent != null)
        {
          CameraFeedDisableEvent();
        }
        if (HashRipperDisableEvent != null)
        {
          HashRipperDisableEvent();
        }
        if (PasswordNukerDisableEvent != null)
        {
          PasswordNukerDisableEvent();
        }
        if (NetworkPCDisableEvent != null)
        {
          NetworkPCDisableEvent();
        }
        if (TacticalMapDisableEvent != null)
        {
          TacticalMapDisableEvent();
        }
        if (LocalAssetListEnableEvent != null)
        {
          LocalAssetListEnableEvent();
        }

        Invoke("DisableHackerTool", 0.1f);
        break;
      case MC_View.HashRipper:
        if (NetworkViewDisableEvent != null)
        {
          NetworkViewDisableEvent();
        }
        if (CameraFeedDisableEvent != null)
        {
          CameraFeedDisableEvent();
        }
        if (NetworkPCDisableEvent != null)
        {
          NetworkPCDisableEvent();
        }
        if (PasswordNukerDisableEvent != null)
        {
          PasswordNukerDisableEvent();
        }
        if (LocalAssetListDisableEvent != null)
        {
          LocalAssetListDisableEvent();
        }
        if (TacticalMapDisableEvent != null)
        {
          TacticalMapDisableEvent();
        }
        if (HashRipperEnableEvent != null)
        {
          HashRipperEnableEvent();
        }

        Invoke("DisableHackerTool", 0.1f);
        break;
      case MC_View.NetworkPC:
        if (NetworkViewDisableEvent != null)
        {
          NetworkViewDisableEvent();
        }
        if (CameraFeedDisableEvent != null)
        {
          CameraFeedDisableEvent();
        }
        if (PasswordNukerDisableEvent != null)
        {
          PasswordNukerDisableEvent();
        }
        if (LocalAssetListDisableEvent != null)
        {
          LocalAssetListDisableEvent();
        }
        if (TacticalMapDisableEvent != null)
        {
          TacticalMapDisableEvent();
        }
        if (HashRipperDisableEvent != null)
        {
          HashRipperDisableEvent();
        }

        if (NetworkPCEnableEvent != null)
        {
          NetworkPCEnableEvent();
        }

        // Set after the enable event, so NetworkPCEnableEvent subscribers still see the previous
        // value.
        toolsEnabled = true;
        break;
    }
  }

  void DisableHackerTool()
  {
    toolsEnabled = false;
  }

  protected MissionControllerControls CurrentControls
  {
    get
    {
      var type = CurrentControlsType;
      // Matches the exact runtime type, unlike GetControls; returns null if no instance of that
      // type was created.
      return hackerControls.FirstOrDefault(c => c.GetType() == type);
    }
  }

  protected Type CurrentControlsType
  {
    get
    {
      // Any unlisted view falls back to the network view controls.
      var type = typeof(NetworkViewControls);
      switch (activeMCView)
      {
        case MC_View.CameraFeed:
          type = typeof(CameraFeedControls);
          break;
        case MC_View.TacticalMap:
          type = typeof(TacticalMapControls);
          break;
        case MC_View.HashRipper:
          type = typeof(HashRipperControls);
          break;
        case MC_View.LocalAssetList:
          type = typeof(LocalAssetListControls);
          break;
        case MC_View.PasswordNuker:
          type = typeof(PasswordNukerControls);
          break;
        case MC_View.NetworkPC:
          type = typeof(NetworkPCControls);
          break;
      }

      return type;
    }
  }

  void UpMovement()
  {
    CurrentControls.UpMovement();
    // The network view controls get movement input in the other views too, but for the camera
    // feed, whose keys turn the camera. The check also stops them getting it twice.
    if (CurrentControlsType != typeof(NetworkViewControls) && CurrentControlsType != typeof(CameraFeedControls))
    {
      GetControls<NetworkViewControls>().UpMovement();
    }
  }

  void DownMovement()
  {
    CurrentControls.DownMovement();
    if (CurrentControlsType != typeof(NetworkViewControls) && CurrentControlsType != typeof(CameraFeedControls))
    {
      GetControls<NetworkViewControls>().DownMovement();
    }
  }

  void LeftMovement()
  {
    CurrentControls.LeftMovement();
    if (CurrentControlsType != typeof(NetworkViewControls) && CurrentControlsType != typeof(CameraFeedControls))
    {
      GetControls<NetworkViewControls>().LeftMovement();
    }
  }

  void RightMovement()
  {
    CurrentControls.RightMovement();
    if (CurrentControlsType != typeof(NetworkViewControls) && CurrentControlsType != typeof(CameraFeedControls))
    {
      GetControls<NetworkViewControls>().RightMovement();
    }
  }

  // A move key let go tells the feed's controls it is a release, so the camera stops turning.
  void Update()
  {
    // Key-up checks run only while the camera feed has focus, since only its controls read
    // Isreleased.
    if (CurrentControlsType != typeof(CameraFeedControls))
    {
      return;
    }
    MissionControllerControls controls = CurrentControls;
    // Set true just for these calls so each direction method stops rotation instead of starting
    // it; several keys released in one frame each stop their own direction.
    controls.Isreleased = true;
    if (LAInput.GetKeyUp(Controls.Hacker.MoveUp))
    {
      controls.UpMovement();
    }
    if (LAInput.GetKeyUp(Controls.Hacker.MoveDown))
    {
      controls.DownMovement();
    }
    if (LAInput.GetKeyUp(Controls.Hacker.MoveLeft))
    {
      controls.LeftMovement();
    }
    if (LAInput.GetKeyUp(Controls.Hacker.MoveRight))
    {
      controls.RightMovement();
    }
    // Reset so the next press, arriving through the input events, starts rotation again.
    controls.Isreleased = false;
  }

  private void OnMaximizingChanged(bool value)
  {
    // Same effect as the MaximizingEnabled setter but leaves the stored flag unchanged.
    SetMaximizeButtonsActive(value);
  }

  private void SetMaximizeButtonsActive(bool active)
  {
    // If the buttons were never found and no DebugMissionController exists, nothing happens; the
    // setter has still stored the flag.
    if (maximizeButtons == null)
    {
      if (DebugMissionController.instance == null)
      {
        return;
      }
      maximizeButtons = DebugMissionController.instance.GetComponentsInChildren<MCMaximizeButton>(true);
    }

    // Both the click and the sprite follow the flag; a button missing either component just skips
    // that part.
    for (int i = 0; i < maximizeButtons.Length; i++)
    {
      var uiButton = maximizeButtons[i].GetComponent<UIButton>();
      if (uiButton != null)
      {
        uiButton.isEnabled = active;
      }

      var sprite = maximizeButtons[i].GetComponent<UISprite>();
      if (sprite != null)
      {
        sprite.enabled = active;
      }
    }
  }
}
