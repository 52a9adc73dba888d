/*
 * Runs the admin opponent's per-frame logic and tracks how close it is to the hacker. Awake
 * publishes the static instance and fills a per-difficulty table of normal and suspicious tuning.
 * Start hooks two handlers onto the hacker icon's move event. Update drives the movement state
 * machine and the red warning pulse only while the game runs in the MC role, the network is
 * initialized and the email client is closed. Each hacker move recomputes the admin-to-hacker
 * radius from the radius XML, which updates _startPulsing and AdminIsInProximity. When the admin
 * and hacker share a node, the caught event fires and the system reboots.
 */
using UnityEngine;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System;

/// <summary>
/// Awake's difficulty table overwrites only speed, CooldownTime and WorkingTime, so the other
/// fields keep these defaults in every table entry.
/// </summary>
[System.Serializable]
public class AdminAIProperties {
	[Tooltip("Speed between nodes")]
	public float speed = 10;

	[Tooltip("Time multiplier for viruses")]
	public float Virus_timeMultip = 1;

	[Tooltip("Time multiplier for ddos")]
	public float DDOS_timeMultip = 1;

	[Tooltip("Max radius or depth for selecting a target around the current node")]
	public int MaxRadiusSearch = 3;

	[Tooltip("Percentage representing the memory of the admin in terms of the nodes previously visited. I.e, 30% represents that the admin can remember 30% of the total amount of nodes")]
	public float visistedListPercentage = 0.3f;

	[Tooltip("Cooldown Time")]
	public float CooldownTime = 1;

	[Tooltip("Working Time")]
	public float WorkingTime = 3;
}

public class AdminAICoordinator : MonoBehaviour {

	public enum AdminType {
		Default,
		Wen
	}

	public enum State {
		Normal,
		Suspicious
	}

	public class AdminDifficultySettings {
		public AdminAIProperties normalState;
		public AdminAIProperties suspiciousState;
		public AdminDifficultySettings() {
			normalState = new AdminAIProperties();
			suspiciousState = new AdminAIProperties();
		}
	}

	State _currentState;
	public State CurrentState { get { return _currentState; } }

	AdminMovementManager _adminMovement;
	public AdminMovementManager AdminMovement { get { return _adminMovement; } }

	public AdminAIProperties NormalStateProperties;
	public AdminAIProperties SuspiciousStateProperties;

	/// <summary>
	/// Assigned in Awake and read by AdminMovementAnimation, so it is null until this component has
	/// awoken.
	/// </summary>
	public static AdminAICoordinator instance;
	/// <summary>
	/// This is the largest XML radius that still counts as proximity; with 1, only radius-1 entries
	/// or a shared node start the pulse.
	/// </summary>
	public static int DETECTIONRADIUS = 1;

	NetworkViewLayout _networkViewLayout;
	public UISprite PulsatingBackground;
	public CameraPreRender tacticalMapPreRender;
	int _radiusPulse;
	bool _startPulsing;
	float _frequency;

	public bool AdminIsInProximity { get; private set; }
	EmailClientReferences emailClient;

	public Action<AdminAICoordinator, bool> OnAdminUpdateProximity;

	public Action<AdminAICoordinator> OnAdminCaughtPlayer;

	public Dictionary<DifficultyLevel, AdminDifficultySettings> DifficultySettings;

	public float LowFrequency = 1.0f;
	public float MediumFrequency = 0.6f;
	public float HighFrequency = 0.4f;

