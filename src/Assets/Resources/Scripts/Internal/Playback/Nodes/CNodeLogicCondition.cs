/*
 * Evaluates branching nodes. Start reads a story flag, player state or mission setting, turns the
 * result into an outlet name, and keeps the destinations of every output with that name.
 * GetNextNode then follows the first of those, or returns null if none matched. Group nodes skip
 * the test and keep all outputs. Boolean checks choose True or False, numeric checks choose More,
 * Equal or Less, and QuickCheckInteger maps a stored value of 0 to 5 onto numbered outlets.
 */
using Assets.Resources.Scripts.Internal.Playback;

namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using System;
    using System.Linq;

    using Assets.Resources.Scripts.Internal.GameTypes;

    using UnityEngine;

    [CNodeLogicBinding(NodeCategory = CName.Condition)]
    public class CNodeLogicCondition : CNodeLogic
    {
        /// <summary>
        /// Entry i is the outlet for stored value i, so only the values 0 to 5 have an outlet.
        /// </summary>
        private static readonly CName[] QuickOutputs = new CName[]
        {
            CName.Number0,
            CName.Number1,
            CName.Number2,
            CName.Number3,
            CName.Number4,
            CName.Number5,
        };

        public CNode[] OutputNodes { get; private set; }

        public override void Start(float elapsedTime)
        {
            // Any case that leaves this unset selects only outputs named UNDEFINED.
            var outputName = CName.UNDEFINED;

            switch (Node.TypeName)
            {
                case CName.PlayerInventory:
                    break;
                case CName.CharacterNearby:
                    break;
                case CName.IsAlive:
                    break;
                case CName.PlayerHealth:
                    break;
                case CName.CheckStoryBoolean:
                    outputName = GlobalStoryDictionary.instance.GetBool(Node.GetParameter(CName.Flag).EnumStringValue) ? CName.True : CName.False;
                    break;
                case CName.CheckLocalBoolean:
                    outputName = LocalStoryDictionary.instance.GetBool(Node.GetParameter(CName.Flag).EnumStringValue) ? CName.True : CName.False;
                    break;
                case CName.PlayerHasWeapon:
                    outputName = Inventory.instance.PlayerHasWeapon() ? CName.True : CName.False;
                    break;
                case CName.GameMode:
                    // Compares the level's mission type with the GameMode parameter.
                    outputName = InfoLevel.instance.missionType == Node.GetParameter(CName.GameMode).AsEnumValue<Objective.MissionType>() ? CName.True : CName.False;
                    break;
                case CName.CurrentMission:
                    outputName = InfoLevel.instance.dialogueFolder == Node.GetParameter(CName.MissionNumber).AsEnumValue<InfoLevel.DialogueName>() ? CName.True : CName.False;
                    break;
                case CName.PlayerCharacter:
                    // The role chooses the outlet: MC maps to Hacker, any other role to
                    // Katya.
                    outputName = GameInfo.gameRole == GameRole.MC ? CName.Hacker : CName.Katya;
                    break;
                case CName.PlayerOutfit:
                    outputName = IsLowProfile() ? CName.LowProfile : CName.BetterSuit;
                    break;
                case CName.CheckStoryInteger:
                    // Amount is the reference value and the stored flag is the actual value. For
                    // example, Amount 3 with a flag of 5 gives More.
                    outputName = GetRelationName(Node.GetParameter(CName.Amount).IntegerValue, GlobalStoryDictionary.instance.GetInt(Node.GetParameter(CName.Flag).EnumStringValue));
                    break;
                case CName.CheckLocalInteger:
                    outputName = GetRelationName(Node.GetParameter(CName.Amount).IntegerValue, LocalStoryDictionary.instance.GetInt(Node.GetParameter(CName.Flag).EnumStringValue));
                    break;
                case CName.CheckStoryDecimal:
                    outputName = GetRelationName(Node.GetParameter(CName.Amount).FloatValue, GlobalStoryDictionary.instance.GetFloat(Node.GetParameter(CName.Flag).EnumStringValue));
                    break;
                case CName.CheckLocalDecimal:
                    outputName = GetRelationName(Node.GetParameter(CName.Amount).FloatValue, LocalStoryDictionary.instance.GetFloat(Node.GetParameter(CName.Flag).EnumStringValue));
                    break;
                case CName.QuickCheckInteger:
                    var useGlobal = Node.GetParameter(CName.Global).BoolValue;
                    int value;
                    if (useGlobal)
                    {
                        value = GlobalStoryDictionary.instance.GetInt(Node.GetParameter(CName.Flag).EnumStringValue);
                    }
                    else
                    {
                        value = LocalStoryDictionary.instance.GetInt(Node.GetParameter(CName.Flag).EnumStringValue);
                    }

                    // Values outside the range, such as 6 or -1, leave outputName as UNDEFINED.
                    if (value >= 0 && value < QuickOutputs.Length)
                    {
                        outputName = QuickOutputs[value];
                    }

                    break;
                case CName.OptionsHavePlayed:
                    // The result is Yes only when every destination of the Choices outputs has its
                    // OptionPlayed_ flag set, keyed by node Guid. When there are no Choices
                    // outputs at all, Any returns false and the result is also Yes.
                    var canShowCases = Node.Outputs.Where(o => o.Name == CName.Choices).Select(o => o.Destination).Any(n => !LocalStoryDictionary.instance.GetBool("OptionPlayed_" + n.Guid));
                    outputName = canShowCases ? CName.No : CName.Yes;
                    break;
                case CName.Group:
                    // Returns early so that the name filter below does not replace the full list.
                    OutputNodes = Node.Outputs.Select(n => n.Destination).ToArray();
                    return;
            }

            // Several outputs may share a name; all of them are kept, in order.
            OutputNodes = Node.Outputs.Where(n => n.Name == outputName).Select(n => n.Destination).ToArray();
        }

        public override CNode GetNextNode()
        {
            return OutputNodes.FirstOrDefault();
        }

        /// <summary>
        /// Integer arguments are widened to float, and Equal relies on exact float equality.
        /// </summary>
        private static CName GetRelationName(float checkedValue, float actualValue)
        {
            if (actualValue > checkedValue)
            {
                return CName.More;
            }

            return actualValue == checkedValue ? CName.Equal : CName.Less;
        }

        /// <summary>
        /// Looks up the Player-tagged object and treats three outfit types as low profile; every
        /// other outfit leads to BetterSuit at the call site.
        /// </summary>
        private static bool IsLowProfile()
        {
            var player = GameObject.FindGameObjectWithTag("Player");
            var agentInit = player.GetComponent<AgentInit>();
            var outfit = agentInit.outfitType;
            switch (outfit)
            {
                case AgentEnum.KatyaLowProfileWarm:
                case AgentEnum.KatyaLowProfileWarmBuzzcut:
                case AgentEnum.KatyaParty:
                    return true;
            }
            return false;
        }
    }
}
