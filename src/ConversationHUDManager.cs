/*
 * Drives the conversation subtitle HUD, which shows a speaker and a line in one of three layouts
 * (radio, dialog, overhead) and offers 2 to 4 reply options. SwitchHUDState is the central
 * transition: it hides the old layout's backgrounds, clears its text, shows the new one and
 * toggles the equipment hotbar. EnqueueSubtitles switches state and then writes the labels.
 * ShowOptions picks an option group by count and records each option's GUID in display order, and
 * OptionSelected maps the clicked GameObject back to that index, sends the GUID to the asking node
 * and resets. Update reapplies subtitle visibility every frame from the game options and the
 * player's role.
 */
using UnityEngine;
using System;
using Behave.Runtime;
using System.Collections.Generic;
using System.Linq;
using Assets.Resources.Scripts.Internal.Playback;



/// <summary>
/// Other code reaches this component through the static instance assigned in Awake; if several
/// exist, the last one to wake wins.
/// </summary>
public class ConversationHUDManager : MonoBehaviour {
    
    /// <summary>
    /// Disabled is the state after Awake; each of the other three has its own labels and
    /// background.
    /// </summary>
    public enum HUDState {
        Radio,
        Dialog,
        Overhead,
        Disabled
    }
    

    private const string speaker1Color = "[FF0000]"; //red
    private const string speaker2Color = "[0000FF]"; //blue
    private const string optionColor = "[0000FF]"; //blue
    private const string playerColor = "[0FFF0F]"; //bright green
    private const string ending = "[-]";
    
    public GameObject OptionsWheelGameobj;
    public DialogElements dialogElements;
    public OverheadElements overheadElements;
    public RadioElements radioElements;

    public static ConversationHUDManager instance;

    public ConversationOptionsHUD Choice2Options;
    public ConversationOptionsHUD Choice3Options;
    public ConversationOptionsHUD Choice4Options;
    

    /// <summary>
    /// True from ShowOptions until ResetOptionsLabels runs.
    /// </summary>
    private bool isShowingOptions = false;
    private ConversationOptionButton currentHighlightedBP;
    private ConversationOptionsHUD optionsGroup;
    /// <summary>
    /// Index of the chosen option; ShowHideOptions(false) sets it back to 0.
    /// </summary>
    private int optionNumber = 0;
    /// <summary>
    /// Holds the Guid of each shown option in display order, so index i lines up with options[i] of
    /// optionsGroup.
    /// </summary>
    private List<string> optionsGUID;

    public UIPanel panelDialog;
    
    public HUDState CurrentHUDState { get; private set; }
    public bool IsShowingOptions {
        get { return isShowingOptions; }
    }
    public int OptionNumber {
        get { return optionNumber; }
    }
    
    /// <summary>
    /// CurrentHUDState starts as Disabled, so the first SwitchHUDState call to any other state runs
    /// a full transition. ShowHideOptions(false) calls ResetWheel here, so OptionsWheelGameobj must
    /// already be assigned.
    /// </summary>
    void Awake() {
        instance = this;
        optionsGUID = new List<string>();
        CurrentHUDState = HUDState.Disabled;
        ShowHideOptions(false);
        EnableDisableRadioBackground(false);
        EnableDisableOverHeadBackground(false);
        EnableDisableDialogBackground(false);
        RemoveAllTextInLabels();
    }

    /// <summary>
    /// Subscribes to the CheatManager and PlayerControls singletons, whose instance fields must be
    /// set by the time Start runs.
    /// </summary>
    private void Start()
    {
        CheatManager.instance.DisabledHUDEvent += () => 
        {
            EnableDisableDialog(false);
        };

        // While the hacker-side view is active, the option colliders in all three groups are off
        // so no option can be clicked. Leaving that view turns them back on.
        PlayerControls.instance.HackerSideSwitched += (bool viewActive) =>
        {
            foreach (var item in Choice2Options.options)
            {
                item.collider.enabled = !viewActive;
            }
            foreach (var item in Choice3Options.options)
            {
                item.collider.enabled = !viewActive;
            }
            foreach (var item in Choice4Options.options)
            {
                item.collider.enabled = !viewActive;
            }
        };
    }

