/*
 * Play style that holds while mission gameplay time stays within the level's Blitz limit.
 */
using UnityEngine;

public class PlayStyleBlitz : MonoBehaviour, IPlayStyle
{
    /// <summary>
    /// Scales x by 60 and adds y; for example, (5, 30) gives 330.
    /// </summary>
    private static float Vec2ToTime(Vector2 vec2)
    {
        return vec2.x * 60f + vec2.y;
    }

    public bool HasSucceeded()
    {
        return InfoLevel.instance.MissionGameplayTime <= Vec2ToTime(InfoLevel.instance.BlitzTime);
    }

    public bool IsStillValid()
    {
        return InfoLevel.instance.MissionGameplayTime <= Vec2ToTime(InfoLevel.instance.BlitzTime);
    }
}
