/*
 * Drives a horizontal compass strip for the player's view. Each frame it reads the yaw of the
 * object tagged AgentCamera and slides the four cardinal sprites and their separators along the
 * screen at two pixels per degree. Objectives registered through AddNewMarker get a clone of the
 * CompassMarker resource, which is moved toward the objective's signed angle from the camera's
 * forward direction. A marker is dimmed when its objective is on another floor than the player.
 * The panel is hidden while the HUD is disabled, a dialog runs, the role is MC or the loadout
 * screen is open.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompassManager : MonoBehaviour {

    private const int paddingY = 9;
    private const string iconPrimary = "IconObjectivePrimary";
    private const string iconSecondary = "IconObjectiveSecondary";

    public static CompassManager instance;
    public int facingDir = 0;
    public int degreeOffset = 0;
    public Camera cam;
    public UISprite NorthSprite;
    public UISprite EastSprite;
    public UISprite SouthSprite;
    public UISprite WestSprite;
    public List<UISprite> SeparatorSprites;
    public GameObject CompassMarkerContainer;

    private Transform myTransform;
    private FloorZoneActor playerFloorActor;
    private bool isEnabled = true;
    /// <summary>
    /// Maps each objective object to the compass marker cloned for it; keys are the objects passed
    /// to AddNewMarker.
    /// </summary>
    private Dictionary<GameObject, GameObject> compassObjectiveMarkers;
    private List<GameObject> listDestroyedMarkers = new List<GameObject>();

    /// <summary>
    /// White at half alpha, applied to markers whose objective is on another floor.
    /// </summary>
    private Color semitransparent = new Color ( 1f, 1f, 1f, 0.5f );

    void Awake()
    {
        instance = this;
        compassObjectiveMarkers = new Dictionary<GameObject, GameObject>(); 
    }
    
    /// <summary>
    /// Dictionary.Add throws if the same objective is registered twice, after the clone has already
    /// been created and parented.
    /// </summary>
    public void AddNewMarker( GameObject marker )
    {
       GameObject newMarker = Instantiate( Resources.Load( "CompassMarker" ) ) as GameObject;
       newMarker.transform.parent = CompassMarkerContainer.transform;

       newMarker.transform.position = marker.transform.position;
       newMarker.transform.localRotation = Quaternion.Euler( Vector3.zero );
       newMarker.transform.localScale = Vector3.one;
       // The world position is copied first so the clone takes the objective's x in the
       // container's space, then local y is set to 9 and z to 0.
       newMarker.transform.localPosition = new Vector3( newMarker.transform.localPosition.x, 9f, 0 );

       // Requires a MarkerHandler on the objective; Primary objectives get the primary icon and
       // every other type the secondary one.
       string newMarkerSprite = marker.GetComponent<MarkerHandler>().ObjectiveMarkerType == MarkerHandler.ObjectiveType.Primary ? iconPrimary : iconSecondary;
       newMarker.GetComponent<UISprite>().spriteName = newMarkerSprite;

       compassObjectiveMarkers.Add( marker, newMarker ); 
    }

    public void RemoveMarker( GameObject marker )
    {
        // The dictionary indexer throws KeyNotFoundException for a marker that was never added.
        Destroy( compassObjectiveMarkers[ marker ] );
        compassObjectiveMarkers.Remove( marker );
    }

    void Update()
    {
        if ( !MissionFlowManager.gameHasStarted )
        {
            return;
        }

        // check for dialog or player hack
        if ( CheatManager.instance.IsHUDDisabled || ConversationHandler.instance.ConversationState == ConversationStates.Dialog || GameInfo.gameRole == GameRole.MC || ( MissionSelectionLoadoutHandler.instance != null && MissionSelectionLoadoutHandler.instance.IsEnabled ) )
        {
            // isEnabled guards the toggle so the panel is switched only when the state changes,
            // not every frame.
            if ( isEnabled )
            {
                DisableCompass();
            }

            return;
        }
        else if ( !isEnabled )
        {
            EnableCompass();
        }
        
        // Unity's null check also catches a destroyed camera object, in which case the tag search
        // runs again.
        if ( !myTransform )
        {
            myTransform = GameObject.FindGameObjectWithTag( "AgentCamera" ).transform; 
        }

        facingDir =  ( int )( Mathf.Abs( myTransform.eulerAngles.y ) );

        if ( facingDir > 360 )
        {
            facingDir = facingDir % 360;
        }

        // degreeOffset folds the heading into the range -180 to 180, so facing 270 gives -90 and
        // moves North 180 pixels right of center.
        degreeOffset = facingDir;

        if ( degreeOffset > 180 )
        {
            degreeOffset = degreeOffset - 360;
        }

        // move the points on the screen

        Vector3 posA = cam.ScreenToWorldPoint( new Vector3( ( ( Screen.width / 2 )- ( degreeOffset * 2 ) ), 0f, 0f ) );
        // Screen x is center minus two pixels per degree, with each cardinal point 180 pixels
        // further right: facing 90 puts North at center - 180, East at center, South at center +
        // 180 and West at center + 360. North and East use the folded offset, South and West the
        // raw heading.
        Vector3 posB = cam.ScreenToWorldPoint( new Vector3( ( ( Screen.width / 2 ) - ( degreeOffset * 2  ) + 180f ), 0f, 0f ) );
        Vector3 posC = cam.ScreenToWorldPoint( new Vector3( ( ( Screen.width / 2 ) - ( facingDir * 2 ) + 540 ), 0, 0 ) );
        Vector3 posD = cam.ScreenToWorldPoint( new Vector3( ( ( Screen.width / 2 ) - ( facingDir * 2 ) + 360 ), 0, 0 ) );

        NorthSprite.transform.position = posA;
        EastSprite.transform.position = posB;
        SouthSprite.transform.position = posD;
        WestSprite.transform.position = posC;

        // Each separator is placed halfway between two neighbouring cardinal points (N-E, E-S,
        // S-W, W-N), then its local y is reset to 0.
        SeparatorSprites[0].transform.position = ( posA + (posB - posA ) /2 );
        SeparatorSprites[0].transform.localPosition = new Vector3( SeparatorSprites[0].transform.localPosition.x, 0f, 0f );

        SeparatorSprites[1].transform.position = ( posB + ( posD - posB ) /2 );
        SeparatorSprites[1].transform.localPosition = new Vector3( SeparatorSprites[1].transform.localPosition.x, 0f, 0f );

        SeparatorSprites[2].transform.position = ( posD + (posC - posD ) /2 );
        SeparatorSprites[2].transform.localPosition = new Vector3( SeparatorSprites[2].transform.localPosition.x, 0f, 0f );

        SeparatorSprites[3].transform.position = ( posC + (posA - posC ) /2 );
        SeparatorSprites[3].transform.localPosition = new Vector3( SeparatorSprites[3].transform.localPosition.x, 0f, 0f );

        // Cardinal sprites keep their projected x but are lifted to paddingY in local space.
        NorthSprite.transform.localPosition = new Vector3( NorthSprite.transform.localPosition.x, paddingY, 0f ); 
        EastSprite.transform.localPosition = new Vector3( EastSprite.transform.localPosition.x, paddingY, 0f ); 
        SouthSprite.transform.localPosition = new Vector3( SouthSprite.transform.localPosition.x, paddingY, 0f ); 
        WestSprite.transform.localPosition = new Vector3( WestSprite.transform.localPosition.x, paddingY, 0f ); 

        foreach ( GameObject compassObjective in compassObjectiveMarkers.Keys )
        {
            // A destroyed objective is removed with its marker and the method returns at once,
            // because continuing the foreach after changing the dictionary would throw; other
            // stale entries are handled on later frames.
            if ( !compassObjective )
            {             
                Debug.Log("Removing map marker as it is null");
                Destroy( compassObjectiveMarkers[ compassObjective ] );
                compassObjectiveMarkers.Remove( compassObjective );
                return;
            }

            GameObject compassObjectiveMarker = compassObjectiveMarkers[ compassObjective ];

            Vector3 heading = ( compassObjective.transform.position - myTransform.position ).normalized;

            // The signed angle in degrees is used directly as the target local x, so an objective
            // 30 degrees off forward heads for x = 30 in the container.
            float angle = MiscUtils.SignedAngle( myTransform.forward, heading );

            // Lerp with Time.deltaTime * 10 covers that fraction of the remaining distance each
            // frame, about a sixth at 60 frames per second, giving a smoothed slide.
            compassObjectiveMarker.transform.localPosition = Vector3.Lerp( compassObjectiveMarker.transform.localPosition, new Vector3( angle, 0f, 0f ), Time.deltaTime * 10 );

            UISprite markerSprite = compassObjectiveMarker.GetComponent<UISprite>();

            if ( !playerFloorActor )
            {
                playerFloorActor = GameInfoHelper.GetPlayerGameObject().GetComponent<FloorZoneActor>();
            }

            if ( markerSprite && playerFloorActor )
            {
                FloorZoneActor objectiveFloorActor = compassObjective.GetComponent<FloorZoneActor>();

                // Objectives without a FloorZoneActor count as on the player's floor and stay
                // fully white.
                if ( objectiveFloorActor && objectiveFloorActor.Floor != playerFloorActor.Floor )
                {
                    markerSprite.color = semitransparent;
                }
                else
                {
                    markerSprite.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// EnableCompass and DisableCompass keep isEnabled in step with the UIPanel on this object.
    /// </summary>
    public void EnableCompass()
    {
        isEnabled = true;
        GetComponent<UIPanel>().enabled = true;
    }

    public void DisableCompass()
    {
        isEnabled = false;
        GetComponent<UIPanel>().enabled = false;
    }
}
