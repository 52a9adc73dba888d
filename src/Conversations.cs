/*
 * Declares the shared vocabulary for conversation scripts: ConversationStates for the kind of
 * conversation, ConversationNodeType for every node, parameter and output kind a script graph can
 * hold, and ConversationXMLLabels for the element and attribute names in script XML. The code is
 * declarations only, with no behaviour. Because each node type has an explicit number, any code or
 * data that holds these types as integers depends on those exact numbers staying the same.
 */
using UnityEngine;
using UnityEngine.Events;
using XmlBehave;

/// <summary>
///     Custom data types
/// </summary>
#region Custom Data Types
public enum ConversationStates
{
    /// <summary>
    /// None is declared last, so the default value of ConversationStates, 0, is OverHead and not
    /// None; an unset field reads as an overhead conversation.
    /// </summary>
    OverHead,
    Radio,
    Dialog,
    AIBarks,
    None
}

/// <summary>
/// Every member has an explicit value. Numbers run one by one from 0 to 105, then jump to 5000 and
/// count up by one again to 5074. If a member is added without a value, C# gives it the previous
/// value plus one. Added after AI_Idle (5005), it would get 5006 and share that number with
/// AI_Futz, because C# allows duplicate enum values.
/// </summary>
public enum ConversationNodeType
{
    /// <summary>
    /// Start is 0, so it, not None, is the default value of ConversationNodeType.
    /// </summary>
    Start = 0,
    Terminator = 1,
    Trigger = 2,
    Condition = 3,
    Data_Enum = 4,
    Camera_Change = 5,
    Camera_Reset = 6,
    Camera_ChangeTarget = 7,
    Camera_ChangeAnimation = 8,
    Camera_ChangeFraming = 9,
    Camera_Delay = 10,
    Camera_Shake = 11,
    Camera_CustomCamera = 12,
    Camera_CustomCamera_Tag = 13,
    Camera_CustomCamera_Effects = 14,
    NPC_Speech = 15,
    NPCSpeech_Speaker = 16,
    NPCSpeech_Listener = 17,
    Player_Speech = 18,
    Player_SpeechListener = 19,
    Speech_Subtitle = 20,
    Speech_Script = 21,
    AudioPath_parameter = 22,
    Options = 23,
    Options_Subtitle = 24,
    Options_Script = 25,
    Options_PlayOnce = 26,
    Options_Priority = 27,
    Options_AudioFile = 28,
    Options_Listener = 29,
    PromptOption = 30,
    PromptOption_Command = 31,
    PromptOption_AISelection = 32,
    RadioMessage = 33,
    StartRadioMessage = 34,
    StartRadioMessageTag = 35,
    Error_NotFound = 36,
    ConversationInfo = 37,
    ConversationInfo_PlayOnce = 38,
    ConversationInfo_PlayOnProximity = 39,
    ConversationInfo_RequiresLOS = 40,
    Trigger_ChangeBindName = 41,
    Trigger_ChangeBindName_Target = 42,
    Trigger_ChangeBindName_ChangeTo = 43,
    Trigger_Prompt = 44,
    Trigger_Prompt_Text = 45,
    Trigger_Prompt_TimeLimit = 46,
    Trigger_Option_DefaultOutput = 47,
    Trigger_ConsoleMessage = 48,
    Trigger_ConsoleMessage_Text = 49,
    Trigger_SetLocalInteger = 50,
    Trigger_SetLocalInteger_Value = 51,
    Trigger_SetLocalInteger_Variable = 52,
    Trigger_SetLocalDecimal = 53,
    Trigger_SetLocalDecimal_Value = 54,
    Trigger_SetLocalDecimal_Variable = 55,
    Trigger_SetBoolean = 56,
    Trigger_SetBoolean_Value = 57,
    Trigger_SetBoolean_Variable = 58,
    Trigger_SetInteger = 59,
    Trigger_SetInteger_Value = 60,
    Trigger_SetInteger_Variable = 61,
    Trigger_IncrementInteger = 62,
    Trigger_IncrementInteger_Value = 63,
    Trigger_IncrementInteger_Variable = 64,
    Trigger_BeginPatrol = 65,
    Trigger_BeginPatrol_Character = 66,
    Trigger_EnterHackerView = 67,
    Trigger_ExitHackerView = 68,
    Trigger_WaitForCrack = 69,
    Trigger_WaitForCrack_Failure = 70,
    Trigger_WaitForCrack_Success = 71,
    Trigger_HighlightNetworkNode = 72,
    Trigger_Node_Tag = 73,
    Trigger_Node_TimeLimit = 74,
    Trigger_TimedOption = 75,
    Trigger_TimedOption_Output_Timeout = 76,
    Trigger_TimedOption_Output_Options = 77,
    Trigger_SetConversationTrigger = 78,
    Trigger_SetConversationTrigger_Value = 79,
    Trigger_MissionScript = 80,
    Trigger_MissionScript_Function = 81,
    Trigger_GameObject = 82,
    Trigger_GameObject_Tag = 83,
    Trigger_TeleportCharacter = 84,
    Trigger_TeleportCharacter_Character = 85,
    Trigger_TeleportCharacter_Tag = 86,
    Animation_SetAttitude = 87,
    Animation_SetAttitude_Attitude = 88,
    Animation_Actor = 89,
    Animation_Delay = 90,
    Animation_SetEmotion = 91,
    Animation_SetEmotion_Emotion = 92,
    Animation_TriggerExpression = 93,
    Animation_TriggerExpression_Expression = 94,
    Animation_TriggerGesture = 95,
    Animation_TriggerGesture_Gesture = 96,
    Animation_FaceCharacter = 97,
    Animation_Character = 98,
    Animation_FaceCharacter_Facetarget = 99,
    Animation_FaceDirection = 100,
    Animation_FaceDirection_Rotation = 101,
    Branch_Random = 102,
    Branch_Probability = 103,
    Branch_Cycle = 104,
    Branch_Cycle_Loop = 105,
    /// <summary>
    /// The five cycle outputs are contiguous, so output n has the value 4999 + n; for example,
    /// Output3 is 5002. Every value after this point is 5000 or more.
    /// </summary>
    Branch_Cycle_Output1 = 5000,
    Branch_Cycle_Output2 = 5001,
    Branch_Cycle_Output3 = 5002,
    Branch_Cycle_Output4 = 5003,
    Branch_Cycle_Output5 = 5004,
    AI_Idle = 5005,
    AI_Futz = 5006,
    AI_Noise = 5007,
    AI_Attacking = 5008,
    AI_EnemyLost = 5009,
    AI_Reloading = 5010,
    AI_Weapon = 5011,
    AI_Curious = 5012,
    AI_Crime = 5013,
    AI_Damage = 5014,
    AI_Carcass = 5015,
    AI_Disrepair = 5016,
    AI_Arresting = 5017,
    AI_Reinforcements = 5018,
    AI_GrenadeThrow = 5019,
    AI_Surprised = 5020,
    AI_AlarmedInvestigation = 5021,
    AI_BribedCaught = 5022,
    AI_BribedSpoted = 5023,
    AI_Trespassing = 5024,
    AI_Takedown = 5025,
    AI_Blinded = 5026,
    AI_Accident = 5027,
    AI_AlarmResponce = 5028,
    AI_PC_TakedownSteampipe = 5029,
    AI_PC_TakedownTransformer = 5030,
    AI_PC_TakedownNonlethal = 5031,
    AI_PC_TakedownLethalPost = 5032,
    AI_PC_TakedownNonLethalPost = 5033,
    AI_PC_TakedownLethal = 5034,
    Cond_PlayerCharacter = 5035,
    Cond_PlayerOutfit = 5036,
    Cond_PlayerInventory = 5037,
    Cond_CharacterNearby = 5038,
    Cond_PlayerHealth = 5039,
    Cond_IsAlive = 5040,
    Cond_CheckInteger = 5041,
    Cond_Output_CovertOps = 5042,
    Cond_Output_LowProfile = 5043,
    Cond_Output_True = 5044,
    Cond_Output_False = 5045,
    Cond_Output_Less = 5046,
    Cond_Output_Equal = 5047,
    Cond_Output_More = 5048,
    Cond_Output_Dead = 5049,
    Cond_Output_Alive = 5050,
    Cond_Output_Hacker = 5051,
    Cond_Output_Operative = 5052,
    Cond_Parameter_Amount = 5053,
    Cond_Parameter_FlagInteger = 5054,
    Cond_Game_Mode = 5055,
    Cond_Game_Mode_Parameter = 5056,
    Cond_CheckStoryBoolean = 5057,
    Cond_CheckBoolean_Flag = 5058,
    Cond_CheckStoryInteger = 5059,
    Cond_CheckLocalBoolean = 5060,
    Cond_PlayerHasWeapon = 5061,
    Cond_CurrentMission = 5062,
    Cond_CurrentMission_MissionNumber = 5063,
    Cond_GameMode = 5064,
    Cond_GameMode_Mode = 5065,
    CharacterInfo = 5066,
    CharacterInfo_displayName = 5067,
    CharacterInfo_barkName = 5068,
    CharacterInfo_bindName = 5069,
    Timing = 5070,
    Timing_value = 5071,
    Unskippable_Wait = 5072,
    Unskippable_Wait_Value = 5073,
    /// <summary>
    /// None is the largest value but not the default. Casting a number above 5074 to this enum
    /// still compiles and gives an unnamed value.
    /// </summary>
    None = 5074
};
#endregion

