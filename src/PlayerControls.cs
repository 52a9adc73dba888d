/*
 * Reads keyboard and button input each frame during a mission and turns it into C# events and
 * direct calls into other managers, for both the on-foot spy side and the hacker (mission
 * controller) side. Awake stores the static instance and finds scene objects by tag. Init, which
 * needs AgentCameraController.instance to exist, caches the agent camera and, for agents and
 * IsAlnevan players, the player's locomotion, animation and takedown components. Update chooses
 * which group of controls runs from the GameInfo role and mode, and most of those groups are gated
 * by IsHUDVisible, which checks a long list of menu and overlay flags. ShowHideHackerView flips
 * between the two views by swapping cameras, quality settings and possibly the player's role; the
 * switching paths wrap it in a fade to black.
 */
using System;
using UnityEngine;

/// <summary>
/// Listeners subscribe to the events below. Every place that raises an event first checks it for
/// null, so an event with no subscriber is simply skipped.
/// </summary>
public class PlayerControls : Photon.MonoBehaviour
{
    public delegate void EscapeKeyHandler();

    public delegate void EnterKeyHandler();

    public delegate void SpaceKeyHandler();

    public delegate void DeleteTextKeyHandler();

    public delegate void InteractionKeyHandler();

    public delegate void FireButtonHandler();

    public delegate void UpButtonHandler();

    public delegate void DownButtonHandler();

    public delegate void LeftButtonHandler();

    public delegate void HelpButtonHandler();

    public delegate void CycleWindowsButtonHandler();

    public delegate void MaximizeButtonHandler();

    public delegate void NetworkMaximizeButtonHandler();

    public delegate void CameraMaximizeButtonHandler();

    public delegate void TacticalMapMaximizeButtonHandler();

    public delegate void RightButtonHandler();

    public delegate void DropWeaponButtonHandler();

    public delegate void CancelLockpickingButtonHandler();

    public delegate void ReloadButtonHandler();

    public delegate void HolsterUnholsterHandler();

    /// <summary>
    /// The argument is a zero-based floor index: MissionControllerKeys passes i for the digit key i
    /// + 1, so releasing key "1" raises the event with 0.
    /// </summary>
    public delegate void EnableFloorHandler(int i);

    public delegate void CenterOnViewHandler();

    public delegate void NextVPNTunnelHandler();

    public delegate void CopyPasswordHandler();

    public delegate void PastePasswordHandler();

    public delegate void ReturnCameraFeedPressedHandler();

    public delegate void DisableCameraPressedHandler();

    /// <summary>
    /// Raised from SwitchPauseMenuState with GameInfo.IsPaused rather than with the pause menu
    /// flag, and only in single-player when no loading screen is present.
    /// </summary>
    public delegate void PauseStateChangedHandler(bool isPaused);

    /// <summary>
    /// Raised at the end of every ShowHideHackerView call with the view state that call just set.
    /// </summary>
    public delegate void HackerSideSwitch(bool isHackerViewActive);

    public event EscapeKeyHandler EscapeKeyPressedEvent;

    /// <summary>
    /// Raised by the ActivateNodeHackerTool control in MissionControllerKeys, not by the Enter key.
    /// </summary>
    public event EnterKeyHandler NodeInteractEvent;

    public event SpaceKeyHandler SpaceKeyPressedEvent;

    /// <summary>
    /// Shares the space-key delegate type but is raised by the HighlightNode control in
    /// MissionControllerKeys.
    /// </summary>
    public event SpaceKeyHandler HighlightEvent;

    public event DeleteTextKeyHandler DeleteTextKeyPressedEvent;

    public event InteractionKeyHandler InteractionKeyPressedEvent;

    public event FireButtonHandler FireButtonPressedEvent;

    public event UpButtonHandler UpButtonPressedEvent;

    public event DownButtonHandler DownButtonPressedEvent;

    public event LeftButtonHandler LeftButtonPressedEvent;

    public event HelpButtonHandler HelpButtonPressedEvent;

    public event CycleWindowsButtonHandler CycleWindowsButtonPressedEvent;

    public event MaximizeButtonHandler MaximizeButtonPressedEvent;

    public event NetworkMaximizeButtonHandler NetworkMaximizeButtonPressedEvent;

    public event CameraMaximizeButtonHandler CameraMaximizeButtonPressedEvent;

    public event TacticalMapMaximizeButtonHandler TacticalMapMaximizeButtonPressedEvent;

    public event RightButtonHandler RightButtonPressedEvent;

    public event DropWeaponButtonHandler DropWeaponButtonEvent;

    public event CancelLockpickingButtonHandler CancelLockpickingButtonEvent;

    public event ReloadButtonHandler ReloadButtonUpEvent;

    public event HolsterUnholsterHandler HolsterUnholsterEvent;

    public event EnableFloorHandler EnableFloorEvent;

    public event CenterOnViewHandler CenterOnViewEvent;

    public event NextVPNTunnelHandler NextVPNTunnelEvent;

    public event CopyPasswordHandler CopyPasswordEvent;

    public event PastePasswordHandler PastePasswordEvent;

    public event ReturnCameraFeedPressedHandler ReturnCameraFeedPressedEvent;

    public event DisableCameraPressedHandler DisableCameraPressedEvent;

    public event PauseStateChangedHandler PauseStateChangedEvent;

    public event HackerSideSwitch HackerSideSwitched;

    public GameObject playerPauseMenu;

    /// <summary>
    /// Set in Awake, so the most recently awakened component is the one other classes reach through
    /// this field.
    /// </summary>
    public static PlayerControls instance;

    /// <summary>
    /// Becomes true once Interact has been held past holdingTime; this stops the tap action from
    /// also firing when the key is released.
    /// </summary>
    public bool isHolding;

    public bool toggleCameraHacking;

    /// <summary>
    /// Time.time at the frame Interact went down, compared with
    /// GameParametersReader.instance.holdingTime to tell a hold from a tap.
    /// </summary>
    private float downTime;

    /// <summary>
    /// Makes the hold action run only once per press, even though the key stays down over many
    /// frames.
    /// </summary>
    private bool alreadyCalculated;

