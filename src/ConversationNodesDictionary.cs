/*
 * Builds a fixed registry that maps node GUID strings to ConversationNodeType values, together
 * with two separate sets of link GUIDs: one for output links and one for data-connector links. The
 * constructor fills all three collections from literal entries. The three read-only properties
 * then return those same collection instances, so entries a caller adds or removes are seen by
 * every other holder of the object. IsConditionNode builds on the type map: it resolves a GUID to
 * its type and answers true only for seven condition-check types. Nothing is loaded from outside,
 * so supporting a new node type or link means adding a line to the constructor.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each instance creates and owns its own three collections, so two instances never share entries,
/// and changes made through one instance's properties do not reach another.
/// </summary>
public class ConversationNodesDictionary {

    
     
    /// <summary>
    /// These GUIDs are matched by plain string membership. Because this is a HashSet, adding a GUID
    /// that is already present is ignored (Add returns false) rather than raising an error.
    /// </summary>
    private HashSet<string> linksGuids_Outputs; 
    /// <summary>
    /// Kept apart from the output set so that a connector link and an output link can be told apart
    /// by which set contains the GUID. After construction it holds two entries.
    /// </summary>
    private HashSet<string> linksGuids_Connectors;
    /// <summary>
    /// Keyed with the default string comparer, which is ordinal and case-sensitive. A GUID read
    /// back in upper case, or wrapped in braces, will not match a key written here in lower case.
    /// </summary>
    private Dictionary<string, ConversationNodeType> nodeTypesDictionary;

    
    
    /// <summary>
    /// All entries are literals added here, so the set of known node types is fixed the moment an
    /// instance exists. Every later lookup depends on this constructor having finished without
    /// throwing.
    /// </summary>
    public ConversationNodesDictionary()
    {
        // The three collections are created before any Add call below. Moving an Add above these
        // assignments would call a method on a null field and throw NullReferenceException.
        this.linksGuids_Outputs = new HashSet<string>();
        this.linksGuids_Connectors = new HashSet<string>();
        this.nodeTypesDictionary = new Dictionary<string, ConversationNodeType>();
    

        /*
         * Contains all node types, with their GUIDs linked to their respective ConversationNodeType value.
         * 
         * Rather than having node functionality defined by their names, 
         * GUIDs are used for function links instead, to avoid accidently breaking old nodes by renaming them.
         * 
         * Required when reading back the data contained in the SQL database.
         * 
         * */

       
        nodeTypesDictionary.Add( "656a48b2-324e-4484-a1b1-c3b91ad10c3e", ConversationNodeType.Start); 
        // Dictionary.Add throws ArgumentException when the key is already present. A GUID pasted
        // twice anywhere in this list makes the constructor throw, and no instance is produced.
        nodeTypesDictionary.Add( "d5974ffe-777b-419c-b9bc-bde980cb99a6", ConversationNodeType.ConversationInfo);

        // Only keys are checked for uniqueness, so two GUIDs could map to the same
        // ConversationNodeType and both would be accepted. A GUID never added here is simply
        // absent: reading it with the indexer throws KeyNotFoundException, while ContainsKey or
        // TryGetValue reports false.
        nodeTypesDictionary.Add( "da1dfd60-28e4-48f6-93e6-298f3a68b67c", ConversationNodeType.Player_Speech);
        nodeTypesDictionary.Add( "19577d79-42ca-46e9-a47b-640cdecfbd6c", ConversationNodeType.Player_SpeechListener);
        nodeTypesDictionary.Add( "196dc521-8336-4714-93b7-77ac09b3abd7", ConversationNodeType.NPC_Speech);

        // This Data_Enum key is a different GUID from the connector entry annotated Data_Enum
        // further down. The type map and the connector set are independent lookups, and neither
        // refers to the other.
        nodeTypesDictionary.Add( "877fb888-c998-4bac-82ff-f801277ec93f", ConversationNodeType.Data_Enum);

        // The map is flat. Grouping such as start, speech, terminator or the sub-entries that
        // follow exists only in the enum names and the comment headings, not in the structure of
        // the collection.
        nodeTypesDictionary.Add( "b2626790-c010-43d8-b1fb-d2093fd9328c", ConversationNodeType.Terminator);


     // Conversation info
        nodeTypesDictionary.Add( "10fc350d-2c7e-430b-bf49-24f6b5580dca", ConversationNodeType.ConversationInfo_PlayOnce);
        // The ConversationInfo sub-entries each have their own GUID, distinct from the
        // ConversationInfo key above. Looking up the parent GUID never yields a sub-entry type,
        // and looking up a sub-entry never yields the parent type.
        nodeTypesDictionary.Add( "15d39743-755c-4776-87a8-0f756593c074", ConversationNodeType.ConversationInfo_PlayOnProximity);
        nodeTypesDictionary.Add( "1220ba35-d92e-4d3c-9c18-34c23a1a83b0", ConversationNodeType.ConversationInfo_RequiresLOS);
    
        // Camera
        nodeTypesDictionary.Add( "b0eea80e-74e4-4e09-a9a1-f1b80b9a4289", ConversationNodeType.Camera_Change);
        // The order of Add calls has no effect on lookup, because a Dictionary is reached only
        // through its key. Camera entries can be reordered or regrouped without changing any
        // result.
        nodeTypesDictionary.Add( "1f470d56-c46f-432c-ade9-4650630d6e59", ConversationNodeType.Camera_Reset);
        nodeTypesDictionary.Add( "c82145c8-da63-4687-a052-067a0afcfa70", ConversationNodeType.Camera_Shake);
        nodeTypesDictionary.Add( "0496a871-9567-4ab2-a417-5b97b1cba97e", ConversationNodeType.Camera_ChangeAnimation);
        nodeTypesDictionary.Add( "a32616b8-b68e-4802-a60c-2843a61fdc0c", ConversationNodeType.Camera_ChangeFraming);
        nodeTypesDictionary.Add( "9db15260-e109-45d1-9c7a-47b57ddddbbb", ConversationNodeType.Camera_ChangeTarget);
        nodeTypesDictionary.Add( "8c6ceeae-52ab-4a32-8293-f92f405b2115", ConversationNodeType.Camera_Delay);

        // The custom camera type and its tag and effects sub-types are three separate keys. Each
        // one must be added for its GUID to resolve.
        nodeTypesDictionary.Add( "71ed7f8d-ade5-4f10-98ea-aadeac0da197", ConversationNodeType.Camera_CustomCamera);
        nodeTypesDictionary.Add( "b7f56dcc-c3a8-41d4-a0e1-9ce40403bb83", ConversationNodeType.Camera_CustomCamera_Tag);
        nodeTypesDictionary.Add( "991e41c2-c245-4026-91b9-7b937b3381a2", ConversationNodeType.Camera_CustomCamera_Effects);


    // NPC Speech

        nodeTypesDictionary.Add( "af08c7f7-33e9-4429-9e1f-cd786a73041b", ConversationNodeType.NPCSpeech_Speaker);
        // Speaker and listener are separate keys under the NPC speech heading, so each resolves to
        // its own type.
        nodeTypesDictionary.Add( "507ed24d-3aa0-44e5-984c-22677f7ac8aa", ConversationNodeType.NPCSpeech_Listener);


        // These entries sit under the NPC speech heading, but headings carry no meaning in the
        // data. Speech_Subtitle and the radio message types resolve exactly as they would anywhere
        // else in the constructor.
        nodeTypesDictionary.Add( "8987655a-92fe-4eca-8c50-8769a7edcf04", ConversationNodeType.Speech_Subtitle);
        nodeTypesDictionary.Add( "0154fe0e-5f53-4657-acae-b983ea9030a0", ConversationNodeType.Speech_Script);
        nodeTypesDictionary.Add( "836eeb03-2730-4830-b192-3fc9ce41503e", ConversationNodeType.RadioMessage);
        nodeTypesDictionary.Add( "9d485bf4-3e7a-4562-b4c2-33b7a881f702", ConversationNodeType.StartRadioMessage);
        nodeTypesDictionary.Add( "235ef592-3f96-4577-989f-9155b0b7c793", ConversationNodeType.StartRadioMessageTag);

    // Options
        nodeTypesDictionary.Add( "86524441-8da7-4e19-9ff3-c8df67e09f8f", ConversationNodeType.Options);
        // The Options sub-types are plain keys in the flat map. Nothing here connects them to the
        // Options entry above except their enum names.
        nodeTypesDictionary.Add( "b9950a3d-14d9-46d0-94dd-4217ed1573ad", ConversationNodeType.Options_Subtitle);
        nodeTypesDictionary.Add( "e8b15360-c500-434e-856c-bd1090c1b4a2", ConversationNodeType.Options_Script);
        nodeTypesDictionary.Add( "b85bd615-4aba-43c1-a6c4-4c116a686955", ConversationNodeType.Options_PlayOnce);
        nodeTypesDictionary.Add( "2c398f2c-4b17-4ec4-b8d1-a5c68b6c4e94", ConversationNodeType.Options_Priority);
        nodeTypesDictionary.Add( "266217e5-8504-4576-a5c8-428c86c9b73a", ConversationNodeType.Options_AudioFile);
        nodeTypesDictionary.Add( "9a454c39-0c0d-4b91-9b6b-2c453cf82aa4", ConversationNodeType.Options_Listener);

        // PromptOption and its two sub-types are not in either link set, so they resolve only to a
        // node type.
        nodeTypesDictionary.Add( "52ac74bd-fbe8-4783-bc91-8d6533b99b2b", ConversationNodeType.PromptOption);
        nodeTypesDictionary.Add( "619f732b-f466-4d8b-8475-690b3def59c3", ConversationNodeType.PromptOption_AISelection);
        nodeTypesDictionary.Add( "8bee0e7a-0a1a-4ea6-9cf4-907cb57a902b", ConversationNodeType.PromptOption_Command);

    // Trigger

        // Change Bindname
        nodeTypesDictionary.Add( "3a869944-a54f-4090-9896-18d780840a06", ConversationNodeType.Trigger_ChangeBindName);
        // The target and change-to sub-entries are separate keys alongside Trigger_ChangeBindName.
        nodeTypesDictionary.Add( "e15ca972-b8de-4698-81c4-eae0ab22b7a8", ConversationNodeType.Trigger_ChangeBindName_Target);
        nodeTypesDictionary.Add( "af6e8208-0cb4-4d5a-90b4-6dd0ab19b56e", ConversationNodeType.Trigger_ChangeBindName_ChangeTo);


        // The prompt trigger group also holds Trigger_Option_DefaultOutput below. That key is also
        // added to the output set, so one GUID can be both a typed node and an output link.
        nodeTypesDictionary.Add( "bcf0b4b7-5c61-4098-a2ee-a0d7ae81a2e6", ConversationNodeType.Trigger_Prompt);
        nodeTypesDictionary.Add( "9081e6dc-c2a5-4f93-9c0d-50bcdb835209", ConversationNodeType.Trigger_Prompt_Text);
        nodeTypesDictionary.Add( "f5af79a2-0a18-4d04-afda-dcbdf489d694", ConversationNodeType.Trigger_Prompt_TimeLimit);
        // This same GUID is added to linksGuids_Outputs further down. The two collections are
        // consulted separately, so appearing in both is allowed.
        nodeTypesDictionary.Add( "dde8a2b1-e85e-43f6-8588-a34aef8f2802", ConversationNodeType.Trigger_Option_DefaultOutput);


        // Console Message
        nodeTypesDictionary.Add( "5158e4f2-8375-42b3-b56b-655fa6dca2b5", ConversationNodeType.Trigger_ConsoleMessage);
        // The console message text is its own keyed type, alongside the trigger key added before
        // it.
        nodeTypesDictionary.Add( "ac942223-154b-4ec5-9f78-26b360163a78", ConversationNodeType.Trigger_ConsoleMessage_Text);

        // Local Variables
        nodeTypesDictionary.Add( "77248380-deec-439f-9b25-902b3bd5ebf0", ConversationNodeType.Trigger_SetLocalInteger);
        // Each local setter has a matching Value and Variable pair of keys. The integer, decimal
        // and boolean setters repeat the same three-key pattern.
        nodeTypesDictionary.Add( "3f6d6c23-afd2-4830-b372-badfe77cbdc5", ConversationNodeType.Trigger_SetLocalInteger_Value);
        nodeTypesDictionary.Add( "bd945c69-624c-4626-b3b1-422e2e1cf6d0", ConversationNodeType.Trigger_SetLocalInteger_Variable);

        nodeTypesDictionary.Add( "5a78105e-7a5e-4f12-afcd-033f792ec045", ConversationNodeType.Trigger_SetLocalDecimal);
        nodeTypesDictionary.Add( "413f2094-0b2e-46f0-93a4-a876befc25bb", ConversationNodeType.Trigger_SetLocalDecimal_Value);
        nodeTypesDictionary.Add( "6ef91ad5-121c-4f6e-b18a-0400a6df38e0", ConversationNodeType.Trigger_SetLocalDecimal_Variable);

        nodeTypesDictionary.Add( "78c38356-d036-418c-be97-b757e4792c4a", ConversationNodeType.Trigger_SetBoolean);
        nodeTypesDictionary.Add( "32fad20d-6ca6-4fc3-8c7a-e3a3cd84061b", ConversationNodeType.Trigger_SetBoolean_Value);
        nodeTypesDictionary.Add( "70ce28d8-9284-4bab-8bb7-47ef421a18dd", ConversationNodeType.Trigger_SetBoolean_Variable);


        // GlobalVariables
        nodeTypesDictionary.Add( "7adc2a07-f50e-439a-bca4-58aa80ed24b1", ConversationNodeType.Trigger_SetInteger);
        // The global integer setter and the increment trigger follow the same trigger, Value and
        // Variable triple as the local setters.
        nodeTypesDictionary.Add( "490c4c46-d25a-4605-99cd-237b94679e95", ConversationNodeType.Trigger_SetInteger_Value);
        nodeTypesDictionary.Add( "b30054dd-f984-41a7-b245-aaed6bac39f8", ConversationNodeType.Trigger_SetInteger_Variable);
        nodeTypesDictionary.Add( "00b12526-aa16-4258-95b5-fd1e9927c271", ConversationNodeType.Trigger_IncrementInteger);
        nodeTypesDictionary.Add( "e3e1497f-bd0c-468e-aadd-8db9ed593700", ConversationNodeType.Trigger_IncrementInteger_Value);
        nodeTypesDictionary.Add( "015fc115-b8a5-4cd5-8f41-6c13a8b77643", ConversationNodeType.Trigger_IncrementInteger_Variable);

        // The patrol trigger and its character sub-entry are both keys in this map.
        nodeTypesDictionary.Add( "1d210c12-f969-4f07-bf89-1ddbefe8f77d", ConversationNodeType.Trigger_BeginPatrol);
        nodeTypesDictionary.Add( "1439018b-0358-4162-acae-adc94bbbc2e3", ConversationNodeType.Trigger_BeginPatrol_Character);

        nodeTypesDictionary.Add( "1c1217e7-654c-4fb5-9248-f95e13f07323", ConversationNodeType.Trigger_EnterHackerView);
        nodeTypesDictionary.Add( "2cf3a282-d998-4ae7-8f85-ef071f799be4", ConversationNodeType.Trigger_ExitHackerView);

        nodeTypesDictionary.Add( "7eb5f09e-68ce-4df5-bf76-1e4b318c7883", ConversationNodeType.Trigger_WaitForCrack);
        // The failure and success results of WaitForCrack are also added to the output set, by the
        // same GUIDs used as keys here.
        nodeTypesDictionary.Add( "9dc74522-76e0-4008-b757-0baf863b0f8f", ConversationNodeType.Trigger_WaitForCrack_Failure);
        nodeTypesDictionary.Add( "d2c415a3-cab7-498e-b447-895739fa9e6d", ConversationNodeType.Trigger_WaitForCrack_Success);


        nodeTypesDictionary.Add( "77394fd5-2a4b-44d0-8ae3-73aacd7c8363", ConversationNodeType.Trigger_HighlightNetworkNode);

        // Trigger_Node_Tag appears in neither link set, so it resolves only to a node type.
        nodeTypesDictionary.Add( "c3fa3392-445a-4ac6-ad7b-11846653d40e", ConversationNodeType.Trigger_Node_Tag);

        nodeTypesDictionary.Add( "dc1f2bb6-2ab6-4ad0-b37e-810f63b7ff6a", ConversationNodeType.Trigger_TimedOption);
        // The options and timeout results of the timed option are also added to linksGuids_Outputs
        // with these same GUIDs. Trigger_TimedOption itself and Trigger_Node_TimeLimit are not.
        nodeTypesDictionary.Add( "417cc64a-bfb7-4b8f-a5ee-267643964f3c", ConversationNodeType.Trigger_TimedOption_Output_Options);
        nodeTypesDictionary.Add( "f43113fb-5e38-4b41-b590-c064494d90ff", ConversationNodeType.Trigger_TimedOption_Output_Timeout);
        nodeTypesDictionary.Add( "30380174-edd8-4922-a92f-bfd266be71eb", ConversationNodeType.Trigger_Node_TimeLimit);


        // The conversation trigger and its value sub-entry are both keys here; neither appears in
        // a link set.
        nodeTypesDictionary.Add( "9ed1e85e-be4d-4ac2-a2a7-39162f44fc94", ConversationNodeType.Trigger_SetConversationTrigger);
        nodeTypesDictionary.Add( "cbd031ad-2804-49c0-8d0f-1dae869db314", ConversationNodeType.Trigger_SetConversationTrigger_Value);

        nodeTypesDictionary.Add( "154e2c23-5d74-4d13-9c59-70c978e1bff8", ConversationNodeType.Trigger_MissionScript);

        // The mission script function, the game object trigger and its tag are each separate keys,
        // independent of one another.
        nodeTypesDictionary.Add( "805d51d6-e3a6-4d1c-b415-42ec59bcb43e", ConversationNodeType.Trigger_MissionScript_Function);
        nodeTypesDictionary.Add( "bb0091bc-a5e9-43e6-9733-fb391f79170a", ConversationNodeType.Trigger_GameObject);
        nodeTypesDictionary.Add( "675c068a-6e45-4c4b-bd8e-c926103b9f6d", ConversationNodeType.Trigger_GameObject_Tag);

        nodeTypesDictionary.Add( "1df455bd-8f7f-4b7b-aee9-e56c73129ba0", ConversationNodeType.Trigger_TeleportCharacter);
        nodeTypesDictionary.Add( "670cc652-f371-4d60-b307-af4152803a80", ConversationNodeType.Trigger_TeleportCharacter_Tag);
        nodeTypesDictionary.Add( "633af747-8234-4ba1-9e63-a1a1ba08d750", ConversationNodeType.Trigger_TeleportCharacter_Character);

    // Animation

        // Animations
        nodeTypesDictionary.Add( "a7c20180-3178-44d3-9765-9098e093cc90", ConversationNodeType.Animation_SetAttitude);
        // The animation attitude, actor and delay entries are keyed individually, like every other
        // group in this map.
        nodeTypesDictionary.Add( "72e20359-2d15-422c-a1e6-7e539abe246c", ConversationNodeType.Animation_SetAttitude_Attitude);
        nodeTypesDictionary.Add( "8f448b36-80bf-491a-88e8-2b45515e1f0b", ConversationNodeType.Animation_Actor);
        nodeTypesDictionary.Add( "1be995ff-175f-4429-9a0f-548228f6b0db", ConversationNodeType.Animation_Delay);

        nodeTypesDictionary.Add( "b85a4491-0391-408e-afa5-995cf6d59a79", ConversationNodeType.Animation_SetEmotion);
        nodeTypesDictionary.Add( "6ca360a6-7dfa-4306-bd47-7a06616eed60", ConversationNodeType.Animation_SetEmotion_Emotion);

        nodeTypesDictionary.Add( "62ce5a50-079e-4897-b5c8-10f4f9a6cef2", ConversationNodeType.Animation_TriggerGesture);
        nodeTypesDictionary.Add( "d4cfde03-9620-4399-8958-483206f8b5b3", ConversationNodeType.Animation_TriggerGesture_Gesture);

        nodeTypesDictionary.Add( "7f668a0a-fc68-4aeb-b9de-c4069e91b0fe", ConversationNodeType.Animation_TriggerExpression);
        nodeTypesDictionary.Add( "84086ce7-4e89-48d0-a0e3-142e2adf1283", ConversationNodeType.Animation_TriggerExpression_Expression);

        nodeTypesDictionary.Add( "5b98b8ae-e3ad-48d9-8680-61160264e0dd", ConversationNodeType.Animation_FaceCharacter);
        nodeTypesDictionary.Add( "d850a4ee-e96d-444e-9617-b60f5940625a", ConversationNodeType.Animation_FaceCharacter_Facetarget);

        nodeTypesDictionary.Add( "a7dbace2-a1e6-48f2-92b4-24fd5109c837", ConversationNodeType.Animation_FaceDirection);
        nodeTypesDictionary.Add( "da43f56c-8498-46a7-b7f9-8fa9c58b6c89", ConversationNodeType.Animation_FaceDirection_Rotation);

        // Animation_Character closes the animation group. Like the other animation keys, it
        // appears in neither link set.
        nodeTypesDictionary.Add( "03b2ece3-cba9-4472-a90a-1ec3ccc14a81", ConversationNodeType.Animation_Character);

    // Branch
        nodeTypesDictionary.Add( "03f66e93-bc0c-4713-ae07-dd249d85078d", ConversationNodeType.Branch_Random);
        // Branch_Random and Branch_Probability appear in neither link set.
        nodeTypesDictionary.Add( "9c764213-48f0-4f68-acb4-cc416edc66ae", ConversationNodeType.Branch_Probability);

        nodeTypesDictionary.Add( "4a77a85d-306b-44e1-97d2-c23843eaf0b0", ConversationNodeType.Branch_Cycle);
        // Branch_Cycle_Loop is not in the output set. The five Branch_Cycle_Output keys after it
        // are all added to linksGuids_Outputs with these same GUIDs.
        nodeTypesDictionary.Add( "dee1392b-4f4e-4c33-9a86-f4d97f45452a", ConversationNodeType.Branch_Cycle_Loop);
        nodeTypesDictionary.Add( "f5f92ef8-23b6-47b6-ac35-77a128ced7a2", ConversationNodeType.Branch_Cycle_Output1);
        nodeTypesDictionary.Add( "155e8a71-d1a0-4357-bafe-52c863ef3ec7", ConversationNodeType.Branch_Cycle_Output2);
        nodeTypesDictionary.Add( "50a61ab9-6438-4b51-ac2b-1d983f36b7f6", ConversationNodeType.Branch_Cycle_Output3);
        nodeTypesDictionary.Add( "021e6c75-1c73-4715-bf6a-9869ad6ad6b2", ConversationNodeType.Branch_Cycle_Output4);
        nodeTypesDictionary.Add( "6774f693-fb2d-4dbf-a50a-5740604cc7f3", ConversationNodeType.Branch_Cycle_Output5);

    // AI
        nodeTypesDictionary.Add( "72ff1592-f78b-401f-b9d3-287342dbc336", ConversationNodeType.AI_PC_TakedownLethal);
        // The output-set entries annotated with takedown names use GUIDs that differ from these
        // keys. Membership in the output set therefore says nothing about whether these types
        // resolve, and the reverse also holds.
        nodeTypesDictionary.Add( "630b9f53-29bd-4680-82d0-0b3d63c4267f", ConversationNodeType.AI_PC_TakedownLethalPost);
        nodeTypesDictionary.Add( "2e389da5-0334-4a97-ba94-b1f68668b4ae", ConversationNodeType.AI_PC_TakedownNonlethal);
        nodeTypesDictionary.Add( "5d5e1ebd-cfb5-4023-b6fa-4baf46f75ee3", ConversationNodeType.AI_PC_TakedownNonLethalPost);
        nodeTypesDictionary.Add( "3a75e7ae-80ac-40a8-b14c-7c91ce1011f1", ConversationNodeType.AI_PC_TakedownSteampipe);
        nodeTypesDictionary.Add( "a9070db4-e4cb-4d06-99cb-536c19be5daf", ConversationNodeType.AI_PC_TakedownTransformer);
        
        // The same independence applies to this AI group. The output set's entries annotated
        // AI_Surprise, AI_Idle and similar names carry their own GUIDs, not the keys added here.
        nodeTypesDictionary.Add( "84594d80-3ee7-4c3a-8f2f-26896cd364bf", ConversationNodeType.AI_Surprised); 
        nodeTypesDictionary.Add( "13b439cb-4e61-46cd-9f59-0de825899a22", ConversationNodeType.AI_AlarmedInvestigation);
        nodeTypesDictionary.Add( "6093a776-f2c6-464b-8e6f-6c1f454752db", ConversationNodeType.AI_BribedCaught);
        nodeTypesDictionary.Add( "18bd0870-ee09-47e9-95b0-1702707ee9bf", ConversationNodeType.AI_BribedSpoted);
        nodeTypesDictionary.Add( "168ae438-d892-4451-8980-31a9c6ce70c3", ConversationNodeType.AI_Idle);
        nodeTypesDictionary.Add( "e17be920-8234-489d-9521-5717e2b8c7f4", ConversationNodeType.AI_Futz);
        nodeTypesDictionary.Add( "b6c800dd-103b-4695-beb3-b380f54b1010", ConversationNodeType.AI_Noise);
        nodeTypesDictionary.Add( "3ac2461a-3e04-473b-a346-de0212a49d52", ConversationNodeType.AI_Attacking);
        nodeTypesDictionary.Add( "7af10c4b-c961-4336-aced-825c9b6fa5a8", ConversationNodeType.AI_EnemyLost);
        nodeTypesDictionary.Add( "72f16b7b-222c-4995-8ac5-310182911794", ConversationNodeType.AI_Reloading);
        nodeTypesDictionary.Add( "79ba63f0-f75d-4734-9ab2-cc119545b6b5", ConversationNodeType.AI_Weapon);
        nodeTypesDictionary.Add( "8a83ed34-474e-4866-884c-2ee64bba782a", ConversationNodeType.AI_Curious);
        nodeTypesDictionary.Add( "f3237a51-faae-442f-89d0-4ea9760ee193", ConversationNodeType.AI_Crime);
        nodeTypesDictionary.Add( "d89cefcb-aab2-44dc-b3c7-581ca73250eb", ConversationNodeType.AI_Damage);
        nodeTypesDictionary.Add( "08541ccf-4b11-4e64-b1c2-c0d78c23f004", ConversationNodeType.AI_Carcass);
        nodeTypesDictionary.Add( "0330c8f7-5ca8-42fd-9112-46e4a7569402", ConversationNodeType.AI_Disrepair);
        nodeTypesDictionary.Add( "41c77bb7-89a6-4484-bce2-26f680be0806", ConversationNodeType.AI_Arresting);
        nodeTypesDictionary.Add( "b2ad422d-1e6c-431b-bd7b-227bcb98abf4", ConversationNodeType.AI_Reinforcements);
        nodeTypesDictionary.Add( "3f198013-c7c2-4f4f-b805-c6adcf23e55f", ConversationNodeType.AI_GrenadeThrow);
        nodeTypesDictionary.Add( "f6584041-d63b-4166-9564-d9cea4c5b2ad", ConversationNodeType.AI_Trespassing);
        nodeTypesDictionary.Add( "31b0f12c-25c4-4035-acbd-35b8f31879c7", ConversationNodeType.AI_Takedown);
        nodeTypesDictionary.Add( "56346948-4540-4b88-9688-6f78b53071c5", ConversationNodeType.AI_Blinded);
        nodeTypesDictionary.Add( "73705d62-b466-483a-ab69-44f5cb187bbe", ConversationNodeType.AI_Accident);
        nodeTypesDictionary.Add( "bb230dfa-853f-486e-992f-1314aff7aee6", ConversationNodeType.AI_AlarmResponce);
        

    // Timing
        nodeTypesDictionary.Add( "403de045-20ed-43e3-8dcf-0bcefbfedd96", ConversationNodeType.Timing_value);
        // Timing_value and Timing are separate keys, and both resolve only through this map.
        nodeTypesDictionary.Add( "53169cb6-eccd-4dc5-8be9-a2c2ae6286e4", ConversationNodeType.Timing);

        // The unskippable wait and its value sub-entry are two separate keys.
        nodeTypesDictionary.Add( "2e3cb32b-9a62-4a25-b828-da9533413208", ConversationNodeType.Unskippable_Wait);
        nodeTypesDictionary.Add( "f65bb9e7-df2d-45a4-8e1e-4964a16791b7", ConversationNodeType.Unskippable_Wait_Value);

    // Conditions  

        // Character Checks
        nodeTypesDictionary.Add( "5537e9df-d749-4c67-ab24-cf50acb36689", ConversationNodeType.Cond_CharacterNearby);
        // These four condition types, together with the three player state types below, make up
        // the seven that IsConditionNode accepts.
        nodeTypesDictionary.Add( "08727d6a-da44-430b-8caf-a58cfdfe251c", ConversationNodeType.Cond_CheckInteger);
        nodeTypesDictionary.Add( "df8c4ddb-616b-4481-b0bc-07eb8236f7fb", ConversationNodeType.Cond_IsAlive);
        nodeTypesDictionary.Add( "f10f8ebc-616c-4061-be2d-4e392cd15396", ConversationNodeType.Cond_PlayerCharacter);

        // Player State
        nodeTypesDictionary.Add( "e8a66001-6237-411a-830b-976477ee9701", ConversationNodeType.Cond_PlayerHealth);
        // Cond_PlayerInventory and Cond_PlayerOutfit, together with Cond_PlayerHealth, are the
        // last three types IsConditionNode recognises.
        nodeTypesDictionary.Add( "6f6392be-efaa-4e1a-9594-e4696c782067", ConversationNodeType.Cond_PlayerInventory);
        nodeTypesDictionary.Add( "4ec0e4c2-c0b5-4507-97eb-3d1e10fd6315", ConversationNodeType.Cond_PlayerOutfit);

        // Game State
        nodeTypesDictionary.Add( "a1578ae6-f73d-497e-8dce-3b741562ae3e", ConversationNodeType.Cond_Game_Mode);
        // The game state condition types resolve through the map, but IsConditionNode does not
        // list them. For example, the Cond_Game_Mode GUID makes it return false.
        nodeTypesDictionary.Add("42842463-2c60-4220-b231-ae82ea711d78", ConversationNodeType.Cond_CheckStoryBoolean);
        nodeTypesDictionary.Add("a1b79285-b7da-4cb6-b7c3-a8ed228b6461", ConversationNodeType.Cond_CheckBoolean_Flag);
        nodeTypesDictionary.Add("b1799cf7-c7ef-418e-a7a3-cd4231e83f99", ConversationNodeType.Cond_PlayerHasWeapon);
        nodeTypesDictionary.Add("bca29176-1034-4310-9864-b949dd64b4d0", ConversationNodeType.Cond_CheckLocalBoolean);
        

        // Mission State
        nodeTypesDictionary.Add( "c1dfffd0-9d9d-440d-819f-35dbc80ff6f1", ConversationNodeType.Cond_CurrentMission);
        // The mission state conditions are likewise left out of IsConditionNode, so their GUIDs
        // return false there.
        nodeTypesDictionary.Add( "6ea3c244-8cee-4be4-a445-7abf7f115aeb", ConversationNodeType.Cond_CurrentMission_MissionNumber);     

        // Outputs
        nodeTypesDictionary.Add( "b381d7e3-eae6-4752-8028-ecce8df0ab42", ConversationNodeType.Cond_Output_True);
        // Every one of the eleven Cond_Output keys in this group is also added to
        // linksGuids_Outputs by the same GUID. Each therefore resolves both to a type and to
        // output handling, and IsConditionNode returns false for all of them.
        nodeTypesDictionary.Add( "7f184d2b-d884-4ae3-8f0b-3a93f9e3a241", ConversationNodeType.Cond_Output_False);
        nodeTypesDictionary.Add( "4947fa04-ff92-4f5e-81dc-eb38d73ba500", ConversationNodeType.Cond_Output_Equal);
        nodeTypesDictionary.Add( "76aab091-26b0-46f9-b5ca-11efd99b5da9", ConversationNodeType.Cond_Output_Less);
        nodeTypesDictionary.Add( "ce18fc01-8b7e-452e-9cda-7eec8bc16286", ConversationNodeType.Cond_Output_More);
        nodeTypesDictionary.Add( "bd570e14-8ca8-44c1-a1e2-13d4252f8833", ConversationNodeType.Cond_Output_Dead);
        nodeTypesDictionary.Add( "94b73ca1-6105-4b84-a505-141a878e7494", ConversationNodeType.Cond_Output_Alive);
        nodeTypesDictionary.Add( "0988e935-4ae1-448a-bc7f-79995462a368", ConversationNodeType.Cond_Output_Hacker);
        nodeTypesDictionary.Add( "8bb5e9bb-a4d6-470a-895f-d006ee30034e", ConversationNodeType.Cond_Output_Operative);
        nodeTypesDictionary.Add( "c8620545-4c12-4229-b2d6-8dad56759f16", ConversationNodeType.Cond_Output_LowProfile);
        nodeTypesDictionary.Add( "01c10f0a-01b7-45e8-a7b4-85f539d8cc70", ConversationNodeType.Cond_Output_CovertOps);
    
        // Parameters
        nodeTypesDictionary.Add( "7bc072f7-a8db-46ee-90c2-b6b4ed71dd68", ConversationNodeType.Cond_Parameter_Amount);
        // The parameter keys are in neither link set and are not accepted by IsConditionNode.
        nodeTypesDictionary.Add( "1785b9d2-80f9-4a5a-a553-50625ca31f3d", ConversationNodeType.Cond_Parameter_FlagInteger);

        // CharacterInfo
        nodeTypesDictionary.Add("2162436e-5462-41e6-82ec-af29e45a4b70", ConversationNodeType.CharacterInfo);
        // CharacterInfo and its three name sub-entries are four separate keys.
        nodeTypesDictionary.Add("0e05e38d-5d1d-4b23-bc93-ad4ce674bc2a", ConversationNodeType.CharacterInfo_barkName);
        nodeTypesDictionary.Add("4c82e2fd-e2f1-4ff7-8f86-f3aa25429359", ConversationNodeType.CharacterInfo_bindName);
        nodeTypesDictionary.Add("e2937b9d-b290-4f2a-84ad-b6ca7289258e", ConversationNodeType.CharacterInfo_displayName);



        // This AudioPath_parameter key differs from the connector GUID annotated
        // AudioPath_parameter below, so the two collections stay independent.
        nodeTypesDictionary.Add("d081e3ec-91f2-4ec1-ab20-a4a1b01162b7", ConversationNodeType.AudioPath_parameter);

        /*
         *    
         * Populate a Hashset of all GUIDs that will be treated as "Output" nodes.
         * 
         * The hashtable will be used to determine which nodes will be given OUTPUT/INPUT arrays.
         * 
        */
        
       // Remember to add the guid of any other nodes not listed here, or you may be missing links

        // AI
        this.linksGuids_Outputs.Add("4bb00e6c-72c6-47b4-bd4b-0524eac65adc"); //-AIPCTakedownLethal
        // A HashSet keeps no insertion order, so the sequence of these Add calls carries no
        // meaning. A repeated GUID would be ignored rather than throw, unlike the Dictionary.Add
        // calls above.
        this.linksGuids_Outputs.Add("6774f693-fb2d-4dbf-a50a-5740604cc7f3"); //-Cycle_Output5
        this.linksGuids_Outputs.Add("021e6c75-1c73-4715-bf6a-9869ad6ad6b2"); //-Cycle_Output4
        this.linksGuids_Outputs.Add("50a61ab9-6438-4b51-ac2b-1d983f36b7f6"); //-Cycle_Output3
        this.linksGuids_Outputs.Add("f5f92ef8-23b6-47b6-ac35-77a128ced7a2"); //-Cycle_Output1
        // Only membership counts here. The trailing comments are labels, and nothing in the code
        // ties them to ConversationNodeType values.
        this.linksGuids_Outputs.Add("d1517dc6-b4e0-4487-bfc9-2eed2d2f04cd"); //-AIPCTakedownLethalPost
        this.linksGuids_Outputs.Add("2dea9f2b-fefa-4f60-b828-08e19d8a06ec"); //-AIPCTakedownNonlethal
        this.linksGuids_Outputs.Add("2b2c5338-0db7-4cc7-8403-931b08f4a64b"); //-AIPCTakedownNonLethalPost
        this.linksGuids_Outputs.Add("155e8a71-d1a0-4357-bafe-52c863ef3ec7"); //-Cycle_Output2
        this.linksGuids_Outputs.Add("b381d7e3-eae6-4752-8028-ecce8df0ab42"); //-CondOutput_True
        this.linksGuids_Outputs.Add("76aab091-26b0-46f9-b5ca-11efd99b5da9"); //-CondOutput_Less
        this.linksGuids_Outputs.Add("0988e935-4ae1-448a-bc7f-79995462a368"); //-CondOutput_Hacker
        this.linksGuids_Outputs.Add("8bb5e9bb-a4d6-470a-895f-d006ee30034e"); //-CondOutput_Operative
        this.linksGuids_Outputs.Add("c8620545-4c12-4229-b2d6-8dad56759f16"); //-CondOutput_LowProfile
        this.linksGuids_Outputs.Add("01c10f0a-01b7-45e8-a7b4-85f539d8cc70"); //-CondOutput_CovertOps
        this.linksGuids_Outputs.Add("4947fa04-ff92-4f5e-81dc-eb38d73ba500"); //-CondOutput_Equal
        this.linksGuids_Outputs.Add("ce18fc01-8b7e-452e-9cda-7eec8bc16286"); //-CondOutput_More
        this.linksGuids_Outputs.Add("94b73ca1-6105-4b84-a505-141a878e7494"); //-CondOutputAlive
        this.linksGuids_Outputs.Add("bd570e14-8ca8-44c1-a1e2-13d4252f8833"); //-CondOutputDead
        this.linksGuids_Outputs.Add("7f184d2b-d884-4ae3-8f0b-3a93f9e3a241"); //-CondOutputFalse
        
        // GUIDs for additional nodes
        this.linksGuids_Outputs.Add("7a13cd19-6eb9-41aa-b94b-a49107d8ba50"); //-AI_Surprise
        // Entries in this second batch are added to the same set as the first batch and are
        // treated no differently.
        this.linksGuids_Outputs.Add("dc59839e-3fc6-4313-9479-9ce9506a49ad"); //-AI_AlarmInvest
        this.linksGuids_Outputs.Add("a85988e1-4f04-4d7f-addb-030d86adc7d2"); //-AI_BribedCaught
        this.linksGuids_Outputs.Add("2fdfacb3-fdb4-4c4f-99a6-2fa7bc341c79"); //-AI_BribedSpot
        this.linksGuids_Outputs.Add("179fd9ed-c565-4fb2-bf3e-bc562c27c940"); //-AI_Idle
        this.linksGuids_Outputs.Add("b5b1fe03-05e1-4058-aecb-4012ae91db1f"); //-AI_Futz
        this.linksGuids_Outputs.Add("892f56f2-754f-46bd-9a7e-0cc2f272877b"); //-AI_Noise
        // These GUIDs, for the default option output, the timed option results and the crack
        // results, are the same strings used as keys in nodeTypesDictionary.
        this.linksGuids_Outputs.Add("dde8a2b1-e85e-43f6-8588-a34aef8f2802"); //-Trigger_Option
        this.linksGuids_Outputs.Add("417cc64a-bfb7-4b8f-a5ee-267643964f3c"); //-Trigger_TimedOption_Options
        this.linksGuids_Outputs.Add("e220c469-c51f-4e32-8fef-abf98a5586c0"); //-AI_Attacking
        this.linksGuids_Outputs.Add("5df16b03-91ab-4f35-bfd6-3f31338de82d"); //-AI_EnemyLost
        this.linksGuids_Outputs.Add("f43113fb-5e38-4b41-b590-c064494d90ff"); //-Trigger_TimedOption_Timeout
        this.linksGuids_Outputs.Add("d2c415a3-cab7-498e-b447-895739fa9e6d"); //-Trigger_WaitForCrack_Success
        this.linksGuids_Outputs.Add("9dc74522-76e0-4008-b757-0baf863b0f8f"); //-Trigger_WaitForCrack_Failure
        this.linksGuids_Outputs.Add("d8c12604-29f4-4e77-bcf9-c52978214d2d"); //-Trigger_AI_Reloading
        this.linksGuids_Outputs.Add("95a6553e-7830-4cf2-aeb2-36f66b63acee"); //-Trigger_AI_GrenadeThrow
        this.linksGuids_Outputs.Add("6436b360-e1fb-465f-91ba-bcad9b47ad59"); //-AI_Trespass
        // This GUID and the next both differ from the entries annotated CondOutputDead and
        // CondOutputAlive above. Each of those labels therefore has two GUIDs in the set, and both
        // count as outputs.
        this.linksGuids_Outputs.Add("c73bbc1a-92ae-4b50-a91c-287c6e837e48"); //-CondOutput_Dead
        this.linksGuids_Outputs.Add("3dee23b1-b1a0-4457-b2f7-36fdfe67cdf2"); //-CondOutput_Alive
        this.linksGuids_Outputs.Add("44590c93-3bd2-436d-979a-84fe70583c3d"); //-AI_Takedown
        this.linksGuids_Outputs.Add("26259a73-8b8d-4d4d-a758-42d3bbe09237"); //-AI_Blinded
        this.linksGuids_Outputs.Add("4519707a-672d-4c25-a3b6-e96eef3f8805"); //-AI_Accident
        this.linksGuids_Outputs.Add("8eba1d21-0693-4f02-ac6d-c0469ea1afee"); //-AI_Damage
        this.linksGuids_Outputs.Add("c46f93d6-aa02-42b7-a851-d67c014ada8b"); //-AI_Curious
        this.linksGuids_Outputs.Add("07eb9202-b30a-4ef1-a3d9-86bec8b3d636"); //-AI_Crime
        this.linksGuids_Outputs.Add("d8522f40-26fd-45a9-831e-a61472cda4c3"); //-AI_Carcass
        this.linksGuids_Outputs.Add("21756115-dd00-440f-824b-52b26fcaa755"); //-AI_Disrepair
        this.linksGuids_Outputs.Add("0cb7ba96-3c9e-4d40-80b9-f3e0ecf213e2"); //-AI_Arresting
        this.linksGuids_Outputs.Add("d4ba44ef-2ead-40be-aff8-6cf150dbd42f"); //-AI_Weapon
        this.linksGuids_Outputs.Add("5c22814b-26a3-49d3-ab52-85b369f7a461"); //-AI_Reinforce
        this.linksGuids_Outputs.Add("2578713b-adfa-492f-abaa-cacd88271ec6"); //-AI_AlarmResponce
        // This also differs from the earlier entry annotated CondOutputFalse, so that label too
        // has two GUIDs in the set.
        this.linksGuids_Outputs.Add("3da23769-4d95-4458-9f53-17a2518a34de"); //-CondOutput_False

        /* 
        * Populate a HashSet of links that are used as data connectors.
        * 
        * Remember to add the guid of any OTHER nodes not listed here,
        * or you will miss connector links from the Database
        * 
        */

        this.linksGuids_Connectors.Add("afcef95c-c722-4b61-b0f6-130fb90ca806"); //-Data_Enum
        // After construction the connector set holds exactly these two GUIDs, and neither is a key
        // of nodeTypesDictionary.
        this.linksGuids_Connectors.Add("1cc222ab-41e7-4324-8c4f-efc769e54b3f"); //-AudioPath_parameter

   }
   
     

