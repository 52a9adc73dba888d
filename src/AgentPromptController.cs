/*
 * Collects the action prompt requested for the locally owned agent during a frame and forwards
 * only changes to the shared PromptManager. Other code calls ShowPrompt every frame while a prompt
 * applies, and Update compares the winning prompt with last frame's, then enqueues or dequeues for
 * this game object. A prompt that is not requested again before the next Update falls back to
 * None.
 */
using UnityEngine;


public class AgentPromptController : Photon.MonoBehaviour
{
    /// <summary>
    /// Declaration order is the priority ShowPrompt uses: a later member outranks an earlier one,
    /// so reordering or inserting members changes which prompt wins.
    /// </summary>
    public enum AgentPrompt
    {
        None,
        CoverCorner,
        CoverSwitch,
		CoverCornerAndSwitch,
        Vault,
        Mantle,
        Takedown,
    }

    private AgentPrompt prevPrompt;
    private bool showPrompt;

    public AgentPrompt currentPrompt { get; private set; }

    void Awake()
    {
    }

    void Update()
    {
        if (photonView.isMine)
        {
            // No ShowPrompt call since the last Update means the prompt lapses to None.
            if (!showPrompt)
            {
                currentPrompt = AgentPrompt.None;
            }

            // PromptManager is touched only on a change, so a prompt held for many frames is
            // enqueued once.
            if (currentPrompt != prevPrompt)
            {
                switch (currentPrompt)
                {
                    case AgentPrompt.None:
                        PromptManager.instance.DequeuePrompt(gameObject);
                        break;
                    case AgentPrompt.CoverCorner:
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Move_around_corner);
                        break;
                    case AgentPrompt.CoverSwitch:
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Switch_Cover);
                        break;
					case AgentPrompt.CoverCornerAndSwitch:
						// Combined prompts enqueue two entries; the first passes false and the
						// second uses the default argument.
						PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Switch_Cover, false);
						PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Move_around_corner);
						break;
                    case AgentPrompt.Takedown:
						PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.NonlethalTakedown, false);
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.LethalTakedown);
                        break;
                    case AgentPrompt.Vault:
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Vault);
                        break;
                    case AgentPrompt.Mantle:
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Mantle);
                        break;
                }
            }

            // Clearing the request here means ShowPrompt calls made after this Update count toward
            // the next frame.
            showPrompt = false;
            prevPrompt = currentPrompt;
        }
    }

    public void ShowPrompt(AgentPrompt prompt)
    {
        // Within a frame a lower prompt never replaces a higher one; a Takedown outranks a Vault.
        if (!showPrompt || prompt > currentPrompt)
        {
            currentPrompt = prompt;
        }

        showPrompt = true;
    }
}
