/*
 * Detects when the local agent can take down a nearby AI, starts a lethal or non-lethal takedown
 * from button input, then holds both bodies in a paired pose for a fixed time before releasing
 * them. On the owning agent, Update either scans for the closest qualifying victim in
 * DetectTakedownOpportunity or, while inTakedown, lerps player and victim toward targets that
 * StartTakedown computed and counts timeLeft down to TakedownOver. Init must run after Awake so
 * the camera and the death hook are in place. A networked knife is created once and attached to
 * the left hand locally and, through an RPC, on other clients. The many small private methods gate
 * camera, knife, blood and sound effects on whether the agent is armed, and raise events that
 * carry the player's position.
 */
using System.Globalization;
using Analytics;
using Photon;
using UnityEngine;

public class TakedownController : Photon.MonoBehaviour
{
	public delegate void BackTakeDownHandler();

	public delegate void LeftCornerTakeDownHandler();

	public delegate void LeftTakeDownHandler();

	public delegate void LethalTakeDownHandler();

	public delegate void NonLethalTakeDownHandler();

	public delegate void RigthCornerTakeDownHandler();

	public delegate void RigthTakeDownHandler();

	public delegate void TakeDownHandler();

	/// <summary>
	/// Raised by TakedownOver with the victim before Victim is cleared, so listeners still receive
	/// the released body.
	/// </summary>
	public delegate void TakeDownOverHandler(GameObject victim);

	/// <summary>
	/// position is always the player's root position; fadeIn comes from the cue string's suffix in
	/// PlayTakedownSound, or is 0 when a method raises the event directly.
	/// </summary>
	public delegate void TakedownSoundEvent(Vector3 position, float fadeIn);

	/// <summary>
	/// Reach in world units for a standard takedown, measured from the player root to the victim
	/// hip projected onto its floor.
	/// </summary>
	private const float takedownDistance = 2f;

	/// <summary>
	/// Longer reach allowed when the player is in cover at a corner.
	/// </summary>
	private const float takedownDistanceCorner = 3f;

	/// <summary>
	/// Largest vertical gap between player root and victim floor point that still allows a
	/// takedown.
	/// </summary>
	private const float takedownMaxElevationDifference = 0.25f;

	/// <summary>
	/// Durations in seconds for the four takedown kinds; StartTakedown sets timeLeft to the same
	/// values (4, 5, 5, 6).
	/// </summary>
	private const float nonLethalDuration = 5f;

	private const float nonLethalCornerDuration = 6f;

	private const float lethalDuration = 4f;

	private const float lethalCornerDuration = 5f;

	/// <summary>
	/// Fraction-per-second factor for the alignment lerps; at 60 fps each frame closes about 10/60,
	/// roughly 17%, of the remaining gap.
	/// </summary>
	private const float alignLerpSpeed = 10f;

	/// <summary>
	/// True from the end of StartTakedown until TakedownOver; it switches Update between scanning
	/// and aligning.
	/// </summary>
	[HideInInspector]
	public bool inTakedown { get; private set; }

	/// <summary>
	/// Set and cleared together with inTakedown, so code that reads it inside a takedown can rely
	/// on it being set.
	/// </summary>
	public GameObject Victim { get; private set; }

	[HideInInspector]
	public float takedownMode;

	private AgentAnimationController animationController;

	private CharacterController characterController;

	private AgentLocomotionController playerLocomotion;

	private AgentCoverController playerCover;

	private AgentWeaponController weaponController;

	private BloodSplatterDecalManager bloodSplatterManager;

	private AgentPromptController agentPromptController;

	private Transform cameraTransform;

	private ForwardXZ cameraForwardXZ;

	public GameObject KnifeGO { get; private set; }

	private Knife knifeComponent;

	/// <summary>
	/// Seconds left in the running takedown; Update ends the takedown once it reaches zero or less.
	/// </summary>
	private float timeLeft;

	/// <summary>
	/// Seconds the takedown button has been held while a victim is detected; passing 0.5 starts a
	/// lethal takedown.
	/// </summary>
	private float holdTimer;

	/// <summary>
	/// Goals for the per-frame lerps in Update, fixed once in StartTakedown.
	/// </summary>
	private Vector3 playerTargetPosition;

	private Vector3 victimTargetPosition;

	private Quaternion playerTargetRotation;

	private Quaternion victimTargetRotation;

	/// <summary>
	/// Set in StartTakedown and adjusted by the camera helper methods below.
	/// </summary>
	public Vector3 cameraOffset;

	public float cameraDistance;

	/// <summary>
	/// cameraDistance eases toward this value in Update at a factor of 2 per second.
	/// </summary>
	private float cameraDistanceTarget;

	public Vector3 cameraTargetPosition;

	/// <summary>
	/// Records that the press began while a victim was in range, so a release or hold only counts
	/// for a press that started here.
	/// </summary>
	private bool takedownButtonDown;

	/// <summary>
	/// Parameterless takedown events: TakeDownEvent fires first, then the lethal or non-lethal one,
	/// then exactly one direction event chosen by the mode.
	/// </summary>
	public event TakeDownHandler TakeDownEvent;

	public event TakeDownOverHandler TakeDownOverEvent;

	public event LethalTakeDownHandler LethalTakeDownEvent;

	public event NonLethalTakeDownHandler NonLethalTakeDownEvent;

	public event LeftTakeDownHandler LeftTakeDownEvent;

	public event RigthTakeDownHandler RigthTakeDownEvent;

	public event LeftCornerTakeDownHandler LeftCornerTakeDownEvent;

	public event RigthCornerTakeDownHandler RigthCornerTakeDownEvent;