/// <summary>
///     Constants/labels that are used both to identify and sort the data in Conversation Script
/// </summary>

public static class ConversationXMLLabels
{
    /// <summary>
    /// These are const fields, so their strings are built into each assembly that uses them at
    /// compile time. Changing a value only reaches other assemblies once they are rebuilt.
    /// </summary>
    public const string _VALUE = "value";                           // cond value

    public const string _ID = "Id";      // node id
    /// <summary>
    /// Matching XML names is case-sensitive, so "Guid" here and "guid" in _GUIDPARAMETER are
    /// different names. One cannot stand in for the other.
    /// </summary>
    public const string _GUIDNODE = "Guid";          // node id
    public const string _GUIDPARAMETER = "guid";                      // param id
    /// <summary>
    /// Parameter and Output are capitalised like Node and Link, while the node1/connector1 labels
    /// below are lowercase. Each label must be matched exactly as written.
    /// </summary>
    public const string _PARAMETER = "Parameter";                   // cond input

    public const string _OUTPUT = "Output";                         // cond output
    public const string _LINK = "Link";

    public const string _NODE = "Node";
    public const string _TRUE = "True";
    public const string _FALSE = "False";
    /// <summary>
    /// The labels come in numbered pairs: node1 goes with connector1, and node2 goes with
    /// connector2.
    /// </summary>
    public const string _NODE1 = "node1";
    public const string _CONNECTOR1 = "connector1";
    public const string _NODE2 = "node2";
    public const string _CONNECTOR2 = "connector2";
}
