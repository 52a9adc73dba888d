/*
 * Starts the HQ music at most once, after the game has started, this controller is the current one
 * and the HQ type is known. Update polls Resolve through a 0.1 second LogicTimer rather than every
 * frame.
 */
using UnityEngine;

namespace Audio.Music
{
    public class KBEHQMusicTrackController : MusicTrackController
    {
        [SerializeField] int _hqMusicFirstId;

        public override string ID
        {
            get
            {
                return "KBEHQ";
            }
        }


        private bool _knowsAboutHQType;
        private InfoLevel.DialogueName _dialogueName;

        private bool _hasResolved;

        private LogicTimer _timer = new LogicTimer(0.1f);

        private void Update()
        {
            if (!_timer.Check())
                return;

            // The timer is reset only after Check passes, so Resolve runs about ten times a second
            // until it latches.
            _timer.Reset();

            Resolve();
        }

        public void OnHQTypeDetermined()
        {
            _knowsAboutHQType = true;
            // The dialogue folder is captured here, so Resolve uses its value at the moment the HQ
            // type was reported.
            _dialogueName = InfoLevel.instance.dialogueFolder;
        }

        private void Resolve()
        {
            if (_hasResolved)
                return;

            if (!IsCurrent)
                return;

            if (!MissionFlowManager.gameHasStarted)
                return;

            if (!_knowsAboutHQType)
                return;

            // Set before the track change, so later polls return at once even if none of the
            // earlier guards fail again.
            _hasResolved = true;

            // HQMission09 gets a null track; every other folder gets the configured first HQ
            // track.
            if (_dialogueName == InfoLevel.DialogueName.HQMission09)
                MusicController.ChangeMusicTrack((MusicTrack)null);
            else
                MusicController.ChangeMusicTrack(_hqMusicFirstId);
        }
    }
}
