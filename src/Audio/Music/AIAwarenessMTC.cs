/*
 * Picks the music intensity from AI state and asks MusicController for track changes while this
 * controller is current. Once the game has started and the baked heat map is loaded, Update scans
 * cached AIKnowledge components: an AI in combat gives Combat, otherwise an investigating AI
 * within alertDistance of the player gives Alerted, else Anonymous. Combat is held until a
 * cooldown after the last combat frame, the result is raised to a saved minimum, and the track
 * changes only when the state differs from the previous frame's.
 */
using Object = UnityEngine.Object;

namespace Audio.Music
{
    using UnityEngine;

    public class AIAwarenessMTC : MusicTrackController
    {
        

        /// <summary>
        /// Ordered by intensity so the minimum clamp can compare values; None starts
        /// _previousMusicState, so the first Update always requests a track.
        /// </summary>
        public enum MusicState
        {
            None = -1,
            Anonymous = 0,
            Alerted = 1,
            Combat = 2,
        }

        #region Serialized Fields

        [SerializeField]
        private string _id = "AIAwareness";

        [SerializeField]
        private int _anonymousMusicTrackId;

        [SerializeField]
        private int _alertedGuardsMusicTrackId;

        [SerializeField]
        private int _combatMusicTrackId;

        /// <summary>
        /// Range passed to HeatMapManager.WithinBakedRange when testing whether an investigating AI
        /// is close enough to alert.
        /// </summary>
        [SerializeField]
        private float alertDistance = 20.0f;

        /// <summary>
        /// How long Combat is held after the last frame in which any AI was in combat.
        /// </summary>
        [SerializeField]
        private float combatCooldownTime = 4.0f;

        [SerializeField]
        private int _combatDialogueProcessingID = -1;

        #endregion

        #region Dependency Resolution

        private GameObject _aiManager;

        /// <summary>
        /// Found by tag and cached; the coordinator and heat map below are read from this object.
        /// </summary>
        private GameObject AIManager
        {
            get
            {
                if (this._aiManager == null)
                {
                    this._aiManager = GameObject.FindGameObjectWithTag("AIManager");
                }

                return this._aiManager;
            }
        }

        private AICoordinator _aiCoordinator;

        private AICoordinator AICoordinator
        {
            get
            {
                if (this._aiCoordinator == null)
                {
                    this._aiCoordinator = this.AIManager.GetComponent<AICoordinator>();
                }

                return this._aiCoordinator;
            }
        }

        private HeatMapManager _heatMapManager;

        private HeatMapManager HeatMapManager
        {
            get
            {
                if (this._heatMapManager == null)
                {
                    this._heatMapManager = this.AIManager.GetComponent<HeatMapManager>();
                }

                return this._heatMapManager;
            }
        }

        private GameObject _player;

        /// <summary>
        /// The tag depends on GameInfo.IsAlnevan, and the result is cached once found.
        /// </summary>
        private GameObject Player
        {
            get
            {
                if (this._player == null)
                {
                    this._player = GameInfo.IsAlnevan ? GameObject.FindGameObjectWithTag("PlayerAlnevan") : GameObject.FindGameObjectWithTag("Player");
                }

                return this._player;
            }
        }

        private bool _hasAIKnowledgeCache;

        private AIKnowledge[] _cachedAiKnowledges;

        /// <summary>
        /// Rebuilt only after the flag is cleared. The array grows to activeAI.Count but never
        /// shrinks, and slots past the count are nulled, e.g. 5 slots with 3 active AI leaves slots
        /// 3 and 4 null, which Update skips.
        /// </summary>
        private AIKnowledge[] CachedAiKnowledges
        {
            get
            {
                if (!this._hasAIKnowledgeCache)
                {
                    this._hasAIKnowledgeCache = true;

                    var activeAi = this.AICoordinator.activeAI;

                    if (this._cachedAiKnowledges == null || this._cachedAiKnowledges.Length < activeAi.Count)
                    {
                        this._cachedAiKnowledges = new AIKnowledge[activeAi.Count];
                    }

                    for (var i = 0; i < activeAi.Count; i++)
                    {
                        this._cachedAiKnowledges[i] = activeAi[i].GetComponent<AIKnowledge>();
                    }

                    for (var i = activeAi.Count; i < this._cachedAiKnowledges.Length; i++)
                    {
                        this._cachedAiKnowledges[i] = null;
                    }
                }

                return this._cachedAiKnowledges;
            }
        }

