using UnityEngine;

public class ObjectiveIconSpriteReference : MonoBehaviour
{
    public UISprite IconObjective;
    public UILabel ObjectiveLabel;

    /// <summary>
    /// Sets the name of the icon sprite sheet
    /// </summary>
    /// <param name="name"></param>
    public void SetIconSprite( string name )
    {
        IconObjective.spriteName = name;
    }
}