    /// <summary>
    /// Filled in Awake and refilled on every frame that Interact is held; the release loop uses
    /// whatever array the last refill produced.
    /// </summary>
    private GameObject[] interactableObjects;

    private AgentLocomotionController playerLocomotion;

    private AgentAnimationController animationController;

    private bool retoreKeyPadHUD;

    private bool freezeCameraDebug;

    private AgentCameraController camController;

    /// <summary>
    /// Set only by ShowHideHackerView. While it is true, IsHUDVisible reports true, so spy actions
    /// gated on the HUD stay blocked.
    /// </summary>
    private bool _isHackerViewActive;

    private Camera agentCamera;

    /// <summary>
    /// Looked up by tag in Init only when it is still null and the tagged object exists; if it
    /// stays null, ShowHideHackerView skips all of its mission-controller camera handling.
    /// </summary>
    private Camera missionControllerCam;

    /// <summary>
    /// Found in Awake as the first Camera under the AgentHUDElements-tagged object;
    /// ShowHideHackerView turns it on and off together with the agent camera.
    /// </summary>
    private Camera agentHUDCamera;

    public GameObject PlayerPauseMenu
    {
        get { return playerPauseMenu; }
    }

    private bool isInventoryEnabled = true;

    /// <summary>
    /// The setter acts even when the value does not change: true asks HotbarManager to refresh the
    /// hotbar with UpdateHotbar(false), and false hides the equipment hotbar.
    /// </summary>
    public bool IsInventoryEnabled
    {
        get { return isInventoryEnabled; }
        set
        {
            isInventoryEnabled = value;
            if (isInventoryEnabled)
            {
                HotbarManager.instance.UpdateHotbar(false);
            }
            else
            {
                AgentHUDManager.instance.DisableEquipmentHotbar();
            }
        }
    }

	private bool isAllowedToOpenPauseMenu = true;

    public bool IsAllowedToOpenPauseMenu
    {
        get { return isAllowedToOpenPauseMenu; }
        set { isAllowedToOpenPauseMenu = value; }
    }

    /// <summary>
    /// For agents that are not IsAlnevan, Update overwrites this every frame with the held state of
    /// Reload, so a value set from outside lasts only until the next such frame.
    /// </summary>
    private bool _isReloadPressed;

    private bool _tutorialPrompt;

    public bool IsReloadPressed
    {
        get { return _isReloadPressed; }
        set { _isReloadPressed = value; }
    }

    private bool _isElevatorHUDActive;

    /// <summary>
    /// Toggled only in SwitchPauseMenuState. Start applies its initial false value to the pause
    /// menu object, so the menu starts hidden.
    /// </summary>
    private bool _isPausemenuVisible;

    /// <summary>
    /// Set from outside. While it is true, the text chat is forced closed, IsHUDVisible reports
    /// true, and an agent cannot toggle into hacker view.
    /// </summary>
    public bool OptionsVisible;

    public bool IsHackerViewActive
    {
        get { return _isHackerViewActive; }
    }

    public bool TutorialPrompt
    {
        get { return _tutorialPrompt; }
        set { _tutorialPrompt = value; }
    }

    /// <summary>
    /// Incremented on every ShowHideHackerView call whose requested state is Enabled, including a
    /// request made while hacker view is already active.
    /// </summary>
    private int switchSpyToHackerCount;

    public int SwitchSpyToHackerCount
    {
        get { return switchSpyToHackerCount; }
    }

    /// <summary>
    /// Time.time when the gadget key went down. GadgetControls enables throw aiming once the key
    /// has been held for more than 0.25 seconds past this value.
    /// </summary>
    private float timeGadgetButton;

    private bool isHoldingGadgetButton;

    /// <summary>
    /// Cached lazily by PlayerIsConscious; it stays null, and is looked up again, until a player
    /// object with a HealthBase is found.
    /// </summary>
    private HealthBase _playerHealthBase;

    private TakedownController takedownController;

    /// <summary>
    /// Seconds used both for the fade to black before a view switch and for the fade back in that
    /// ShowHideHackerView starts.
    /// </summary>
    public float fadeTime = 0.5f;

    /// <summary>
    /// When false, CanToggleHackerView returns false, so the perspective-switch key cannot change
    /// views.
    /// </summary>
    private bool switchingViewEnabled = true;

    public bool IsPausemenuVisible
    {
        get { return _isPausemenuVisible; }
    }

    public bool IsElevatorHUDActive
    {
        get { return _isElevatorHUDActive; }
        set { _isElevatorHUDActive = value; }
    }

    public GameObject missionControlInterface { get; set; }

    /// <summary>
    /// Each lookup needs its tagged object in the scene. If nothing carries the AgentHUDElements
    /// tag, the chained GetComponentInChildren call throws a NullReferenceException.
    /// </summary>
    private void Awake()
    {
        instance = this;
        interactableObjects = GameObject.FindGameObjectsWithTag("InteractableObject");

        agentHUDCamera = GameObject.FindGameObjectWithTag("AgentHUDElements").GetComponentInChildren<Camera>();

        missionControlInterface = GameObject.FindGameObjectWithTag("MissionControlInterface");
    }


    private void Start()
    {
        // Runs after Awake, so the pause menu object is shown or hidden to match the flag, which
        // is false unless something changed it in between.
        NGUITools.SetActive(playerPauseMenu, _isPausemenuVisible);
    }

