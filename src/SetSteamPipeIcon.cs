/*
 * A steam pipe map icon: the alternate marker shows while the pipe is Hacked or Fired, and
 * clicking a Hacked pipe fires it. While Fired, the marker takes the pipe's feedback colour each
 * frame, and the icon fades out once the build-up has finished.
 */
using UnityEngine;

public class SetSteamPipeIcon : SetMapIcon 
{

    protected override void Start()
    {
        // Enables both sprites after the base setup.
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
        // The base update runs first, then the Fired colouring is applied on top of it.
        base.Update();
        
        if (!MissionFlowManager.gameHasStarted)
        {
            return;
        }

        var io = interactableObject as SteamPipeIObject;

        if (io != null && currentMarker != null)
        {
            var spriteData = currentMarker.GetComponent<UISprite>();
                
            if (io.state == SteamPipeIObject.SteamPipeState.Fired && spriteData != null)
            {
                spriteData.color = io.GetFeedbackColor();
                // The fadingOut check starts the two-second fade-out only once, not on every frame
                // after the build-up.
                if (!fadingOut &&  io.HasBuildupFinished)
                {
                    // Once the explosion has faded out we can hide the node
                    // which is done by the fade out.
                    FadeOutAndDestroyIcon(2f);
                }
            }

        }
    }

    public override void ClickMapIcon()
    {
        base.ClickMapIcon();

        var io = interactableObject as SteamPipeIObject;
        // A click fires the pipe only in the Hacked state, and any other state only gets the base
        // click handling.
        if (io != null && io.state == SteamPipeIObject.SteamPipeState.Hacked)
        {
            io.FireSteamPipe();
        }
    }
    protected override bool IsAlternateState()
    {
        var io = interactableObject as SteamPipeIObject;
        if (io != null)
        {
            if (io.state == SteamPipeIObject.SteamPipeState.Hacked || io.state == SteamPipeIObject.SteamPipeState.Fired)
                return true;
        }
        return false;
    }
}
