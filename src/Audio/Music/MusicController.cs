/*
 * Keeps one scene-wide music controller that picks the active track controller, plays or
 * cross-fades music tracks, applies processing presets to the in-game music bus and mirrors these
 * changes to other players through a single Photon RPC. Awake destroys any second controller,
 * links the track controllers back to this one, hooks child transitions and, on clients, asks the
 * other peers for the current state. BeginMusic runs only off-client; it restores the saved track
 * controller ID from LocalStoryDictionary or saves the current one, then shows the current
 * controller. Public change methods apply the change locally through p-prefixed helpers, which the
 * RPC handler also calls, so received changes are not sent again.
 */
using System.Linq;
using Audio.Level;
using UnityEngine;

namespace Audio.Music
{
    [RequireComponent(typeof(PhotonView))]
    public class MusicController : Photon.MonoBehaviour
    {
        private const string CURRENTMTC_DICT_KEY = "MusicController_CurrentMTCID";

        private static class RpcFunction
        {
            /// <summary>
            /// RPC_MusicController switches on these byte codes, so the values must match on every
            /// peer.
            /// </summary>
            public const byte RpcSwitchProcessing    = 0;
            public const byte RpcChangeMusicTrack    = 1;
            public const byte RpcRequestMusicTrack   = 2;
            public const byte RpcPlaySound           = 3;
            public const byte RpcStopSound           = 4;
        }

        private static MusicController _instance;
        /// <summary>
        /// Lazily caches the first MusicController found in the scene; this can still return null
        /// if none exists.
        /// </summary>
        public static MusicController Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<MusicController>();