    /// <summary>
    /// Must run after AgentCameraController.instance exists, and agentCamera must be assigned
    /// before ShowHideHackerView runs, because that call enables or disables it. Roles other than
    /// Agent and IsAlnevan leave the player components null, so CanPlayerInteract returns false for
    /// them.
    /// </summary>
    public void Init()
    {
        agentCamera = AgentCameraController.instance.camera;

        // Only agents and IsAlnevan players get the cursor lock, the player lookup and the hacker
        // view switched off at start. Others never set playerLocomotion or animationController.
        if (GameInfo.gameRole == GameRole.Agent || GameInfo.IsAlnevan)
        {
            if (missionControllerCam == null && GameObject.FindGameObjectWithTag("MissionControllerCamera") != null)
            {
                missionControllerCam = GameObject.FindGameObjectWithTag("MissionControllerCamera").GetComponent<Camera>();
            }

            // Starts the agent in the spy view: hacker view off, agent cameras on and a fade in
            // from black. For an Agent that is not IsAlnevan, the role switch inside the call sets
            // Agent again, so the role is unchanged.
            ShowHideHackerView(MCInterfaceState.Disabled);

            Screen.lockCursor = true;

            // init the locomotion script
            var player = GameObject.FindGameObjectWithTag(GameInfo.IsAlnevan ? "PlayerAlnevan" : "Player");
            // The tag depends on IsAlnevan. If no object carries that tag, player is null and
            // GetComponent throws.
            playerLocomotion = player.GetComponent<AgentLocomotionController>();
            animationController = player.GetComponent<AgentAnimationController>();
            this.takedownController = player.GetComponent<TakedownController>();
        }

    }

    /// <summary>
    /// Control path per frame: bail out before the game starts or while the camera is detached,
    /// handle chat, then run the spy branch for agents, IsAlnevan players and single or solo-coop
    /// sessions, and finally the mission-controller keys for a multiplayer MC.
    /// </summary>
    private void Update()
    {
        if (!MissionFlowManager.gameHasStarted)
        {
            return;
        }

        // A detached and unlocked agent camera suppresses every control in this method, the
        // mission-controller keys included.
        if (AgentCameraController.instance.IsCameraDetachedAndUnlocked)
        {
            return;
        }

        // The agent chat is used by agents and by a player who is both MC and IsAlnevan. All other
        // players get the hacker chat.
        var textChat = GameInfo.gameRole == GameRole.Agent || GameInfo.gameRole == GameRole.MC && GameInfo.IsAlnevan
        ? (TextChatBase) AgentTextChatManager.instance
        : (TextChatBase) HackerTextChatManager.instance;

        // Chat opens on release of TextMessage only when no options menu, password field or email
        // client is active. While any of those is active, chat is closed again every frame.
        if (LAInput.GetButtonUp(Controls.Misc.TextMessage) && !OptionsVisible &&
            !PCLoginHUD.instance.passwordInput.isSelected && !NetworkViewLogic.instance.EmailClient.IsEmailClientEnabled())
        {
            textChat.EnableChat();
        }
        else if (OptionsVisible || PCLoginHUD.instance.passwordInput.isSelected || NetworkViewLogic.instance.EmailClient.IsEmailClientEnabled())
        {
            textChat.DisableChat();
        }

        // SPY CONTROLS
        if (GameInfo.gameRole == GameRole.Agent || GameInfo.IsAlnevan || GameInfo.gameMode == GameMode.Single || GameInfo.IsOnlyPlayerInCoop)
        {
            // Found once by tag and cached on the first spy-branch frame.
            if (camController == null)
            {
                camController = GameObject.FindGameObjectWithTag("AgentCamera").
                                    GetComponent<AgentCameraController>();
            }

            if (GameInfo.gameRole == GameRole.Agent || GameInfo.IsAlnevan)
            {
                InteractionControls();

                if (!GameInfo.IsAlnevan)
                {
                    // Read every frame from the held state of Reload, not from a press or release
                    // edge.
                    _isReloadPressed = LAInput.GetButton(Controls.Spy.Reload);

                    HotbarControls();

                    GadgetControls();
                }

                if (!GameInfo.IsChatOpened)
                {
                    // At this point, we check which spy related keypresses are not supposed to function when the HUD is visible and which ones are.
                    if (!IsHUDVisible())
                        
                    {
                        if (LAInput.GetKeyDown(Controls.Spy.DrawHolsterWeapon) &&
                            HolsterUnholsterEvent != null)
                        {
                            HolsterUnholsterEvent();
                        }

                        if (LAInput.GetKeyDown(Controls.Spy.CancelDropItem) &&
                            DropWeaponButtonEvent != null)
                        {
                            DropWeaponButtonEvent();
                        }

                        // Escape frees the cursor only when no conversation playback is shown.
                        if (ConversationHandler.instance.DisplayedPlaybackContext == null && Input.GetKeyDown(KeyCode.Escape))
                        {
                            Screen.lockCursor = false;
                        }

						// IsAlnevan players never raise the space event.
						if (Input.GetKeyDown(KeyCode.Space) && !GameInfo.IsAlnevan)
                        {
                            if (SpaceKeyPressedEvent != null)
                                SpaceKeyPressedEvent();
                        }

                        // Shoot and takedown events
                        if (LAInput.GetButtonUp(Controls.Spy.ShootTakedownForcelock) && FireButtonPressedEvent != null)
                        {
                            FireButtonPressedEvent();
                        }
                    }
                    else if (!_isPausemenuVisible && LockPickingHUD.instance.IsVisible)
                    {
                        // While a HUD is up and the pause menu is hidden, only the lockpicking
                        // overlay keeps input: fire still works, and the cancel/drop key raises
                        // CancelLockpickingButtonEvent instead of DropWeaponButtonEvent.
                        if (LAInput.GetButtonUp(Controls.Spy.ShootTakedownForcelock) && FireButtonPressedEvent != null)
                        {
                            FireButtonPressedEvent();
                        }
                        if (LAInput.GetKeyDown(Controls.Spy.CancelDropItem) && CancelLockpickingButtonEvent != null)
                        {
                            CancelLockpickingButtonEvent();
                        }
                    }
                }

                // The cursor is re-locked on every frame that no HUD is visible, so code that
                // frees the cursor has to keep some HUD flag raised or it is locked again next
                // frame. While lockpicking, the lock state is left as it is.
                if ((IsHUDVisible() || freezeCameraDebug) && LoadingScreenManager.instance == null)
                {
                    if (!LockPickingHUD.instance.IsVisible)
                    {
                        Screen.lockCursor = false;
                    }
                }
                else
                {
                    Screen.lockCursor = true;
                }

                // On Escape release, with no popup up, the pause menu toggles unless the options
                // menu is showing or pausing is disallowed. EscapeKeyPressedEvent is raised in
                // both cases.
                if (Input.GetKeyUp(KeyCode.Escape) && !Popup.IsDisplayingPopup)
                {
					if (OptionsMenuController.instance == null || !OptionsMenuController.instance.IsVisible)
                    {
	                    if (IsAllowedToOpenPauseMenu)
	                    {
	                        SwitchPauseMenuOnOff();                    
	                    }
					} 

                    if (EscapeKeyPressedEvent != null)
                    {
                        EscapeKeyPressedEvent();
                    }
                }

                // Backspace is forwarded even while the chat is open, because this check is
                // outside the IsChatOpened block.
                if (Input.GetKeyDown(KeyCode.Backspace))
                {
                    if (DeleteTextKeyPressedEvent != null)
                    {
                        DeleteTextKeyPressedEvent();
                    }
                }
            }


            else if (GameInfo.gameRole == GameRole.MC && !GameInfo.IsAlnevan)
            {
                // MC Controls
                MissionControllerKeys();
            } 

            // Only in single-player or solo coop can the perspective key swap views, and never in
            // KBEHQ levels, while logging in, reading email, chatting or showing a popup.
            // EscapeKeyPressedEvent is raised first so that listeners close their own overlays
            // before the fade.
            if (GameInfo.gameMode == GameMode.Single || GameInfo.IsOnlyPlayerInCoop)
            {
                if (!PCLoginHUD.instance.IsEnabled
                    && !NetworkViewLogic.instance.EmailClient.IsEmailClientEnabled()
                    && !GameInfo.IsChatOpened
                    && !Popup.IsDisplayingPopup
                    && !GameInfo.IsKBEHQ()
                    && LAInput.GetKeyDown(Controls.Misc.SwitchPerspective)
                    && GameInfo.GetLevelName() != GameLevels.KBEHQSub.ToString())
                {
                    if (EscapeKeyPressedEvent != null)
                    {
                        EscapeKeyPressedEvent();
                    }
                    // The fade to black runs first, and the callback flips to the opposite of the
                    // current view. ShowHideHackerView then fades back in with its default
                    // fadeToBlack.
                    if (CanToggleHackerView)
                    {
                        // Perform the switch spy to hacker throuh fade to blackt;
                        System.Action viewSwitchVoid = () =>
                        {
                            ShowHideHackerView(_isHackerViewActive ? MCInterfaceState.Disabled : MCInterfaceState.Enabled);
                        };
                        CameraFade.StartAlphaFade(Color.black, false, fadeTime, 0f, viewSwitchVoid);

                    }
                }
            }
        }

        // This covers an MC that is not IsAlnevan in multiplayer coop with other players. In
        // single-player or solo coop the same player reaches MissionControllerKeys from the
        // earlier branch, and the two conditions exclude each other, so it never runs twice in one
        // frame.
        if (GameInfo.gameRole == GameRole.MC && !GameInfo.IsAlnevan && GameInfo.gameMode == GameMode.MultiCoop && !GameInfo.IsOnlyPlayerInCoop)
        {
            // MC Controls
            MissionControllerKeys();
        }



    }

