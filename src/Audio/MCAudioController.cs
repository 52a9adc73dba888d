/*
 * Plays the MC-side interface sounds: cues for moves, actions, window and floor changes and
 * hazards, plus looping proximity and awaiting-dialup sounds. Awake keeps the component only on
 * the object that holds AudioManager.Instance, builds a lookup from node type names to progress
 * sound definitions, and subscribes to the scene-refresh event. Each OnRefreshScene stops the
 * loops, rebuilds the per-icon progress players keyed by instance id, and subscribes to the game
 * events whose handlers play cues, mostly on the MC SFX bus. RefreshProximityLoop owns the
 * proximity loop and is called again whenever proximity, dial-up or caught state changes.
 */
namespace Audio
{
    using Audio.Player;

    using System.Collections.Generic;
    using System.Linq;
    
    using UnityEngine;

    public class MCAudioController : MonoBehaviour 
    {
        [SerializeField]
        private SECTR_AudioCue _networkViewNoAvailableAction;

        [SerializeField]
        private SECTR_AudioCue _networkViewMove;

        [SerializeField]
        private SECTR_AudioCue _networkViewVPN;

        [SerializeField]
        private SECTR_AudioCue _networkViewAdminInProximity;

        [SerializeField]
        private SECTR_AudioCue _networkViewAdminCaughtPlayer;

        [SerializeField]
        private SECTR_AudioCue _networkViewAwaitingDialup;

        [SerializeField]
        private SECTR_AudioCue _networkViewDialup;

        /// <summary>
        /// Links a node class name to its success cue; OnMcExceuteAction takes the first entry that
        /// matches the executed node's type name.
        /// </summary>
        [SerializeField]
        private NodeTypeAudioAssetLink[] _nodeTypeAudioAssetLinks;

        /// <summary>
        /// Source for _progressAudioGroupedByType; NodeType strings must be unique, since
        /// ToDictionary throws on a duplicate key.
        /// </summary>
        [SerializeField]
        private NodeTypeProgressAudioLink[] _networkViewProgressAudioLinks;

        [SerializeField]
        private SECTR_AudioCue _tacticalMapChangeFloor;

        [SerializeField]
        private SECTR_AudioCue _tacticalMapEnemyAppeared;

        [SerializeField]
        private SECTR_AudioCue _mcMaximiseWindow;

        [SerializeField]
        private SECTR_AudioCue _mcMinimiseWindow;

        [SerializeField]
        private SECTR_AudioCue _mcHazardActivation;

        /// <summary>
        /// Owned by RefreshProximityLoop; its done callback clears this field only if the field
        /// still points at that source.
        /// </summary>
        private LA_AudioSource _currentProximityLoop;

        /// <summary>
        /// Started when the player is caught and faded out when dial-up begins; its done callback
        /// clears the field only for the same source.
        /// </summary>
        private LA_AudioSource _currentAwaitingDialupLoop;

        /// <summary>
        /// True from the start to the end of dial-up, and it keeps the proximity loop off.
        /// </summary>
        private bool _isDialingUp;

        /// <summary>
        /// Set when the admin catches the player and cleared when dial-up begins; it also keeps the
        /// proximity loop off.
        /// </summary>
        private bool _didCatchPlayer;

        /// <summary>
        /// Keyed by the icon's GetInstanceID and refilled on each scene refresh; hack events for
        /// icons without an entry are ignored.
        /// </summary>
        private readonly Dictionary<int, ProgressPlayer> _progressPlayers 
            = new Dictionary<int, ProgressPlayer>();

        private Dictionary<string, ProgressBarAudioDef> _progressAudioGroupedByType;

        /// <summary>
        /// Set only after Awake passes the instance check, so OnDestroy of a removed duplicate does
        /// not unsubscribe a handler it never added.
        /// </summary>
        private bool _hasInitialized;

        #region Unity MonoBehaviour Implementation