	void Awake() {
		instance = this;

		DifficultySettings = new Dictionary<DifficultyLevel, AdminDifficultySettings>();

		DifficultySettings.Add(DifficultyLevel.Easy, new AdminDifficultySettings());
		DifficultySettings.Add(DifficultyLevel.Normal, new AdminDifficultySettings());
		DifficultySettings.Add(DifficultyLevel.Hard, new AdminDifficultySettings());
		DifficultySettings.Add(DifficultyLevel.Insane, new AdminDifficultySettings());

		// Harder levels shorten cooldown and working time and raise speed, and each suspicious
		// entry is faster than the normal one at the same level, e.g. Normal difficulty moves at
		// 0.30 normally and 0.4 when suspicious.
		DifficultySettings[DifficultyLevel.Easy].normalState.CooldownTime = 6;
		DifficultySettings[DifficultyLevel.Easy].normalState.WorkingTime = 8;
		DifficultySettings[DifficultyLevel.Easy].normalState.speed = 0.25f;

		DifficultySettings[DifficultyLevel.Normal].normalState.CooldownTime = 4;
		DifficultySettings[DifficultyLevel.Normal].normalState.WorkingTime = 6;
		DifficultySettings[DifficultyLevel.Normal].normalState.speed = 0.30f;

		DifficultySettings[DifficultyLevel.Hard].normalState.CooldownTime = 3;
		DifficultySettings[DifficultyLevel.Hard].normalState.WorkingTime = 5;
		DifficultySettings[DifficultyLevel.Hard].normalState.speed = 0.35f;

		DifficultySettings[DifficultyLevel.Insane].normalState.CooldownTime = 2;
		DifficultySettings[DifficultyLevel.Insane].normalState.WorkingTime = 4;
		DifficultySettings[DifficultyLevel.Insane].normalState.speed = 0.4f;

		DifficultySettings[DifficultyLevel.Easy].suspiciousState.CooldownTime = 4;
		DifficultySettings[DifficultyLevel.Easy].suspiciousState.WorkingTime = 6;
		DifficultySettings[DifficultyLevel.Easy].suspiciousState.speed = 0.35f;

		DifficultySettings[DifficultyLevel.Normal].suspiciousState.CooldownTime = 3;
		DifficultySettings[DifficultyLevel.Normal].suspiciousState.WorkingTime = 5;
		DifficultySettings[DifficultyLevel.Normal].suspiciousState.speed = 0.4f;

		DifficultySettings[DifficultyLevel.Hard].suspiciousState.CooldownTime = 2;
		DifficultySettings[DifficultyLevel.Hard].suspiciousState.WorkingTime = 4;
		DifficultySettings[DifficultyLevel.Hard].suspiciousState.speed = 0.45f;

		DifficultySettings[DifficultyLevel.Insane].suspiciousState.CooldownTime = 1;
		DifficultySettings[DifficultyLevel.Insane].suspiciousState.WorkingTime = 2;
		DifficultySettings[DifficultyLevel.Insane].suspiciousState.speed = 0.5f;
	}

	// Use this for initialization
	void Start() {
		_adminMovement = GetComponent<AdminMovementManager>();

		_networkViewLayout = FindNetworkViewHelper.GetNetworkviewLayout();

		// An object tagged HackerIcon with ShowHackerIcon must exist; subscribing in this order
		// updates the pulse state before the catch check on each move.
		ShowHackerIcon showHackerIcon = GameObject.FindGameObjectWithTag("HackerIcon").GetComponent<ShowHackerIcon>();
		showHackerIcon.MoveHackerEvent += OnMove_CheckWarningPulse;
		showHackerIcon.MoveHackerEvent += OnMove_CheckHackerKickedOut;
		emailClient = NetworkViewLogic.instance.EmailClient;
	}
	// Update is called once per frame
	void Update() {
		// The guards run in order: a level that disables the admin stops everything, and an open
		// email client pauses both movement and pulse without resetting them.
		if (InfoLevel.instance.DisableAdmin) return;


		if (MissionFlowManager.gameHasStarted && GameInfo.gameRole == GameRole.MC) {
			if(_networkViewLayout.networkInitializationDone) {
				if (emailClient.IsEmailClientEnabled()) return;
				AdminMovement.RunStateMachine();
				WarningPulseController();
			}
		}
	}

	void WarningPulseController() {
		if (_startPulsing) {
			Color baseColor = Color.red;
			// On a shared node the color stays plain red; elsewhere red follows
			// |sin(t*HighFrequency)|, e.g. with the default 0.4 at t=5 s, sin(2.0) gives about
			// 0.91, one full cycle about every 7.9 s.
			if (HackersControls.instance.CurrentHackerNode != AdminMovementManager.instance.CurrentNode) {
				_frequency = HighFrequency;
				float intensity = Math.Abs(Mathf.Sin(Time.time * _frequency));
				baseColor = new Color(intensity, 0, 0, PulsatingBackground.color.a);
			}

			// Only the red channel is written and alpha is kept; once pulsing stops, the else
			// branch zeroes red a single time because its r > 0 test skips later frames.
			PulsatingBackground.color = new Color(baseColor.r, 0, 0, PulsatingBackground.color.a);

		} else if (PulsatingBackground.color.r > 0) PulsatingBackground.color = new Color(0f, 0f, 0f, PulsatingBackground.color.a);
	}

	/// <summary>
	/// This only stores the state; AdminMovementAnimation reads it at each Initialize to pick
	/// normal or suspicious speed, so a change applies from the next move.
	/// </summary>
	public void SwitchState(State newState) {
		_currentState = newState;
	}