    /// <summary>
    /// Keys SelectItem1 to SelectItem6 map to hotbar slots 0 to 5, passing true as the second
    /// argument. Nothing is selected while a throw is being aimed. If several keys go down in one
    /// frame, each is handled in slot order.
    /// </summary>
    private void HotbarControls()
    {
        if (GadgetController.instance.aimingThrow)
        {
            return;
        }

        if (LAInput.GetKeyDown(Controls.Spy.SelectItem1))
        {
            HotbarManager.instance.SelectedItem(0, true);
        }
        if (LAInput.GetKeyDown(Controls.Spy.SelectItem2))
        {
            HotbarManager.instance.SelectedItem(1, true);
        }
        if (LAInput.GetKeyDown(Controls.Spy.SelectItem3))
        {
            HotbarManager.instance.SelectedItem(2, true);
        }
        if (LAInput.GetKeyDown(Controls.Spy.SelectItem4))
        {
            HotbarManager.instance.SelectedItem(3, true);
        }
        if (LAInput.GetKeyDown(Controls.Spy.SelectItem5))
        {
            HotbarManager.instance.SelectedItem(4, true);
        }
        if (LAInput.GetKeyDown(Controls.Spy.SelectItem6))
        {
            HotbarManager.instance.SelectedItem(5, true);
        }
    }

    /// <summary>
    /// Fades to black and then sets the requested view. Unlike the perspective key in Update, this
    /// does not check CanToggleHackerView.
    /// </summary>
    public void SwitchHide_HackerView(MCInterfaceState mcInterfaceState)
    {
        // Perform the switch spy to hacker throuh fade to blackt;
        System.Action viewSwitchVoid = () =>
        {
            ShowHideHackerView(mcInterfaceState);
        };
        CameraFade.StartAlphaFade(Color.black, false, fadeTime, 0f, viewSwitchVoid);
    }

    /// <summary>
    /// The pause menu is itself a visible HUD, so the _isPausemenuVisible clause is what lets this
    /// call close an open menu. Lockpicking and the MC role may toggle even while a HUD is up.
    /// </summary>
    public void SwitchPauseMenuOnOff()
    {
        if (!IsHUDVisible() || LockPickingHUD.instance.IsVisible || _isPausemenuVisible || GameInfo.gameRole == GameRole.MC)
        {
            SwitchPauseMenuState();
        }
    }

    private void SwitchPauseMenuState()
    {
        // Switch States
        _isPausemenuVisible = !_isPausemenuVisible;

        // Game time stops only in single-player and only when no loading screen manager exists, so
        // in coop the pause menu opens but the world keeps running.
        if (GameInfo.gameMode == GameMode.Single && LoadingScreenManager.instance == null)
        {
            Time.timeScale = _isPausemenuVisible ? 0 : 1;

            if (PauseStateChangedEvent != null)
            {
                PauseStateChangedEvent(GameInfo.IsPaused);
            }
        }


        // Enable/Disable Menu 
        NGUITools.SetActive(playerPauseMenu, _isPausemenuVisible);

        MemoryManager.ReleaseUnusedMemory();
    }
    /// <summary>
    /// Any platform other than the macOS editor or player counts as Windows here, so copy and paste
    /// use Left Control everywhere else.
    /// </summary>
    private bool IsWindowsPlatform()
    {
        return Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.OSXPlayer;
    }