/*
     * LINKS_OUTPUT (HashSet)
     * 
     * Returns the HashSet of GUIDs treated as output links
     * 
     */

    public HashSet<string> LinksGuids_Outputs
    {
        // Returns the field's own reference rather than a copy. A caller that adds or removes
        // GUIDs changes the set that every other user of this instance sees.
        get { return linksGuids_Outputs; }
    }
    

    /*
    * LINKS_CONNECTORS (HashSet)
    * 
    * Returns the HashSet of Nodes with links used as connectors
    * 
    */

    public HashSet<string> LinksGuids_Connectors
    {
        // Returns the live set, not a copy, so a caller can register further connector GUIDs at
        // runtime on this instance.
        get { return linksGuids_Connectors; }
    }

    

    /*
    * NODE_TYPES_DICTIONARY (Dictionary<string, ConversationNodeType>)
    *
    * Contains all node types, with their GUIDs linked to their respective ConversationNodeType value.
    * 
    * Rather than having node functionality defined by their names, 
    * GUIDs are used for function links instead, to avoid accidently breaking old nodes by renaming them.
    * 
    * Required when reading back the data contained in the SQL database.
    * 
    */

    public Dictionary<string, ConversationNodeType> NodeTypesDictionary
    {
        // Returns the live map, not a copy. A caller can register further types at runtime, but
        // Add with an existing GUID throws, just as it does in the constructor.
        get { return nodeTypesDictionary; }
    }


    /*
     * Condition Nodes
     * 
     * Returns true if the GUID belongs to a condition check node
     * 
     */
    public bool IsConditionNode(string guid)
    {
        // Checking ContainsKey first turns an unknown GUID into a false result instead of the
        // indexer throwing KeyNotFoundException. A null guid still throws ArgumentNullException
        // here, because Dictionary rejects null keys.
        if (nodeTypesDictionary.ContainsKey(guid))
        {
            // The type is compared against seven values one by one. For example, the
            // Cond_CharacterNearby GUID matches the first comparison and returns true, while the
            // Cond_CheckStoryBoolean GUID fails all seven and falls through.
            if (
                nodeTypesDictionary[guid] == ConversationNodeType.Cond_CharacterNearby ||
                nodeTypesDictionary[guid] == ConversationNodeType.Cond_CheckInteger ||
                nodeTypesDictionary[guid] == ConversationNodeType.Cond_IsAlive ||
                nodeTypesDictionary[guid] == ConversationNodeType.Cond_PlayerCharacter ||
                nodeTypesDictionary[guid] == ConversationNodeType.Cond_PlayerHealth ||
                nodeTypesDictionary[guid] == ConversationNodeType.Cond_PlayerInventory ||
                nodeTypesDictionary[guid] == ConversationNodeType.Cond_PlayerOutfit 
                )
            {
                // Reached as soon as any of the seven comparisons matches; the rest are not
                // evaluated.
                return true;
            }
        }
              
        // Reached for GUIDs missing from the map and for known types outside the seven, such as
        // Cond_Output_True or Cond_Parameter_Amount. Both cases give the same false, so the result
        // cannot tell them apart.
        return false;
    }
}
