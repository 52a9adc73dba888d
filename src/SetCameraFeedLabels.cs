/*
 * Fills the text of a camera feed's overlay labels: name, location, state and a ticking mission
 * clock. Each label takes its text from currentCamera if set, else from brokenCamera, else from a
 * mission-control default. Assigning either field and calling UpdateCameraLabels therefore changes
 * the whole overlay. Start refreshes the labels once and again whenever NetworkViewLogic reports a
 * camera accessed or disconnected, and it rewrites the timestamp every second.
 */
using System.Text;
using UnityEngine;

public class SetCameraFeedLabels : MonoBehaviour {

	public string missionControlCameraName;
	public string camSerial;
	public UILabel cameraName;
	public UILabel location;
	public UILabel timeStamp;
	public UILabel CameraDisabledLabel;
    public UILabel CameraState;
    public UILabel CameraTimerLabel;


	public SecurityCamInteractable currentCamera;
	public SecurityCameraInfo brokenCamera;
    private InfoLevel infoLevel;

    private bool infoLevelHasInit;

	void Awake () {
		
        // These three labels start blank; of them, only the state label is filled by the refresh
        // below.
        CameraDisabledLabel.text = CameraState.text = CameraTimerLabel.text = string.Empty;
	}

    public void Start() {
        UpdateCameraLabels();
        NetworkViewLogic.instance.CameraAccessedEvent += new NetworkViewLogic.CameraHackedHandler(UpdateCameraLabels);
        NetworkViewLogic.instance.CameraDisconnectedEvent += new NetworkViewLogic.CameraDisconnectedHandler(UpdateCameraLabels);
        SetTimeStamp();
        // The first tick comes after half a second, then one each second; the direct call above
        // keeps the clock from showing blank until then.
        InvokeRepeating("SetTimeStamp", .5f, 1.0f);
	}

    void UpdateCameraLabels()
    {        
        SetCameraLocation();
        SetCameraStateLabel();
        SetCameraName();

        // The InfoLevel lookup is done once, on the first refresh, and then kept.
        if (!infoLevelHasInit)
        {
            infoLevelHasInit = true;
            infoLevel = GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<InfoLevel>();
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
        if (MissionFlowManager.gameHasStarted && currentCamera != null)
        {
        }
    }

    void SetCameraName()
    {
        if (currentCamera != null)
        {
            cameraName.text = currentCamera.cameraLocation.ToUpper();
        }
        else if (brokenCamera != null)
        {
            cameraName.text = brokenCamera.cameraLocation.ToUpper();
        }
        else if (currentCamera == null)
        {
            cameraName.text = LocalizationGUI.instance.Localized_Data["CamOperativeFeed"].ToUpper();
        }
    }

    void SetCameraLocation()
    {
        if (currentCamera != null)
        {
            location.text = currentCamera.camName.ToUpper();
        }
        else if (brokenCamera != null)
        {
            location.text = brokenCamera.cameraName.ToUpper();
        }
        else if (currentCamera == null && brokenCamera == null)
        {
            location.text = missionControlCameraName.ToUpper();
        }
    }

    void SetCameraStateLabel() {

        string textColor;
        if (currentCamera != null) {
            textColor = AssignColor(currentCamera.cameraState);
            switch (currentCamera.cameraState)
            {
                // Disabled and default share one body, so every state gets its color prefix, the
                // text under the key "Cam" plus the state name (for example "CamAlarm"), and
                // NGUI's [-] to end the color.
                case SecurityCamInteractable.SecurityCamStates.Disabled:
                default:
                    CameraState.text = textColor + 
                                       LocalizationGUI.instance.Localized_Data["Cam" + currentCamera.cameraState] +
                                       "[-]";
                    break;
            } //end switch
        } 
        else if (brokenCamera != null) {
            // A broken camera shows the localized Broken text in upper case, with no color prefix.
            CameraState.text = LocalizationGUI.instance.Localized_Data[NetworkViewCamOnOffStates.Broken.ToString()].ToUpper();            
        }
        else {
            textColor = AssignColor(SecurityCamInteractable.SecurityCamStates.Active);
            // With no camera at all, the state reads ACTIVE in green, taken from the enum name
            // rather than the localization table.
            CameraState.text = textColor + 
                               SecurityCamInteractable.SecurityCamStates.Active.ToString().ToUpper()+
                               "[-]";
        }    
    }

    void SetTimeStamp() {
        if(InfoLevel.instance == null)
            return;
		var time = InfoLevel.instance.missionTime;
		// Each component of missionTime is floored and padded to two digits, so (9.7, 5.2, 30.9)
		// gives "09:05:30" after the date and a space.
		var sb = new StringBuilder().Append(InfoLevel.instance.missionDate).Append(" ").Append(Mathf.FloorToInt(time.x).ToString("D2")).Append(":").Append(Mathf.FloorToInt(time.y).ToString("D2")).Append(":").Append(Mathf.FloorToInt(time.z).ToString("D2"));
		timeStamp.text = sb.ToString();
    }

    string AssignColor(SecurityCamInteractable.SecurityCamStates camState)
    {
        string textColor = string.Empty;
        // States without a case return an empty string, which leaves the label uncolored.
        switch (camState)
        {
            case SecurityCamInteractable.SecurityCamStates.Active:
                textColor = ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.Green);
                break;
            case SecurityCamInteractable.SecurityCamStates.Scanning:
                textColor = ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.Yellow);
                break;
            case SecurityCamInteractable.SecurityCamStates.Alarm:
                textColor = ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.Red);
                break;
            case SecurityCamInteractable.SecurityCamStates.Disabled:
                textColor = ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.LightBlue);
                break;
            case SecurityCamInteractable.SecurityCamStates.Destroyed:
                textColor = ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.White);
                break;
        }
        return textColor;
    }
}