    void Update()
    {
        // Nothing is enforced before the game starts. After that, an MC in single player, an MC
        // alone in coop, or an MC in map view has the dialog panel forced off every frame.
        if (MissionFlowManager.gameHasStarted)
        {
            if ((GameInfo.IsSingle() && GameInfo.gameRole == GameRole.MC) ||
                (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC && GameInfo.IsOnlyPlayerInCoop) ||
                (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC && GameInfo.MCGameView == MCView.MapView))
            {
                EnableDisableDialog(false);
            }
            else
            {
                // The setting is an int compared against cast enum values. Any other value matches
                // no case and leaves the panel as it is.
                switch (GameOptions.instance.GameplayOptions.Subtitles.Value)
                {
                    case (int)GameOptionsType.Subtitle.AlwaysHide:
                        if (panelDialog.enabled && CurrentHUDState != HUDState.Dialog)
                        {
                            EnableDisableDialog(false);
                        }
                        else if (CurrentHUDState == HUDState.Dialog)
                        {
                            // In AlwaysHide the dialog panel stays on for the options, but its
                            // subtitle and speaker labels are hidden.
                            EnableDisableDialog(true);
                            dialogElements.subtitleLabel.enabled = false;
                            dialogElements.speakerNameLabel.enabled = false;
                        }
                        break;
                    case (int)GameOptionsType.Subtitle.OnlyOptions:
                        // The panel is on exactly while the state is Dialog, so radio and overhead
                        // lines show no dialog panel. Checking panelDialog.enabled avoids calling
                        // the toggle again once it already matches.
                        if(CurrentHUDState == HUDState.Dialog && !panelDialog.enabled)
                        {
                            EnableDisableDialog(true);
                        }
                        else if (CurrentHUDState != HUDState.Dialog && panelDialog.enabled)
                        {
                            EnableDisableDialog(false);
                        }                        
                        break;
                    // AlwaysShow enables the full dialog panel every frame, regardless of HUD
                    // state.
                    case (int)GameOptionsType.Subtitle.AlwaysShow:
                        EnableDisableDialog(true);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Turns the panel and both labels on or off together without touching their text. Update calls
    /// this every frame, so visibility set elsewhere is overwritten on the next frame.
    /// </summary>
    public void EnableDisableDialog(bool isEnable)
    {
        panelDialog.enabled = isEnable;
        dialogElements.subtitleLabel.enabled = isEnable;
        dialogElements.speakerNameLabel.enabled = isEnable;
    }

    /// <summary>
    /// Hiding zeroes optionNumber and resets the wheel before deactivating. Showing activates all
    /// three groups at once, while ShowOptions activates only the group that matches the count.
    /// </summary>
    public void ShowHideOptions(bool isenabled)
    {
        if (!isenabled)
        {
            optionNumber = 0;
            OptionsWheelGameobj.GetComponent<OptionsWheelController>().ResetWheel();
        }
        Choice2Options.transform.gameObject.SetActive(isenabled);
        Choice3Options.transform.gameObject.SetActive(isenabled);
        Choice4Options.transform.gameObject.SetActive(isenabled);
        OptionsWheelGameobj.SetActive(isenabled);
    }

    
    private void EnableDisableDialogBackground(bool isEnabled)
    {
        // The time bars are zeroed whether the background is being shown or hidden.
        dialogElements.timeBarRight.fillAmount = dialogElements.timeBarLeft.fillAmount = 0; //Timebar is used in the options, so better to reset it. If used somewhere else, then move this elsewhere
        NGUITools.SetActive(dialogElements.backgroundOptions.gameObject, isEnabled);    
        NGUITools.SetActive(dialogElements.backgroundSubtitle.gameObject, isEnabled);
    }

    private void EnableDisableOverHeadBackground(bool isEnabled)
    {
        NGUITools.SetActive(overheadElements.background.gameObject, isEnabled);
    }

    private void EnableDisableRadioBackground(bool isEnabled)
    {
        NGUITools.SetActive(radioElements.speakerPicture.gameObject, isEnabled);
        NGUITools.SetActive(radioElements.background.gameObject, isEnabled);
    }
    

    //hudstate can be Radio, Dialog or Overhead
    public void EnqueueSubtitles(HUDState hudState, string speaker, string subtitle, bool showSpeakerPicture)
    {
        // The state must be switched first. SwitchHUDState clears the old layout's text and acts
        // only on a real change, so labels written after it stay. Example: Radio then Dialog hides
        // the radio background, clears the radio labels, shows the dialog backgrounds, and then
        // fills the dialog labels. Passing Disabled writes no text.
        SwitchHUDState(hudState);
        switch (hudState)
        {
            case HUDState.Dialog:
                dialogElements.subtitleLabel.text = subtitle;
                dialogElements.speakerNameLabel.text = speaker;
                break;

            case HUDState.Overhead:
                overheadElements.speakerNameLabel.text = speaker;
                overheadElements.subtitleLabel.text = subtitle;
                break;

            case HUDState.Radio:
                radioElements.subtitleLabel.text = subtitle;
                radioElements.speakerNameLabel.text = speaker;
                // The speaker picture is set per line, separately from the radio background that
                // SwitchHUDState shows.
                NGUITools.SetActive(radioElements.speakerPicture.gameObject, showSpeakerPicture);
                break;
        }
    }

    /// <summary>
    /// Stores askingNode so OptionSelected can send it the chosen GUID. Only option counts of 2, 3
    /// or 4 map to a group.
    /// </summary>
    public void ShowOptions(CNode[] options, CNodeLogic askingNode)
    {
        _askingNode = askingNode;
        isShowingOptions = true;
        optionsGroup = null;
        switch (options.Length)
        {
            case 2:
                optionsGroup = Choice2Options;
                break;
            case 3:
                optionsGroup = Choice3Options;
                break;
            case 4:
                optionsGroup = Choice4Options;
                break;
        }
        if (optionsGroup == null)
        {
            Debug.Log(options.Length);
        }
        NGUITools.SetActive(optionsGroup.transform.gameObject, true);
        NGUITools.SetActive(OptionsWheelGameobj, true);
        optionsGUID.Clear();
        for (int i = 0; i < options.Length; i++)
        {
            optionsGUID.Add(options[i].Guid);
            // At i == 0 the first option is always highlighted and becomes the current one; every
            // later option is unhighlighted. For example, with 3 options, 0 is lit and 1 and 2 are
            // dark.
            if (currentHighlightedBP == null || i == 0)
            {
                currentHighlightedBP = optionsGroup.GetComponent<ConversationOptionsHUD>().options[i].GetComponent<ConversationOptionButton>();
                currentHighlightedBP.EnableHighlightBullerPoint();
            }
            else if (i > 0)
            {
                optionsGroup.GetComponent<ConversationOptionsHUD>().options[i].GetComponent<ConversationOptionButton>().DisableHighlightBullerPoint();
            }
            // The label prefers the localized Keyword parameter and falls back to Subtitles when
            // that is null or empty.
            string optionText = options[i].GetParameter(CName.Keyword, false).StringLocalizedValue;
            if (string.IsNullOrEmpty(optionText))
            {
                optionText = options[i].GetParameter(CName.Subtitles, false).StringLocalizedValue;
            }
            // Colliders of the shown group are turned on here even if the hacker-side handler
            // turned them off earlier.
            optionsGroup.GetComponent<ConversationOptionsHUD>().options[i].collider.enabled = true;
            // Includes inactive children and writes to the first UILabel found.
            optionsGroup.GetComponent<ConversationOptionsHUD>().options[i].GetComponentsInChildren<UILabel>(true).FirstOrDefault().text = optionText;
            optionsGroup.GetComponent<ConversationOptionsHUD>().options[i].GetComponent<ConversationOptionButton>().ResetColor();
        }
    }

    /// <summary>
    /// Clearing _askingNode first means a later OptionSelected sends nothing.
    /// ShowHideOptions(false) also zeroes optionNumber.
    /// </summary>
    public void ResetOptionsLabels()
    {
        _askingNode = null;
        dialogElements.timeBarRight.fillAmount = dialogElements.timeBarLeft.fillAmount = 0;
        isShowingOptions = false;
        currentHighlightedBP = null;
        ShowHideOptions(false);
    }

    private CNodeLogic _askingNode;
    
    /// <summary>
    /// An unknown GameObject maps to index 0, so the first option's GUID is sent. Because
    /// ResetOptionsLabels runs last, OptionNumber reads 0 once the selection has been handled.
    /// </summary>
    public void OptionSelected(GameObject optionSelected)
    {
        optionNumber = GetOptionSelectedNumber(optionSelected);
        string optionGUID = this.optionsGUID[optionNumber];
        if(_askingNode != null)
            _askingNode.RecieveMessage(optionGUID);
        ResetOptionsLabels();
    }

    /// <summary>
    /// Searches the current group's options by reference and returns the first match. If the group
    /// is null or nothing matches, it logs and returns 0.
    /// </summary>
    public int GetOptionSelectedNumber(GameObject optionSelected)
    {
        if(optionsGroup != null)
        {
            List<GameObject> myList = optionsGroup.GetComponent<ConversationOptionsHUD>().options;
            for(int i = 0; i < myList.Count; i++)
            {
                if(myList[i] == optionSelected)
                {
                    ProdLog.Log("Option: "+ i + " guid: " + optionsGUID[i]);
                    return i;
                }
            }
        }
        else
        {
            ProdLog.Log("optionsHandler is null");
        }
        ProdLog.Log("No option number found: 0");
        return 0;
    }

    /// <summary>
    /// Same search as GetOptionSelectedNumber, but it only stores the index and sends nothing. When
    /// nothing matches, optionNumber keeps its previous value.
    /// </summary>
    public void SetOptionSelectedNumber(GameObject optionSelected)
    {
        if (optionsGroup != null)
        {
            List<GameObject> myList = optionsGroup.GetComponent<ConversationOptionsHUD>().options;
            for (int i = 0; i < myList.Count; i++)
            {
                if (myList[i] == optionSelected)
                {
                    optionNumber = i;
                    break;
                }
            }
        }
        else
        {
            Debug.LogError("optionsHandler is null");
        }
    }

    /// <summary>
    /// Clears only the current layout's labels; in Disabled it clears nothing.
    /// </summary>
    public void RemoveText()
    {
        switch (CurrentHUDState)
        {
            case HUDState.Dialog:
                dialogElements.speakerNameLabel.text = dialogElements.subtitleLabel.text = string.Empty;
                break;
            case HUDState.Overhead:
                overheadElements.speakerNameLabel.text = overheadElements.subtitleLabel.text = string.Empty;
                break;
            case HUDState.Radio:
                radioElements.speakerNameLabel.text = radioElements.subtitleLabel.text = string.Empty;
                break;
        }
    }

    private struct SubtitleAndName
    {
        public string subtitle;
        public string bindname;

        public SubtitleAndName(string subtitle, string bindname)
        {
            this.subtitle = subtitle;
            this.bindname = bindname;
        }
    }

    public void RemoveAllTextInLabels()
    {
        dialogElements.speakerNameLabel.text = dialogElements.subtitleLabel.text = string.Empty;
        overheadElements.speakerNameLabel.text = overheadElements.subtitleLabel.text = string.Empty;
        radioElements.speakerNameLabel.text = radioElements.subtitleLabel.text = string.Empty;
    }

    /// <summary>
    /// Text is cleared while the old state is still current so the right labels are emptied.
    /// Switching to Disabled then hides every background.
    /// </summary>
    public void InterruptSubtitles()
    {
        RemoveText();
        ResetOptionsLabels();
        SwitchHUDState(HUDState.Disabled);        
    }

    public ConversationOptionButton GetCurrentHighlightedBP()
    {
        return currentHighlightedBP;
    }

    /// <summary>
    /// Unhighlights the previous button only when it differs from the new one. The new button is
    /// not highlighted here.
    /// </summary>
    public void SetCurrentHighlightedBP(ConversationOptionButton conversationOptionButton)
    {
        if (currentHighlightedBP != null && currentHighlightedBP != conversationOptionButton)
        {
            currentHighlightedBP.DisableHighlightBullerPoint();
        }

        currentHighlightedBP = conversationOptionButton;
    }

    /// <summary>
    /// Clears only when the given button is the current one, so another button's call cannot drop
    /// the current highlight.
    /// </summary>
    public void RemoveHighligtedBP(ConversationOptionButton conversationOptionButton)
    {
        if (currentHighlightedBP == conversationOptionButton)
        {
            currentHighlightedBP = null;
        }
    }

    /// <summary>
    /// Does nothing when the state is unchanged. Entering Dialog disables the hotbar. Any other
    /// state enables it, except in KBEHQ, in the KBEHQSub level, or for the MC role.
    /// </summary>
    public void SwitchHUDState(HUDState newstate)
    {
        if (newstate != CurrentHUDState)
        {
            if(newstate == HUDState.Dialog){ //only deactivate the hotbar if hudstate is dialog
                AgentHUDManager.instance.DisableEquipmentHotbar();
            }
            else if(!GameInfo.IsKBEHQ() && GameInfo.gameRole != GameRole.MC && GameInfo.GetLevelName() != GameLevels.KBEHQSub.ToString())
            {
                AgentHUDManager.instance.EnableEquipmentHotbar();
            }
            //set old state invisible
            switch (CurrentHUDState)
            {
                case HUDState.Dialog:
                    EnableDisableDialogBackground(false);
                    break;
                case HUDState.Radio:
                    EnableDisableRadioBackground(false);
                    break;
                case HUDState.Overhead:
                    EnableDisableOverHeadBackground(false);
                    break;
                case HUDState.Disabled:
                    break;
                default:
                    break;
            }
            //hide text when switching hud elements to avoid weird states
            RemoveText();
            //set new state and visibility
            CurrentHUDState = newstate;
            switch (CurrentHUDState)
            {
                case HUDState.Dialog:
                    EnableDisableDialogBackground(true);
                    break;
                case HUDState.Radio:
                    EnableDisableRadioBackground(true);
                    break;
                case HUDState.Overhead:
                    EnableDisableOverHeadBackground(true);
                    break;
                // Disabled hides all three backgrounds, including any that are already hidden.
                case HUDState.Disabled:
                    EnableDisableOverHeadBackground(false);
                    EnableDisableRadioBackground(false);
                    EnableDisableDialogBackground(false);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The value goes straight into both bars' fillAmount, so the caller supplies the fraction. The
    /// background toggles and ResetOptionsLabels set both bars back to 0.
    /// </summary>
    public void SetProgressBarTime(float time)
    {
        dialogElements.timeBarLeft.fillAmount = dialogElements.timeBarRight.fillAmount = time;
    }
}
