/*
 * Draws a marker for each AI in HackerTagTool's tagged list once the match has begun. For the MC
 * role in single-player or MultiCoop, each tagged AI's position is projected through the agent
 * camera. It is shown as an on-screen indicator or, when off screen, an arrow, both taken from
 * per-frame pools parented under this object. Other roles instead set the sprite name of the AI's
 * own tag marker. Each frame the pools are rewound, drawn from in list order, then trimmed so only
 * the objects used that frame survive.
 */
using UnityEngine;
using System.Collections.Generic;

public class AiTagVisualizer : MonoBehaviour {

    public EnemyIndicator indicatorPrefab;
    public EnemyIndicatorArrow arrowPrefab;

    /// <summary>
    /// Parallel name lists built by SetupSpriteNames: index k holds the name for tag k+1, full size
    /// here and with the Smaller suffix in the mission-controller list.
    /// </summary>
    private List<string> spriteName = new List<string>();
    private List<string> spriteNameMissionController = new List<string>();
    /// <summary>
    /// Count of pooled indicators handed out this frame; ResetPool zeroes it and CleanPool destroys
    /// every pooled indicator at or beyond it.
    /// </summary>
    private int indicatorPoolCursor;
    private List<EnemyIndicator> indicatorPool = new List<EnemyIndicator>();
    private int arrowPoolCursor;
    private List<EnemyIndicatorArrow> arrowPool = new List<EnemyIndicatorArrow>();
    /// <summary>
    /// Agent camera used to project enemy positions to the screen; it is set only for the MC role
    /// in LateUpdate.
    /// </summary>
    private Camera cam;

  
	public void Start () {
        SetupSpriteNames();
	}

	/// <summary>
	/// LateUpdate runs after every Update of the frame, so markers are placed from positions
	/// already moved this frame.
	/// </summary>
	private void LateUpdate () {

        // too much to worry at the start of match
        if ( !MissionFlowManager.gameHasStarted )
        {
            return;
        }

        // Only the MC role fetches the agent camera. It is cached once and never refreshed while
        // it stays non-null.
        if ( GameInfo.gameRole == GameRole.MC && cam == null )
        {
            cam = GameInfoHelper.GetAgentCamera().camera;
        }

        DrawTags();
	}

    private void DrawTags()
    {
        // Rewinding the cursors first lets this frame reuse objects created in earlier frames
        // before any new ones are instantiated.
        ResetPool();

        // safety check. If there's a null AI based on some cause, 
        // don't throw exceptions on client's code!
        int nullAiNo = HackerTagTool.instance.TaggedAis.RemoveAll( ai => ai == null );
        if ( nullAiNo > 0 )
        {
            Debug.LogError("Exception fallback: A tagged AI was null, removed it to make sure it doesn't throw exceptions");
        }


        // The list index doubles as the tag number: i = 0 gets the first tag sprite name and i = 2
        // the third.
        for ( int i = 0; i < HackerTagTool.instance.TaggedAis.Count; i++ )
        {
            AIKnowledge ai = HackerTagTool.instance.TaggedAis[i];

            if ( ai == null )
            {
                continue;
            }

            Color myColor = MiscUtils.GetAITacMapColor( ai.transform );

            // Both the enemy object and the AI's own tag marker are reached through its
            // MissionCtrlElements component.
            EnemyObj myEnemy = ai.GetComponent<MissionCtrlElements>().taggingObj.GetComponent<EnemyObj>();
            UISprite sprite = ai.GetComponent<MissionCtrlElements>().missionCtrlTagMarker.GetComponent<UISprite>();

            // Screen-space markers are drawn only for the MC role in single-player or MultiCoop;
            // every other case falls to the else branch and only renames the AI's own tag marker.
            if ( ( GameInfo.IsSingle() && GameInfo.gameRole == GameRole.MC ) ||
                ( GameInfo.gameMode == GameMode.MultiCoop && GameInfo.gameRole == GameRole.MC ) )
            {
                if ( cam == null )
                {
                    Debug.LogError("Please assign the camera where the indicator will appear.");
                    return;

                }

                // An enemy object that is gone is dropped from the shared tagged list, so no
                // marker is drawn for it.
                if ( myEnemy == null || myEnemy.transform == null )
                {
                    Debug.LogError ("One of the enemies has dissapeared from the scene. Probably it is a reinforcement that has been despawned. Removing it from the list");
                    HackerTagTool.instance.TaggedAis.RemoveAt(i); 
                }
                else
                {
                    Color finalColor;

                    // Bribed AIs override the tac-map color with a fixed ColorHelper color.
                    if ( ai.bribed )
                    {
                        finalColor = ColorHelper.KatyaTacMapColor;
                    }
                    else
                    {
                        finalColor = myColor;
                    }

                    UIUtil.IconScreenData data = UIUtil.GetRelativeScreenPos( cam, myEnemy.transform.position );

                    // Off-screen enemies take a pooled arrow and on-screen ones a pooled
                    // indicator; each call advances only its own pool's cursor.
                    GameObject go = data.isOffscreen ? GetArrow().gameObject : GetIndicator().gameObject;

                    if ( go != null )
                    {
                        go.GetComponent<UISprite>().color = finalColor;
                        go.GetComponent<UISprite>().spriteName = GetSpriteName(i, false);
                        // The projected position is written as a local position, so it is relative
                        // to this object, which parents every pooled marker.
                        go.transform.localPosition = data.position;
                        go.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        Debug.LogError("ERROR: Null marker. Check AItagVisualizer");
                    }
                }
            }
            else
            {
                // Non-MC views use the Smaller name variant on the marker attached to the AI
                // itself.
                sprite.spriteName = GetSpriteName( i, true );
            }
        } // end for in main lst

        // Example: three indicators were pooled last frame and one was used now, so the cursor is
        // 1 and the other two are destroyed.
        CleanPool();
    }