    /// <summary>
    /// Frees the cursor on every call, then does nothing more until the network view has finished
    /// rebooting and the chat is closed.
    /// </summary>
    private void MissionControllerKeys()
    {
        Screen.lockCursor = false;

        if (!NetworkViewLogic.instance.IsDoneRebooting() || GameInfo.IsChatOpened)
        {
            return;
        }

        // OPEN PAUSE MENU
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // close passwordNuker if open
            if (PasswordNukerBruteForceAttack.instance && PasswordNukerBruteForceAttack.instance.IsVisible)
            {
                PasswordNukerBruteForceAttack.instance.ClosePasswordNuker();
            }
            // disregard ESC press on View_CameraAssets or View_NetworkAssets or HashRipper
            else if (HackersControls.instance.activeMCView != MC_View.HashRipper &&
                HackersControls.instance.activeMCView != MC_View.LocalAssetList &&
                HackersControls.instance.activeMCView != MC_View.NetworkPC)
            {
                // In the views named above, Escape does not open the pause menu; when a password
                // nuker is visible, Escape only closes it.
                if (OptionsMenuController.instance == null || !OptionsMenuController.instance.IsVisible)
                {
                    if (IsAllowedToOpenPauseMenu)
                    {
                        SwitchPauseMenuOnOff();                    
                    }
				} 
            }
        }

        // An open pause menu swallows all other hacker keys, including on the frame the menu was
        // opened.
        if (_isPausemenuVisible)
        {
            return;
        }

        // Copy/Paste text if command key is pressed
        if (Input.GetKey(KeyCode.LeftCommand) && !IsWindowsPlatform())
        {
            // On macOS, Command+C and Command+V raise the copy and paste events; each needs the
            // letter key to go down while Command is held.
            if (Input.GetKeyDown(KeyCode.C) && CopyPasswordEvent != null)
            {
                CopyPasswordEvent();
            }

            if (Input.GetKeyDown(KeyCode.V) && PastePasswordEvent != null)
            {
                PastePasswordEvent();
            }
        }


        // if its a windows computer, copy and paste with left ctrl key
        if (Input.GetKey(KeyCode.LeftControl) && IsWindowsPlatform())
        {
            if (Input.GetKeyDown(KeyCode.C) && CopyPasswordEvent != null)
            {
                CopyPasswordEvent();
            }

            if (Input.GetKeyDown(KeyCode.V) && PastePasswordEvent != null)
            {
                PastePasswordEvent();
            }
        }

        // Floor keys are checked only when a FloorManager exists and something listens to
        // EnableFloorEvent.
        if (FloorManager.IsInstantiated)
        {
            // Floor logic
            if (EnableFloorEvent != null)
            {
                // Digit keys 1 to 9 cover at most nine floors. With FloorCount 3, releasing "1",
                // "2" or "3" raises the event with 0, 1 or 2, and floors past the ninth have no
                // key.
                for (int i = 0; i < FloorManager.Instance.FloorCount && i < 9; ++i)
                {
                    if (Input.GetKeyUp(string.Format("{0}", i + 1)))
                    {
                        EnableFloorEvent(i);
                    }
                }
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.VPNTunnel))
        {
            Debug.Log("VPN tunneling event");
            if (NextVPNTunnelEvent != null)
            {
                NextVPNTunnelEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.CenterView))
        {
            if (CenterOnViewEvent != null)
            {
                CenterOnViewEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.ActivateNodeHackerTool))
        {
            if (NodeInteractEvent != null)
            {
                NodeInteractEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.HighlightNode))
        {
            if (HighlightEvent != null)
            {
                HighlightEvent();
            }
        }

        // The four directions are an if/else chain, so at most one direction event fires per
        // frame, with up taking priority over down, then left, then right. Hacker keys and gamepad
        // spy directions are treated the same.
        if (LAInput.GetKeyDown(Controls.Hacker.MoveUp) ||
            LAInput.GetKeyDown(Controls.Spy.GamepadMoveUp))
        {
            if (UpButtonPressedEvent != null)
            {
                UpButtonPressedEvent();
            }
        }
        else if (LAInput.GetKeyDown(Controls.Hacker.MoveDown) ||
            LAInput.GetKeyDown(Controls.Spy.GamepadMoveDown))
        {
            if (DownButtonPressedEvent != null)
            {
                DownButtonPressedEvent();
            }
        }
        else if (LAInput.GetKeyDown(Controls.Hacker.MoveLeft) ||
            LAInput.GetKeyDown(Controls.Spy.GamepadMoveLeft))
        {
            if (LeftButtonPressedEvent != null)
            {
                LeftButtonPressedEvent();
            }
        }
        else if (LAInput.GetKeyDown(Controls.Hacker.MoveRight) ||
            LAInput.GetKeyDown(Controls.Spy.GamepadMoveRight))
        {
            if (RightButtonPressedEvent != null)
            {
                RightButtonPressedEvent();
            }
        }

        // Forward and backward cycling raise the same event, and no direction is passed.
        if (LAInput.GetKeyDown(Controls.Hacker.CycleActiveWindow) ||
            LAInput.GetKeyDown(Controls.Hacker.CycleActiveWindowBackwards))
        {
            if (CycleWindowsButtonPressedEvent != null)
            {
                CycleWindowsButtonPressedEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.HelpOverlay))
        {
            if (HelpButtonPressedEvent != null)
            {
                HelpButtonPressedEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.MaximizeCurrentWindow))
        {
            if (MaximizeButtonPressedEvent != null)
            {
                MaximizeButtonPressedEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.MaximizeNetworkView))
        {
            if (NetworkMaximizeButtonPressedEvent != null)
            {
                NetworkMaximizeButtonPressedEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.MaximizeCameraFeed))
        {
            if (CameraMaximizeButtonPressedEvent != null)
            {
                CameraMaximizeButtonPressedEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.MaximizeTacticalMap))
        {
            if (TacticalMapMaximizeButtonPressedEvent != null)
            {
                TacticalMapMaximizeButtonPressedEvent();
            }
        }