        /// <summary>
        /// On a different object from AudioManager.Instance only this component is destroyed, and
        /// the return skips the subscription and the flag.
        /// </summary>
        private void Awake()
        {
            if (AudioManager.Instance != this.GetComponent<AudioManager>())
            {
                Destroy(this);
                return;
            }

            this._hasInitialized = true;

            // Null arrays from serialization become empty, so the ToDictionary call below and the
            // lookup in OnMcExceuteAction run over an empty set.
            if (this._nodeTypeAudioAssetLinks == null)
            {
                this._nodeTypeAudioAssetLinks = new NodeTypeAudioAssetLink[] { };
            }

            if (this._networkViewProgressAudioLinks == null)
            {
                this._networkViewProgressAudioLinks = new NodeTypeProgressAudioLink[] { };
            }

            this._progressAudioGroupedByType =
                this._networkViewProgressAudioLinks.ToDictionary(
                p => p.NodeType,
                p => p.ProgressAudio);

            AudioManager.OnRefreshSceneEvent += OnRefreshScene;
        }

        
        private void OnDestroy()
        {

            if (!this._hasInitialized)
            {
                return;
            }

            AudioManager.OnRefreshSceneEvent -= OnRefreshScene;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Stops both loops but leaves the fields set.
        /// </summary>
        private void StopAnyLoops()
        {
            
            if (this._currentProximityLoop != null)
            {
                this._currentProximityLoop.Stop();
            }

            if (this._currentAwaitingDialupLoop != null)
            {
                this._currentAwaitingDialupLoop.Stop();
            }
        }

        /// <summary>
        /// The !this check skips a destroyed component still held by the static event, and without
        /// a HackersControls instance no setup happens at all.
        /// </summary>
        private void OnRefreshScene(AudioManager audioManager)
        {
            if (!this)
            {
                return;
            }

            if (!HackersControls.instance)
            {
                return;
            }
            StopAnyLoops();
            this._progressPlayers.Clear();

            NetworkViewControls controls = HackersControls.instance.GetControls<NetworkViewControls>();

            controls.OnMcExceuteAction += this.OnMcExceuteAction;
            controls.OnMcMoved += this.OnMcMoved;
            controls.OnMcVpnTeleport += this.OnMcVpnTeleport;

            Singleton<FloorSelector>.Instance.FloorChangedEvent += OnFloorChanged;

            AdminAICoordinator.instance.OnAdminUpdateProximity += this.OnAdminUpdateProximity;
            AdminAICoordinator.instance.OnAdminCaughtPlayer += this.OnAdminCaughtPlayer;

            RebootingNetViewHUD.instance.OnBeginDialup += this.OnBeginDialup;
            RebootingNetViewHUD.instance.OnEndDialup += this.OnEndDialup;

            NetworkViewLogic.instance.OnCurrentMaximizedWindowChanged += OnCurrentMaximizedWindowChanged;

            foreach (NetworkViewIconInfo networkViewIconInfo in NetworkViewLayout.instance.listNetworkNodes.ToArray())
            {
                // The key is the runtime type's full name, so NodeType strings must include any
                // namespace.
                string nodeType = networkViewIconInfo.GetType().ToString();
                
                if (!this._progressAudioGroupedByType.ContainsKey(nodeType)) 
                {
                    continue;
                }
                
                
                // One progress player per matching icon, routed to the MC SFX bus; a repeated
                // instance id overwrites the older entry.
                ProgressPlayer progressPlayer = PlayerBase<ProgressPlayer, ProgressBarAudioDef>.GetPlayer(networkViewIconInfo.gameObject, this._progressAudioGroupedByType[nodeType]);
                progressPlayer.AudioBus = AudioBusManager.GetMCSFXBus();
                this._progressPlayers[networkViewIconInfo.GetInstanceID()] = progressPlayer;
                
                networkViewIconInfo.OnHackStarted += this.OnHackStarted;
                networkViewIconInfo.OnHackFinished += this.OnHackFinished;
                networkViewIconInfo.OnHackAborted += this.OnHackAborted;
            }

            // Both hazard kinds bind to the OnStateChanged overload whose signature matches their
            // event.
            foreach (var steamPipeIObject in FindObjectsOfType<SteamPipeIObject>())
            {
                steamPipeIObject.OnStateChanged += OnStateChanged;
            }

            foreach (var transformerIObject in FindObjectsOfType<TransformerIObject>())
            {
                transformerIObject.OnStateChanged += OnStateChanged;
            }
        }

        private void OnStateChanged(SteamPipeIObject steamPipeIObject, SteamPipeIObject.SteamPipeState steamPipeState)
        {
            // this check should technically never be true, but just incase something is broken somewhere
            if (!steamPipeIObject)
            {
                steamPipeIObject.OnStateChanged -= OnStateChanged;
                return;
            }
            // Only the Fired state plays the hazard cue.
            if (steamPipeState == SteamPipeIObject.SteamPipeState.Fired)
            {
                PlayHazardActivation();
            }
        }

        private void OnStateChanged(TransformerIObject transformerIObject, TransformerIObject.TransformState transformerState)
        {
            // this check should technically never be true, but just incase something is broken somewhere
            if (!transformerIObject)
            {
                transformerIObject.OnStateChanged -= OnStateChanged;
                return;
            }
            // Only the Overloaded state plays the hazard cue.
            if (transformerState == TransformerIObject.TransformState.Overloaded)
            {
                PlayHazardActivation();
            }
        }

        /// <summary>
        /// Shared by both hazard handlers: highest priority, on the MC SFX bus and marked not
        /// pausable.
        /// </summary>
        private void PlayHazardActivation()
        {
            JallaTec.Factory.NewWithHighestPriority(this._mcHazardActivation)
                    .SetAudioBus(AudioBusManager.GetMCSFXBus())
                    .SetPausable(false)
                    .InstantiateAndPlay();
        }

        /// <summary>
        /// Begin, finish and abort each reach the icon's progress player only if a refresh
        /// registered one.
        /// </summary>
        private void OnHackStarted(NetworkViewIconInfo networkViewIconInfo)
        {
            int iconInstanceId = networkViewIconInfo.GetInstanceID();

            if (this._progressPlayers.ContainsKey(iconInstanceId))
            {
                this._progressPlayers[iconInstanceId].Begin();
            }
        }

        private void OnHackFinished(NetworkViewIconInfo networkViewIconInfo)
        {
            int iconInstanceId = networkViewIconInfo.GetInstanceID();

            if (this._progressPlayers.ContainsKey(iconInstanceId))
            {
                this._progressPlayers[iconInstanceId].End();
            }
        }

        private void OnHackAborted(NetworkViewIconInfo networkViewIconInfo)
        {
            int iconInstanceId = networkViewIconInfo.GetInstanceID();

            if (this._progressPlayers.ContainsKey(iconInstanceId))
            {
                this._progressPlayers[iconInstanceId].Abort();
            }
        }

        /// <summary>
        /// A non-null view means a window was maximised; null plays the minimise cue.
        /// </summary>
        private void OnCurrentMaximizedWindowChanged(NetworkViewLogic networkViewLogic, ControlView controlView)
        {
            if (controlView != null)
            {
                JallaTec.Factory.NewWithHighestPriority(this._mcMaximiseWindow)
                    .SetAudioBus(AudioBusManager.GetMCSFXBus())
                    .SetPausable(false)
                    .InstantiateAndPlay();
            }
            else
            {
                JallaTec.Factory.NewWithHighestPriority(this._mcMinimiseWindow)
                    .SetAudioBus(AudioBusManager.GetMCSFXBus())
                    .SetPausable(false)
                    .InstantiateAndPlay();
            }
        }

        /// <summary>
        /// Clears the caught flag, plays the dial-up cue and fades the awaiting loop out over 4,
        /// dropping its reference at once; the proximity loop then stays off while _isDialingUp is
        /// true.
        /// </summary>
        private void OnBeginDialup(RebootingNetViewHUD rebootingNetViewHud)
        {
            this._isDialingUp = true;
            this._didCatchPlayer = false;

            JallaTec.Factory.NewWithHighestPriority(this._networkViewDialup)
                    .SetAudioBus(AudioBusManager.GetMCSFXBus())
                    .InstantiateAndPlay();

            if (this._currentAwaitingDialupLoop)
            {
                this._currentAwaitingDialupLoop.FadeOut(4.0f, true);
                this._currentAwaitingDialupLoop = null;
            }

            this.RefreshProximityLoop(AdminAICoordinator.instance);
        }

        /// <summary>
        /// Ending dial-up lets the proximity loop resume if the admin is still close.
        /// </summary>
        private void OnEndDialup(RebootingNetViewHUD rebootingNetViewHud)
        {
            this._isDialingUp = false;
            this.RefreshProximityLoop(AdminAICoordinator.instance);
        }

        /// <summary>
        /// Only for the MC role: any earlier awaiting loop is stopped and a new one started, both
        /// cues kept playing at zero volume, and _didCatchPlayer makes the proximity refresh fade
        /// its loop out.
        /// </summary>
        private void OnAdminCaughtPlayer(AdminAICoordinator adminAiCoordinator)
        {
            if (GameInfo.gameRole == GameRole.MC) 
            {
                this._didCatchPlayer = true;

                JallaTec.Factory.NewWithHighestPriority(this._networkViewAdminCaughtPlayer)
                    .SetAudioBus(AudioBusManager.GetMCSFXBus())
                    .SetKeepPlayingOnZeroVolume(true)
                    .InstantiateAndPlay();

                if (this._currentAwaitingDialupLoop != null) 
                {
                    this._currentAwaitingDialupLoop.Stop();
                }

                this._currentAwaitingDialupLoop = JallaTec.Factory.NewWithHighestPriority(this._networkViewAwaitingDialup)
                    .SetAudioBus(AudioBusManager.GetMCSFXBus())
                    .SetLoops(true)
                    .SetKeepPlayingOnZeroVolume(true)
                    .InstantiateAndPlay(sender =>
                        {
                            // Clears the field only if it still holds this source, so a replaced
                            // loop that ends later does not null its successor.
                            if (sender == this._currentAwaitingDialupLoop)
                            {
                                this._currentAwaitingDialupLoop = null;
                            }
                        });

                this.RefreshProximityLoop(adminAiCoordinator);
            }
        }

        private void OnAdminUpdateProximity(AdminAICoordinator adminAiCoordinator, bool b)
        {
            this.RefreshProximityLoop(adminAiCoordinator);
        }

        /// <summary>
        /// Floor changes before the mission starts are silent; after that, only the MC role hears
        /// the cue.
        /// </summary>
        private void OnFloorChanged(FloorSelector sender)
        {
            if (!MissionFlowManager.gameHasStarted)
            {
                return;
            }
            
            if (GameInfo.gameRole == GameRole.MC)
            {
                JallaTec.Factory.NewWithHighestPriority(this._tacticalMapChangeFloor)
                    .InstantiateAndPlay();
            }
        }

        private void OnMcVpnTeleport(ShowHackerIcon showHackerIcon)
        {
            if (GameInfo.gameRole == GameRole.MC)
            {
                JallaTec.Factory.NewWithHighestPriority(this._networkViewVPN)
                    .InstantiateAndPlay();
            }
        }

        private void OnMcMoved(ShowHackerIcon showHackerIcon)
        {
            if (GameInfo.gameRole == GameRole.MC)
            {
                JallaTec.Factory.NewWithHighestPriority(this._networkViewMove)
                    .InstantiateAndPlay();
            }
        }

        /// <summary>
        /// Success plays the cue linked to the node's type name; failure plays the no-action cue
        /// only when an icon was targeted.
        /// </summary>
        private void OnMcExceuteAction(NetworkViewLogic networkViewLogic, NetworkViewIconInfo networkViewIconInfo, bool success)
        {
            if (GameInfo.gameRole != GameRole.MC)
            {
                return;
            }

            if (success)
            {
                NodeTypeAudioAssetLink nodeTypeAudioAssetLink = this._nodeTypeAudioAssetLinks.FirstOrDefault(
                    l => l.NodeType == networkViewIconInfo.GetType().ToString());

                JallaTec.Factory.NewWithHighestPriority(nodeTypeAudioAssetLink.AudioAsset)
                    .InstantiateAndPlay();
            }
            else if (networkViewIconInfo != null)
            {
                JallaTec.Factory.NewWithHighestPriority(this._networkViewNoAvailableAction)
                    .InstantiateAndPlay();
            }
        }
        #endregion

        #region Audio Playing Methods
        /// <summary>
        /// Does nothing without a cue. With the admin close and no dial-up or catch, it fades a new
        /// loop in over 4 to volume 1 only if none exists, so repeat calls change nothing; any
        /// other case fades the loop out and forgets it.
        /// </summary>
        private void RefreshProximityLoop(AdminAICoordinator coordinator)
        {
            if (this._networkViewAdminInProximity == null)
            {
                return;
            }

            if (coordinator.AdminIsInProximity && !this._isDialingUp && !this._didCatchPlayer)
            {
                if (this._currentProximityLoop == null)
                {
                    this._currentProximityLoop = JallaTec.Factory.NewWithHighestPriority(this._networkViewAdminInProximity)
                        .SetAudioBus(AudioBusManager.GetMCSFXBus())
                        .SetLoops(true)
                        .Instantiate(laas =>
                        {
                            if (this._currentProximityLoop == laas)
                            {
                                this._currentProximityLoop = null;
                            }
                            return;
                        });

                    if (this._currentProximityLoop != null)
                    {
                        this._currentProximityLoop.FadeIn(4.0f, 1.0f);
                    }
                }
            }
            else
            {
                // stop loop
                if (this._currentProximityLoop != null)
                {
                    this._currentProximityLoop.FadeOut(4.0f, true);
                    this._currentProximityLoop = null;
                }
            }
        }

        #endregion

        #region Private Structs

        /// <summary>
        /// Inspector pair that links a node type name to its success cue.
        /// </summary>
        [System.Serializable]
        private struct NodeTypeAudioAssetLink
        {
            public string NodeType;

            public SECTR_AudioCue AudioAsset;
        }

        /// <summary>
        /// Inspector pair that links a node type name to its hacking progress sound.
        /// </summary>
        [System.Serializable]
        private struct NodeTypeProgressAudioLink
        {
            public string NodeType;

            public ProgressBarAudioDef ProgressAudio;
        }

        #endregion
    }
}
