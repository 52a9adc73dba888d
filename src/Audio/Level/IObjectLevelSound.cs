/*
 * Drives an NAudioLevelAssetPlayer added to this GameObject, playing the working-state asset while
 * the linked object is intact and the broken-state asset once it has been destroyed. Awake locates
 * the object, reads its current destroyed flag, hooks OnDestroyed and starts playback. On
 * destruction, the destroy cue plays through AudioZoneActor and the player is stopped and switched
 * to the broken asset.
 */
using UnityEngine;
using System.Linq;

namespace Audio.Level
{
    public class IObjectLevelSound : MonoBehaviour
    {
        [SerializeField]
        public Component InteractableObject;

        /// <summary>
        /// Sound used while the object is working
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public LevelAsset WorkingStateLevelAsset;

        /// <summary>
        /// Sound used when the object is destroyed
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public LevelAsset BrokenStateLevelAsset;

        /// <summary>
        /// Sound played when the object is destroyed
        /// </summary>
        [SerializeField]
        public SECTR_AudioCue DestroySound;

        [SerializeField]
        public AudioZoneActor AudioZoneActor;

        private NAudioLevelAssetPlayer _player;

        private bool _isDestroyed;

        protected void Awake()
        {
            if (InteractableObject == null)
            {
                // When the field is unset, an InteractableObject component on this GameObject is
                // tried first, then a DestroyableIObject.
                InteractableObject = GetComponent<InteractableObject>() ?? (Component)GetComponent<DestroyableIObject>();
            }

            // Unity's bool check also treats a destroyed component as missing; in that case no
            // player is created and nothing plays.
            if (!InteractableObject)
            {
                return;
            }

            if (InteractableObject is InteractableObject)
            {
                _isDestroyed = (InteractableObject as InteractableObject).hasBeenDestroyed;
            }

            if (InteractableObject is IDestroyable)
            {
                (InteractableObject as IDestroyable).OnDestroyed += OnDestroyed;
            }
            else
            {
                // When the component is not itself IDestroyable, the first IDestroyable
                // MonoBehaviour on its GameObject is used; if none is found, destruction is never
                // heard.
                var destroyable =
                    InteractableObject.gameObject.GetComponents<MonoBehaviour>().OfType<IDestroyable>().FirstOrDefault();

                if (destroyable != null)
                {
                    destroyable.OnDestroyed += OnDestroyed;
                }
            }
            RefreshCurrentAsset();
		}

        private void OnDestroyed(IDestroyable destroyable)
        {
            _isDestroyed = true;
            // AudioZoneActor is used without a check here and must be assigned.
            AudioZoneActor.PlayCueOnActor(DestroySound);
            RefreshCurrentAsset();
        }

        private void RefreshCurrentAsset()
        {
            // The player is created once and reused; later refreshes stop the old asset before
            // switching.
            if (_player == null)
            {
                _player = gameObject.AddComponent<NAudioLevelAssetPlayer>();
                _player.AudioZoneActor = AudioZoneActor;
            }
            else
            {
                _player.Stop();
            }
            _player.LevelAsset = _isDestroyed ? BrokenStateLevelAsset : WorkingStateLevelAsset;
            _player.Play();
        }
    }
}