        if (LAInput.GetKeyDown(Controls.Hacker.ReturnCameraFeed))
        {
            if (ReturnCameraFeedPressedEvent != null)
            {
                Debug.LogError("Return Camera Feed");
                ReturnCameraFeedPressedEvent();
            }
        }

        if (LAInput.GetKeyDown(Controls.Hacker.DisableCamera))
        {
            if (DisableCameraPressedEvent != null)
            {
                DisableCameraPressedEvent();
            }
        }
    }

    public bool SwitchingViewEnabled
    {
        get { return switchingViewEnabled; }
        set { switchingViewEnabled = value; }
    }

    public enum MCInterfaceState
    {
        Enabled,
        Disabled
    }

    /// <summary>
    /// Sequence: set the flag and quality settings, close the email client when entering hacker
    /// view, optionally swap GameInfo.gameRole, show or hide the mission control interface, swap
    /// cameras, optionally fade in, raise HackerSideSwitched, then count the switch. For example,
    /// Enabled with defaults for a player who is not IsAlnevan sets the role to MC and turns both
    /// agent cameras off.
    /// </summary>
    public void ShowHideHackerView(MCInterfaceState mcInterfaceState, bool switchRole = true, bool fadeToBlack = true)
    {
        switch (mcInterfaceState)
        {
            case MCInterfaceState.Disabled:
                _isHackerViewActive = false;
                LAVideoSettings.RefreshQualitySettings();
                break;
            case MCInterfaceState.Enabled:
                _isHackerViewActive = true;
                LAVideoSettings.SetHackerQualitySettings();
                break;
        }

        // Entering hacker view closes the desktop email client.
        if (_isHackerViewActive && NetworkViewLogic.instance.EmailClient.IsEmailClientEnabled())
        {
            NetworkViewLogic.instance.EmailClient.DeactivateDesktopInterface();
        }

        // The Player tag is used here even for IsAlnevan players, and a missing player makes the
        // GetComponent call throw. The health component is only used when the mission-controller
        // camera ends up enabled.
        var player = GameObject.FindGameObjectWithTag("Player");
        PlayerHealth health = player.GetComponent<PlayerHealth>();

        Screen.lockCursor = false;

        if (GameInfo.gameMode == GameMode.Single)
        {
            //Hide / Show conversation HUD
            ConversationHUDManager.instance.EnableDisableDialog(!_isHackerViewActive);
        }

        // The player switches role together with the view. IsAlnevan players keep their role.
        if (switchRole && !GameInfo.IsAlnevan)
        {
            GameInfo.gameRole = _isHackerViewActive ? GameRole.MC : GameRole.Agent;
        }

        MissionObjectiveManager.RefreshObjectivesHUD();
        NGUITools.SetActive(missionControlInterface, _isHackerViewActive);

        // If either cam is active, then disable the other, or else we get a double cam splutter
        agentCamera.enabled = agentHUDCamera.enabled = !_isHackerViewActive;

        // With a window maximized, the mission-controller camera stays off unless the active view
        // is the camera feed; otherwise it follows the hacker view flag.
        if (missionControllerCam != null)
        {
            if (NetworkViewLogic.instance.CurrentMaximeWindow != null
                && HackersControls.instance.activeMCView != MC_View.CameraFeed)
            {
                missionControllerCam.enabled = false;
            }
            else
            {
                missionControllerCam.enabled = _isHackerViewActive;
            }

            // The network view collider reset and health meter refresh happen only when the
            // mission-controller camera is on after the checks above.
            if (missionControllerCam.enabled)
            {
                FindNetworkViewHelper.ResetNetworkViewCollider();
                health.UpdateHealthMeter();
            }
        }

        // Fades back in from black; the callers that fade out first rely on this default to reveal
        // the new view.
        if (fadeToBlack)
        {
            CameraFade.StartAlphaFade(Color.black, true, fadeTime, 0);
        }

        if (HackerSideSwitched != null)
        {
            HackerSideSwitched(_isHackerViewActive);
        }

        // The count follows the requested state, not a change of state.
        if (mcInterfaceState == MCInterfaceState.Enabled)
        {
            switchSpyToHackerCount++;
        }

        MemoryManager.ReleaseUnusedMemory();
    }


    /// <summary>
    /// Runs only for agents that are not IsAlnevan. With no HUD and no dialog, throwables use
    /// hold-to-aim and release-to-throw, and the Banshee fires on key press. Otherwise any throw in
    /// progress is cancelled.
    /// </summary>
    private void GadgetControls()
    {


        if (GameInfo.IsChatOpened)
        {
            return;
        }

        if (!IsHUDVisible() && !ConversationHandler.IsInDialog())
        {
            // IF SELECTED GADGET IS THROWABLE
            bool isThrowable = IsCurrentGadgetThrowable();

            if (isThrowable)
            {
                // Sprinting + throwing will cause throwing of half the grenade - solution is to cancel throwing in any case
                if (playerLocomotion.IsSprinting())
                {
                    // A sprinting player cannot throw: any throw under way is cancelled on every
                    // frame of the sprint.
                    var currentGadget = GadgetController.instance.CurrentGadget;
                    currentGadget.CancelThrowing = true;
                    GadgetController.instance.CancelGrenadeThrowing();
                }
                else
                {
                    // IF HOLDING G ENABLE AIMING
                    var currentGadget = GadgetController.instance.CurrentGadget;
                    if (!GadgetController.instance.aimingThrow && LAInput.GetKeyDown(Controls.Spy.UseGadget))
                    {
                        currentGadget.CancelThrowing = false;
                        timeGadgetButton = Time.time;
                        isHoldingGadgetButton = true;
                    }

                    // The hold threshold is 0.25 seconds: a press at t = 10.0 turns on aiming on
                    // the first frame after t = 10.25, and it keeps calling EnableAiming on each
                    // later frame while the key is held.
                    if (isHoldingGadgetButton && Time.time - timeGadgetButton > 0.25f)
                    {
                        GadgetController.instance.EnableAiming();
                    }

                    // IF RELEASED G RELEASE ITEM
                    if (LAInput.GetKeyUp(Controls.Spy.UseGadget))
                    {
                        // The throw happens on release only when no earlier throw is still in
                        // flight and the animation is not in any of these busy states. The hold
                        // flag is cleared either way.
                        if (!currentGadget.IsCanceledThrowing()
                            && GadgetController.instance.thrownGadget == null
                            && !animationController.InThrowState()
                            && !animationController.InPickUpState()
                            && !animationController.NextPickUpState()
                            && !animationController.InDropGunState()
                            && !animationController.InClimbState()
                            && !animationController.InReloadState()
                            && !animationController.InTakedownState()
                            && !animationController.InActivateRadioGadgetArmedState()
                            && !animationController.InUnholsterState()
                            && !animationController.InHolterState())
                        {
                            GadgetController.instance.UseGadget();
                        }

                        isHoldingGadgetButton = false;
                    }

                    // Runs on every frame the gadget key is up, so an aim left active without the
                    // key, or one ended with the cancel key, is cancelled.
                    if (LAInput.GetKeyUp(Controls.Spy.CancelDropItem) || !LAInput.GetKey(Controls.Spy.UseGadget))
                    {
                        if (GadgetController.instance.aimingThrow)
                        {
                            currentGadget.CancelThrowing = true;
                            GadgetController.instance.CancelGrenadeThrowing();
                            isHoldingGadgetButton = false;
                        }
                    }
                }

            }

            // IF BANSHEE ACTIVATE
            else if (GadgetController.instance.CurrentGadget.gadgetType == GadgetType.GadgetBanshee &&
                     !ConversationHandler.IsInDialog())
            {
                var banshee = GadgetController.instance.CurrentGadget;

                // Charges come from the inventory count for this gadget type; at zero, a press
                // posts a localized error message instead of activating.
                if (Inventory.instance.GetAmountGadget(banshee.gadgetType) > 0)
                {
                    // ACTIVATE BANSHEE
                    if (LAInput.GetKeyDown(Controls.Spy.UseGadget) &&
                            !animationController.InDropGunState()
                            && !animationController.InClimbState()
                            && !animationController.InReloadState()
                            && !animationController.InTakedownState()
                            && !animationController.InActivateRadioGadgetArmedState()
                            && !animationController.InUnholsterState()
                            && !animationController.InHolterState()
                    )
                    {
                        banshee.ActivateAction(null);
                    }
                }
                else
                {
                    if (LAInput.GetKeyDown(Controls.Spy.UseGadget))
                    {
                        AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_NoMoreBansheeCharges");
                    }
                }
            }

        }
        else
        {
            //Always cancel grenade throw when HUD pops up
            var currentGadget = GadgetController.instance.CurrentGadget;
            // A HUD or dialog appearing mid-aim cancels the throw on every frame it stays up.
            if (currentGadget != null)
            {
                if (currentGadget.IsThrowable)
                {
                    currentGadget.CancelThrowing = true;
                    GadgetController.instance.CancelGrenadeThrowing();
                }
            }
        }
    }

    private bool IsCurrentGadgetThrowable()
    {
        return GadgetController.instance.CurrentGadget.IsThrowable;
    }

    /// <summary>
    /// Tap and hold are told apart by holdingTime. With a holdingTime of 0.5, a press at t = 2.0
    /// calls TriggerAction(true) on each selected, in-range object once after t = 2.5. A release
    /// before then calls TriggerAction(false) instead, and a release after the hold does nothing.
    /// </summary>
    private void InteractionControls()
    {
        if (GameInfo.IsChatOpened)
        {
            return;
        }

        //Interactable objects control
        if (CanPlayerInteract)
        {
            if (LAInput.GetKeyDown(Controls.Spy.Interact))
            {
                if (InteractionKeyPressedEvent != null)
                {
                    InteractionKeyPressedEvent();
                }

                // Resetting these on every press lets the next hold fire again.
                downTime = Time.time;
                isHolding = false;
                alreadyCalculated = false;
            }

            if (LAInput.GetKey(Controls.Spy.Interact))
            {
                // Refreshed on every held frame so that objects spawned after Awake are included.
                interactableObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
                if (Time.time > downTime + GameParametersReader.instance.holdingTime && !isHolding && !alreadyCalculated)
                {
                    alreadyCalculated = true;
                    isHolding = true;

                    for (var i = 0; i < interactableObjects.Length; i++)
                    {
                        var actionObject = interactableObjects[i].GetComponent<InteractableObject>();
                        if (actionObject == null)
                        {
                            // Objects tagged InteractableObject but lacking the component are
                            // logged and skipped; the release loop skips them without logging.
                            Debug.LogError("Object called: " +
                                           interactableObjects[i].transform.gameObject.name +
                                           " does not contain Interactable Object attached");
                            continue;
                        }

                        if (actionObject.isPlayerInRange)
                        {
                            if (actionObject.isSelected)
                            {
                                actionObject.TriggerAction(true);
                            }
                        }
                    }

                }
            }

            if (LAInput.GetKeyUp(Controls.Spy.Interact) && !isHolding)
            {
                for (var i = 0; i < interactableObjects.Length; i++)
                {
                    var actionObject = interactableObjects[i].GetComponent<InteractableObject>();
                    if (actionObject == null)
                    {
                        continue;
                    }

                    if (actionObject.isPlayerInRange)
                    {
                        if (actionObject.isSelected)
                        {
                            actionObject.TriggerAction(false);
                        }
                    }
                }
            }
        }
    }

    public bool CanPlayerInteract
    {
        get
        {
            // Unity's null check returns false until Init has cached the animation controller,
            // which happens only for agents and IsAlnevan players.
            if (!animationController)
            {
                return false;
            }

            return !IsHUDVisible() && !GadgetController.instance.aimingThrow
                   && !animationController.InThrowState()
                   && !animationController.NextThrowState()
                   && !animationController.InClimbState()
                   && !animationController.InFallingState()
                   && ConversationHandler.instance.ConversationState != ConversationStates.Dialog
                   && (takedownController == null || !takedownController.inTakedown);
        }
    }

    /// <summary>
    /// Toggles between stopped and normal speed. Any scale below 1, such as 0.5, counts as paused
    /// and becomes 1.
    /// </summary>
    public void PauseResumeGame()
    {
        if (Time.timeScale < 1)
        {
            Time.timeScale = 1f;
        }
        else
        {
            Time.timeScale = 0f;
        }
    }

    public void ResumeGameTime()
    {
        // Uses 0.5 as the threshold: a scale of 0.3 becomes 1, while 0.7 is left as it is.
        if (Time.timeScale < .5)
        {
            Time.timeScale = 1f;
        }
    }

    public void PauseGameTime()
    {
        // Mirror of ResumeGameTime: a scale of 0.8 becomes 0, while 0.3 is left as it is.
        if (Time.timeScale > .5)
        {
            Time.timeScale = 0f;
        }
    }

    // Functions that changes following hud layers: PauseMenu, MCMenu and Conversation HUD Camera using ConversationState
    public bool IsHUDVisible()
    {
        // İndependent function to quick access if game is in any kind of menu to enable/disable functions
        GameObject popUp = GameObject.FindGameObjectWithTag("PopupWindow");
        // Stays null when no PopupWindow-tagged object exists, and then the popup clause below is
        // false.
        PopupController popUpController = null;

        if (popUp)
        {
            popUpController = popUp.GetComponent<PopupController>();
        }

        // An unconscious player counts as being in a HUD only when the level's debugDialogCamera
        // flag is set.
        if (!PlayerIsConscious && InfoLevel.instance.debugDialogCamera)
            return true;

        // True if any menu, popup, loading screen, login, tutorial, pause, elevator, hacker view,
        // lockpicking, dialog options, keypad, level transition, readable popup or mission
        // evaluation is up. Each call repeats the tag lookups, and Update may call it several
        // times per frame.
        return MissionSelectionLoadoutHandler.instance != null && MissionSelectionLoadoutHandler.instance.IsEnabled
            || popUpController && popUpController.PauseIfVisible
            || GameObject.FindGameObjectWithTag("LoadingScreen") != null
            || PCLoginHUD.instance.IsEnabled
            || OptionsVisible
            || _tutorialPrompt
            || _isPausemenuVisible
            || _isElevatorHUDActive
            || _isHackerViewActive
            || LockPickingHUD.instance.IsVisible
            || ConversationHUDManager.instance.IsShowingOptions
            || KeyPadNumHUDHandler.instance.IsVisible
            || LevelTransitionAgentPopup.instance.IsVisible
            || ReadableIObjectPopUp.instance.IsVisible
			|| Popup.IsDisplayingPopup
            || (MissionEvaluationManager.instance != null
                && MissionEvaluationManager.instance.isShowingEvaluation);
    }

    /// <summary>
    /// Returns false, without caching anything, when no player or no HealthBase is found, so the
    /// lookup is tried again on the next call.
    /// </summary>
    private bool PlayerIsConscious
    {
        get
        {
            if (_playerHealthBase == null)
            {
                GameObject player = GameInfoHelper.GetPlayerGameObject();

                if (player == null)
                {
                    return false;
                }

                _playerHealthBase = player.GetComponent<HealthBase>();

                if (_playerHealthBase == null)
                {
                    return false;
                }
            }

            return _playerHealthBase.IsConscious();
        }
    }

    #region Misc

    /// <summary>
    /// General checks apply to every role. The agent checks mirror most of IsHUDVisible plus
    /// consciousness and conversations that disable toggling. Entering hacker view sets the role to
    /// MC for players who are not IsAlnevan, so switching back passes only the general checks.
    /// </summary>
    private bool CanToggleHackerView
    {
        get
        {
            if (!this.SwitchingViewEnabled)
            {
                return false;
            }

            if (!MissionFlowManager.gameHasStarted)
            {
                return false;
            }

			// Coop with other players never toggles views here; only solo coop and other modes
			// continue.
			if (GameInfo.gameMode == GameMode.MultiCoop && !GameInfo.IsOnlyPlayerInCoop)
			{
				return false;
			}

            if (PCLoginHUD.instance.IsEnabled)
            {
                return false;
            }

            if (NetworkViewLogic.instance.EmailClient.IsEmailClientEnabled())
            {
                return false;
            }

            if (GameInfo.IsChatOpened)
            {
                return false;
            }

            // Agent Specific: Conditions
            if (GameInfo.gameRole == GameRole.Agent)
            {
                if (!PlayerIsConscious)
                {
                    return false;
                }

                if (MissionSelectionLoadoutHandler.instance != null && MissionSelectionLoadoutHandler.instance.IsEnabled)
                {
                    return false;
                }

                if (OptionsVisible)
                {
                    return false;
                }

                if (_tutorialPrompt)
                {
                    return false;
                }

                if (_isPausemenuVisible)
                {
                    return false;
                }

                if (_isElevatorHUDActive)
                {
                    return false;
                }

                if (_isHackerViewActive)
                {
                    return false;
                }

                if (LockPickingHUD.instance.IsVisible)
                {
                    return false;
                }

                if (KeyPadNumHUDHandler.instance.IsVisible)
                {
                    return false;
                }

                if (LevelTransitionAgentPopup.instance.IsVisible)
                {
                    return false;
                }
                if (ReadableIObjectPopUp.instance.IsVisible)
                {
                    return false;
                }
                if (MissionEvaluationManager.instance != null && MissionEvaluationManager.instance.isShowingEvaluation)
                {
                    return false;
                }
                // A conversation playback can forbid switching through its DisablesViewToggle
                // flag.
                if (ConversationHandler.instance != null && ConversationHandler.instance.DisplayedPlaybackContext != null && ConversationHandler.instance.DisplayedPlaybackContext.DisablesViewToggle)
                {
                    return false;
                }
            }
            return true;
        }
    }

    #endregion
}
