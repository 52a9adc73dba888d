/*
 * Positions and rotates this camera each frame from a CameraMode object chosen by the player's
 * state. LateUpdate, once the game has started and the local role qualifies, either blends from
 * currentCameraMode toward a pending newCameraMode or calls UpdateCameraMode to pick a mode type,
 * then applies that mode's shake. currentCameraMode stays null until Init runs, which creates the
 * starting chase mode and caches the player and camera components the selection reads. Dialog
 * camera properties passed in through UpdateDialogCamera are stored and reapplied whenever a
 * dialog mode is created. SaveData and LoadData store and restore the colour-level values of
 * CC_Levels components as keyed strings.
 */
using Prime31;
using System;
using System.Text;
using System.Globalization;
using EnumOptimization.Generics;
using UnityEngine;
using Photon;

[RequireComponent(typeof(Camera))]
public class AgentCameraController : Photon.MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it refers to the last controller that woke.
	/// </summary>
	public static AgentCameraController instance;
	
	public bool IsInitialized;
	
	/// <summary>
	/// True only in the editor when the level asks for it; it is set in Start and refreshed by
	/// UpdateCameraMode while a dialog runs.
	/// </summary>
	private bool debugDialogCamera = false;
	public DialogCameraInstance dialogCamera;
	
	/// <summary>
	/// When false, LateUpdate does no camera work unless the level's debugDialogCamera flag is set.
	/// </summary>
	public bool toggleCamera = true;

	public Vector3 LockPickPlayerPosition;
	public Transform LockPickDoor;

	/// <summary>
	/// Drives the camera pose; replaced directly on instant switches and by newCameraMode when a
	/// blend completes.
	/// </summary>
	[HideInInspector]public CameraMode currentCameraMode;
	/// <summary>
	/// Non-null only while a blend is running; IsInTransition reports exactly this.
	/// </summary>
	[HideInInspector]public CameraMode newCameraMode;
	[HideInInspector]public bool blending = false;

	private AgentCoverController agentCoverController;
	private AgentLocomotionController agentLocomotion;
	private ZoomController zoomController;
	private TakedownController takedownController;
	private AgentAnimationController animationController;
	
	/// <summary>
	/// Blend progress from 0 to 1, reset to 0 when a blend starts and advanced by deltaTime /
	/// blendTime each frame.
	/// </summary>
	private float blend;
	
	public DepthOfFieldController DOFController { get; private set; }
	
	private void Awake()
	{
		instance = this;
	}

	public bool DebugDialogCamera { get { return this.debugDialogCamera; } }
	
	private void Start()
	{
		//Do not remove from Start()
		this.debugDialogCamera = Application.isEditor && InfoLevel.instance.debugDialogCamera;
	}

    /// <summary>
    /// InfoLevel.Init runs on every call; everything after the IsInitialized guard runs once. The
    /// zoom and depth-of-field controllers are initialised only after all references are cached.
    /// </summary>
    public void Init() 
    {
        GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<InfoLevel>().Init();//just to be safe

        if (IsInitialized)
            return;

        this.GetComponent<CrossHair>().Init();//init here as not set to monobehaviour
		
		GameObject player = GameInfoHelper.GetPlayerGameObject();
        // Starting mode; UpdateCameraMode switches away from it once another state applies.
        this.currentCameraMode = new ChaseCameraMode();
		this.agentCoverController = player.GetComponent<AgentCoverController>();
		this.agentLocomotion = player.GetComponent<AgentLocomotionController>();
		this.zoomController = this.GetComponent<ZoomController>();
		this.takedownController = player.GetComponent<TakedownController>();
		this.animationController = player.GetComponent<AgentAnimationController>();
		this.DOFController = this.GetComponent<DepthOfFieldController>();
		
		this.zoomController.Init();
		this.DOFController.Init();
		
		IsInitialized = true;
	}
	
	private void LateUpdate()
	{
		if(MissionFlowManager.gameHasStarted)
		{
			if(GameInfo.gameRole == GameRole.Agent || GameInfo.IsAlnevan || GameInfo.IsHackerInDialogue)
			{
				if(toggleCamera || InfoLevel.instance.debugDialogCamera)
				{				
					// Both modes compute their pose every frame, so the blend follows targets that
					// move during it.
					if(newCameraMode != null)
					{
						Quaternion oldCurrentCameraRotation = currentCameraMode.CalculateCameraRotation();
						Vector3    oldCurrentCameraPosition = currentCameraMode.CalculateCameraPosition();
						Quaternion newCurrentCameraRotation = newCameraMode.CalculateCameraRotation();
						Vector3    newCurrentCameraPosition = newCameraMode.CalculateCameraPosition();
						
						// The pose uses the blend value from before this frame's increment, so the
						// frame that completes the blend still shows a mix; the next frame takes
						// the else branch.
						transform.rotation = Quaternion.Lerp(oldCurrentCameraRotation, newCurrentCameraRotation, blend);
						transform.position = Vector3.Lerp   (oldCurrentCameraPosition, newCurrentCameraPosition, blend);
						
						// Blends take 0.25 s by default and 0.1 s when either side is a zoom or
						// throw mode.
						float blendTime = 0.25f;
						if(newCameraMode.GetType() == typeof(ZoomCameraMode))
						{
							blendTime = 0.1f;
						}
						
						if(currentCameraMode.GetType() == typeof(ZoomCameraMode))
						{
							blendTime = 0.1f;
						}
						
						if(newCameraMode.GetType() == typeof(ThrowCameraMode))
						{
							blendTime = 0.1f;
						}
						
						if(currentCameraMode.GetType() == typeof(ThrowCameraMode))
						{
							blendTime = 0.1f;
						}
						
						// Example: blendTime 0.25 at 60 fps adds about 0.0667 per frame, finishing
						// in about 15 frames; at 0.1 it finishes in about 6.
						blend += Time.deltaTime * (1 / blendTime);
						
						// No new mode is chosen during a blend, because UpdateCameraMode runs only
						// in the else branch.
						if(blend >= 1)
						{
							this.currentCameraMode = newCameraMode;
							this.newCameraMode = null;
							this.blending = false;
						}
					}
					else
					{
						// This may switch currentCameraMode or start a blend; if a blend starts,
						// this frame still applies the current mode's pose.
						UpdateCameraMode();
						
						transform.rotation = currentCameraMode.CalculateCameraRotation();
						transform.position = currentCameraMode.CalculateCameraPosition();
					}
									
					// Shake and Update run on currentCameraMode in both branches, including
					// mid-blend; the incoming mode is not updated here.
					currentCameraMode.UpdateTemporaryShake();
					currentCameraMode.Update();
					// Rolls around the view axis after the pose is set, so shake adds to the
					// mode's rotation.
					transform.Rotate(transform.forward, currentCameraMode.CalculateCameraShake());
				}
			}
		}
	}

    /// <summary>
    /// Records the pose held before lockpicking began; it is restored when a later selection
    /// chooses the chase mode.
    /// </summary>
    bool isPrevCamLockpicking = false;
    Quaternion prevRotation;
    Vector3 prevPosition;
    Vector2 _prevV2Rotation;

    /// <summary>
    /// The last properties passed to UpdateDialogCamera, applied again each time a DialogCameraMode
    /// is created.
    /// </summary>
    CameraProperties _currentDialogCameraProperties;

    /// <summary>
    /// Checks states in priority order and takes the first match: lockpicking HUD, dialog, zooming,
    /// then view-dependent modes. A changed type is either swapped in at once or started as a
    /// blend.
    /// </summary>
    private void UpdateCameraMode()
	{
        Type type = null;
		
		if(LockPickingHUD.instance.IsVisible)
		{
			type = typeof(LockpickingCameraMode);
            // Saves only on the first lockpicking frame, so later frames do not overwrite the
            // saved pose with the lockpicking pose.
            if (!isPrevCamLockpicking)
            {
                isPrevCamLockpicking = true;
                prevRotation = transform.localRotation;
                prevPosition = transform.position;
                _prevV2Rotation = currentCameraMode != null ? currentCameraMode.rotation : Vector2.zero;
            }
		}
		else if(ConversationHandler.instance.ConversationState == ConversationStates.Dialog)
		{
			if(Application.isEditor)
			{
				this.debugDialogCamera = InfoLevel.instance.debugDialogCamera;
			}
			
			type = typeof(DialogCameraMode);
		}
		else if(zoomController != null && zoomController.isZooming)
		{
			type = typeof(ZoomCameraMode);
		}
		else if(GameInfo.MCGameView != MCView.Alnevan3rdPerson)
		{
			// Outside the Alnevan3rdPerson view, the order is detached cheat camera, takedown,
			// crouched cover, standing cover, throw aiming, then chase.
			if(CheatManager.instance.detachedCamera)
			{
				type = typeof(DetachedCamera);
			}
			else if(takedownController.inTakedown)
			{
				type = typeof(TakedownCameraMode);
			}
			else if(InCover() && agentLocomotion.isCrouching)
			{
				type = typeof(CrouchCoverCameraMode);
			}
			else if(InCover() && !agentLocomotion.isCrouching)
			{
				type = typeof(StandCoverCameraMode);
			}
            else if (GadgetController.instance.aimingThrow)
            {
                type = typeof(ThrowCameraMode);
            }
            else
			{
				type = typeof(ChaseCameraMode);
                // The saved pose is restored only when chase is chosen; leaving lockpicking for
                // another mode keeps the flag set until then.
                if (isPrevCamLockpicking)
                {
                    isPrevCamLockpicking = false;
                    transform.rotation = Quaternion.Euler(prevRotation.eulerAngles.x, prevRotation.eulerAngles.y, prevRotation.eulerAngles.z);
                    transform.position = prevPosition;
                    if(currentCameraMode != null)
                        currentCameraMode.rotation = _prevV2Rotation;
                }
			}
		}
		else
		{
			if(isPrevCamLockpicking)
			{
				isPrevCamLockpicking = false;
				
				transform.rotation = Quaternion.Euler(
					prevRotation.eulerAngles.x, prevRotation.eulerAngles.y, prevRotation.eulerAngles.z);
				transform.position = prevPosition;
                if (currentCameraMode != null)
                    currentCameraMode.rotation = _prevV2Rotation;
            }
			type = typeof(ChaseCameraMode);
		}
        
		// A switch happens only when the type differs and no blend is pending.
		if(currentCameraMode != null)
		{
			if(currentCameraMode.GetType() != type && newCameraMode == null)
			{
                if (IsNotBlendingCamera(type))
                {
                    // Each switch creates a fresh instance through its parameterless constructor,
                    // so per-mode state such as rotation starts anew.
                    this.currentCameraMode =     Activator.CreateInstance(type) as CameraMode;
                    if (currentCameraMode is DialogCameraMode)
                        this.UpdateDialogCamera(_currentDialogCameraProperties);
                } else {
                    blend = 0;
                    blending = true;
                    this.newCameraMode =  Activator.CreateInstance(type) as CameraMode;
                    if (newCameraMode is DialogCameraMode)
                        this.UpdateDialogCamera(_currentDialogCameraProperties);
                }
			}
		}
	}

	/// <summary>
	/// Also true while an enter-cover animation plays, so the cover camera is chosen before inCover
	/// is set.
	/// </summary>
	private bool InCover()
	{
		return agentCoverController.inCover || animationController.InEnterCoverLeftState() || animationController.InEnterCoverRightState();
	}
    /// <summary>
    /// True when either the target or the current mode is dialog or lockpicking; those switches are
    /// instant. Example: chase to dialog switches at once, while zoom to chase blends.
    /// </summary>
    private bool IsNotBlendingCamera(Type type)
    {
        return type == typeof(DialogCameraMode) || currentCameraMode.GetType() == typeof(DialogCameraMode) && type != typeof(DialogCameraMode)
            || type == typeof(LockpickingCameraMode) || currentCameraMode.GetType() == typeof(LockpickingCameraMode) && type != typeof(LockpickingCameraMode);
    }

    /// <summary>
    /// Init runs first so this works before the camera is set up. Props are stored, then applied
    /// directly if a dialog mode is active; otherwise mode selection runs, and it applies them if
    /// it creates a dialog mode.
    /// </summary>
    public void UpdateDialogCamera(CameraProperties camProps)
    {
        this.Init();

        _currentDialogCameraProperties = camProps;

        if(currentCameraMode != null && currentCameraMode.GetType() == typeof(DialogCameraMode))
            (this.currentCameraMode as DialogCameraMode).UpdateDialogCamera(camProps);
		else
			this.UpdateCameraMode();
    }

	/// <summary>
	/// Throws if Init has not run, since currentCameraMode is still null then.
	/// </summary>
	public float GetYRotation()
	{
		return currentCameraMode.GetYRotation();
	}

	/// <summary>
	/// True only in detached mode whose locked flag is false.
	/// </summary>
	public bool IsCameraDetachedAndUnlocked
	{
        get { return (currentCameraMode as DetachedCamera) != null && !(currentCameraMode as DetachedCamera).locked; }
    }
	
	public bool IsInTransition()
	{
		return this.newCameraMode != null;
	}
	
	private void OnDrawGizmos()
	{
		if(newCameraMode != null)
		{
			Gizmos.color = Color.magenta;
			
			Gizmos.DrawSphere(currentCameraMode.CalculateCameraPosition(), 0.1f);
			Gizmos.DrawSphere(newCameraMode.CalculateCameraPosition(), 0.1f);
		}
		
		if(currentCameraMode != null && currentCameraMode.GetType() == typeof(DialogCameraMode))
		{
			(this.currentCameraMode as DialogCameraMode).OnDrawGizmos();
		}
	}

	/// <summary>
	/// Changes only the current mode instance; a later switch creates a new mode without this
	/// override.
	/// </summary>
	public void OverrideCameraXRotation(float x)
	{
		currentCameraMode.rotation.x = x;
	}

    /// <summary>
    /// Writes nine colour-level values from the CC_Levels on this object, keyed by CameraSavedData
    /// names; LoadData reads the same keys.
    /// </summary>
    public void SaveData(ref MissionSaveData data)
    {
        CC_Levels cc = this.GetComponent<CC_Levels>();

        StringBuilder sb = SaveSerialization.GetNewSerializer();

        SaveSerialization.Append(ref sb, CameraSavedData.inputGammaR.ToString(), cc.inputGammaR);
        SaveSerialization.Append(ref sb, CameraSavedData.inputGammaG.ToString(), cc.inputGammaG);
        SaveSerialization.Append(ref sb, CameraSavedData.inputGammaB.ToString(), cc.inputGammaB);

        SaveSerialization.Append(ref sb, CameraSavedData.inputMaxR.ToString(), cc.inputMaxR);
        SaveSerialization.Append(ref sb, CameraSavedData.inputMaxG.ToString(), cc.inputMaxG);
        SaveSerialization.Append(ref sb, CameraSavedData.inputMaxB.ToString(), cc.inputMaxB);

        SaveSerialization.Append(ref sb, CameraSavedData.inputMinR.ToString(), cc.inputMinR);
        SaveSerialization.Append(ref sb, CameraSavedData.inputMinG.ToString(), cc.inputMinG);
        SaveSerialization.Append(ref sb, CameraSavedData.inputMinB.ToString(), cc.inputMinB);

        data.ccLevelsInfo = sb.ToString();
    }

    public virtual void LoadData(SaveDictionary saveDict)
    {
        // The true argument includes inactive children, and every component found receives the
        // same values.
        CC_Levels[] cc = this.GetComponentsInChildren<CC_Levels>(true);

        for (int i = 0; i < cc.Length; i++)//necessary because they don't really release until a certain object condition is met and this fixes the reference items
        {
            // Invariant culture keeps the decimal point independent of the player's locale.
            cc[i].inputGammaR = float.Parse(saveDict[CameraSavedData.inputGammaR.ToString()], CultureInfo.InvariantCulture.NumberFormat);
            cc[i].inputGammaG = float.Parse(saveDict[CameraSavedData.inputGammaG.ToString()], CultureInfo.InvariantCulture.NumberFormat);
            cc[i].inputGammaB = float.Parse(saveDict[CameraSavedData.inputGammaB.ToString()], CultureInfo.InvariantCulture.NumberFormat);
            cc[i].inputMaxR = float.Parse(saveDict[CameraSavedData.inputMaxR.ToString()], CultureInfo.InvariantCulture.NumberFormat);
            cc[i].inputMaxG = float.Parse(saveDict[CameraSavedData.inputMaxG.ToString()], CultureInfo.InvariantCulture.NumberFormat);
            cc[i].inputMaxB = float.Parse(saveDict[CameraSavedData.inputMaxB.ToString()], CultureInfo.InvariantCulture.NumberFormat);
            cc[i].inputMinR = float.Parse(saveDict[CameraSavedData.inputMinR.ToString()], CultureInfo.InvariantCulture.NumberFormat);
            cc[i].inputMinG = float.Parse(saveDict[CameraSavedData.inputMinG.ToString()], CultureInfo.InvariantCulture.NumberFormat);
            cc[i].inputMinB = float.Parse(saveDict[CameraSavedData.inputMinB.ToString()], CultureInfo.InvariantCulture.NumberFormat);
        }
    }

    /// <summary>
    /// Member names become save keys through ToString, so renaming a member changes the keys that
    /// existing saves are read with.
    /// </summary>
    public enum CameraSavedData
    {
        inputGammaR,
        inputGammaG,
        inputGammaB,

        inputMaxR,
        inputMaxG,
        inputMaxB,

        inputMinR,
        inputMinG,
        inputMinB
    }
}