        #endregion

        public override string ID
        {
            get { return this._id; }
        }

        private MusicState _previousMusicState = MusicState.None;

        private MusicState _minimumMusicState;

        private MusicState _musicState;

        private LogicTimer _logicTimer;

        private LogicTimer _clearAiKnowledgeCacheTimer;

        /// <summary>
        /// Restores the minimum saved by SetMinimumMusicState, defaulting to Anonymous.
        /// </summary>
        private void Start()
        {
            if (LocalStoryDictionary.instance.HasKey("MinimumMusicIntensity"))
            {
                int value = LocalStoryDictionary.instance.GetInt("MinimumMusicIntensity");
                this._minimumMusicState = (MusicState)value;
            }
            else
            {
                this._minimumMusicState = MusicState.Anonymous;
            }

            this._clearAiKnowledgeCacheTimer = new LogicTimer(3.0f);
        }

        private void Update()
        {
            if (!this.IsCurrent)
            {
                return;
            }

            if (!MissionFlowManager.gameHasStarted)
            {
                return;
            }

            // need to check for null aiManager components
            if (this.AICoordinator.activeAI == null)
            {
                return;
            }

            if (!this.HeatMapManager.isBakedHeatMapLoaded)
            {
                return;
            }

            // Marks the cache stale each time this timer passes, so AI that became active or
            // inactive are picked up on the next read.
            if (this._clearAiKnowledgeCacheTimer.Check())
            {
                _hasAIKnowledgeCache = false;
                this._clearAiKnowledgeCacheTimer.Reset();
            }

            this._musicState = MusicState.Anonymous;

            for (var ai = 0; ai < this.CachedAiKnowledges.Length; ai++)
            {
                var aiKnowledge = this.CachedAiKnowledges[ai];

                if (aiKnowledge == null)
                {
                    continue;
                }

                // Combat outranks every other state and ends the scan.
                if (aiKnowledge.IsInCombat())
                {
                    this._musicState = MusicState.Combat;
                    break;
                }

                // Once Alerted, later AI matter only if they are in combat, so their distance test
                // is skipped.
                if (this._musicState == MusicState.Alerted)
                {
                    continue;
                }

                if (!this.HeatMapManager.WithinBakedRange(
                    this.Player.transform.position,
                    (aiKnowledge).transform.position, this.alertDistance))
                {
                    continue;
                }

                if (aiKnowledge.IsInvestigating())
                {
                    this._musicState = MusicState.Alerted;
                }
            }

            // Each combat frame restarts the cooldown; afterwards Combat is kept until the timer
            // passes, then the timer is dropped, e.g. a cooldown of 4 keeps combat music for 4
            // after the last fight.
            if (this._musicState == MusicState.Combat)
            {
                if (this._logicTimer == null)
                {
                    this._logicTimer = new LogicTimer(this.combatCooldownTime);
                }
                else
                {
                    this._logicTimer.Reset();
                }
            }
            else if (this._logicTimer != null)
            {
                if (!this._logicTimer.Check())
                {
                    this._musicState = MusicState.Combat;
                }
                else
                {
                    this._logicTimer = null;
                }
            }

            // For example, a minimum of Alerted turns Anonymous into Alerted.
            if (this._musicState < this._minimumMusicState)
            {
                this._musicState = this._minimumMusicState;
            }

            if (this._previousMusicState != this._musicState)
            {
                this.ChangeMusicState(this._musicState);
            }

            this._previousMusicState = this._musicState;
        }

        /// <summary>
        /// Saved in the local story dictionary so Start restores it; the next Update applies it.
        /// </summary>
        public void SetMinimumMusicState(MusicState minimum)
        {
            LocalStoryDictionary.instance.SetVariable("MinimumMusicIntensity", (int)minimum);
            this._minimumMusicState = minimum;
        }

        /// <summary>
        /// None has no case, so no track change is requested for it.
        /// </summary>
        private void ChangeMusicState(MusicState musicState)
        {
            switch (musicState)
            {
                case MusicState.Anonymous:
                    MusicController.Instance.ChangeMusicTrack(this._anonymousMusicTrackId);
                    break;
                case MusicState.Alerted:
                    MusicController.Instance.ChangeMusicTrack(this._alertedGuardsMusicTrackId);
                    break;
                case MusicState.Combat:
                    MusicController.Instance.ChangeMusicTrack(this._combatMusicTrackId);
                    break;
            }
        }
    }
}
