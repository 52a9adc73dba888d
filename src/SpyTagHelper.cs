/*
 * Holds the shared tag behaviour for an ISpyTaggable: it adds Highlighter components, switches
 * their highlight on hover, and on a tag either runs the owner's action locally or sends a request
 * to the other players. An owner adds the helper and must call an InitHelper overload before any
 * handler runs, since highlightableObjects is created only there. With the local player alone, a
 * started Alnevan bark defers the action until the bark ends or the hacker view opens; without a
 * bark it runs at once. With other players present, a Katya bark plays, the request goes out by
 * RPC so the others pulse the map icons, and TagRequested fires on both sides.
 */
using UnityEngine;

public class SpyTagHelper : Photon.MonoBehaviour
{
    public enum TagBarkType { Alnevan, Katya, Random }
    /// <summary>
    /// For Alnevan barks, Request plays PCMRequestConfirm and Confirmation plays
    /// PCMRequestAccepted; Katya barks ignore it.
    /// </summary>
    public enum TypeOfAction { Request, Confirmation }

    public delegate void TagRequestedHandler( SpyTagHelper sender );
    public event TagRequestedHandler TagRequested;

    private HighlightingSystem.Highlighter[] highlightableObjects;
    /// <summary>
    /// True from a started bark until its IsDoneEvent; it blocks new tags and turns hover start
    /// into highlight removal.
    /// </summary>
    private bool isPerformingRequest;
    /// <summary>
    /// Lets HandleOnTagHover re-enable the highlight when playing alone; with other players present
    /// it is re-enabled regardless.
    /// </summary>
    private bool canBeRestarted;

    private ISpyTaggable spyTaggableToObserve;

    /// <summary>
    /// The deferred action runs once: the hacker-view switch clears it, and the bark's end clears
    /// isPerformingRequest, which the switch requires.
    /// </summary>
    private System.Action currentActionToPerform;

    /// <summary>
    /// A one-slot array for the single-scaler InitHelper; the array overload replaces it with the
    /// caller's array, which may be empty.
    /// </summary>
    private ControlMapIconScale[] controlMapIconScales = new ControlMapIconScale[1];
    public ControlMapIconScale[] ControlMapIconScales { get { return controlMapIconScales; } }

    public void InitHelper( ISpyTaggable spyTaggableToObservePar,
                            ControlMapIconScale controlMapIconScalePar,
                            GameObject[] highlightableObjectsIfNotThisObject = null,
                            bool canBeRestartedPar = false )
    {
        spyTaggableToObserve = spyTaggableToObservePar;
        controlMapIconScales[0] = controlMapIconScalePar;
        canBeRestarted = canBeRestartedPar;
        InitHighlightableObjects( highlightableObjectsIfNotThisObject );
    }

    public void InitHelper( ISpyTaggable spyTaggableToObservePar,
                            ControlMapIconScale[] controlMapIconScalePar,
                            GameObject[] highlightableObjectsIfNotThisObject = null,
                            bool canBeRestartedPar = false )
    {
        spyTaggableToObserve = spyTaggableToObservePar;
        controlMapIconScales = controlMapIconScalePar;
        canBeRestarted = canBeRestartedPar;
        InitHighlightableObjects( highlightableObjectsIfNotThisObject );
    }

    private void Start()
    {
        PlayerControls.instance.HackerSideSwitched += OnHackerSideSwitched;
    }

    private void OnHackerSideSwitched( bool isHackerViewActive )
    {
        // Opening the hacker view while a bark is pending runs the deferred action early; the
        // bark's IsDoneEvent then finds it null and skips both the action and the analytics event.
        if ( isHackerViewActive && isPerformingRequest && currentActionToPerform != null )
        {
            currentActionToPerform();
            currentActionToPerform = null;
        }
    }

    /// <summary>
    /// Adds a Highlighter to each given GameObject, or to this object when none are given, and sets
    /// each to the Katya tactical map color.
    /// </summary>
    private void InitHighlightableObjects( GameObject[] highlightableObjectsIfNotThisObject = null )
    {
        if ( highlightableObjectsIfNotThisObject != null )
        {
            // An empty array yields no Highlighters, so hovering shows nothing.
            highlightableObjects = new HighlightingSystem.Highlighter[highlightableObjectsIfNotThisObject.Length];
            for ( int i = 0; i < highlightableObjectsIfNotThisObject.Length; i++ )
            {
                highlightableObjects[i] = highlightableObjectsIfNotThisObject[i].AddComponent<HighlightingSystem.Highlighter>();
            }
        }
        else
        {
            highlightableObjects = new HighlightingSystem.Highlighter[1];
            highlightableObjects[0] = gameObject.AddComponent<HighlightingSystem.Highlighter>();
        }

        foreach ( HighlightingSystem.Highlighter highlightableObject in highlightableObjects )
        {
            highlightableObject.ConstantParams( ColorHelper.KatyaTacMapColor );
        }
    }