                return _instance;
            }
        }

        /// <summary>
        /// This reads only the cached field, so it stays false until Instance has been read at
        /// least once, as Awake does.
        /// </summary>
        public static bool IsInstantiated { get { return _instance != null; } }

        public MusicTrack[] MusicTracks { get { return _musicTracks; } }
        public MusicTrack CurrentMusicTrack { get; private set; }

        public MusicTrackController CurrentMTC { get { return _currentMTC; } }
        public string CurrentMTCID
        {
            get
            {
                // "None" is the ID reported when no track controller is active; it is also what
                // gets saved to the dictionary in that case.
                if (CurrentMTC == null)
                    return "None";

                return CurrentMTC.ID;
            }
            set
            {
                // An ID that matches no controller leaves _currentMTC null and stops music. For
                // example, setting "X" with no such controller fades out the current track and
                // stores "None".
                if (value == CurrentMTCID) return;

                _currentMTC = _musicTrackControllers.FirstOrDefault(mtc => mtc.ID == value);
                if(CurrentMTC != null)
                    CurrentMTC.OnShow();
                else
                    ChangeMusicTrack(null);

                if (LocalStoryDictionary.instance != null)
                    LocalStoryDictionary.instance.SetVariable(CURRENTMTC_DICT_KEY, CurrentMTCID);
            }
        }

        public int CurrentProcessingID { get { return _currentProcessingID; } }

        public bool HasStarted { get; private set; }

        [SerializeField]
        [HideInInspector]
        private MusicTrack[] _musicTracks;

        [SerializeField]
        private MusicTrackController _currentMTC;

        [SerializeField]
        private MusicTrackController _initialSavedMTC;

        [SerializeField]
        private MusicTrackController[] _musicTrackControllers = new MusicTrackController[0];

        [SerializeField]
        private AudioBusValues[] _processingSets = new AudioBusValues[0];

        /// <summary>
        /// -1 means no preset is applied, so the bus sits at volume 1, highpass 20 and lowpass
        /// 22000.
        /// </summary>
        private int _currentProcessingID = -1;

        [SerializeField]
        private bool _resolveOnStart;

        private void Awake()
        {
            // Reading Instance here also caches this component if it is the first one found; any
            // other controller destroys its whole GameObject.
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            foreach (var mtc in _musicTrackControllers)
            {
                if(mtc) mtc.MusicController = this;
            }

            MusicTrackTransition[] transitions = transform.GetComponentsInChildren<MusicTrackTransition>();
            foreach (var transition in transitions)
            {
                transition.TransitionBegin += TransitionBegin;
                transition.TransitionComplete += TransitionComplete;
            }

            if (GameInfo.isClient)
            {
                // Only the other peers answer, through RPC_RequestMusicTrack; the id and speed
                // arguments are ignored for this function code.
                photonView.RPC("RPC_MusicController", PhotonTargets.Others, RpcFunction.RpcRequestMusicTrack, 0, 0f);
                return;
            }
        }

        private void Start()
        {
            if (_resolveOnStart)
                BeginMusic();
        }

        public void BeginMusic()
        {
            if (GameInfo.isClient)
                return;

            // HasStarted is set before the dictionary check, so it is true even when the method
            // returns early below.
            HasStarted = true;

            if (LocalStoryDictionary.instance != null)
            {
                if (LocalStoryDictionary.instance.HasKey(CURRENTMTC_DICT_KEY))
                {
                    string mtcId = LocalStoryDictionary.instance.GetString(CURRENTMTC_DICT_KEY);
                    // If the saved ID differs, the setter shows that controller and saves it, and
                    // the early return skips the bus reset and OnShow below; otherwise the current
                    // ID is written back.
                    if (CurrentMTCID != mtcId)
                    {
                        CurrentMTCID = mtcId;
                        return;
                    }
                }

                LocalStoryDictionary.instance.SetVariable(CURRENTMTC_DICT_KEY, CurrentMTCID);
            }

            // The bus is reset to its defaults only when no processing preset is active, so a
            // preset that is already applied is kept.
            if (_currentProcessingID == -1)
            {
                LA_AudioBus ingameBus = AudioBusManager.GetIngameMusicBus();
                ingameBus.Volume = 1;
                ingameBus.HighpassCutoff = 20;
                ingameBus.LowpassCutoff = 22000;
            }

            if(_currentMTC)
                _currentMTC.OnShow();
        }

        public void PlaySound(string id, bool sync)
        {
            // The numeric index, not the string id, is what gets sent to the other peers.
            int index = LevelAudioSource.GetLevelSoundIndex(id);
            LevelAudioSource.PlayLevelSoundAtIndex(index);

            if (sync)
                photonView.RPC("RPC_MusicController", PhotonTargets.Others, RpcFunction.RpcPlaySound, index, 0f);
        }

        public void StopSound(string id, bool sync)
        {
            int index = LevelAudioSource.GetLevelSoundIndex(id);
            LevelAudioSource.StopLevelSoundAtIndex(index);

            if (sync)
                photonView.RPC("RPC_MusicController", PhotonTargets.Others, RpcFunction.RpcStopSound, index, 0f);
        }

        public T GetMusicTrackController<T>()
            where T: MusicTrackController
        {
            // The match is on the exact runtime type, so subclasses of T are not found; the result
            // is null when there is no match.
            return (T)_musicTrackControllers.FirstOrDefault(mtc => mtc.GetType() == typeof(T));
        }

        private void TransitionBegin(MusicTrackTransition transition)
        {
            // CurrentMusicTrack switches when a transition begins, so later comparisons in
            // pChangeMusicTrack already see the target track while it is still fading in.
            CurrentMusicTrack = transition.ToTrack;
        }

        private void TransitionComplete(MusicTrackTransition transition)
        {
        }

        public void ChangeMusicTrack(int id)
        {
            // A negative id stops music; a non-negative id indexes _musicTracks directly.
            if (id < 0) ChangeMusicTrack(null);
            else ChangeMusicTrack(_musicTracks[id]);
        }

        public void ChangeMusicTrack(MusicTrack musicTrack)
        {
            // The RPC is sent only when the local state actually changed and the game is
            // multiplayer.
            if (pChangeMusicTrack(musicTrack) && GameInfo.IsMulti())
            {
                int musicID = musicTrack != null ? musicTrack.ID : -1;

                photonView.RPC("RPC_MusicController", PhotonTargets.Others, RpcFunction.RpcChangeMusicTrack, musicID, 0f);
            }
        }

        private bool pChangeMusicTrack(MusicTrack musicTrack)
        {
            if (musicTrack == CurrentMusicTrack)
                return false;

            // The first track starts with Play and no transition. A null request while nothing is
            // playing never reaches this line, because the equality check above returns first.
            if (CurrentMusicTrack == null)
            {
                CurrentMusicTrack = musicTrack;
                CurrentMusicTrack.Play();
                return true;
            }

            if (musicTrack != null)
            {
                // The track's eligible transition is given the outgoing track; CurrentMusicTrack
                // is then updated by the TransitionBegin handler.
                var transition = musicTrack.EligibleTransition;

                if (transition != null)
                {
                    transition.DoTransition(CurrentMusicTrack);
                    return true;
                }
            }

            // Without a transition, the old track fades out over 1 and the new value, which may be
            // null for silence, becomes current.
            CurrentMusicTrack.FadeOut(1, true);

            CurrentMusicTrack = musicTrack;

            return true;
        }

        public void ChangeProcessing(int id, float speed)
        {
            if (id == _currentProcessingID) return;

            pChangeProcessing(id, speed);

            // Unlike ChangeMusicTrack, this sends the RPC whether or not the game is multiplayer.
            photonView.RPC("RPC_MusicController", PhotonTargets.Others, RpcFunction.RpcSwitchProcessing, id, speed);
        }

        private void pChangeProcessing(int id, float speed)
        {
            if (_currentProcessingID == id)
                return;

            LA_AudioBus ingameBus = AudioBusManager.GetIngameMusicBus();
            // Any id outside the preset array, including -1, eases the bus back to its defaults.
            // For example, id 5 with three presets sets _currentProcessingID to -1.
            if (id < 0 || id >= _processingSets.Length)
            {
                _currentProcessingID = -1;

                ingameBus.InterpolateVolume(1, speed, false);
                ingameBus.InterpolateHighpass(20, speed, false);
                ingameBus.InterpolateLowpass(22000, speed, false);

                return;
            }

            _currentProcessingID = id;
            AudioBusValues values = _processingSets[id];
            ingameBus.ApplyValues(values, speed);
        }

        [RPC]
        private void RPC_MusicController(byte function, int id, float speed)
        {
            // Unknown function bytes fall through the switch and do nothing.
            switch (function)
            {
                case RpcFunction.RpcSwitchProcessing:
                    pChangeProcessing(id, speed);
                    break;

                case RpcFunction.RpcChangeMusicTrack:
                    RPC_ChangeMusicTrack(id);
                    break;

                case RpcFunction.RpcRequestMusicTrack:
                    RPC_RequestMusicTrack();
                    break;

                case RpcFunction.RpcPlaySound:
                    LevelAudioSource.PlayLevelSoundAtIndex(id);
                    break;

                case RpcFunction.RpcStopSound:
                    LevelAudioSource.StopLevelSoundAtIndex(id);
                    break;
            }
        }

        private void RPC_ChangeMusicTrack(int id)
        {
            // Out-of-range ids from the network become null, which means silence. The p-version is
            // called so the change is not broadcast again.
            if (id < 0 || id >= _musicTracks.Length) pChangeMusicTrack(null);
            else pChangeMusicTrack(_musicTracks[id]);
        }

        private void RPC_RequestMusicTrack()
        {
            if (CurrentMusicTrack != null)
                photonView.RPC("RPC_MusicController", PhotonTargets.Others, RpcFunction.RpcChangeMusicTrack, CurrentMusicTrack.ID, 0f);

            // Processing is always sent, even -1, so the requesting client resets its bus when no
            // preset is active; the speed passed is float.MaxValue.
            photonView.RPC("RPC_MusicController", PhotonTargets.Others, RpcFunction.RpcSwitchProcessing, _currentProcessingID, float.MaxValue);
        }

        public void PrepareLevelTransition()
        {
            TurnOffMusic();
        }

        public void TurnOffMusic()
        {
            // Only the suppressor bus is muted, so the in-game bus and its processing preset are
            // left as they are.
            AudioBusManager.GetMusicSuppressorBus().Volume = 0;
        }

        public void TurnOnMusic()
        {
            AudioBusManager.GetMusicSuppressorBus().Volume = 1;
        }

        public void AssignInitialDictionaryKey()
        {
            // Nothing is written when no initial controller is assigned.
            if (!_initialSavedMTC) return;

            LocalStoryDictionary.instance.SetVariable(CURRENTMTC_DICT_KEY, _initialSavedMTC.ID);
        }
    }
}
