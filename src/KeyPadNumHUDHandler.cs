/*
 * Singleton that owns the keypad HUD. It holds the code typed so far, mirrors it on the screen
 * label, shows or hides the HUD for one SecurityKeyPad at a time, and plays keypad and door-unlock
 * sounds. While IsGivingFeedBack is set, button edits are refused until EndFeedBackAndClean resets
 * the flag and label. ShowKeyPadHUD must run before DeactivateKeyPadHUD, which uses the active
 * keypad.
 */
using UnityEngine;
public class KeyPadNumHUDHandler : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake; KeyPadButton reaches the handler only through this field.
    /// </summary>
    public static KeyPadNumHUDHandler instance;
    private bool isKeyPadHUDVisible;
    private string currentIntroducedPwd;

    public UILabel keypadScreen;
    /// <summary>
    /// Set by ShowKeyPadHUD and kept after the HUD closes.
    /// </summary>
    private SecurityKeyPad currentActiveKeyPad;
    private bool isGivingFeedBack;


    [SerializeField]
    private SECTR_AudioCue _numPadSuccessCue;
    [SerializeField]
    private SECTR_AudioCue _numPadErrorCue;
    [SerializeField]
    private SECTR_AudioCue _securityDoorUnlockedCue;
    [SerializeField]
    private SECTR_AudioCue _regularDoorUnlockedCue;


    #region Properties
    public bool IsVisible {
        get { return isKeyPadHUDVisible; }
    }

    public string CurrentIntroducedPwd {
        get { return currentIntroducedPwd; }
    }

    public SecurityKeyPad CurrentActiveKeyPad {
        get { return currentActiveKeyPad; }
    }

    public bool IsGivingFeedBack {
        get { return isGivingFeedBack; }
        set { isGivingFeedBack = value; }
    }
    #endregion

    /// <summary>
    /// The code starts as an empty string rather than null, so the Length and concatenation calls
    /// below work from the first input.
    /// </summary>
    void Awake() {
        currentIntroducedPwd = string.Empty;
        instance = this;
    }

    // Use this for initialization
    void Start(){ 
        // Start needs the PlayerControls and ConversationHandler instances to exist. Escape and
        // entering a dialog close the HUD, and the delete-text key removes a digit. The object is
        // then hidden until ShowKeyPadHUD.
        PlayerControls.instance.EscapeKeyPressedEvent += DeactivateHUDIfVisible;
        PlayerControls.instance.DeleteTextKeyPressedEvent += RemoveDigitIfVisible;
        ConversationHandler.instance.EnterDialogEvent += DeactivateHUDIfVisible;

        this.transform.gameObject.SetActive(false);
    }
	
    // Deactivate the HUD is visible at the moment 
    public void DeactivateHUDIfVisible() {
        if(this.IsVisible)
            DeactivateKeyPadHUD();
    }

    public void RemoveDigitIfVisible() {
        if (this.IsVisible)
        {
            this.RemoveLastDigit();
        }
    }

    public void AddNewDigit(string digit) {
        if (!isGivingFeedBack) {
            currentIntroducedPwd += digit;
            keypadScreen.text = currentIntroducedPwd;
        }
    }

    public void ClearAll() {
        if (isGivingFeedBack || string.IsNullOrEmpty(CurrentIntroducedPwd))
            return;

        currentIntroducedPwd = string.Empty;
        keypadScreen.text = LocalizationGUI.instance.Localized_Data["KeyPad_EnterCode"];
    }

    public void ClearOne() {
        if (isGivingFeedBack || string.IsNullOrEmpty(CurrentIntroducedPwd))
            return;

        // "123" becomes "12". Removing the only digit leaves "" and brings back the localized
        // enter-code prompt.
        string tmp = currentIntroducedPwd.Substring(0, currentIntroducedPwd.Length - 1);

        currentIntroducedPwd = tmp;
        if (string.IsNullOrEmpty(tmp))
        {
            keypadScreen.text = LocalizationGUI.instance.Localized_Data["KeyPad_EnterCode"];
        }
        else
        {
            keypadScreen.text = tmp;
        }
           
    }

    /// <summary>
    /// Reached from the delete-text key and, unlike ClearOne, it does not check IsGivingFeedBack.
    /// Removing the only digit leaves a blank label; the prompt appears only when the code was
    /// already empty.
    /// </summary>
    public void RemoveLastDigit() {

        if (currentIntroducedPwd.Length > 0) {
            currentIntroducedPwd = currentIntroducedPwd.Remove(currentIntroducedPwd.Length - 1);

            keypadScreen.text = currentIntroducedPwd;
            Debug.Log("KeyPad_EnterCode");
        } else {
            Debug.Log("KeyPad_EnterCode");
            keypadScreen.text = LocalizationGUI.instance.Localized_Data["KeyPad_EnterCode"];
        }
    }

    public void RemoveAllDigits() {
        Debug.LogError("RemoveAllDigits");
        keypadScreen.text = currentIntroducedPwd = string.Empty;
    }


    public void CleanLabel() {
        currentIntroducedPwd = string.Empty;
        keypadScreen.text = LocalizationGUI.instance.Localized_Data["KeyPad_EnterCode"];
    }

    public void ShowFeedbackText(string s) {
        keypadScreen.text = s;
    }


    public void PlaySuccessSound() {
        JallaTec.Factory.NewWithHighestPriority(_numPadSuccessCue).InstantiateAndPlay();
    }

    public void PlayErrorSound() {
        JallaTec.Factory.NewWithHighestPriority(_numPadErrorCue).InstantiateAndPlay();
    }

    /// <summary>
    /// Door cues are parented to the door and routed to the level SFX bus. The keypad success and
    /// error cues above use the highest-priority factory with no parent.
    /// </summary>
    public void PlaySecurityDoorUnlockedCue(DoorManager doorManager) {
        JallaTec.Factory.New(_securityDoorUnlockedCue).SetParent(doorManager.transform).SetAudioBus(AudioBusManager.GetLevelSFXBus()).InstantiateAndPlay();
    }
    
    public void PlayRegularDoorUnlockedCue(DoorManager doorManager) {
        JallaTec.Factory.New(_regularDoorUnlockedCue).SetParent(doorManager.transform).SetAudioBus(AudioBusManager.GetLevelSFXBus()).InstantiateAndPlay();
    }

    public void EndFeedBackAndClean() {
        IsGivingFeedBack = false;
        CleanLabel();
    }
        	

    /// <summary>
    /// Hides the keypad's prompt and sets toggleCamera to false on the controller of the
    /// AgentCamera-tagged object before showing the HUD.
    /// </summary>
    public void ShowKeyPadHUD(SecurityKeyPad currentKeyPad) {
        currentActiveKeyPad = currentKeyPad;

        currentActiveKeyPad.RemovePromptMessage();

        GameObject.FindGameObjectWithTag("AgentCamera").GetComponent<AgentCameraController>().toggleCamera = false;

        this.transform.gameObject.SetActive(true);
        isKeyPadHUDVisible = true;
    }

    public void DeactivateKeyPadHUD() { 
        isKeyPadHUDVisible = false;

        // A keypad left in BeingHacked returns to Normal on close. Only Normal keypads get their
        // prompt back, so keypads in any other state stay without one.
        if (currentActiveKeyPad.currentKeyPadState == SecurityKeyPad.SecurityKeyPadStates.BeingHacked)
            currentActiveKeyPad.currentKeyPadState = SecurityKeyPad.SecurityKeyPadStates.Normal;

        CleanLabel();

        GameObject.FindGameObjectWithTag("AgentCamera").GetComponent<AgentCameraController>().toggleCamera = true;

        if (currentActiveKeyPad.currentKeyPadState == SecurityKeyPad.SecurityKeyPadStates.Normal)
            currentActiveKeyPad.SendPromptMessage();

        this.transform.gameObject.SetActive(false);
    }
}
