/*
 * Highlights the tutorial pagers and finishes once any of them is triggered. RunTimer searches on
 * each tick until a pager exists, then turns on pulsing for the icon scalers under each pager's
 * parent, keeps them in scalingScripts and has the camera follow the first pager. The prompt is
 * created once, and when a pager reports hasBeenTriggered, all collected scalers stop pulsing and
 * the step fades out.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_Hacker_Pager : TutorialObjectiveLogic {

	private List<PagerIObject> pagers;

	private readonly List<ControlMapIconScale> scalingScripts = new List<ControlMapIconScale>();

	private bool hasCreatedPrompt;

	public Tutorial_Hacker_Pager( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
	}

	/// <summary>
	/// Collects every PagerIObject and drops those whose tag contains "ScenePager". Returns true if
	/// at least one remains, with the filtered list in the out parameter.
	/// </summary>
	public static bool IsThereARelatedPagerInScene( out List<PagerIObject> pagers ) {
		pagers = MiscUtils.GetInteractableObjectByType( typeof( PagerIObject ) ).
		                   ConvertAll( delegate( InteractableObject x ) { return (PagerIObject) x; } );

		// Exclude pagers placed in scene files by the missions to further the story. Tutorial Pagers must be placed manually
		// preferrably from Mission00 main object to work well.
		pagers.RemoveAll( pager => pager.tag.Contains( "ScenePager" ) );

		return pagers.Count >= 1;
	}

	protected override void RunTimer() {
		base.RunTimer();

		// Setup runs only while the list is null or empty, so scalers are collected once; for
		// example, two pagers with three scalers each give six entries.
		if( pagers == null || pagers.Count == 0 ) {
			// With no pager yet, nothing else runs on this tick, including the prompt.
			if( ! IsThereARelatedPagerInScene( out pagers ) ) {
				return;
			}

			for( int i = 0; i < pagers.Count; i++ ) {
				var scalingScrypts = pagers[ i ].transform.parent.GetComponentsInChildren<ControlMapIconScale>( true );

				scalingScripts.AddRange( scalingScrypts );

				for( int scaleScriptIndex = 0; scaleScriptIndex < scalingScrypts.Length; scaleScriptIndex++ ) {
					scalingScrypts[ scaleScriptIndex ].IsPulsing = true;
				}

				// Auto focus on first pager
				if( i == 0 && Singleton<CameraFollow>.IsInstantiated ) {
					Singleton<CameraFollow>.Instance.AutoFollow( pagers[ i ].GetComponent<FloorZoneActor>() );
				}
			}
		}

		if( ! hasCreatedPrompt ) {
			CreatePrompt( PopupButton.None, "PromptHackerPager", "IconPager", string.Empty, 
			              PopupBackgroundTutorial.BackgroundWidth.Normal, 
			              this.currentCounterNr, this.maxCounterNr );

			hasCreatedPrompt = true;

			AnnounceLogicStarted();
		}

		bool isAnyPagerTriggered = false; 
		for( int i = 0; i < pagers.Count; i ++ ) {
			if( pagers[ i ].hasBeenTriggered ) {
				isAnyPagerTriggered = true;
				break;
			}
		}

		if( isAnyPagerTriggered ) {
			
			for( int i = 0; i < scalingScripts.Count; i++ ) {
				scalingScripts[ i ].IsPulsing = false;
			}

			FinishAfterFadeOut();
		}
	}
}