	public event BackTakeDownHandler BackTakeDownEvent;

	public event TakedownSoundEvent SoundKnifePull;

	public event TakedownSoundEvent SoundKnifeHide;

	public event TakedownSoundEvent SoundKnifeStab;

	public event TakedownSoundEvent SoundKnifeSlice;

	public event TakedownSoundEvent SoundHeavyHit;

	public event TakedownSoundEvent SoundHeavyLethalHit;

	public event TakedownSoundEvent SoundLightHit;

	public event TakedownSoundEvent SoundSlapHit;

	public event TakedownSoundEvent SoundDullHit;

	public event TakedownSoundEvent SoundGunHit;

	public event TakedownSoundEvent SoundSpineSnap;

	public event TakedownSoundEvent SoundNeckSnap;

	public event TakedownSoundEvent SoundStruggle;

	public event TakedownSoundEvent SoundArmLock;

	public event TakedownSoundEvent SoundThrow;

	public event TakedownSoundEvent SoundSoftThrow;

	public event TakedownSoundEvent SoundAbort;

	public event TakedownSoundEvent SoundCompleteCue;

	private void Awake()
	{
		inTakedown = false;
		// Components on the same object are cached here; the decal manager is looked up once by
		// tag, so a scene without a "DecalManager" object fails at this call.
		animationController = GetComponent<AgentAnimationController>();
		characterController = GetComponent<CharacterController>();
		playerLocomotion = GetComponent<AgentLocomotionController>();
		playerCover = GetComponent<AgentCoverController>();
		weaponController = GetComponent<AgentWeaponController>();
		bloodSplatterManager = GameObject.FindGameObjectWithTag("DecalManager").GetComponent<BloodSplatterDecalManager>();
		agentPromptController = GetComponent<AgentPromptController>();
	}

	public void Init()
	{
		// Returns before anything is hooked up when GameInfo.IsAlnevan is set, leaving the camera
		// fields and the death hook unset.
		if (GameInfo.IsAlnevan)
		{
			return;
		}

		// Only the agent role gets camera references; CameraWithinAngle depends on them.
		if (GameInfo.gameRole == GameRole.Agent)
		{
			GameObject agentCamera = GameObject.FindGameObjectWithTag("AgentCamera");
			cameraTransform = agentCamera.transform;
			cameraForwardXZ = cameraTransform.GetComponent<ForwardXZ>();
		}
		PlayerHealth playerHealth = GameInfoHelper.GetMyAvatar().GetComponent<PlayerHealth>();
		// Ties the takedown to the player's life so a death mid-takedown releases the victim.
		playerHealth.PlayerDiesEvent += InterruptTakedown;
	}

	/// <summary>
	/// Called on player death; does nothing outside a takedown. A victim with a Joints component is
	/// ragdolled before the normal release in TakedownOver, and the completion cue plays with no
	/// fade.
	/// </summary>
	private void InterruptTakedown()
	{
		if (!inTakedown)
		{
			return;
		}
		Joints victimJoints = Victim.GetComponent<Joints>();
		if (victimJoints != null)
		{
			Victim.GetComponent<AIHealth>().ActivateRagdoll();
		}
		TakedownOver();
		if (this.SoundCompleteCue != null)
		{
			this.SoundCompleteCue(base.transform.position, 0f);
		}
	}

