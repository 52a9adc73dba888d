/*
 * On Start, adds an NAudioLevelAssetPlayer to the GameObject, hands it this source's LevelAsset
 * and zone actor, and plays it unless playback is remote controlled. The static methods find
 * sources by their position in AudioZoneStoredHierarchy.Instance.LevelAudioSources.
 * GetLevelSoundIndex turns a stored id into that position, so other code can start and stop
 * sources by index.
 */
using UnityEngine;

namespace Audio.Level
{
    public class LevelAudioSource : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        private bool _isPlaybackRemoteControlled;

        [HideInInspector]
        [SerializeField]
        private string _id;

        [HideInInspector]
        public LevelAsset LevelAsset;

        public AudioZoneActor AudioZoneActor;

        private NAudioLevelAssetPlayer _player;

        public static void PlayLevelSoundAtIndex( int index )
        {
            LevelAudioSource levelAudioSource = GetLevelAudioSourceByIndex( index );
            if ( levelAudioSource == null )
            {
                return;
            }

            // Requires this source's Start to have run, because _player is created there.
            levelAudioSource._player.Play();
        }

        public static void StopLevelSoundAtIndex( int index )
        {
            LevelAudioSource levelAudioSource = GetLevelAudioSourceByIndex( index );
            if ( levelAudioSource == null )
            {
                return;
            }

            levelAudioSource._player.Stop();
        }

        /// <summary>
        /// Returns null for a negative index, a missing hierarchy or source array, or an index past
        /// the end, so callers only need one null check.
        /// </summary>
        private static LevelAudioSource GetLevelAudioSourceByIndex( int index )
        {
            if ( index < 0 )
            {
                return null;
            }

            if ( AudioZoneStoredHierarchy.Instance == null )
            {
                return null;
            }

            if ( AudioZoneStoredHierarchy.Instance.LevelAudioSources == null )
            {
                return null;
            }
            
            if ( AudioZoneStoredHierarchy.Instance.LevelAudioSources.Length <= index )
            {
                return null;
            }

            return AudioZoneStoredHierarchy.Instance.LevelAudioSources[ index ];
        }

        public static int GetLevelSoundIndex( string id )
        {
            if ( AudioZoneStoredHierarchy.Instance == null )
            {
                return -1;
            }
            LevelAudioSource[] instanceLevelAudioSources = AudioZoneStoredHierarchy.Instance.LevelAudioSources;
            // Linear search by id; with duplicate ids the lowest index wins, and -1 means no
            // match.
            for ( int i = 0; i < instanceLevelAudioSources.Length; ++i )
            {
                LevelAudioSource levelAudioSource = instanceLevelAudioSources[ i ];
                if ( levelAudioSource._id == id )
                {
                    return i;
                }
            }
            return -1;
        }

        protected void Start()
        {
              // A new player component is added each time Start runs and is kept in _player for
              // the static play and stop calls.
              _player = gameObject.AddComponent< NAudioLevelAssetPlayer >();
              _player.AudioZoneActor = AudioZoneActor;
              _player.LevelAsset = LevelAsset;
              if ( !_isPlaybackRemoteControlled )
              {
                  _player.Play();
              }
        }
    }
}