	public void CheckDangerPulse() {

		// When either node is missing or the admin is disabled, pulsing is cleared only if the
		// admin sits on a virus or DDoS; otherwise the previous pulse state persists.
		if (AdminMovementManager.instance.IsAdminDisabled || AdminMovementManager.instance.CurrentNode == null || HackersControls.instance.CurrentHackerNode == null) {
			if (AdminMovementManager.instance.IsOnVirusOrDDos)
				DisablePulsing();
			return;
		}

		// A hacker or admin on a Connector or Firewall node leaves the pulse and proximity state
		// unchanged.
		if ((HackersControls.instance.CurrentHackerNode != null && (HackersControls.instance.CurrentHackerNode.type == NetWorkViewTypeIcons.Connector || HackersControls.instance.CurrentHackerNode.type == NetWorkViewTypeIcons.Firewall)) ||
			(AdminMovementManager.instance.CurrentNode != null && (AdminMovementManager.instance.CurrentNode.type == NetWorkViewTypeIcons.Connector || AdminMovementManager.instance.CurrentNode.type == NetWorkViewTypeIcons.Firewall))) return;

		// 1000 stands for "not found" and lies above the default DETECTIONRADIUS, so an unmatched
		// lookup ends in DisablePulsing.
		int radius = 1000;
		// A shared node counts as radius 1 unless it is the hacker's home node, which falls
		// through to the XML lookup.
		if (!HackersControls.instance.CurrentHackerNode.IsHomeNode() && HackersControls.instance.CurrentHackerNode == AdminMovementManager.instance.CurrentNode) {
			radius = 1;
		} else {
			// Each child needs an id attribute and each grandchild a numeric radius attribute plus
			// a '|'-separated list of node ids; e.g. radius 1 with text B|C while the hacker is on
			// C yields radius 1. The break leaves only the inner loop.
			XmlNodeList xmlRadius = NetworkViewLayout.instance.RadiusXmlInfo.DocumentElement.ChildNodes;

			foreach (XmlNode node in xmlRadius) {
				if (node.Attributes["id"].Value == AdminMovementManager.instance.CurrentNode.id) {
					foreach (XmlNode currentradius in node.ChildNodes) {
						int currentRadiusValue = int.Parse(currentradius.Attributes["radius"].Value, CultureInfo.InvariantCulture);
						if (currentRadiusValue <= DETECTIONRADIUS) {
							List<string> nodeIconsArrayList = new List<string>();
							nodeIconsArrayList = currentradius.InnerText.Split('|').ToList();
							if (nodeIconsArrayList.Contains(HackersControls.instance.CurrentHackerNode.id)) {
								radius = currentRadiusValue;
								break;
							}
						}
					}
				}
			}
		}

		if (radius <= DETECTIONRADIUS) {
			EnablePulsing(radius);
		} else {
			DisablePulsing();
		}
	}

	/// <summary>
	/// The proximity event fires only on the transition out of proximity, so repeated calls raise
	/// nothing.
	/// </summary>
	void DisablePulsing() {
		_startPulsing = false;

		if (AdminIsInProximity) {
			AdminIsInProximity = false;
			if (OnAdminUpdateProximity != null) {
				OnAdminUpdateProximity(this, false);
			}
		}
	}

	/// <summary>
	/// The proximity event fires only on entering proximity, while _radiusPulse is refreshed on
	/// every call.
	/// </summary>
	void EnablePulsing(int radiusPulse) {
		_radiusPulse = radiusPulse;
		_startPulsing = true;

		if (!AdminIsInProximity) {
			AdminIsInProximity = true;
			if (OnAdminUpdateProximity != null) {
				OnAdminUpdateProximity(this, true);
			}
		}
	}

	void OnMove_CheckWarningPulse() {
		CheckDangerPulse();
	}

	public void OnMove_CheckHackerKickedOut() {
		// A catch requires a shared node and an admin that is neither mid-animation nor disabled;
		// the implicit bool test also rejects a destroyed node object.
		if (HackersControls.instance.CurrentHackerNode != null && AdminMovementManager.instance.CurrentNode != null &&
			HackersControls.instance.CurrentHackerNode &&
			HackersControls.instance.CurrentHackerNode == AdminMovementManager.instance.CurrentNode &&
			AdminMovementManager.instance.CurrentState != AdminMovementManager.State.MovingAnimation
			&& !AdminMovement.IsAdminDisabled) {

			Debug.Log("On admin caught player");
			// Subscribers run before RebootSystem, so they observe the state at the moment of
			// capture.
			if (OnAdminCaughtPlayer != null)
				OnAdminCaughtPlayer(this);
			AdminMovement.RebootSystem();
		}
	}
}
