/*
 * Maps level enum values to the scene name strings that are loaded for them, with one switch per
 * game mode. CoopLevel covers every VersusLevel name plus challenge rooms, missions and sandboxes.
 * The two enums are separate types, so each needs its own method, and members with the same name
 * map to the same string in both. Several results differ from the member name, so the enum name
 * cannot stand in for the scene name.
 */
using UnityEngine;

public static class ChooseLevelHelper
{
	/// <summary>
	/// Member order sets the underlying integers, so reordering changes the meaning of any stored
	/// or serialized value of this enum.
	/// </summary>
	public enum CoopLevel
	{
		Mission01_Christiansborg,
		Mission01_Christiansborg_AssetBundle,
		Mission01_Slotsholmen,
		Mission01_Slotsholmen_AsseBundle,
		Meletis_Sandbox,
		ChallengeRoom_Agent1_Movement,
		ChallengeRoom_Agent2_Cover,
		ChallengeRoom_Agent3_GunMechanics,
		ChallengeRoom_Agent4_Takedown,
		ChallengeRoom_Agent5_GUI_Final,
		ChallengeRoom_Coop_1_Hacker,
		ChallengeRoom_Coop_2_Hacker,
		ChallengeRoom_Coop_3_Hacker,
		ChallengeRoom_Coop_1,
		ChallengeRoom_Coop_2,
		ChallengeRoom_Coop_3,
		ChallengeRoom_Coop_4,
		ChallengeRoom_Coop_5,
		ChallengeRoom_Coop_6,
		ChallengeRoom_Coop_7,
		Mission05_CeruleanOffices,
		Mission05_Stanford,
		CM_Loft,
		JKSandbox
	}

	public enum VersusLevel
	{
		Mission01_Christiansborg,
		Mission01_Christiansborg_AssetBundle,
		Mission01_Slotsholmen,
		Mission01_Slotsholmen_AsseBundle,
		Meletis_Sandbox
	}

	/// <summary>
	/// Every CoopLevel member has a case, so string.Empty comes back only for an integer cast to
	/// CoopLevel that names no member.
	/// </summary>
	public static string ChooseCoopLevel(CoopLevel cooplevel)
	{
		string result = string.Empty;
		switch (cooplevel)
		{
		case CoopLevel.Mission01_Christiansborg:
			result = "Mission01_Christiansborg";
			break;
		case CoopLevel.Mission01_Slotsholmen:
			result = "Mission01_Slotsholmen";
			break;
		// For example, Mission01_Slotsholmen_AsseBundle returns
		// "Mission01_SlotsholmenAssetBundle", which has no underscore before AssetBundle and
		// spells it in full.
		case CoopLevel.Mission01_Slotsholmen_AsseBundle:
			result = "Mission01_SlotsholmenAssetBundle";
			break;
		// Meletis_Sandbox loads the scene "Designer_Sandbox", not a scene with its own name.
		case CoopLevel.Meletis_Sandbox:
			result = "Designer_Sandbox";
			break;
		case CoopLevel.Mission01_Christiansborg_AssetBundle:
			result = "Mission01_Christianborg_AssetBundles";
			break;
		case CoopLevel.ChallengeRoom_Agent1_Movement:
			result = "ChallengeRoom_Agent1_Movement";
			break;
		case CoopLevel.ChallengeRoom_Agent2_Cover:
			result = "ChallengeRoom_Agent2_Cover";
			break;
		case CoopLevel.ChallengeRoom_Agent3_GunMechanics:
			result = "ChallengeRoom_Agent3_GunMechanics";
			break;
		case CoopLevel.ChallengeRoom_Agent4_Takedown:
			result = "ChallengeRoom_Agent4_Takedown";
			break;
		case CoopLevel.ChallengeRoom_Agent5_GUI_Final:
			result = "ChallengeRoom_Agent5_GUI_Final";
			break;
		case CoopLevel.ChallengeRoom_Coop_1_Hacker:
			result = "ChallengeRoom_Coop_1_Hacker";
			break;
		case CoopLevel.ChallengeRoom_Coop_2_Hacker:
			result = "ChallengeRoom_Coop_2_Hacker";
			break;
		case CoopLevel.ChallengeRoom_Coop_3_Hacker:
			result = "ChallengeRoom_Coop_3_Hacker";
			break;
		case CoopLevel.ChallengeRoom_Coop_1:
			result = "ChallengeRoom_Coop_1";
			break;
		case CoopLevel.ChallengeRoom_Coop_2:
			result = "ChallengeRoom_Coop_2";
			break;
		case CoopLevel.ChallengeRoom_Coop_3:
			result = "ChallengeRoom_Coop_3";
			break;
		case CoopLevel.ChallengeRoom_Coop_4:
			result = "ChallengeRoom_Coop_4";
			break;
		case CoopLevel.ChallengeRoom_Coop_5:
			result = "ChallengeRoom_Coop_5";
			break;
		case CoopLevel.ChallengeRoom_Coop_6:
			result = "ChallengeRoom_Coop_6";
			break;
		case CoopLevel.ChallengeRoom_Coop_7:
			result = "ChallengeRoom_Coop_7";
			break;
		case CoopLevel.Mission05_CeruleanOffices:
			result = "Mission05_CeruleanOffices";
			break;
		case CoopLevel.Mission05_Stanford:
			result = "Mission05_Stanford";
			break;
		case CoopLevel.CM_Loft:
			result = "CM_Loft";
			break;
		case CoopLevel.JKSandbox:
			result = "JKSandbox";
			break;
		}
		return result;
	}

	/// <summary>
	/// Uses the same mapping as ChooseCoopLevel for the five shared names; any value outside the
	/// five members falls through to string.Empty.
	/// </summary>
	public static string ChooseVersusLevel(VersusLevel versusLevel)
	{
		string result = string.Empty;
		switch (versusLevel)
		{
		case VersusLevel.Mission01_Christiansborg:
			result = "Mission01_Christiansborg";
			break;
		case VersusLevel.Mission01_Slotsholmen:
			result = "Mission01_Slotsholmen";
			break;
		case VersusLevel.Mission01_Slotsholmen_AsseBundle:
			result = "Mission01_SlotsholmenAssetBundle";
			break;
		case VersusLevel.Meletis_Sandbox:
			result = "Designer_Sandbox";
			break;
		case VersusLevel.Mission01_Christiansborg_AssetBundle:
			result = "Mission01_Christianborg_AssetBundles";
			break;
		}
		return result;
	}
}
