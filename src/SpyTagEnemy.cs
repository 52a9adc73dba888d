/*
 * Makes an AI character taggable by handing highlighting and tag handling to a SpyTagHelper added
 * in Awake, with its map icon scalers and restarts allowed. It refuses tagging while the local
 * agent aims a weapon, for friendly or character civilians, and for unconscious AI. When
 * FootprintManager reports this AI knocked down or dead, its highlight is removed; a tag passes
 * HackerTagTool's tag-state change to the helper with barks off.
 */
using UnityEngine;

public class SpyTagEnemy : Photon.MonoBehaviour, ISpyTaggable
{
	public ControlMapIconScale[] scaleScripts;

	private AIKnowledge aiKnowledge;
	private AIHealth aiHealth;
	private SpyTagHelper spyTagHelper;

	private void Awake()
	{
		aiKnowledge = GetComponent<AIKnowledge>();
		aiHealth = GetComponent<AIHealth>();

        spyTagHelper = gameObject.AddComponent<SpyTagHelper>();
        spyTagHelper.InitHelper( this, scaleScripts, null, true );
	}

	private void Start()
	{
		FootprintManager.instance.AIKnockedDownEvent += OnAiIncapacitated;
		FootprintManager.instance.AIDiedEvent += OnAiIncapacitated;
	}

	private void OnDestroy()
	{
		if ( FootprintManager.instance != null )
		{
			FootprintManager.instance.AIKnockedDownEvent -= OnAiIncapacitated;
			FootprintManager.instance.AIDiedEvent -= OnAiIncapacitated;
		}
	}

	public bool CanBeTagged( out string reportMessage )
	{
		// reportMessage stays null, so a refusal here gives the caster no message to show.
		reportMessage = null;

		bool AICanBeTagged = !AgentWeaponController.instance.isAiming && 
			!( aiKnowledge.aiType == AIType.Civilian &&
			   ( aiKnowledge.civType == AICivilianType.Friendly ||
			     aiKnowledge.civType == AICivilianType.Character ) ) && 
			aiHealth.IsConscious();
		return AICanBeTagged;
	}

	private void OnAiIncapacitated( GameObject sender )
	{
		// Both events fire for any AI, so the sender is compared with this object.
		if ( sender == gameObject && SpyTagHelper.AssertHelperExists( spyTagHelper ) )
		{
			spyTagHelper.HandleOnTagHoverFinished();
		}
	}

	public void OnTagHoverFinished()
	{
		if ( SpyTagHelper.AssertHelperExists( spyTagHelper ) )
		{
			spyTagHelper.HandleOnTagHoverFinished();
		}
	}

	public void OnTagged()
	{
		if ( SpyTagHelper.AssertHelperExists( spyTagHelper ) )
		{
			spyTagHelper.HandleOnTagged( () => {
				HackerTagTool.instance.TryChangeTagState( transform );
			}, false );
		}
	}

	public void OnTagHoverStart( Vector3 raycastHitPos )
	{
		if ( SpyTagHelper.AssertHelperExists( spyTagHelper ) )
		{
			spyTagHelper.HandleOnTagHoverStart();
		}
	}

	public void OnTagHover( Vector3 raycastHitPos )
	{
		if ( SpyTagHelper.AssertHelperExists( spyTagHelper ) )
		{
			spyTagHelper.HandleOnTagHover();
		}
	}
}
