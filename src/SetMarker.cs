using UnityEngine;

public class SetMarker : MonoBehaviour 
{
	private Collider curMarkerCollider = null; 
	private UISprite curMarkerSprite = null;
	
	public GameObject curMarker = null; 
	public GameObject deadMarker = null; 
	public GameObject aliveMarker = null;
	public GameObject hostileMarker = null;
	
	private AIHealth aiHealth;
	private AIKnowledge aiKnowledge;
	private bool isEnabled = true;

	public GameObject nguiAnimationPanel = null;
	private AIAnimationController aiAnimationController = null;
	
	private int minimapInactiveLayer = -1;
	
	public void  Awake() 
	{
		// Health and knowledge come from the root object of the character.
		aiHealth = transform.root.GetComponent<AIHealth>();
		aiKnowledge = transform.root.GetComponent<AIKnowledge>();
		deadMarker.SetActive(false);
		hostileMarker.SetActive(false);
		aliveMarker.SetActive(true);
		// Pointing at the alive marker gives Update a sprite and collider to use from the first
		// frame.
		SetNewCurrentMarker(aliveMarker);

        if (curMarker.transform.parent.FindChild("NGUIAnimationPanel") != null)
        {
            nguiAnimationPanel = curMarker.transform.parent.FindChild("NGUIAnimationPanel").gameObject;
        }
				
		aiAnimationController = transform.root.GetComponent<AIAnimationController>();
		minimapInactiveLayer = LayerMask.NameToLayer("MinimapInactive");
	}
	
	private void  Update() 
	{

		// Markers stay as set in Awake until the mission starts, and freeze while disabled.
		if (!isEnabled || !MissionFlowManager.gameHasStarted)
			return;

		// Need a slightly clunky test to enable the colour to take effect *after* the mission has started
		bool enableCollider;
		enableCollider = SetMapIcon.ShouldColliderBeEnabled(curMarker, curMarkerSprite, curMarkerCollider);
		// The collider is only ever switched on here and never switched off again.
		if (enableCollider)
			curMarkerCollider.enabled = enableCollider;

		
		/*
		 * We don't want to turn markers off and on constantly as Unity
		 * leaks memory every time you turn a sprite on/off, even if you
		 * are using the same sprites and test in the Editor without
		 * building. Turning these off/on will kill the game after a short
		 * time. Just keep turning on the sprite you want to made visible,
		 * colouring appropriately and turning off the others permanently
		 * while the game is running.
		 */
        if (aiHealth.IsConscious()) { 
			SetAliveColorMarker();
			if (deadMarker.activeSelf) {
				NGUITools.SetActive(deadMarker, false);
			}
		} else {
			if (aliveMarker.activeSelf) {
				NGUITools.SetActive(aliveMarker, false);
			}
			if (hostileMarker.activeSelf) {
				NGUITools.SetActive(hostileMarker, false);
			}
			if (!deadMarker.activeSelf) {
				NGUITools.SetActive(deadMarker, true);
			}
			SetNewCurrentMarker(deadMarker);
			curMarkerSprite.color = Color.white;
			// Reaching here means not conscious, so health above zero shows the unconscious icon
			// and zero or below shows the dead icon.
			if (aiHealth.health > 0.0f) {
				curMarkerSprite.spriteName = "IconEnemyUnconcious";
			} else {
				curMarkerSprite.spriteName = "IconEnemyDead";
			}
		}
	}
	
	void SetAliveColorMarker() {
		aliveMarker.GetComponent<UISprite>().color = MiscUtils.GetAITacMapColor(aiKnowledge.transform);
	}
	
	private void SetNewCurrentMarker(GameObject newMarker) {
		curMarker = newMarker;
		curMarkerCollider = curMarker.GetComponent<Collider>();
		curMarkerSprite = curMarker.GetComponent<UISprite>();
	}
	
	public void  SetMarkerActive(bool isActive) 
	{
		isEnabled = isActive;
        // Disabling the parent panel hides every marker drawn under that panel, not just this one.
        UIPanel p = transform.parent.GetComponent<UIPanel>();
        if (p != null)
        {
            p.enabled = isActive;
        }
	}
}
