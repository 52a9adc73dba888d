using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Priorities for guard remarks; types missing from the map fall back to 0.
/// </summary>
public class ConversationAIBarks
{

    public enum BarkXML
    {
        BarksMercenaryA = 0,
        BarksMercenaryB = 1,
        BarksMercenaryC = 2,
        BarksMercenaryD = 3,
        BarksPartyGuardA = 4,
        BarksPartyGuardB = 5,
        BarksPoliceDanishA = 6,
        BarksPoliceDanishB = 7,
        BarksPoliceDanishC = 8,
        BarksPoliceMexicanA = 9,
        BarksPoliceMexicanB = 10,
        BarksSecurityGuardA = 11,
        BarksSecurityGuardB = 12,
        BarksSecurityGuardC = 13,
        BarksSecurityGuardD = 14,
        BarksTantalus = 15,
        Katya = 16,
        AlnevanBarks = 17
    };

    /// <summary>
    /// Values range 0 to 200 and equal values tie; several entries share 70 or 200 on purpose of
    /// the compare below.
    /// </summary>
    private static readonly Dictionary<CName, int> BarkPriorityMap = new Dictionary<CName, int>
    {
        // Combat Barks
        { CName.AIDamage, 0 },
        { CName.AIGrenadeThrow, 20 },
        { CName.AISurprised, 30 },
        { CName.AIAttacking, 40 },
        { CName.AIEnemyLost, 50 },
		{ CName.AIReinforcements, 60 },
		{ CName.AIReloading, 70 },
		{ CName.AITakedown, 70 },
		{ CName.AITrespassing, 70 },
		{ CName.AIBlinded, 70 },
		{ CName.AIAccident, 70 },
		{ CName.AIAlarmResponse, 70 },
		{ CName.AIWeapon, 80 },
		{ CName.AICarcass, 90 },
		{ CName.AIArresting, 100 },

        // Reactive Barks
		{ CName.AICrime, 110 },
		{ CName.AIAlarmedInvestigation, 120 },
		{ CName.AIDisrepair, 130 },
        { CName.AIBribedCaught, 140 },
        { CName.AIBribedSpotted, 150 },
        { CName.AICurious, 160 },

		// General
		{ CName.AINoise, 170 },
        { CName.AIIdle, 190 },
		{ CName.PCAITakedownLethal, 200 },
		{ CName.PCAITakedownLethalPost, 200 },
		{ CName.PCAITakedownNonlethal, 200 },
		{ CName.PCAITakedownNonlethalPost, 200 },
		{ CName.PCAITakedownSteampipe, 200 },
		{ CName.PCAITakedownTransformer, 200 },
    };

    /// <summary>
    /// Given a valid bark CName, returns the priority value associated with that bark.
    /// </summary>
    static private int GetValueForAIBark(CName barkType)
    {
        if (!BarkPriorityMap.ContainsKey(barkType))
        {
            // Generic AI barks always take lowest priority.
            return 0;
        }

        return BarkPriorityMap[barkType];
    }

    /// <summary>
    /// Given two bark CNames, returns the priority value of barkType2 minus that of barkType1.
    /// The result is negative if barkType1 has the higher priority value,
    /// positive if barkType2 has the higher priority value,
    /// and 0 if both barks have the same priority value.
    /// </summary>
    static public int CompareBarks(CName barkType1, CName barkType2)
    {
        // Positive when barkType2 ranks higher, e.g. AIDamage against AIIdle gives 190 - 0 = 190.
        return GetValueForAIBark(barkType2) - GetValueForAIBark(barkType1);
    }
}
