/*
 * Backs the manual security-camera panel: UI buttons and key events act on the selected
 * CurrentCamera, switching it between manual and auto, disabling or restoring it, and steering its
 * rotation. Assigning CurrentCamera copies that camera's mode and disabled state into the two
 * toggles, so the panel shows the selected camera. In multiplayer, taking manual control sends a
 * ToggleOwner RPC with the local player ID, releasing it sends 0, and coop games also broadcast
 * the mode change. Awake sets a static instance for other scripts.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ManualCameraController : Photon.MonoBehaviour {

	public SecurityCamInteractable _currentCamera;
	public SecurityCamInteractable _previousCamera;

	public UIToggle OnOffToggle;
	public UIToggle CameraDisableToggle;
	public UIToggle CameraDeactivateToggle;

	public static ManualCameraController instance;

    public delegate void ToggleCameraModeHandler();
    public event ToggleCameraModeHandler ToggleCameraModeEvent;


    public UISprite AutoBotton;
    public UISprite UpBotton;
    public UISprite DownBotton;
    public UISprite RightBotton;
    public UISprite LeftBotton;

	[HideInInspector]
	public SecurityCamInteractable CurrentCamera
	{
		get { return _currentCamera; }
		set
		{
			_currentCamera = value;
			// A null assignment clears the selection but leaves the toggles showing the last
			// camera.
			if (_currentCamera != null)
			{
				OnOffToggle.value = _currentCamera.cameraMode == SecurityCamInteractable.SecurityCamMode.Manual ? true : false;
				CameraDisableToggle.value = _currentCamera.cameraState == SecurityCamInteractable.SecurityCamStates.Disabled ? true : false;
			}
		}
	}

	private void Awake()
	{
		instance = this;

        AutoBotton = OnOffToggle.GetComponent<UISprite>();
	}

    private void Start()
    {
        // These subscriptions stay in place after Start deactivates the GameObject, so the keys
        // still reach these handlers.
        PlayerControls.instance.DisableCameraPressedEvent += new PlayerControls.DisableCameraPressedHandler(DisableCameraKey);
        PlayerControls.instance.ReturnCameraFeedPressedEvent += new PlayerControls.ReturnCameraFeedPressedHandler(DeactivateCameraKey);        
        NGUITools.SetActive(gameObject, false);
    }


    // Update is called once per frame
    void Update () 
    {
        
    }

	public void CutFeed()
	{
        // Destroyed cameras are left alone; the mode follows OnOffToggle, with on meaning Manual.
        if (CurrentCamera != null && CurrentCamera.cameraState != SecurityCamInteractable.SecurityCamStates.Destroyed)
        {
            CurrentCamera.cameraMode = OnOffToggle.value ? SecurityCamInteractable.SecurityCamMode.Manual : SecurityCamInteractable.SecurityCamMode.Auto;
            if (GameInfo.gameMode == GameMode.MultiCoop){
                CurrentCamera.photonView.RPC("ToggleManualCamera",PhotonTargets.All,OnOffToggle.value);
            }

            if (GameInfo.IsMulti()){
                SwitchOwner(OnOffToggle.value);
            }

            // Subscribers hear the event only when the camera's mode has been written.
            if (ToggleCameraModeEvent != null)
                ToggleCameraModeEvent();
        }
	}

    public void DeactivateCamera()
    {
        DeactivateCameraKey();
    }

    public void DeactivateCameraKey()
    {
        if (CurrentCamera != null)
        {            
            NetworkViewLogic.instance.DeactivateCamera();
        }
    }

    public void DisableCameraKey()
    {
        Debug.Log("DisableCameraKey()");
        if (CurrentCamera != null)
        {     
            // The key flips the manual/auto toggle of the selected camera.
            OnOffToggle.value = !OnOffToggle.value;
        }
        
    }

	public void DisableCamera()
	{
		if (CurrentCamera != null)
		{
			if (CameraDisableToggle.value)
			{
				// previousState is saved before the overwrite, so re-enabling can restore, for
				// example, Alarm; a camera that is already Disabled keeps its saved state.
				if (CurrentCamera.cameraState != SecurityCamInteractable.SecurityCamStates.Disabled)
				{
					CurrentCamera.previousState = CurrentCamera.cameraState;
                    Debug.Log(string.Format("Disable camera {0} and the state is:{1} ",CurrentCamera.tag,CurrentCamera.cameraState));
                    Debug.Log("Setting camera mode to DISABLED");
					CurrentCamera.cameraState = SecurityCamInteractable.SecurityCamStates.Disabled;
                    CurrentCamera.SetNewCameraState(SecurityCamInteractable.SecurityCamStates.Disabled);
                    Debug.Log(string.Format("Disable camera {0} and the state is: {1} after change state.", CurrentCamera.tag,CurrentCamera.cameraState));

				}
			}
			else if (!CameraDisableToggle.value && CurrentCamera.cameraState == SecurityCamInteractable.SecurityCamStates.Disabled)
			{
				// This branch runs only when the toggle is off and the camera is disabled; other
				// combinations change nothing.
				var prevState = CurrentCamera.previousState;
                Debug.Log(string.Format("Enable camera {0} and the state is: {1} change state.", CurrentCamera.tag,CurrentCamera.cameraState));
				CurrentCamera.cameraState = prevState;
                Debug.Log("Setting camera mode to " + prevState);
                CurrentCamera.SetNewCameraState(prevState);
                Debug.Log(string.Format("Enable camera {0} and the state is: {1} after change state.", CurrentCamera.tag, CurrentCamera.cameraState));
			}
		}
	}

	public void SetToggle(bool enable)
	{
		if (OnOffToggle != null)
		{
			OnOffToggle.value = enable;
		}

		if (GameInfo.IsMulti())
		{
			// Ownership follows the toggle, so in multiplayer this needs a non-null CurrentCamera.
			SwitchOwner(enable);
		}
	}

	private void SwitchOwner(bool enable)
	{
		if (enable)
		{
			// PhotonTargets.All includes the sender, so the local copy of the camera updates
			// through the same RPC.
			CurrentCamera.photonView.RPC("ToggleOwner", PhotonTargets.All, PhotonNetwork.player.ID);
		}
		else
		{
			CurrentCamera.photonView.RPC("ToggleOwner", PhotonTargets.All, 0);
		}
	}

	#region Camera controls

	public void StartRotateLeft()
	{
		if (CurrentCamera != null)
		{
			// Starting any rotation also puts the camera into manual mode; the Stop methods below
			// only clear the rotation flag and leave it manual.
			CurrentCamera.SetRotateLeft(true);
			SetToggle(true);
		}
	}

	public void StartRotateRight()
	{
		if (CurrentCamera != null)
		{
			CurrentCamera.SetRotateRight(true);
			SetToggle(true);
		}
	}

	public void StartRotateUp()
	{
		if (CurrentCamera != null)
		{
			CurrentCamera.SetRotateUp(true);
			SetToggle(true);
		}
	}

	public void StartRotateDown()
	{
		if (CurrentCamera != null)
		{
			CurrentCamera.SetRotateDown(true);
			SetToggle(true);
		}
	}

	public void StopRotateLeft()
	{
		if (CurrentCamera != null)
			CurrentCamera.SetRotateLeft(false);
	}

	public void StopRotateRight()
	{
		if (CurrentCamera != null)
			CurrentCamera.SetRotateRight(false);
	}

	public void StopRotateUp()
	{
		if (CurrentCamera != null)
			CurrentCamera.SetRotateUp(false);
	}

	public void StopRotateDown()
	{
		if (CurrentCamera != null)
			CurrentCamera.SetRotateDown(false);
	}

	#endregion
}