	private void Update()
	{
		// Only the owning client of an agent in a started mission runs detection and alignment.
		if (!MissionFlowManager.gameHasStarted || !photonView.isMine)
		{
			return;
		}
		if (GameInfo.gameRole != GameRole.Agent)
		{
			return;
		}
		// Ending the takedown before the alignment block matters: TakedownOver clears Victim and
		// inTakedown, so the block below is skipped instead of using a null Victim.
		if (inTakedown && timeLeft <= 0f)
		{
			TakedownOver();
		}
		if (inTakedown)
		{
			// Player and victim are moved by transform directly because StartTakedown disabled
			// both CharacterControllers and player locomotion.
			base.transform.position = Vector3.Lerp(base.transform.position, playerTargetPosition, Time.deltaTime * 10f);
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, playerTargetRotation, Time.deltaTime * 10f);
			Victim.transform.position = Vector3.Lerp(Victim.transform.position, victimTargetPosition, Time.deltaTime * 10f);
			Victim.transform.rotation = Quaternion.Slerp(Victim.transform.rotation, victimTargetRotation, Time.deltaTime * 10f);
			if (cameraDistanceTarget != cameraDistance)
			{
				cameraDistance = Mathf.Lerp(cameraDistance, cameraDistanceTarget, Time.deltaTime * 2f);
			}
			timeLeft -= Time.deltaTime;
		}
		else if (!PlayerControls.instance.IsHUDVisible() && !GameInfo.IsChatOpened && !weaponController.isAiming && ConversationHandler.instance.ConversationState != ConversationStates.Dialog)
		{
			DetectTakedownOpportunity();
		}
	}

	/// <summary>
	/// Chooses the closest candidate that passes either the standard test or the corner test, shows
	/// the prompt, maps its position to a mode (0 back, 1 left, 2 right, 4 left corner, 5 right
	/// corner) and reads the button: a release with the press flag set starts a non-lethal
	/// takedown, holding past 0.5 seconds starts a lethal one.
	/// </summary>
	private void DetectTakedownOpportunity()
	{
		GameObject closestVictim = null;
		float closestDistance = -1f;
		bool closestAtCorner = false;
		GameObject[] potentialTakedownVictims = GetPotentialTakedownVictims();
		foreach (GameObject candidate in potentialTakedownVictims)
		{
			AIKnowledge knowledge = candidate.GetComponent<AIKnowledge>();
			Joints joints = candidate.GetComponent<Joints>();
			Vector3 hipProjectedToFloor = GetHipProjectedToFloor(joints);
			Vector3 hipForward = GetHipForward(joints);
			// An AI that saw the player less than 3 seconds ago cannot be taken down.
			if (knowledge.SecsSincePlayerSeen() < 3f)
			{
				continue;
			}
			if (!knowledge.takedownable)
			{
				continue;
			}

			// These checks are on the player's own animation state, not the candidate's; any of
			// them blocks every candidate this frame.
			if (animationController.InDropGunState() ||
				animationController.InClimbState() ||
				animationController.InReloadState() ||
				animationController.InTakedownState() ||
				animationController.InActivateRadioGadgetArmedState() ||
				animationController.InUnholsterState() ||
				animationController.InHolterState())
			{
				continue;
			}
			// Standard test: within 2 units and 0.25 height, clear capsule path, player not in
			// cover, not in the victim's front quarter, victim conscious, victim within 120
			// degrees of the player's facing, and not a friendly civilian.
			if (AIWithinDistance(hipProjectedToFloor, 2f) && AIWithinElevation(hipProjectedToFloor, 0.25f) && AIUnobstructed(candidate, hipProjectedToFloor) && !IsInCover() && !IsInFront(hipForward, hipProjectedToFloor) && IsActive(candidate) && PlayerWithinAngle(hipProjectedToFloor) && (knowledge.aiType != AIType.Civilian || knowledge.civType != AICivilianType.Friendly))
			{
				float distance = Vector3.Distance(hipProjectedToFloor, base.transform.position);
				// closestDistance == -1 marks that no candidate has been found yet. The closest
				// qualifying guard wins, and closestAtCorner records whether it came through the
				// corner test.
				if (closestDistance == -1f || distance < closestDistance)
				{
					closestVictim = candidate;
					closestDistance = distance;
					closestAtCorner = false;
				}
			}
			else if (AIWithinDistance(hipProjectedToFloor, 3f) && AIWithinElevation(hipProjectedToFloor, 0.25f) && IsInCover() && (AtLeftCorner() || AtRightCorner()) && IsActive(candidate))
			{
				float distance = Vector3.Distance(hipProjectedToFloor, base.transform.position);
				if (closestDistance == -1f || distance < closestDistance)
				{
					closestVictim = candidate;
					closestDistance = distance;
					closestAtCorner = true;
				}
			}
		}
		if (closestVictim != null)
		{
			agentPromptController.ShowPrompt(AgentPromptController.AgentPrompt.Takedown);
			Joints victimJoints = closestVictim.GetComponent<Joints>();
			Vector3 victimHipProjectedToFloor = GetHipProjectedToFloor(victimJoints);
			Vector3 victimHipForward = GetHipForward(victimJoints);
			float mode;
			// Non-corner direction uses the victim's own facing: the player in the victim's left
			// quarter gives 1, in the right quarter 2, otherwise 0 (behind, since the front
			// quarter was already excluded).
			if (!closestAtCorner)
			{
				if (IsLeft(victimHipProjectedToFloor, victimHipForward))
				{
					mode = 1f;
				}
				else if (IsRight(victimHipProjectedToFloor, victimHipForward))
				{
					mode = 2f;
				}
				else
				{
					mode = 0f;
				}
			}
			else if (AtLeftCorner())
			{
				mode = 4f;
			}
			else
			{
				mode = 5f;
			}
			if (LAInput.GetButtonDown(Controls.Spy.ShootTakedownForcelock))
			{
				takedownButtonDown = true;
			}
			if (LAInput.GetButtonUp(Controls.Spy.ShootTakedownForcelock))
			{
				holdTimer = 0f;
				if (holdTimer < 0.5f && takedownButtonDown)
				{
					StartTakedown(closestVictim, false, mode);
				}
				takedownButtonDown = false;
			}
			// At 60 fps, holding needs about 31 frames for holdTimer to pass 0.5 and start a
			// lethal takedown.
			if (LAInput.GetButton(Controls.Spy.ShootTakedownForcelock))
			{
				holdTimer += Time.deltaTime;
				if (holdTimer > 0.5f && takedownButtonDown)
				{
					holdTimer = 0f;
					StartTakedown(closestVictim, true, mode);
				}
			}
		}
	}

	/// <summary>
	/// Raises the start events, records analytics, ensures the knife exists, sets timeLeft from
	/// lethality and corner mode, computes the paired pose, then hands control to animation and to
	/// the victim's health so it is killed or knocked out.
	/// </summary>
	private void StartTakedown(GameObject aiGameObject, bool lethal, float takedownMode)
	{
		if (this.TakeDownEvent != null)
		{
			this.TakeDownEvent();
		}
		ClandestineAnalytics.IncrementParameter(AnalyticsParameter.Takedowns);
		if (weaponController.currentWeapon != null)
		{
			ClandestineAnalytics.IncrementParameter(AnalyticsParameter.TakedownsArmed);
		}
		InitKnife();
		Victim = aiGameObject;
		// The victim's NavMeshAgent is disabled so it stops steering while Update positions it.
		Victim.GetComponent<NavMeshAgent>().enabled = false;
		if (lethal)
		{
			ClandestineAnalytics.IncrementParameter(AnalyticsParameter.TakedownsLethal);
			// Example: a lethal takedown in mode 4 lasts 5 seconds; the same mode non-lethal lasts
			// 6.
			if (takedownMode == 4f || takedownMode == 5f)
			{
				timeLeft = 5f;
				ClandestineAnalytics.IncrementParameter(AnalyticsParameter.TakedownsCorner);
			}
			else
			{
				timeLeft = 4f;
			}
		}
		else if (takedownMode == 4f || takedownMode == 5f)
		{
			timeLeft = 6f;
			ClandestineAnalytics.IncrementParameter(AnalyticsParameter.TakedownsCorner);
		}
		else
		{
			timeLeft = 5f;
		}
		if (lethal)
		{
			if (this.LethalTakeDownEvent != null)
			{
				this.LethalTakeDownEvent();
			}
		}
		else if (this.NonLethalTakeDownEvent != null)
		{
			this.NonLethalTakeDownEvent();
		}
		// offset is the position of the moved body in the other body's local space. yaw is the
		// victim's yaw relative to the player: -90 turns a left-side victim side-on and 90 turns a
		// right-side one.
		Vector3 offset;
		float yaw;
		// Each mode sets a body offset, a victim yaw and the same camera framing (1 up, 2.5 away);
		// the matching direction event fires here.
		if (takedownMode == 1f)
		{
			offset = new Vector3(-0.95903f, 0f, 0f);
			yaw = -90f;
			cameraOffset = new Vector3(0f, 1f, 0f);
			cameraDistance = 2.5f;
			if (this.LeftTakeDownEvent != null)
			{
				this.LeftTakeDownEvent();
			}
		}
		else if (takedownMode == 2f)
		{
			offset = new Vector3(0.89671f, 0f, -0.19057f);
			yaw = 90f;
			cameraOffset = new Vector3(0f, 1f, 0f);
			cameraDistance = 2.5f;
			if (this.RigthTakeDownEvent != null)
			{
				this.RigthTakeDownEvent();
			}
		}
		else if (takedownMode == 4f)
		{
			offset = new Vector3(1.03895f, 0f, -0.42833f);
			yaw = 0f;
			cameraOffset = new Vector3(0f, 1f, 0f);
			cameraDistance = 2.5f;
			if (this.LeftCornerTakeDownEvent != null)
			{
				this.LeftCornerTakeDownEvent();
			}
		}
		else if (takedownMode == 5f)
		{
			offset = new Vector3(-1.03895f, 0f, -0.42833f);
			yaw = 0f;
			cameraOffset = new Vector3(0f, 1f, 0f);
			cameraDistance = 2.5f;
			if (this.RigthCornerTakeDownEvent != null)
			{
				this.RigthCornerTakeDownEvent();
			}
		}
		else
		{
			offset = new Vector3(0f, 0f, -0.82621f);
			yaw = 0f;
			cameraOffset = new Vector3(0f, 1f, 0f);
			cameraDistance = 2.5f;
			if (this.BackTakeDownEvent != null)
			{
				this.BackTakeDownEvent();
			}
		}
		// Starting the target equal to the distance means no easing until a camera helper changes
		// the target.
		cameraDistanceTarget = cameraDistance;
		if (takedownMode == 4f || takedownMode == 5f)
		{
			// At a corner the player stays in place and the victim is moved: its target is the
			// offset rotated by the player's facing. Example for mode 4: about 1.04 to the
			// player's right and 0.43 behind.
			playerTargetPosition = base.transform.position;
			playerTargetRotation = base.transform.rotation;
			// For corner modes yaw is 0, so the victim takes the player's facing.
			victimTargetRotation = Quaternion.Euler(playerTargetRotation.eulerAngles.x, playerTargetRotation.eulerAngles.y + yaw, playerTargetRotation.eulerAngles.z);
			victimTargetPosition = playerTargetRotation * offset + base.transform.position;
		}
		else
		{
			// Away from corners the victim stays and the player is moved: the player faces the
			// victim on the horizontal plane and is placed at the offset in the victim's turned
			// frame. Example for mode 0: yaw 0, so the player stands 0.826 behind the victim, both
			// facing the same way.
			playerTargetRotation = Quaternion.LookRotation((new Vector3(Victim.transform.position.x, base.transform.position.y, Victim.transform.position.z) - base.transform.position).normalized);
			victimTargetPosition = Victim.transform.position;
			victimTargetRotation = Quaternion.Euler(playerTargetRotation.eulerAngles.x, playerTargetRotation.eulerAngles.y + yaw, playerTargetRotation.eulerAngles.z);
			playerTargetPosition = victimTargetRotation * offset + Victim.transform.position;
		}
		// The camera starts aimed at the victim's target spot; TakedownCameraSwitchTarget compares
		// against this exact value.
		cameraTargetPosition = victimTargetPosition;
		inTakedown = true;
		// Locomotion and the CharacterController stay off until TakedownOver re-enables them.
		playerLocomotion.enabled = false;
		characterController.enabled = false;
		// armed is 1 or 0 for the AI takedown animation; the victim's event layer is picked from
		// the same test.
		float armed = ((weaponController.currentWeapon != null) ? 1 : 0);
		AnimationEventLayer.Get(Victim).SetActiveLayer((weaponController.currentWeapon != null) ? "ARM" : "UNARM", true);
		if (lethal)
		{
			animationController.StartLethalTakedown(takedownMode);
			aiGameObject.GetComponent<AIAnimationController>().Takedown(true, armed, takedownMode);
			aiGameObject.GetComponent<AIHealth>().Kill(IncapacitationType.LethalTakedown);
		}
		else
		{
			animationController.StartNonlethalTakedown(takedownMode);
			aiGameObject.GetComponent<AIAnimationController>().Takedown(false, armed, takedownMode);
			aiGameObject.GetComponent<AIHealth>().KnockOut(IncapacitationType.NonlethalTakedown, false, true);
		}
		aiGameObject.GetComponent<CharacterController>().enabled = false;
	}

	/// <summary>
	/// Releases the victim: only the owner triggers the ragdoll call, the over event gets the
	/// victim before it is cleared, then player movement is restored.
	/// </summary>
	private void TakedownOver()
	{
		if (base.photonView.isMine)
		{
			Victim.GetComponent<AIHealth>().ActivateRagdollinMC();
		}
		if (this.TakeDownOverEvent != null)
		{
			this.TakeDownOverEvent(Victim);
		}
		Victim = null;
		inTakedown = false;
		playerLocomotion.enabled = true;
		characterController.enabled = true;
	}

	/// <summary>
	/// Sweeps a capsule as tall as the AI, with half its radius, from just above the player's feet
	/// horizontally toward the AI for the full distance. Any hit not tagged "Chair" blocks the
	/// takedown; no hits means clear. An AI without a CharacterController counts as blocked.
	/// </summary>
	private bool AIUnobstructed(GameObject ai, Vector3 aiPosition)
	{
		CharacterController aiController = ai.GetComponent<CharacterController>();
		if (aiController == null)
		{
			return false;
		}
		Capsule capsule = new Capsule(base.transform.position + Vector3.up * 0.01f, aiController.radius * 0.5f, aiController.height);
		Vector3 direction = aiPosition - base.transform.position;
		direction = MiscUtils.NormalizeXZ(direction);
		float maxDistance = Vector3.Distance(aiPosition, base.transform.position);
		int layerMask = MiscUtils.MakeLayerMask("Default", "Door", "FenceDoor", "BlockPlayer", "Glass");
		RaycastHit[] hits = Physics.CapsuleCastAll(capsule.start, capsule.end, capsule.radius, direction, maxDistance, layerMask);
		bool result = true;
		for (int i = 0; i < hits.Length; i++)
		{
			if (!hits[i].transform.CompareTag("Chair"))
			{
				result = false;
			}
		}
		return result;
	}

	private bool AIWithinDistance(Vector3 aiPosition, float distance)
	{
		return MiscUtils.WithinDistance(base.transform.position, aiPosition, distance);
	}

	/// <summary>
	/// Uses the player's full forward, so a candidate exactly to the side (90 degrees) passes and
	/// one directly behind (180) fails.
	/// </summary>
	private bool PlayerWithinAngle(Vector3 aiPosition)
	{
		Vector3 directionToAI = (aiPosition - base.transform.position).normalized;
		return Vector3.Angle(base.transform.forward, directionToAI) < 120f;
	}

	/// <summary>
	/// Compares against the flattened camera forward from ForwardXZ; needs Init to have run for the
	/// agent role.
	/// </summary>
	private bool CameraWithinAngle(Vector3 aiPosition)
	{
		return Vector3.Angle((aiPosition - cameraTransform.position).normalized, cameraForwardXZ.forward) < 45f;
	}

	private bool AIWithinElevation(Vector3 aiPosition, float maxDifference)
	{
		// Strict comparison: a gap of exactly 0.25 fails.
		return Mathf.Abs(base.transform.position.y - aiPosition.y) < maxDifference;
	}

	/// <summary>
	/// Cross(up, forward) is the victim's right, so the two plane normals point forward-right and
	/// forward-left. The player is in front when on the positive side of both, a 90-degree wedge
	/// centred on the victim's facing.
	/// </summary>
	private bool IsInFront(Vector3 aiForward, Vector3 aiPosition)
	{
		Vector3 normal = Vector3.Cross(Vector3.up, aiForward);
		Plane frontRightPlane = new Plane(Vector3.Normalize(aiForward + normal), aiPosition);
		Plane frontLeftPlane = new Plane(Vector3.Normalize(aiForward + -normal), aiPosition);
		return frontRightPlane.GetSide(base.transform.position) && frontLeftPlane.GetSide(base.transform.position);
	}

	private bool IsInCover()
	{
		return playerCover.inCover;
	}

	private bool AtLeftCorner()
	{
		return playerCover.atLeftCorner;
	}

	private bool AtRightCorner()
	{
		return playerCover.atRightCorner;
	}

	/// <summary>
	/// Negative side of both planes: the rear 90-degree wedge.
	/// </summary>
	private bool IsBehind(Vector3 aiPosition, Vector3 aiForward)
	{
		Vector3 normal = Vector3.Cross(Vector3.up, aiForward);
		Plane frontRightPlane = new Plane(Vector3.Normalize(aiForward + normal), aiPosition);
		Plane frontLeftPlane = new Plane(Vector3.Normalize(aiForward + -normal), aiPosition);
		return !frontRightPlane.GetSide(base.transform.position) && !frontLeftPlane.GetSide(base.transform.position);
	}

	/// <summary>
	/// Example: victim at the origin facing +z, player at (-1, 0, 0). The dot with the
	/// forward-right normal is about -0.71, the dot with the forward-left normal about 0.71, so
	/// this returns true.
	/// </summary>
	private bool IsLeft(Vector3 aiPosition, Vector3 aiForward)
	{
		Vector3 normal = Vector3.Cross(Vector3.up, aiForward);
		Plane frontRightPlane = new Plane(Vector3.Normalize(aiForward + normal), aiPosition);
		Plane frontLeftPlane = new Plane(Vector3.Normalize(aiForward + -normal), aiPosition);
		return !frontRightPlane.GetSide(base.transform.position) && frontLeftPlane.GetSide(base.transform.position);
	}

	/// <summary>
	/// Mirror of IsLeft: positive side of forward-right only.
	/// </summary>
	private bool IsRight(Vector3 aiPosition, Vector3 aiForward)
	{
		Vector3 normal = Vector3.Cross(Vector3.up, aiForward);
		Plane frontRightPlane = new Plane(Vector3.Normalize(aiForward + normal), aiPosition);
		Plane frontLeftPlane = new Plane(Vector3.Normalize(aiForward + -normal), aiPosition);
		return frontRightPlane.GetSide(base.transform.position) && !frontLeftPlane.GetSide(base.transform.position);
	}

	private bool IsActive(GameObject ai)
	{
		return ai.GetComponent<AIHealth>().IsConscious();
	}

	/// <summary>
	/// Each camera, knife, blood and sound helper comes in a pair: the plain one acts only when
	/// unarmed and the Armed one only when armed, so when both run for the same moment exactly one
	/// takes effect.
	/// </summary>
	private void TakedownCameraUpdateOffsetY(float newOffsetY)
	{
		if (!weaponController.isArmed)
		{
			cameraOffset = new Vector3(cameraOffset.x, newOffsetY, cameraOffset.z);
		}
	}

	private void ArmedTakedownCameraUpdateOffsetY(float newOffsetY)
	{
		if (weaponController.isArmed)
		{
			cameraOffset = new Vector3(cameraOffset.x, newOffsetY, cameraOffset.z);
		}
	}

	private void TakedownCameraUpdateOffsetX(float newOffsetX)
	{
		if (!weaponController.isArmed)
		{
			cameraOffset = new Vector3(newOffsetX, cameraOffset.y, cameraOffset.z);
		}
	}

	private void ArmedTakedownCameraUpdateOffsetX(float newOffsetX)
	{
		if (weaponController.isArmed)
		{
			cameraOffset = new Vector3(newOffsetX, cameraOffset.y, cameraOffset.z);
		}
	}

	private void TakedownCameraUpdateDistance(float newDistanceY)
	{
		if (!weaponController.isArmed)
		{
			cameraDistanceTarget = newDistanceY;
		}
	}

	private void ArmedTakedownCameraUpdateDistance(float newDistanceY)
	{
		if (weaponController.isArmed)
		{
			cameraDistanceTarget = newDistanceY;
		}
	}

	/// <summary>
	/// Toggles the camera target between the victim's target spot and the player's current
	/// position.
	/// </summary>
	private void TakedownCameraSwitchTarget()
	{
		if (!weaponController.isArmed)
		{
			if (cameraTargetPosition == victimTargetPosition)
			{
				cameraTargetPosition = base.transform.position;
			}
			else
			{
				cameraTargetPosition = victimTargetPosition;
			}
		}
	}

	private void ArmedTakedownCameraSwitchTarget()
	{
		if (weaponController.isArmed)
		{
			if (cameraTargetPosition == victimTargetPosition)
			{
				cameraTargetPosition = base.transform.position;
			}
			else
			{
				cameraTargetPosition = victimTargetPosition;
			}
		}
	}

	/// <summary>
	/// Moves the target 1 unit behind the player's facing from whichever base it is on. Example:
	/// from the victim spot this gives victim spot plus 1 back; a later switch then sees a value
	/// not equal to the victim spot and returns to it.
	/// </summary>
	private void TakedownCameraTargetOffsetBackwards(float offset)
	{
		if (!weaponController.isArmed)
		{
			if (cameraTargetPosition == victimTargetPosition)
			{
				cameraTargetPosition = victimTargetPosition + base.transform.TransformDirection(0f, 0f, -1f);
			}
			else
			{
				cameraTargetPosition = base.transform.position + base.transform.TransformDirection(0f, 0f, -1f);
			}
		}
	}

	private void ArmedTakedownCameraTargetOffsetBackwards(float offset)
	{
		if (weaponController.isArmed)
		{
			if (cameraTargetPosition == victimTargetPosition)
			{
				cameraTargetPosition = victimTargetPosition + base.transform.TransformDirection(0f, 0f, -1f);
			}
			else
			{
				cameraTargetPosition = base.transform.position + base.transform.TransformDirection(0f, 0f, -1f);
			}
		}
	}

	/// <summary>
	/// Knife effects run only on the owner; other clients see the knife through its network object.
	/// </summary>
	private void TakedownPullKnife(int inverted)
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (!weaponController.isArmed)
		{
			PullKnife(inverted);
		}
	}

	private void ArmedTakedownPullKnife(int inverted)
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (weaponController.isArmed)
		{
			PullKnife(inverted);
		}
	}

	/// <summary>
	/// A positive inverted flips the knife in the hand, zero or less restores it; InitKnife runs
	/// first so the knife exists even if no takedown created it.
	/// </summary>
	private void PullKnife(int inverted)
	{
		InitKnife();
		if (inverted > 0)
		{
			knifeComponent.Invert();
		}
		else
		{
			knifeComponent.Revert();
		}
		knifeComponent.Appear();
		if (this.SoundKnifePull != null)
		{
			this.SoundKnifePull(base.transform.position, 0f);
		}
	}

	/// <summary>
	/// Creates the networked knife once, attaches it locally, and tells other clients its view ID
	/// so they attach their copy too.
	/// </summary>
	private void InitKnife()
	{
		if (KnifeGO == null)
		{
			GameObject knife = PhotonNetwork.Instantiate("Items/Weapons/KnifeKatya", Vector3.zero, Quaternion.identity, 0);
			SetupKnife(knife);
			photonView.RPC("RPC_SetupKnife", PhotonTargets.Others, knife.GetComponent<PhotonView>().viewID);
		}
	}

	[RPC]
	private void RPC_SetupKnife(int knifePVID)
	{
		// Runs on remote clients; looks up the knife by view ID and attaches it to this agent's
		// hand.
		PhotonView knifeView = PhotonView.Find(knifePVID);
		SetupKnife(knifeView.gameObject);
	}

	private void SetupKnife(GameObject knifeGo)
	{
		KnifeGO = knifeGo;
		knifeComponent = KnifeGO.GetComponent<Knife>();
		// The knife is parented to the left hand and aligned to its rotation, then shifted so its
		// grip joint lands on the hand. The grip offset is read after the rotation is set, so it
		// reflects the new orientation. It starts hidden.
		Transform gripJoint = knifeComponent.joint;
		Joints joints = base.gameObject.GetComponent<Joints>();
		KnifeGO.transform.parent = joints.leftHand;
		KnifeGO.transform.rotation = joints.leftHand.rotation;
		KnifeGO.transform.position = joints.leftHand.position - (gripJoint.position - KnifeGO.transform.position);
		knifeComponent.Disappear();
	}

	private void HideKnife()
	{
		knifeComponent.Disappear();
	}

	private void TakedownHideKnife()
	{
		if (!weaponController.isArmed)
		{
			knifeComponent.Disappear();
		}
	}

	private void ArmedTakedownHideKnife()
	{
		if (weaponController.isArmed)
		{
			knifeComponent.Disappear();
		}
	}

	/// <summary>
	/// Sound cues arrive through this unarmed gate, the armed gate below (reachable by two names),
	/// or TriggerTakedownSound with no gate.
	/// </summary>
	private void TakedownSoundCue(string cue)
	{
		if (!weaponController.isArmed)
		{
			PlayTakedownSound(cue);
		}
	}

	private void PlayArmedTakedownSound(string cue)
	{
		ArmedTakedownSoundCue(cue);
	}

	private void ArmedTakedownSound(string cue)
	{
		ArmedTakedownSoundCue(cue);
	}

	private void ArmedTakedownSoundCue(string cue)
	{
		if (weaponController.isArmed)
		{
			PlayTakedownSound(cue);
		}
	}

	public void TriggerTakedownSound(string cue)
	{
		PlayTakedownSound(cue);
	}

	/// <summary>
	/// Cues have the form name or name_fade. Example: "Punch_0.3" splits into "Punch" and "0.3", so
	/// SoundLightHit fires with fadeIn 0.3. A fade that fails to parse leaves fadeIn at 0, and an
	/// unknown name raises nothing.
	/// </summary>
	private void PlayTakedownSound(string cue)
	{
		string[] parts = cue.Split('_');
		float fadeIn = 0f;
		if (parts.Length > 1)
		{
			float.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fadeIn);
		}
		// Several names share one event: "Kick" and "Heavy" give heavy hit, "Kick Knee", "Knee
		// Strike Back" and "Dull" give dull hit, "Punch" and "Light" give light hit.
		switch (parts[0])
		{
		case "Snap Neck":
			if (this.SoundNeckSnap != null)
			{
				this.SoundNeckSnap(base.transform.position, fadeIn);
			}
			break;
		case "Punch":
			if (this.SoundLightHit != null)
			{
				this.SoundLightHit(base.transform.position, fadeIn);
			}
			break;
		case "Kick":
			if (this.SoundHeavyHit != null)
			{
				this.SoundHeavyHit(base.transform.position, fadeIn);
			}
			break;
		case "Heavy":
			if (this.SoundHeavyHit != null)
			{
				this.SoundHeavyHit(base.transform.position, fadeIn);
			}
			break;
		case "Kick Knee":
			if (this.SoundDullHit != null)
			{
				this.SoundDullHit(base.transform.position, fadeIn);
			}
			break;
		case "Knee Strike Back":
			if (this.SoundDullHit != null)
			{
				this.SoundDullHit(base.transform.position, fadeIn);
			}
			break;
		case "Slap":
			if (this.SoundSlapHit != null)
			{
				this.SoundSlapHit(base.transform.position, fadeIn);
			}
			break;
		case "Light":
			if (this.SoundLightHit != null)
			{
				this.SoundLightHit(base.transform.position, fadeIn);
			}
			break;
		case "Dull":
			if (this.SoundDullHit != null)
			{
				this.SoundDullHit(base.transform.position, fadeIn);
			}
			break;
		case "Throw":
			if (this.SoundThrow != null)
			{
				this.SoundThrow(base.transform.position, fadeIn);
			}
			break;
		case "Soft Throw":
			if (this.SoundSoftThrow != null)
			{
				this.SoundSoftThrow(base.transform.position, fadeIn);
			}
			break;
		case "Struggle":
			if (this.SoundStruggle != null)
			{
				this.SoundStruggle(base.transform.position, fadeIn);
			}
			break;
		case "Arm Lock":
			if (this.SoundArmLock != null)
			{
				this.SoundArmLock(base.transform.position, fadeIn);
			}
			break;
		case "Spine Snap":
			if (this.SoundSpineSnap != null)
			{
				this.SoundSpineSnap(base.transform.position, fadeIn);
			}
			break;
		case "Gun Hit":
			if (this.SoundGunHit != null)
			{
				this.SoundGunHit(base.transform.position, fadeIn);
			}
			break;
		case "Heavy Lethal Hit":
			if (this.SoundHeavyLethalHit != null)
			{
				this.SoundHeavyLethalHit(base.transform.position, fadeIn);
			}
			break;
		case "Heavy Lethal":
			if (this.SoundHeavyLethalHit != null)
			{
				this.SoundHeavyLethalHit(base.transform.position, fadeIn);
			}
			break;
		case "Knife Stab":
			if (this.SoundKnifeStab != null)
			{
				this.SoundKnifeStab(base.transform.position, fadeIn);
			}
			break;
		case "Knife Slice":
			if (this.SoundKnifeSlice != null)
			{
				this.SoundKnifeSlice(base.transform.position, fadeIn);
			}
			break;
		case "Abort":
			if (this.SoundAbort != null)
			{
				this.SoundAbort(base.transform.position, fadeIn);
			}
			break;
		case "Complete":
			if (this.SoundCompleteCue != null)
			{
				this.SoundCompleteCue(base.transform.position, fadeIn);
			}
			break;
		}
	}

	private void TakedownHeadBloodSplatterDown(string cue)
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (!weaponController.isArmed)
		{
			HeadBloodSplatterDown(cue);
		}
	}

	private void ArmedTakedownHeadBloodSplatterDown(string cue)
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (weaponController.isArmed)
		{
			HeadBloodSplatterDown(cue);
		}
	}

	/// <summary>
	/// Casts straight down from the victim's head with no length or layer limit and, on a hit,
	/// places a splatter on the surface, passing 0.75 to the manager. Its own ownership check also
	/// covers direct calls.
	/// </summary>
	private void HeadBloodSplatterDown(string cue)
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		Joints victimJoints = Victim.GetComponent<Joints>();
		Ray ray = new Ray(victimJoints.head.position, Vector3.down);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit))
		{
			bloodSplatterManager.SpawnBloodSplatter(hit.point, hit.normal, hit.transform, 0.75f);
		}
	}

	/// <summary>
	/// Stab and slice drive the knife and raise their sound with no fade; they assume the knife was
	/// set up by an earlier pull or by StartTakedown.
	/// </summary>
	private void TakedownKnifeStab()
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (!weaponController.isArmed)
		{
			knifeComponent.Stab();
			if (this.SoundKnifeStab != null)
			{
				this.SoundKnifeStab(base.transform.position, 0f);
			}
		}
	}

	private void ArmedTakedownKnifeStab()
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (weaponController.isArmed)
		{
			knifeComponent.Stab();
			if (this.SoundKnifeStab != null)
			{
				this.SoundKnifeStab(base.transform.position, 0f);
			}
		}
	}

	private void TakedownKnifeSlice()
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (!weaponController.isArmed)
		{
			// Slash receives the victim's joints, so this must run while Victim is set.
			knifeComponent.Slash(Victim.GetComponent<Joints>());
			if (this.SoundKnifeSlice != null)
			{
				this.SoundKnifeSlice(base.transform.position, 0f);
			}
		}
	}

	private void ArmedTakedownKnifeSlice()
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (weaponController.isArmed)
		{
			knifeComponent.Slash(Victim.GetComponent<Joints>());
			if (this.SoundKnifeSlice != null)
			{
				this.SoundKnifeSlice(base.transform.position, 0f);
			}
		}
	}

	private void TakedownThroatSliceBloodSplatter(string direction)
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (!weaponController.isArmed)
		{
			ThroatSliceBloodSplatter(direction);
		}
	}

	private void ArmedTakedownThroatSliceBloodSplatter(string direction)
	{
		if (!base.photonView.isMine)
		{
			return;
		}
		if (weaponController.isArmed)
		{
			ThroatSliceBloodSplatter(direction);
		}
	}

	/// <summary>
	/// "CornerRight" casts forward and up-right in the player's frame; any other value casts
	/// backward and down. The ray is limited to 2 units and the Default, Ground and Door layers,
	/// and a hit gets a splatter with 0.5 passed to the manager.
	/// </summary>
	private void ThroatSliceBloodSplatter(string direction)
	{
		Ray ray;
		if (direction == "CornerRight")
		{
			ray = new Ray(Victim.GetComponent<Joints>().head.position, base.transform.TransformDirection(new Vector3(0.35f, 0.35f, 1f)));
		}
		else
		{
			ray = new Ray(Victim.GetComponent<Joints>().head.position, base.transform.TransformDirection(new Vector3(0f, -0.5f, -1f)));
		}

		int layerMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Door");
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 2f, layerMask))
		{
			bloodSplatterManager.SpawnBloodSplatter(hit.point, hit.normal, hit.transform, 0.5f);
		}
	}

	/// <summary>
	/// Only the master client replays the knife setup to a newcomer, and only if a knife already
	/// exists.
	/// </summary>
	private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (PhotonNetwork.isMasterClient && KnifeGO != null)
		{
			photonView.RPC("RPC_SetupKnife", newPlayer, KnifeGO.GetComponent<PhotonView>().viewID);
		}
	}

	private GameObject[] GetPotentialTakedownVictims()
	{
		// Queries with the larger of the two reaches, 3, so both the standard and the corner
		// candidates are found.
		float distance = Mathf.Max(2f, 3f);
		return AICoordinator.instance.GetAIInArea(base.transform.position, distance);
	}

	/// <summary>
	/// Keeps the hip's horizontal position but takes the height of the Joints object's root, so
	/// distance and elevation tests use the hip's floor spot.
	/// </summary>
	private static Vector3 GetHipProjectedToFloor(Joints joints)
	{
		Vector3 position = joints.hip.position;
		position.y = joints.transform.position.y;
		return position;
	}

	/// <summary>
	/// The hip's up axis, flattened and normalised, serves as the AI's facing for the front, left,
	/// right and behind tests.
	/// </summary>
	private static Vector3 GetHipForward(Joints joints)
	{
		Vector3 result = MiscUtils.NormalizeXZ(joints.hip.up);
		return result;
	}

	private bool AISitting(GameObject ai)
	{
		AIAnimationController aiAnimationController = ai.GetComponent<AIAnimationController>();
		return aiAnimationController.IsSitting();
	}
}
