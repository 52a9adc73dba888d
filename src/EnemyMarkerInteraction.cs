/*
 * Handles the hacker's clicks on an enemy's map marker: a bribe, a cleaner call on an unconscious
 * body, or otherwise a tag toggle. The cleaner call goes out as an RPC to all clients, and each
 * one disables the marker and fades the body's skinned meshes; the server then purges footprints
 * and despawns the AI, and the MC side uses up the cleaner. Update also makes the marker pulse
 * while a cleaner could be used on it.
 */
using UnityEngine;

public class EnemyMarkerInteraction : Photon.MonoBehaviour {

	HackerController hackerController;
	AIHealth aiHealth;
	AIKnowledge aIKnowledge;
	GameObject rootGameObject;

	SkinnedMeshRenderer[] skinnedMeshRenderers;

	bool isDissapearing = false;
	float timer = 0;
	float durationDissapear = 5;
	/// <summary>
	/// Reciprocal of durationDissapear, so timer times durationInv runs from 0 to 1 over the fade;
	/// with the default 5 seconds it is 0.2.
	/// </summary>
	float durationInv;
	float alphaValue;
	AIAnimationController aiAnimationController = null;
	TakedownController takedownController = null;

	void Start() {
		rootGameObject = transform.root.gameObject;
		hackerController = HackerController.instance;
		aiHealth = rootGameObject.GetComponent<AIHealth>();
		aIKnowledge = rootGameObject.GetComponent<AIKnowledge>();
		skinnedMeshRenderers = transform.root.GetComponentsInChildren<SkinnedMeshRenderer>();
		aiAnimationController = rootGameObject.GetComponent<AIAnimationController>();
	}

	public void InteractwithEnemyIcon() {
		// Bribing is tried first; civilians are never bribed and fall through to the cleaner or
		// tag checks.
		if (hackerController.SelectedLocalAsssetType == LocalAssetType.Bribe && IsBribeAvailable() && aIKnowledge.aiType != AIType.Civilian)
		{
			BribeEnemy();
		}
		else if (CanBeCleaned)
		{ 
			photonView.RPC("CallTheCleaner", PhotonTargets.All);
		}
		else
		{
			HackerTagTool.instance.TryChangeTagState(rootGameObject.transform);
		}
	}

	private bool CanBeCleaned
	{
		get
		{
			// A body qualifies only if it is unconscious, not in a takedown, Cleaner is selected
			// and at least one cleaner remains.
			return !aiHealth.IsConscious() && !aiAnimationController.IsInTakedownState() && hackerController.SelectedLocalAsssetType == LocalAssetType.Cleaner && IsCleanerAvailable();
		}
	}

	[RPC]
	void CallTheCleaner() {
		collider.enabled = false;
		GetComponent<UISprite>().enabled = false;
		isDissapearing = true;
		// A zero duration would divide by zero, so it falls back to 1 second.
		durationInv = 1 / (durationDissapear != 0 ? durationDissapear : 1);
		timer = 0;
		// Only the server purges footprints and later despawns, so each happens once rather than
		// on every client.
		if(GameInfo.isServer == true) {
			FootprintManager.instance.PurgeAIFromFootprint(aIKnowledge);
		}
		
		if(GameInfo.gameRole == GameRole.MC) {
			hackerController.UseSelectedLocalAsset();
			// After one is used, Cleaner is reselected while any remain, so the hacker can clean
			// again without picking it anew.
			if(hackerController.SelectedLocalAsssetType == LocalAssetType.Cleaner && IsCleanerAvailable()) {
				hackerController.SelectLocalAsset(LocalAssetType.Cleaner);
			}
		}
	}

	void Update() {

		if(MissionFlowManager.gameHasStarted == false) {
			return;
		}
		if(CanBeCleaned)
			GetComponent<ControlMapIconScale>().IsPingPong = true;
		else
			if(GetComponent<ControlMapIconScale>().IsPingPong == true)
			GetComponent<ControlMapIconScale>().IsPingPong = false;

		if(isDissapearing) {
			for(int i = 0; i < skinnedMeshRenderers.Length; i++) {
				// The shader is switched to a transparent one so the alpha below has an effect;
				// reading material gives each renderer its own material instance.
				skinnedMeshRenderers[i].material.shader = Shader.Find("Transparent/Bumped Specular");
				Color col = skinnedMeshRenderers[i].material.color;
				alphaValue = Mathf.Lerp(1f, 0f, (timer * durationInv));
				timer += Time.deltaTime;
				skinnedMeshRenderers[i].material.color = new Color(col.r, col.g, col.b, alphaValue);
			}
			// With one renderer and the default 5 seconds, alpha is 1 - t/5 and reaches 0.1 at
			// about 4.5 seconds, when the server despawns the AI and stops the fade.
			if(GameInfo.isServer == true && alphaValue <= .1) {
				AICoordinator.instance.DespawnAI(aIKnowledge.gameObject);
				Debug.Log("Cleaner removes AI from game: " + aIKnowledge.gameObject.name);
				isDissapearing = false;
				alphaValue = 1f;
			}
		}
	}

	private bool IsBribeAvailable()
	{
		return hackerController.AvailableBribes > 0;
	}

	private bool IsCleanerAvailable()
	{
		return hackerController.AvailableCleaner > 0;
	}

	private void BribeEnemy()
	{
		if (IsBribeAvailable())
		{
			// Each refusal posts a localised message and returns without spending the bribe.
			if (!aiHealth.IsConscious())
			{
				HackerController.instance.FuckUpMessages.LocalizeAndPostMessage("BribeNotConcious");
				return;
			}

			if (aIKnowledge.bribed)
			{
				HackerController.instance.FuckUpMessages.LocalizeAndPostMessage("BribeAlreadyBribed");
				return;
			}

			//check for tantalus
			bool isTantalus = aIKnowledge.GetComponent<TantalusSpawnController>() != null;
			if(isTantalus) {
				HackerController.instance.FuckUpMessages.LocalizeAndPostMessage("BribeTantalus");
				return;
			}
			//Do the bribe Tool
			HackerBribeTool.instance.Bribe(rootGameObject.transform);
			// On success the bribe is spent and the selection cleared, unlike the cleaner path,
			// which reselects.
			hackerController.UseSelectedLocalAsset();
			hackerController.SelectedLocalAsssetType = LocalAssetType.None;
		}
	}
}
