/*
 * Handles the player's side of being arrested by AI. On the owning client, Update marks the agent
 * as surrendering when it is unarmed and an arresting AI sees a Player-tagged character, and it
 * forces the agent to stand. StartArrest records the arresting AI and fixed target poses. Update
 * then starts both animations once neither animator is in a transition, and eases both agents
 * toward those poses while the surrender state lasts. Init must run before the first owned Update,
 * because the visibility check reads aiCoordinator.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrestController : Photon.MonoBehaviour
{
    [HideInInspector] public bool isSurrendering;

    AgentAnimationController animationController;
    AICoordinator aiCoordinator;
    AgentWeaponController weaponController;
    AgentLocomotionController locomotionController;

    bool inArrest = false;
    bool animationSequenceStarted = false;

    GameObject arrestingAI;

    /// <summary>
    /// True when any active AI is arresting and knows of a visible Player-tagged character. It does
    /// not check that this agent is the one being seen.
    /// </summary>
    private bool visibleToArrestingAI
    {
        get
        {
            List<GameObject> arrestingAIs = aiCoordinator.activeAI.FindAll(ai =>
            {
                AIKnowledge knowledge = ai.GetComponent<AIKnowledge>();
                return knowledge.IsArresting() && knowledge.knownCharacters.Find(x => x.isVisible && x.gameObject.CompareTag("Player")) != null;
            });

            return arrestingAIs.Count > 0;
        }
    }

    Vector3 targetAIArrestPosition;
    Quaternion targetAIArrestRotation;
    Quaternion targetPlayerArrestRotation;

    void Awake()
    {
        animationController = GetComponent<AgentAnimationController>();
        weaponController = GetComponent<AgentWeaponController>();
        locomotionController = GetComponent<AgentLocomotionController>();
    }

    public void Init()
    {
        aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
    }

    void Update()
    {
        // Only the Photon owner checks surrender and moves the agents; remote copies skip all of
        // this.
        if (!photonView.isMine)
        {
            return;
        }

        isSurrendering = !weaponController.isArmed && visibleToArrestingAI;

        // Stand up when surrendering
        if(isSurrendering)
        {
            locomotionController.isCrouching = false;
        }


        if(!inArrest)
        {
            return;
        }

        // We were arrested. Start the animation sequence
        if(!animationSequenceStarted && !animationController.IsInTransition() && !arrestingAI.GetComponentInChildren<Animator>().IsInTransition(0))
        {
            Debug.Log("Play surrender/arrest animations");
            animationController.Surrender();
            arrestingAI.GetComponent<AIAnimationController>().Arrest();
            // Set once so the Surrender and Arrest animations are not started again on later
            // frames.
            animationSequenceStarted = true;
        }

        // Only arrest/move the agents when in the surrender state. The arrest state is started with a small delay so our agent has some time to transition to the surrendering animation.
        if(animationController.InSurrenderState())
        {
            // With t = deltaTime * 4, each frame closes a fixed share of the remaining gap, about
            // 6.7% at 60 fps, so the agents ease into place without snapping.
            arrestingAI.transform.position = Vector3.Lerp(arrestingAI.transform.position, targetAIArrestPosition, Time.deltaTime * 4f);
            arrestingAI.transform.rotation = Quaternion.Lerp(arrestingAI.transform.rotation, targetAIArrestRotation, Time.deltaTime * 4f);

            transform.rotation = Quaternion.Lerp(transform.rotation, targetPlayerArrestRotation, Time.deltaTime * 4f);
        }
    }

    public void StartArrest(GameObject ai)
    {
        Debug.Log("StartArrest()");

        inArrest = true;
        arrestingAI = ai;

        // Disable bump collider and NavMeshObstacle
        CharacterController AICharacterController = ai.GetComponent<CharacterController>();
        // Both character controllers and the obstacle are turned off so nothing blocks the AI from
        // moving to within 1.8 units of the player.
        AICharacterController.enabled = false;

        GetComponent<NavMeshObstacle>().enabled = false;
        GetComponent<CharacterController>().enabled = false;

        // The AI-to-player direction is flattened to the XZ plane so both target rotations stay
        // upright. The AI faces along it and the player faces the opposite way.
        Vector3 deltaAIPlayer = MiscUtils.NormalizeXZ(transform.position - ai.transform.position);

        Quaternion rotAI = Quaternion.LookRotation(deltaAIPlayer);
        Quaternion rotPlayer = Quaternion.LookRotation(-deltaAIPlayer);

        
        Vector3 deltaAIPlayer2 = MiscUtils.NormalizeXZ(ai.transform.position - transform.position);
        // deltaAIPlayer2 points the other way, so the AI's target spot is 1.8 units from the
        // player, on the side where the AI already stands.
        Vector3 targetAIArrestPos = transform.position + deltaAIPlayer2 * 1.8f;



        // Set these once, so they dont continously get changed by the update function while the arrest animations are played
        targetAIArrestRotation = rotAI;
        targetPlayerArrestRotation = rotPlayer;
        targetAIArrestPosition = targetAIArrestPos;

        // When the mission screen finishes, the level restarts.
        MissionDoneScreenManager.instance.ScreenHasFinished += () => LevelTransition.instance.RestartLevel();
        MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KatyaArrested);
    }

}
