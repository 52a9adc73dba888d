/*
 * Decides each frame whether the player is zooming. While the zoom camera mode is active, it also
 * draws the player model and held weapon again with an overlay material. Init must be called
 * first, because Update reads the locomotion, health and climb components it caches. Baked meshes
 * are kept in lists parallel to the renderer arrays and reused across frames.
 */
using UnityEngine;

public class ZoomController : MonoBehaviour
{

	[HideInInspector]
	public bool isZooming;


	//COMPONENTS
	private AgentLocomotionController locomotionController;
	private AgentAnimationController playerAnimation;
	private PlayerHealth playerHealth;
	private ClimbController climbController;
	private AgentWeaponController agentWeaponController;

	//ASSETS
	public Material overlayMaterial;

	//BUFFERS
	private SkinnedMeshRenderer[] katyaRenderers;
	private System.Collections.Generic.List<Mesh> katyaMeshes;
	private SkinnedMeshRenderer[] weaponRenderers;
	private System.Collections.Generic.List<Mesh> weaponMeshes;

	private Weapon lastWeapon;


	public void Init()
	{
		GameObject player = GameInfoHelper.GetPlayerGameObject();

		locomotionController = player.GetComponent<AgentLocomotionController>();
		playerAnimation = player.GetComponent<AgentAnimationController>();
		playerHealth = GameInfoHelper.GetPlayerGameObject().GetComponent<PlayerHealth>();
		climbController = GameInfoHelper.GetPlayerGameObject().GetComponentInChildren<ClimbController>();
	}

	void Update()
	{
		// Zoom logic runs only after the game has started and only for the spy or Alnevan.
		if (!MissionFlowManager.gameHasStarted || (GameInfo.gameRole != GameRole.Agent && !GameInfo.IsAlnevan))
			return;

		if (AgentCameraController.instance.IsCameraDetachedAndUnlocked)
			return;

		// Moving in the AgentNavmeshMove state counts as casing, which blocks zoom like the other
		// conditions below.
		bool isCasing = locomotionController.state.GetType() == typeof(AgentNavmeshMove);

		if (PlayerControls.instance.IsHUDVisible()
			|| GameInfo.IsChatOpened
			|| (climbController != null && climbController.IsClimbing)
			|| ConversationHandler.IsInDialog()
			|| !playerHealth.IsConscious()
			|| GameInfo.IsAlnevan
			|| isCasing)
		{
			isZooming = false;
			return;
		}

		// Zoom lasts only while the AimZoom button is held.
		isZooming = LAInput.GetButton(Controls.Spy.AimZoom);
	}

	public void RenderKatyaOnTop()
	{
		// Skips drawing outside the zoom camera mode and during camera transitions.
		if (AgentCameraController.instance.currentCameraMode.GetType() != typeof(ZoomCameraMode) || AgentCameraController.instance.IsInTransition())
			return;

		//KATYA
		if (katyaMeshes == null)
		{
			// The PlayerModel objects are looked up once; later calls reuse the cached renderers,
			// so models added afterwards are not drawn.
			GameObject[] playerRenderers = GameObject.FindGameObjectsWithTag("PlayerModel");

			katyaRenderers = new SkinnedMeshRenderer[playerRenderers.Length];

			for (int i = 0; i < playerRenderers.Length; i++)
				katyaRenderers[i] = playerRenderers[i].GetComponent<SkinnedMeshRenderer>();

			katyaMeshes = new System.Collections.Generic.List<Mesh>();

			foreach (SkinnedMeshRenderer skinnedMeshRenderer in katyaRenderers)
				katyaMeshes.Add(new Mesh());
		}

		for (int i = 0; i < katyaRenderers.Length; i++)
		{
			// Each renderer's current skinned pose is baked into its reused mesh and drawn for
			// this frame at the renderer's position and rotation on layer 0.
			katyaRenderers[i].BakeMesh(katyaMeshes[i]);
			Graphics.DrawMesh(katyaMeshes[i], katyaRenderers[i].transform.position, katyaRenderers[i].transform.rotation, overlayMaterial, 0);
		}

		//WEAPON
		if (agentWeaponController == null)
			agentWeaponController = GameInfoHelper.GetMyAvatar().GetComponent<AgentWeaponController>();

		if (agentWeaponController.currentWeapon != null)
		{
			// Weapon renderers and meshes are rebuilt only when the held weapon changes; with no
			// weapon, nothing is drawn for it.
			if (agentWeaponController.currentWeapon != lastWeapon)
			{
				weaponRenderers = agentWeaponController.currentWeapon.CurrentWeaponController.GetComponentsInChildren<SkinnedMeshRenderer>();

				weaponMeshes = new System.Collections.Generic.List<Mesh>();

				foreach (SkinnedMeshRenderer renderer in weaponRenderers)
					weaponMeshes.Add(new Mesh());

				lastWeapon = agentWeaponController.currentWeapon;
			}

			for (int i = 0; i < weaponRenderers.Length; i++)
			{
				weaponRenderers[i].BakeMesh(weaponMeshes[i]);
				Graphics.DrawMesh(weaponMeshes[i], weaponRenderers[i].transform.position, weaponRenderers[i].transform.rotation, overlayMaterial, 0);
			}
		}
	}
}
