/*
 * Triggers a blink on the AI or player animation controller at random intervals while the owning
 * character is conscious, using whichever health and animation components sit on the same object.
 */
using UnityEngine;

public class BlinkingController : MonoBehaviour {

    const int MINTIME_BLINK = 2;
    /// <summary>
    /// Both bounds go to the int overload of Random.Range, whose maximum is exclusive, so an
    /// interval is 2, 3 or 4 whole seconds.
    /// </summary>
    const int MAXTIME_BLINK = 5;
    float timeforBlink;
    /// <summary>
    /// Both start at zero, so the first conscious frame blinks at once. If AI and player components
    /// sit on one object they share this timer, and an unconscious AI returns before the player
    /// branch runs.
    /// </summary>
    float currentTime;

    AgentAnimationController agentAnimationController;
    PlayerHealth agentHealth;
    AIHealth aiHealth;

    AIAnimationController aiAnimationController;

	// Use this for initialization
	void Start () {
        agentAnimationController = GetComponent<AgentAnimationController>();
        agentHealth = GetComponent<PlayerHealth>();

        aiAnimationController = GetComponent<AIAnimationController>();
        aiHealth = GetComponent<AIHealth>();

	}
	
	// Update is called once per frame
	void Update () {

        if (aiHealth)
        {
            if (aiHealth.IsConscious() == false)
            {
                return;
            }

            if (Time.time - currentTime > timeforBlink)
            {
                timeforBlink = Random.Range(MINTIME_BLINK, MAXTIME_BLINK);
                currentTime = Time.time;
                aiAnimationController.TriggerBlinking();
            }
        }

        if (agentHealth)
        {
            if (agentHealth.IsConscious() == false)
            {
                return;
            }

            if (Time.time - currentTime > timeforBlink)
            {
                timeforBlink = Random.Range(MINTIME_BLINK, MAXTIME_BLINK);
                currentTime = Time.time;
                agentAnimationController.TriggerBlinking();
            }
        }
	}
}