    public void HandleOnTagged( System.Action actionToPerform, bool playBark = true,  TypeOfAction typeOfAction = TypeOfAction.Request)
    {
        // A deferred tag is still pending, so further tags are ignored until its bark ends.
        if ( isPerformingRequest )
        {
            return;
        }

        // Local-only path: single-player, or multiplayer with this the only player in coop.
        if ( GameInfo.IsSingle() || ( GameInfo.IsMulti() && GameInfo.IsOnlyPlayerInCoop ) )
        {
            CPlaybackContext playbackContext;

            // The action is deferred only when a bark was asked for and GetTaggingBark reports it
            // started; otherwise the else branch runs it now.
            if ( playBark && GetTaggingBark( TagBarkType.Alnevan, typeOfAction, out playbackContext ) )
            {
                currentActionToPerform = actionToPerform;
                isPerformingRequest = true;

                // isPerformingRequest is cleared before the action runs, so a throwing action
                // cannot leave the helper locked; the error is logged and analytics is skipped.
                playbackContext.IsDoneEvent += ( CPlaybackContext context ) =>
                {
                    isPerformingRequest = false;

                    if ( currentActionToPerform != null )
                    {
                        try 
                        {
                            currentActionToPerform();
                            this.SendAnalyticsEvent();
                        }
                        catch ( System.Exception )
                        {
                            Debug.LogError( "Action that was supposed to run when tagged has failed", this );
                        }                        
                    }
                };
            }
            else
            {
                if ( actionToPerform != null )
                {
                    actionToPerform();
                }

                this.SendAnalyticsEvent();
            }
        }
        else
        {
            // The bark's result is ignored; the request is sent whether or not Katya speaks.
            if ( playBark )
            {
                CPlaybackContext cPlaybackContext;
                GetTaggingBark( TagBarkType.Katya, typeOfAction, out cPlaybackContext );
            }
            
            // Others excludes the sender, so locally TagRequested is raised directly below
            // instead.
            photonView.RPC( "RPC_TagRequest", PhotonTargets.Others );

            this.SendAnalyticsEvent();

            if ( TagRequested != null )
            {
                TagRequested( this );
            }
        }

        // The highlight is turned off on both paths, including the deferred one.
        RemoveTagVisualization( highlightableObjects );

    }

    /// <summary>
    /// Runs on the other clients: pulses this object's map icons and raises TagRequested there.
    /// </summary>
    [RPC]
    public void RPC_TagRequest()
    {
        if ( controlMapIconScales != null )
        {
            for ( int i = 0; i < controlMapIconScales.Length; ++i )
            {
                ControlMapIconScale controlMapIconScale = controlMapIconScales[i];

                if ( controlMapIconScale != null )
                {
                    controlMapIconScale.IsPulsing = true;
                }
                else
                {
                    Debug.LogError( "controlMapIconScales contains a null object on " + name );
                }
            }
        }

        // For a keypad, other keypads with a SpyTagHelper that share its Unity tag also pulse
        // their icons.
        SecurityKeyPad securityKeyPad = GetComponent<SecurityKeyPad>();

        if ( securityKeyPad != null )
        {
            System.Collections.Generic.List<SecurityKeyPad> foundObjects = MiscUtils.GetInteractableObjectsByTag<SecurityKeyPad>( securityKeyPad.tag );
            foundObjects.Remove( securityKeyPad );

            for ( int i = 0; i < foundObjects.Count; i++ )
            {
                SpyTagHelper spyTagHelper = foundObjects[i].GetComponent<SpyTagHelper>();

                if ( spyTagHelper != null && spyTagHelper.ControlMapIconScales != null )
                {
                    for ( int j = 0; j < spyTagHelper.ControlMapIconScales.Length; j++ )
                    {
                        spyTagHelper.ControlMapIconScales[j].IsPulsing = true;
                    }
                }
            }
        }

        if ( TagRequested != null )
        {
            TagRequested( this );
        }
    }

    /// <summary>
    /// The speaker is the local avatar for the MC role and the local agent otherwise, used only by
    /// Katya barks; returns whether the bark started, with its playback context.
    /// </summary>
    public static bool GetTaggingBark( TagBarkType requestType, TypeOfAction typeOfAction, out CPlaybackContext cPlaybackContext)
    {
        var speaker = GameInfo.gameRole == GameRole.MC ? GameInfoHelper.GetMyAvatar() : GameInfoHelper.GetMyAgent();
        CName msg = typeOfAction == TypeOfAction.Confirmation ? CName.PCMRequestAccepted : CName.PCMRequestConfirm;


        switch ( requestType )
        {
            case TagBarkType.Random:
                // Integer Random.Range(0, 2) returns 0 or 1, so each bark has even odds.
                return Random.Range( 0, 2 ) == 0 
                    ? ConversationHandler.instance.PlayAIBark( ConversationAIBarks.BarkXML.Katya, CName.PCAIRequesting, speaker, out cPlaybackContext )
                    : ConversationHandler.instance.PlayAlnevanBark( msg, out cPlaybackContext );

            case TagBarkType.Katya:
                return ( ConversationHandler.instance.PlayAIBark( ConversationAIBarks.BarkXML.Katya, CName.PCAIRequesting, speaker, out cPlaybackContext ) );

            default:
                return ConversationHandler.instance.PlayAlnevanBark( msg, out cPlaybackContext );
        }
    }