    private void SetupSpriteNames()
    {
        for ( int i = 1; i <= 3; i++ )
        {      
            string spriteString = "IconHUDTag-" + i;
            spriteName.Add( spriteString );
            spriteNameMissionController.Add( spriteString + "Smaller" );

        }
    }

    private string GetSpriteName( int i, bool missionController )
    {
       return missionController ? spriteNameMissionController[i] : spriteName[i];
    }

    private void ResetPool()
    {
        indicatorPoolCursor = 0;
        arrowPoolCursor = 0;
    }

    /// <summary>
    /// Returns the pooled indicator at the cursor, or instantiates one under this object with zero
    /// local rotation and appends it, then advances the cursor; GetArrow follows the same steps for
    /// arrows.
    /// </summary>
    private EnemyIndicator GetIndicator()
    {
        EnemyIndicator indicator;
        
        if ( indicatorPoolCursor < indicatorPool.Count )
        {
            indicator = indicatorPool[ indicatorPoolCursor ];
        }
        else 
        {
            indicator = UnityEngine.Object.Instantiate( indicatorPrefab ) as EnemyIndicator;
            indicator.transform.parent = transform;
            indicator.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );

            indicatorPool.Add( indicator );
        }
        
        indicatorPoolCursor++;
        
        return indicator;
    }


    private EnemyIndicatorArrow GetArrow()
    {
        EnemyIndicatorArrow arrow;
        
        if ( arrowPoolCursor < arrowPool.Count )
        {
            arrow = arrowPool[ arrowPoolCursor ];
        }
        else 
        {
            arrow = UnityEngine.Object.Instantiate( arrowPrefab ) as EnemyIndicatorArrow;
            arrow.transform.parent = transform;
            arrow.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );

            arrowPool.Add( arrow );
        }
        
        arrowPoolCursor++;
        
        return arrow;
    }

    /// <summary>
    /// Pops from the end of each list until its length equals the cursor, so the objects used this
    /// frame, which sit below the cursor, are kept.
    /// </summary>
    private void CleanPool() 
    {
        while ( indicatorPool.Count > indicatorPoolCursor )
        {
            EnemyIndicator indicatorToRemove = indicatorPool[indicatorPool.Count - 1];
            indicatorPool.Remove( indicatorToRemove );
            Destroy( indicatorToRemove.gameObject );

            MiscUtils.RegisterWhileLoop( this );
        }

        while ( arrowPool.Count > arrowPoolCursor )
        {
            EnemyIndicatorArrow arrowToRemove = arrowPool[arrowPool.Count - 1];
            arrowPool.Remove( arrowToRemove );
            Destroy( arrowToRemove.gameObject );

            MiscUtils.RegisterWhileLoop( this );
        }
    }
} // end class
