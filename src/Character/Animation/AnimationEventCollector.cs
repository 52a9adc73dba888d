using UnityEngine;

namespace Character.Animation
{
    /// <summary>
    /// Sits on the object that holds a character's Animator and so receives its animation events;
    /// MainGameObject is the character object they belong to.
    /// </summary>
    public class AnimationEventCollector : MonoBehaviour
    {
        public GameObject MainGameObject { get; set; }
    }
}
