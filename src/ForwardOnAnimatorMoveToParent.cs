/*
 * Relays a child Animator's root-motion and IK callbacks to controller components found on parent
 * objects.
 */
using UnityEngine;

public class ForwardOnAnimatorMoveToParent : MonoBehaviour
{
    Animator animator;
    AILocomotionController aiLocomotionController;
    AIAnimationController animationController;
    ConversationHeadtracking conversationHeadtracking;
    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        // Parent components are looked up in Start, after Awake has cached the Animator.
        aiLocomotionController = GetComponentInParent<AILocomotionController>();
        animationController = GetComponentInParent<AIAnimationController>();
        conversationHeadtracking = GetComponentInParent<ConversationHeadtracking>();
    }

    void OnAnimatorMove()
    {
        // Defining this callback stops Unity applying root motion itself, so skipping here leaves
        // the object unmoved.
        if (animator == null || aiLocomotionController == null)
        {
            return;
        }

        aiLocomotionController.AnimatorHasMoved(animator);
    }

    void OnAnimatorIK(int layerIndex)
    {
        // Forwards each IK pass, with its layer index, to the parent animation controller.
        animationController.OnAnimatorIK(layerIndex);
    }
}
