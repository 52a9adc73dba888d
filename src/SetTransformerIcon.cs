/*
 * A transformer map icon whose alternate marker shows in any state except Default. Clicking a
 * Hacked transformer overloads it, and Update tints the marker yellow while Overloaded and red
 * while Fired.
 */
using UnityEngine;

public class SetTransformerIcon : SetMapIcon 
{

    protected override void Start()
    {
        // Both sprites are switched on after the base setup.
        base.Start();
        if (alternateMarkerSprite)
        {
            alternateMarkerSprite.enabled = true;
        }
        if (normalMarkerSprite)
        {
            normalMarkerSprite.enabled = true;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!MissionFlowManager.gameHasStarted)
        {
            return;
        }

        // Exits early when there is no marker or no UISprite, so the colour writes below always
        // have a sprite.
        if (currentMarker == null || currentMarker.GetComponent<UISprite>() == null)
        {
            return;
        }

        var io = interactableObject as TransformerIObject;

        if (io != null )
        {

            switch (io.State)
            {
                case TransformerIObject.TransformState.Default:
                    break;
                // Colour is set every frame from the state; Default and Hacked leave the sprite
                // colour unchanged.
                case TransformerIObject.TransformState.Overloaded:
                    currentMarker.GetComponent<UISprite>().color = Color.yellow;
                    break;
                case TransformerIObject.TransformState.Fired:
                    currentMarker.GetComponent<UISprite>().color = Color.red;
                    // The fade-out request repeats on every frame that the state stays Fired.
                    FadeOutAndDestroyIcon(2f);
                    break;

            }
        }
    }

    public override void ClickMapIcon()
    {
        base.ClickMapIcon();

        var io = interactableObject as TransformerIObject;
        // Overloading is only offered from the Hacked state, and other states get just the base
        // click handling.
        if (io != null && io.State == TransformerIObject.TransformState.Hacked)
        {
            io.OverloadTransformer();
        }
    }
    protected override bool IsAlternateState()
    {
        var io = interactableObject as TransformerIObject;
        // Any state except Default counts as alternate, including Hacked, Overloaded and Fired.
        if (io != null && io.State != TransformerIObject.TransformState.Default)
            return true;
        return false;
    }
}
