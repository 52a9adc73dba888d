/*
 * When shown, picks the opening track for a controller shared between missions: the high-profile
 * track if either of two global story flags is set, otherwise the tantalus track.
 */
namespace Audio.Music
{
    using UnityEngine;

    // since kbehq shares music controllers between missions, use a different mt, we will name this one mission-based(non static)
    public class KBEHQMissionMTC : MusicTrackController
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private int _tantalusMusicId;

        [SerializeField]
        private int _highProfileAiAwarenessLowIntensity;

        public override string ID
        {
            get
            {
                return this._id;
            }
        }

        public bool IsHighProfileMission
        {
            get
            {
                return GlobalStoryDictionary.instance.GetBool("BRANCH_HIGH_PROFILE")
                    || GlobalStoryDictionary.instance.GetBool("Mission09_Done");
            }
        }

        /// <summary>
        /// The flags are read on every show, so a flag set since the last show changes the track
        /// chosen.
        /// </summary>
        public override void OnShow()
        {
            if (this.IsHighProfileMission)
            {
                this.MusicController.ChangeMusicTrack(this._highProfileAiAwarenessLowIntensity);
            }
            else
            {
                this.MusicController.ChangeMusicTrack(this._tantalusMusicId);
            }
        }
    }
}