    public static void EnableTagVisualization( HighlightingSystem.Highlighter[] highlightableObjects )
    {
        foreach ( HighlightingSystem.Highlighter highlightableObject in highlightableObjects )
        {
            highlightableObject.ConstantOnImmediate();
        }
    }

    public static void RemoveTagVisualization( HighlightingSystem.Highlighter[] highlightableObjects )
    {
        foreach ( HighlightingSystem.Highlighter highlightableObject in highlightableObjects )
        {
            highlightableObject.ConstantOffImmediate();
        }
    }

    public void HandleOnTagHoverFinished()
    {
        RemoveTagVisualization( highlightableObjects );
    }

    /// <summary>
    /// Called every hover frame to re-assert the highlight after a tag removed it, but only when
    /// playing alone with canBeRestarted or when other players are present.
    /// </summary>
    public void HandleOnTagHover()
    {
        if ( !isPerformingRequest )
        {
            if ( ( ( ( GameInfo.IsMulti() && GameInfo.IsOnlyPlayerInCoop ) ||
                     GameInfo.IsSingle() ) && canBeRestarted ) || 
                 ( GameInfo.IsMulti() && !GameInfo.IsOnlyPlayerInCoop ) )
            {
                HandleOnTagHoverStart();
            }
        }
    }

    /// <summary>
    /// Hover start while a request is pending clears the highlight instead of showing it.
    /// </summary>
    public void HandleOnTagHoverStart()
    {
        if ( isPerformingRequest )
        {
            RemoveTagVisualization( highlightableObjects );
        }
        else
        {
            EnableTagVisualization( highlightableObjects );
        }
    }

    /// <summary>
    /// Returns false for a missing helper so callers skip their work; the error is logged only once
    /// a mission has started.
    /// </summary>
    public static bool AssertHelperExists( SpyTagHelper spyTagHelper )
    {
        if ( spyTagHelper == null )
        {
            if ( Application.isPlaying && MissionFlowManager.gameHasStarted )
            {
                Debug.LogError( "SpyTagHelper shouldn't be null! Did this object initialize properly? (No exception in Awake?)", spyTagHelper );
            }

            return false;
        }

        return true;
    }

    void SendAnalyticsEvent()
    {
        Analytics.ObjectTaggedValue? analyticsEvent = new Analytics.ObjectTaggedValue?();

        // A bridge is unwrapped to its target so the event names the real object kind, not the
        // bridge.
        if ( spyTaggableToObserve is SpyTagBridge )
        {
            SpyTagBridge bridge = (SpyTagBridge)spyTaggableToObserve;

            if ( bridge.taggableObject == null )
            {
                Debug.LogError( "SpyTagBridge with null taggable object, probably wrong setup", this );
                return;
            }

            ISpyTaggable taggedObject = (ISpyTaggable)bridge.taggableObject.iSpyTaggable;
            analyticsEvent = ISpyTaggableToEnum( taggedObject );
        }
        else
        {
            analyticsEvent = ISpyTaggableToEnum( spyTaggableToObserve );
        }

        if ( analyticsEvent != null )
        {
            Analytics.ClandestineAnalytics.SendOneShotEvent( Analytics.AnalyticsEvent.ObjectTagged, analyticsEvent.Value.ToString() );
        }
        else
        {
            Debug.LogError( "Tagged an object, trying to send an analytics event but failed converting it to the enum" );
        }
    }

    /// <summary>
    /// Checks the concrete type in the order shown; unlisted types, SpyTaggableTest among them,
    /// give null, and the caller then only logs an error.
    /// </summary>
    Analytics.ObjectTaggedValue? ISpyTaggableToEnum( ISpyTaggable iSpyTaggable )
    {
        if ( iSpyTaggable is SpyTagEnemy )
        {
            return Analytics.ObjectTaggedValue.Character;
        }
        else if ( iSpyTaggable is LaserIObject )
        {
            return Analytics.ObjectTaggedValue.Laser;
        }
        else if ( iSpyTaggable is PagerIObject )
        {
            return Analytics.ObjectTaggedValue.Pager;
        }
        else if ( iSpyTaggable is SecurityCamInteractable )
        {
            return Analytics.ObjectTaggedValue.SecCamera;
        }
        else if ( iSpyTaggable is SecurityKeyPad )
        {
            return Analytics.ObjectTaggedValue.Keypad;
        }
        else if ( iSpyTaggable is AlarmInteractable )
        {
            return Analytics.ObjectTaggedValue.Alarm;
        }
        else if ( iSpyTaggable is SteamPipeIObject )
        {
            return Analytics.ObjectTaggedValue.SteamPipe;
        }
        else if ( iSpyTaggable is TransformerIObject )
        {
            return Analytics.ObjectTaggedValue.Transformer;
        }
        else
        {
            return null;
        }
    }
}
