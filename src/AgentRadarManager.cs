/*
 * Shows or hides a radar HUD object depending on game mode, level, player role, dialog state and a
 * login HUD. Awake publishes the singleton, Start hooks Disable to the cheat manager's
 * HUD-disabled event, and Init either hides the radar or initialises its camera follower. The
 * isEnabled flag mirrors the object's active state, so Update switches it only when the desired
 * state differs.
 */
using UnityEngine;

public class AgentRadarManager : MonoBehaviour
{
    public static AgentRadarManager instance;
    public GameObject RadarGameObject;
    public Camera RadarCamera;
    private bool isEnabled = true;

    public AgentRadarManager()
    {
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        CheatManager.instance.DisabledHUDEvent += Disable;
    }

    public void Init()
    {
        if (GameInfo.IsKBEHQ() || GameInfo.GetLevelName() == GameLevels.KBEHQSub.ToString() || GameInfo.IsMulti())
        {
            Disable();
        }
        else
        {
            RadarCamera.GetComponent<CameraPlayerFollow>().Init();
        }
    }

    private void Update()
    {
        if (!MissionFlowManager.gameHasStarted)
            return;
        
        if (CheatManager.instance.IsHUDDisabled)
            return;

        // In multiplayer, HQ levels or dialog, the radar stays hidden and the role checks below
        // are skipped.
        if (GameInfo.IsMulti() || GameInfo.IsKBEHQ() || GameInfo.GetLevelName() == GameLevels.KBEHQSub.ToString() || ConversationHandler.instance.ConversationState == ConversationStates.Dialog)
        {
            if (isEnabled)
                Disable();
            return;
        }

        // MC hides the radar and Agent restores it, while other roles leave it unchanged.
        if (GameInfo.gameRole == GameRole.MC && isEnabled)
            Disable();
        else if (GameInfo.gameRole == GameRole.Agent && !isEnabled)
            Enable();

        // Checked after the role step, so an open login HUD hides the radar even after an Agent
        // re-enabled it this frame.
        if (isEnabled && PCLoginHUD.instance && PCLoginHUD.instance.IsEnabled)
        {
            Disable();
        }
    }

    private void Disable()
    {
        isEnabled = false;
        NGUITools.SetActive(RadarGameObject, isEnabled);
    }

    private void Enable()
    {
        isEnabled = true;
        NGUITools.SetActive(RadarGameObject, isEnabled);
    }
}
