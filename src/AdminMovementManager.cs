/*
 * Moves the admin AI around the network view as a state machine that advances one step each time
 * RunStateMachine is called. It places the admin on its start node and picks a target: a random
 * node at the search radius in Normal mode, or the node reported by NetworkViewLogic's suspicious
 * event. It reads the route from the layout's path XML into a stack and walks it with
 * AdminMovementAnimation, waiting in Cooldown between hops and in Working at the target. Landing
 * on the hacker's node reboots the system, while DDOS and virus hits freeze the admin until a
 * saved state is restored. Every transition goes through SwitchState, which restarts the shared
 * _startime timer and drives the ControlAdminEye animation.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class AdminMovementManager : MonoBehaviour 
{
	//============ MEMBERS FOR MOVING PLAYER BETWEEN NODES
	private AdminMovementManager.State _currentState;
	private NetworkViewIconInfo _currentNode;
	private NetworkViewIconInfo _targetNode;
	/// <summary>
	/// Queue of finished targets, oldest first, filled by SaveVisistedNode and cleared on every
	/// PlaceAdmin; Normal-mode target selection removes candidates found here.
	/// </summary>
	private Queue<NetworkViewIconInfo> visistedNodes;
	public static AdminMovementManager instance;
    private AdminAICoordinator adminCoordinator;


	//Guarda los nodos que tiene que visitar el admin
	private Stack<NetworkViewIconInfo> _pathStack;
	/// <summary>
	/// Node of the current hop: popped from _pathStack in Moving, animated to in MovingAnimation,
	/// and compared against by Movingtowards.
	/// </summary>
	private NetworkViewIconInfo _moveToNode;
	/// <summary>
	/// When set, the current target's button is tinted yellow and turned back to white when it is
	/// finished or replaced.
	/// </summary>
	public bool debugAdminTarget = true;
	
	private bool _isdoneMoving = true;
    private bool _adminEyeWorking = true;
    /// <summary>
    /// Time of the last SwitchState call; the one-second wait in SelectTarget, the Cooldown wait
    /// and the Working wait all measure from it.
    /// </summary>
    private float _startime;
    private float _startimeDDOS;
    private float _cooldownTimeDDOS;
    private float _cooldownTimeVirus;
    private float _workingTime;
	
	//============= OBJECT REFERENCES
    private HackersControls _hackerControls;
	
	private HackerController _hackerController;
	private NetworkViewLogic _networkLogic;
    /// <summary>
    /// Node from the last accepted suspicious event; it becomes the target while the coordinator is
    /// Suspicious, and working there returns the coordinator to Normal.
    /// </summary>
    private NetworkViewIconInfo _selectedTarget;
	private AdminMovementAnimation _adminMovementAnimation;
	private DDOS _hackertoolsDDOS;
    public ParticleSystem DDOSParticleSystem;
    /// <summary>
    /// State resumed when a freeze ends; DDOSAttack only overwrites it when not already Frozen, so
    /// a second freeze keeps the state from before the first.
    /// </summary>
    private State _prevState;
    private GameObject _adminIcon;
    private ControlAdminEye _controlAdminEye;
    private bool _isOnVirus;
    private bool _isOnDDOS;
    private float _cooldownTime;
    private EmailClientReferences _emailClient;
	/// <summary>
	/// Island of the admin start node, set by GetAdminNode; AdminIsSuspicious ignores nodes on any
	/// other island.
	/// </summary>
	int adminIslandNumber;

	//////////////////////////////////////////////////////////////////
	//								GETTERS
	//////////////////////////////////////////////////////////////////

	public NetworkViewIconInfo CurrentNode
	{
		get { return _currentNode;}
	}

	//////////////////////////////////////////////////////////////////
	//								UNITY
	//////////////////////////////////////////////////////////////////

	void Awake()
	{
		// An object tagged Admin with a ControlAdminEye must exist when this wakes, since the eye
		// is looked up here.
		instance = this;
		_pathStack = new Stack<NetworkViewIconInfo>();
		visistedNodes = new Queue<NetworkViewIconInfo>();

        _adminIcon = GameObject.FindGameObjectWithTag("Admin");
        _controlAdminEye = _adminIcon.GetComponent<ControlAdminEye>();
	}

	void Start()
	{
        // The handlers subscribed below run outside RunStateMachine and can change the target or
        // freeze the admin between ticks.
        adminCoordinator = AdminAICoordinator.instance;
        _currentState = AdminMovementManager.State.PlaceAdmin;

        _hackerControls = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackersControls>();
        _hackerController = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();

        _networkLogic = GameObject.FindGameObjectWithTag("ContextMenu").GetComponent<NetworkViewLogic>();
        _networkLogic.AdminSuspiciousEvent += AdminIsSuspicious;

        _hackertoolsDDOS = GameObject.FindGameObjectWithTag("HackingTools").GetComponent<DDOS>();
        _hackertoolsDDOS.DDOSLaunchEvent += DDOSAttack;

		// Polled on every MovingAnimation tick until it reports that the hop has finished.
		_adminMovementAnimation = new AdminMovementAnimation(adminCoordinator);

        // The email client is taken from the first child of the HackingTools object.
        _emailClient = GameObject.FindGameObjectWithTag("HackingTools").transform.GetChild(0).GetComponent<EmailClientReferences>();

        PlayerControls.instance.HackerSideSwitched += ResetEyeAnimation;
    }

	//////////////////////////////////////////////////////////////////
	//								METHODS
	//////////////////////////////////////////////////////////////////

    public void DisableEyeSprite()
    {
        // Only the sprite's rendering is turned off; ControlAdminEye keeps running its animation
        // state.
        UISprite adminEye = _adminIcon.GetComponent<UISprite>();
        if (adminEye)
        {
            adminEye.enabled = false;
        }
    }

    public void EnableEyeSprite()
    {
        UISprite adminEye = _adminIcon.GetComponent<UISprite>();
        if (adminEye)
        {
            adminEye.enabled = true;
        }
    }

    /// <summary>
    /// Handler for PlayerControls.HackerSideSwitched: turning the hacker view on while the admin is
    /// travelling closes the eye.
    /// </summary>
    private void ResetEyeAnimation(bool activatedHackerview)
    { 
        if (activatedHackerview && _controlAdminEye != null)
        {
            if (CurrentState == AdminMovementManager.State.Moving || CurrentState == AdminMovementManager.State.MovingAnimation)
            {
                _controlAdminEye.DeactivateAdminAIEye();
            }
        }
    }

	private void AdminIsSuspicious(NetworkViewIconInfo node)
    {

		// A level can switch the admin off entirely, in which case suspicion is ignored.
		if (InfoLevel.instance.DisableAdmin)
		{
			return;
		}

        // Suspicion is ignored for the home node, while the admin is frozen, and for nodes outside
        // the admin's island.
        if (node != NetworkViewLayout.instance.HomeNode &&
            CurrentState != State.Frozen && adminIslandNumber == node.islandNumber)
        {
			if (InfoLevel.instance.DisableAdmin)
			{
				return;
			}

            // Transition to the suspicious state
            adminCoordinator.SwitchState(AdminAICoordinator.State.Suspicious);

            if (debugAdminTarget && _targetNode != null)
            {
                // _targetNode is still null if this fires before the first target is chosen.
                _targetNode.buttonSprite.color = Color.white;
            }
            // The new target takes effect the next time the machine enters SelectTarget, which in
            // Suspicious mode happens after every hop's cooldown.
            _selectedTarget = node;
            if (debugAdminTarget)
            {
                _selectedTarget.buttonSprite.color = Color.yellow;
            }
        }

    }

	/// <summary>
	/// Advances by at most one state step per call. Each case either waits on _startime, on the hop
	/// animation, on reboot or virus status, or moves on through SwitchState.
	/// </summary>
	public void RunStateMachine()
	{
        switch (CurrentState)
		{
            case AdminMovementManager.State.PlaceAdmin:
				// Clearing the visited queue here means that after a reboot any node can be chosen
				// again.
				visistedNodes.Clear();
                PlaceAdminToStartNode();
                SwitchState(State.SelectTarget);
                break;

            case AdminMovementManager.State.SelectTarget:
                // Waits at least one second after entering SelectTarget before planning a new
                // route.
                float nowt = Time.time - _startime;
                if (nowt < 1f)
                {
                    return;
                }
                if (!_isdoneMoving)
                {
                    return;
                }

				// The old route is discarded; if no path entry matches below, the stack stays
				// empty and Moving has nothing to pop.
				_pathStack.Clear();

                if (AdminAICoordinator.instance.CurrentState == AdminAICoordinator.State.Normal)
                {
                    // Normal mode: candidates are the nodes listed for the current node at exactly
                    // MaxRadiusSearch. For example, an entry with the current node's id whose
                    // child has radius 3 and text B|C|D yields B, C and D when the maximum is 3.
                    int maximumRadius = adminCoordinator.NormalStateProperties.MaxRadiusSearch;
                    XmlNodeList nodeListRadius = NetworkViewLayout.instance.RadiusXmlInfo.DocumentElement.ChildNodes;
                    List<NetworkViewIconInfo> targetsInRadius = new List<NetworkViewIconInfo>();

                    //---- Searching for all nodes within radius
                    foreach (XmlNode xmlNode in nodeListRadius)
                    {
                        bool breakLoop = false;
                        if (xmlNode.Attributes["id"].Value == CurrentNode.id)
                        {

                            foreach (XmlNode radiusNode in xmlNode.ChildNodes)
                            {
                                // Radius attributes must be plain integers; the
                                // culture-independent parse throws on anything else.
                                int radius = int.Parse(radiusNode.Attributes["radius"].Value, System.Globalization.CultureInfo.InvariantCulture);

                                if (radius == maximumRadius)
                                {
                                    List<string> nodeIdsInRadius = new List<string>();
                                    nodeIdsInRadius = radiusNode.InnerText.Split('|').ToList();

                                    targetsInRadius = GetNetworkViewNodesFromIds(nodeIdsInRadius);
                                    breakLoop = true;
                                    break;

                                }
                            }
                        }

                        // Only the first entry matching the current node and its first child at
                        // the maximum radius are used.
                        if (breakLoop) break;
                    }

                    //--- Randomly selecting a target node to move
                    MiscUtils.Shuffle(targetsInRadius);

                    // After the shuffle, visited candidates met by this loop are removed, but the
                    // last remaining candidate never is, so a fully visited neighbourhood still
                    // yields a target.
                    for (int i = 0; i < targetsInRadius.Count; i++)
                    {
                        if (visistedNodes.Contains(targetsInRadius[i]) && targetsInRadius.Count > 1)
                        {
                            targetsInRadius.RemoveAt(i);
                        }
                    }

                    // The first remaining candidate becomes the target, so the radius data must
                    // give at least one node for the current node at this radius.
                    _targetNode = targetsInRadius[0];


                    if (debugAdminTarget)
                    {
                        _targetNode.buttonSprite.color = Color.yellow;
                    }
                }
                else
                {
                    // Suspicious mode heads for the node reported by AdminIsSuspicious instead.
                    _targetNode = _selectedTarget;
                }

                //---- Searching path of nodes to target node

                XmlNodeList nodeXml = NetworkViewLayout.instance.PathsXmlInfo.DocumentElement.ChildNodes;
                // The path XML has one entry per start id, with one child per destination id whose
                // text lists the hop ids separated by '|'.
                foreach (XmlNode xmlNode in nodeXml)
                {
                    bool breakLoop = false;
                    if (xmlNode.Attributes["id"].Value == CurrentNode.id)
                    {
                        foreach (XmlNode innerXmlNode in xmlNode.ChildNodes)
                        {
                            string targetID = innerXmlNode.Attributes["id"].Value;

                            if (targetID == _targetNode.id)
                            {
                                List<string> nodeIdsInPath = new List<string>();
                                nodeIdsInPath = innerXmlNode.InnerText.Split('|').ToList();

                                List<NetworkViewIconInfo> nodesStack = GetNetworkViewNodesFromIds(nodeIdsInPath);
                                // A Stack built from a list puts its last element on top, so a
                                // list ending at the target is reversed. For A|B|T with target T,
                                // the pops come out A, then B, then T.
                                if (nodesStack[nodesStack.Count - 1] == _targetNode) nodesStack.Reverse();
                                _pathStack = new Stack<NetworkViewIconInfo>(nodesStack);

                                breakLoop = true;
                                break;
                            }
                        }

                        if (breakLoop) break;
                    }
                }
                SwitchState(State.Moving);
                break;

            case AdminMovementManager.State.Moving:
                // A hop equal to the current node, such as the route's starting node, is passed
                // over: the machine stays in Moving and pops again on the next call.
                if (_pathStack.Count > 0)
                {
                    _moveToNode = _pathStack.Pop();
                }
                
                //If the first node is not the node where we are...
                if (_moveToNode != _currentNode)
                {
                    SwitchState(State.MovingAnimation);
                }
                else
                {
                    //Our current node and target node are the same. There is no path between them
                    if (_pathStack.Count == 0)
                    {
                        // Only an exhausted route while standing on the popped node leads to
                        // Working.
                        SwitchState(State.Working);
                    }
                }

                break;

            case AdminMovementManager.State.MovingAnimation:
                // StateMachine returns true once the hop animation has finished, and only then
                // does the admin count as being on the new node.
                if (_adminMovementAnimation.StateMachine(_moveToNode,_currentNode) == true)
                {
                    _currentNode = _moveToNode;

                    // Catching the hacker on any node other than home reboots the system, unless
                    // that node carries a virus.
                    if (CurrentNode == _hackerControls.CurrentHackerNode && _hackerControls.CurrentHackerNode != NetworkViewLayout.instance.HomeNode && !_currentNode.hasVirus)
                    {
                        RebootSystem();
                    }
                    else if (IsTargetNode(CurrentNode) == false)
                    {
                        // An intermediate hop waits in Cooldown before the next one, and reaching
                        // the target leads to Working.
                        SwitchState(State.Cooldown);
                    }
                    else
                    {
                        SwitchState(State.Working);
                    }

                    // The danger pulse is checked after every completed hop, whichever state was
                    // chosen.
                    adminCoordinator.CheckDangerPulse();
                }
                // Runs on every MovingAnimation call, including the one where an arrival has just
                // switched state, so VirusAttack then saves Cooldown or Working as the state to
                // resume. Before arrival it tests the node being left.
                if (NetworkViewLogic.instance.IsDoneRebooting() && _currentNode.hasVirus)
                {
                    VirusAttack();
                    SwitchState(State.Frozen);
                }

                break;

            case AdminMovementManager.State.RebootingSystem:
                // Once the reboot finishes, the admin starts over from its start node.
                if (NetworkViewLogic.instance.IsDoneRebooting())
                {
                    SwitchState(State.PlaceAdmin);
                }
                break;

            case AdminMovementManager.State.Cooldown:
                // The wait depends on the AdminSpeed difficulty and on the coordinator's mode;
                // with a 2-second setting, the admin leaves once more than 2 s have passed since
                // entering Cooldown.
                float now = Time.time - _startime;

                //---- Cooldown difficulty based
                DifficultyLevel diff = GameOptions.instance.DifficultyOptions.AdminSpeed.Value;
                AdminAICoordinator.AdminDifficultySettings adminSettings = adminCoordinator.DifficultySettings[diff];

                _cooldownTime = (adminCoordinator.CurrentState == AdminAICoordinator.State.Normal) ? adminSettings.normalState.CooldownTime : adminSettings.suspiciousState.CooldownTime;

                if (now > _cooldownTime)
                {
                    // Suspicious mode plans a new route after each hop, so a newer suspicious node
                    // is picked up. Normal mode keeps popping the stored route.
                    if (AdminAICoordinator.instance.CurrentState == AdminAICoordinator.State.Suspicious)
                    {
                        SwitchState(State.SelectTarget);
                    }
                    else
                    {
                        SwitchState(State.Moving);
                    }
                }
                break;

            case AdminMovementManager.State.Frozen:
                // DDOS takes priority: while it lasts, a running virus is paused. When it ends,
                // the virus resumes and the admin stays Frozen until the virus branch below
                // finishes.
                if (_isOnDDOS == true)
                {
                    float nowddos = Time.time - _startimeDDOS;
                    if (_isOnVirus == true)
                    {
                        _currentNode.PauseVirus();
                    }
                    if (nowddos > _cooldownTimeDDOS)
                    {
                        _isOnDDOS = false;

                        if (DDOSParticleSystem.isPlaying)
                        {
                            DDOSParticleSystem.Stop();
                        }

                        if (_isOnVirus == true)
                        {
                            _currentNode.ResumeVirus();
                        }
                        else
                        {
                            SwitchState(_prevState);
                            adminCoordinator.OnMove_CheckHackerKickedOut();
                        }
                    }
                }
                else if (_isOnVirus == true)
				{
                    // Without DDOS, the virus timer runs down; at zero the virus is removed and
                    // the saved state is restored.
                    if (_currentNode.GetVirusRemainingTime() <= 0)
					{
                        _isOnVirus = false;
						Debug.LogError("_prevState: " + _prevState);
                        _currentNode.DisableVirus();
                        SwitchState(_prevState);
                        adminCoordinator.OnMove_CheckHackerKickedOut();
                    }
                }
                break;

            case State.Working:
                float now2 = Time.time - _startime;
                DifficultyLevel adminSpeed = GameOptions.instance.DifficultyOptions.AdminSpeed.Value;
                AdminAICoordinator.AdminDifficultySettings adminDiff = adminCoordinator.DifficultySettings[adminSpeed];

                // The working time is chosen from the difficulty settings the same way as the
                // cooldown time.
                _workingTime = (adminCoordinator.CurrentState == AdminAICoordinator.State.Normal) ? adminDiff.normalState.WorkingTime : adminDiff.suspiciousState.WorkingTime;

                if (now2 > _workingTime)
                {
                    // Working on a FirewallLock resets each Firewall linked through its
                    // connectors, plus every node connected to those firewalls, which are expected
                    // to be firewall locks.
                    if (_currentNode.type == NetWorkViewTypeIcons.FirewallLock)
                    {
                        foreach (NetworkViewIconInfo adminNode in _currentNode.connectors)
                        {
                            if (adminNode.type == NetWorkViewTypeIcons.Firewall)
                            {
                                adminNode.ResetStatus();
                                foreach (NetworkViewIconInfo firewallLockNode in adminNode.connections)
                                {
                                    (firewallLockNode as NetworkViewIconInfoFirewallLock).ResetStatus();
                                }
                            }
                        }
                    }

                    // Working at the suspicious node ends suspicion and increments the admin
                    // evasions statistic when the Steam helper returns an instance.
                    if (AdminAICoordinator.instance.CurrentState == AdminAICoordinator.State.Suspicious && _selectedTarget == _currentNode)
                    {
                        AdminAICoordinator.instance.SwitchState(AdminAICoordinator.State.Normal);
                        SteamStatsAndAchievements steamStatsAndAchievements = GameAchievements.SteamAchievements();
                        if(steamStatsAndAchievements)
                        {
                            steamStatsAndAchievements.IncreaseAdminEvasionsStat();
                        }
                    }

                    // The finished target goes into the visited queue, so Normal-mode selection
                    // avoids it while it remains there.
                    SaveVisistedNode(_targetNode);

                    if (debugAdminTarget)
                    {
                        _targetNode.buttonSprite.color = Color.white;
                    }
                    
                    SwitchState(State.SelectTarget);
                }
                break;
        }
    }

    public void PlaceAdminToStartNode()
    {
		// Places the eye on the start node and makes that node current.
		_currentNode = PlaceAdmin(GetAdminNode());
    }

	/// <summary>
	/// Returns the first layout node flagged as admin node and records its island. Without one, it
	/// falls back to a random node that is not a connector, a firewall or the hacker's node, and
	/// adminIslandNumber keeps its previous value.
	/// </summary>
	public NetworkViewIconInfo GetAdminNode()
	{
		List<NetworkViewIconInfo> networkViewNodes =NetworkViewLayout.instance.listNetworkNodes ;
		for (int i =0;i<networkViewNodes.Count ; i++) 
		{
			if (networkViewNodes[i].IsAdminNode == true) 
			{
				adminIslandNumber = networkViewNodes[i].islandNumber;

				return networkViewNodes[i];
			}
		}
		Debug.LogWarning("There is no node marked as Admin start. Selecting a random one instead to spawn the admin");
      
		return LegalNodes.GetRandomNonConnectorNode(_hackerControls.CurrentHackerNode);

	}

    /// <summary>
    /// Maps ids to layout nodes in id order; ids without a matching node are skipped and repeated
    /// ids give repeated nodes. Cost is the number of ids times the number of nodes.
    /// </summary>
    private List<NetworkViewIconInfo> GetNetworkViewNodesFromIds(List<string> nodeIdsInRadius)
    {
        List<NetworkViewIconInfo> nodeFromIds = new List<NetworkViewIconInfo>();

        for (int nodeInRadius = 0; nodeInRadius < nodeIdsInRadius.Count; nodeInRadius++)
        {
            for (int listNode = 0; listNode < NetworkViewLayout.instance.listNetworkNodes.Count; listNode++)
            {
                NetworkViewIconInfo tempNode = NetworkViewLayout.instance.listNetworkNodes[listNode];
                if (NetworkViewLayout.instance.listNetworkNodes[listNode].id == nodeIdsInRadius[nodeInRadius])
                {
                    nodeFromIds.Add(tempNode);
                    break;
                }
            }
        }

        return nodeFromIds;
    }

	/// <summary>
	/// Closes open tool windows, notifies the mission controller, forces the network view and
	/// starts its reboot. RebootingSystem then waits for the reboot to finish before placing the
	/// admin again.
	/// </summary>
	public void RebootSystem()
	{
		if (debugAdminTarget)
		{
            UISprite buttonSprite = CurrentNode.buttonSprite;
            Color buttonDown = Color.white;
            _targetNode.buttonSprite.color = buttonDown;
            buttonSprite.color = buttonDown;
		}
        
		CloseOpenedWindows();
		MissionControllerManager.instance.RebootingSystem();
		HackersControls.instance.ChangeToView(MC_View.NetworkView);
        NetworkViewLogic.instance.RebootNetworkView();
        SwitchState(AdminMovementManager.State.RebootingSystem);
	}

	private void CloseOpenedWindows()
	{
        // The email client is always closed; the other tools only when they exist or their HUD is
        // open.
        _emailClient.AdminDeactivatesEmailClient();
        if(PasswordNukerBruteForceAttack.instance != null)
        {
            PasswordNukerBruteForceAttack.instance.ClosePasswordNuker();
        }
        if(FirewallHandler.instance.IsFireWallHudOpen)
        {
            FirewallHandler.instance.FirewallTool.Abort();
        }
        if(FileTransferManager.instance.IsFileTransferHUDOpen)
        {
            FileTransferManager.instance.FileTransferTool.Abort();
        }
    }

    /// <summary>
    /// Handler for the DDOS tool's launch event: plays the DDOS particles and freezes the admin,
    /// keeping the state from before any earlier freeze.
    /// </summary>
    public void DDOSAttack()
    {
        _isOnDDOS = true;
        Debug.Log("DDOSAttack: " + name);
        DDOSParticleSystem.Play();
        _cooldownTimeDDOS = Time.time;
        _startimeDDOS = _hackerController.DdosTimeOut;
        if (CurrentState != State.Frozen)
        {
            _prevState = CurrentState;
            Debug.Log("DDOSAttack _prevState: " + _prevState);
        }
        SwitchState(State.Frozen);
    }

    /// <summary>
    /// Starts the virus on the current node with the hacker's virus timeout and freezes the admin;
    /// Frozen's virus branch polls the node's remaining time.
    /// </summary>
    public void VirusAttack()
    {
        _isOnVirus = true;
        _prevState = CurrentState;
        Debug.LogError("VirusAttack _prevState: " + _prevState);
        _cooldownTimeVirus = _hackerController.VirusTimeOut;
        _currentNode.LaunchVirus(_cooldownTimeVirus);
        SwitchState(State.Frozen);
    }

    public bool IsAdminDisabled
    {
        get
        {
			// The level flag counts only when an InfoLevel instance exists.
			return _isOnDDOS || _isOnVirus || (InfoLevel.instance && InfoLevel.instance.DisableAdmin);
        }
    }

    public bool IsOnVirusOrDDos
    {
        get
        {
            // Unlike IsAdminDisabled, this ignores the level's DisableAdmin flag.
            return _isOnDDOS || _isOnVirus;
        }
    }

	//////////////////////////////////////////////////////////////////
	//								HELPERS
	//////////////////////////////////////////////////////////////////
	private bool IsTargetNode(NetworkViewIconInfo _currentNode)
	{
		if (_currentNode == _targetNode)
		{	        return true;
		}
		
		return false;
	}

    private void SaveVisistedNode(NetworkViewIconInfo newVisistedNode)
    {
        // Once the queue reaches AmountOfVissibleNodes × visistedListPercentage entries, each new
        // entry replaces the oldest. With 20 visible nodes and 0.25 the queue fills to 5, and a
        // sixth target pushes out the first.
        if (visistedNodes.Count > 0 && visistedNodes.Count == (NetworkViewLayout.instance.AmountOfVissibleNodes * adminCoordinator.NormalStateProperties.visistedListPercentage))
        {
            visistedNodes.Dequeue();
            visistedNodes.Enqueue(newVisistedNode);
        }
        else
        {
            visistedNodes.Enqueue(newVisistedNode);
        }
    }

	//================ STATE MACHINE

    public void SwitchState(AdminMovementManager.State newState)
    {
		// Entering Working opens the eye; entering SelectTarget closes it only if Working opened
		// it, so the close animation is not replayed. Every state then restarts _startime.
		switch (newState)
		{
			case State.Working:
                _adminEyeWorking = true;
                if (_controlAdminEye)
                {
                    _controlAdminEye.OpenAdminAIEye();
                }
                else
                {
                    Debug.LogError("Error: _controlAdminEye is null");
                }
                break;
            case State.SelectTarget:
                _startime = Time.time;
                if (_adminEyeWorking)
                {
                    _adminEyeWorking = false;
                    if (_controlAdminEye)
                    {
                        _controlAdminEye.DeactivateAdminAIEye();
                    }
                    else
                    {
                        Debug.LogError("Error: _controlAdminEye is null");
                    }
                }
				break;
		}
		//Perform any operations necessary on Entering the new State
        _startime = Time.time;
        _currentState = newState;
	}

    public NetworkViewIconInfo PlaceAdmin(NetworkViewIconInfo node)
    {
        // The eye is parented to the node to centre it there (z -11 in node space), then moved to
        // the node's parent keeping that world position, so it does not end up as a child of the
        // node.
        Transform myObject = ControlAdminEye.instance.transform; 
        myObject.parent = node.transform;
        myObject.localScale = Vector3.one;
        myObject.localPosition = new Vector3(0, 0, -11);
        myObject.parent = node.transform.parent;
        myObject.active = false;
        myObject.active = true;

        return node;
    }

    public AdminMovementManager.State CurrentState
    {
        get { return _currentState; }
    }
		
	public enum State { PlaceAdmin,SelectTarget,Moving, MovingAnimation, Working, Cooldown, Frozen, RebootingSystem };

    // Used by hacker to check if we are currently moving towards given node
    public bool Movingtowards(NetworkViewIconInfo adminWantsToMoveTo)
    {
       // True only while the hop animation toward the given node is running, not while the admin
       // waits or works there.
       return _moveToNode == adminWantsToMoveTo && CurrentState == State.MovingAnimation;
    }
}
