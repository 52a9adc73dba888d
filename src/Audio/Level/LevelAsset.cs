/*
 * Holds the serializable playback settings for one level sound. The settings are an audio cue with
 * its mix levels and filter cutoffs, playback behaviour, random wait and pan ranges, a template
 * name and a reverb preset. MakeCopy produces an independent instance, so the settings can be
 * changed without altering the asset they were taken from.
 */
using System;
using UnityEngine;

namespace Audio.Level
{
    [Serializable]
    public class LevelAsset
    {
        public SECTR_AudioCue AudioAsset;
        public float Volume = 1.0f;
        public float Pitch = 1.0f;
        public float LowpassCutoff = 22000f;
        public float HighpassCutoff = 20f;
        public bool IsPausable;
        public float SoundPenetrationFactor;
        public LA_AudioBus PropagationBus;
        public LevelAssetPlaybackMode PlaybackMode;
        /// <summary>
        /// Used as a random range for the wait between plays, by its name and type; the fields are
        /// given no meaning here.
        /// </summary>
        public Vector2 WaitRandomRange;
        public Vector2 Pan2DRandomRange;
        public string Template = "DEFAULT";
        public ReverbZoneDef ReverbPreset;

        public LevelAsset MakeCopy()
        {
            // Fields are copied one by one: changing the copy's own fields leaves the original
            // alone, while any reference-type fields still point to the same objects.
            return new LevelAsset
            {
                AudioAsset = AudioAsset,
                Volume = Volume,
                Pitch = Pitch,
                HighpassCutoff = HighpassCutoff,
                LowpassCutoff = LowpassCutoff,
                IsPausable = IsPausable,
                SoundPenetrationFactor = SoundPenetrationFactor,
                PropagationBus = PropagationBus,
                PlaybackMode = PlaybackMode,
                WaitRandomRange = WaitRandomRange,
                Pan2DRandomRange = Pan2DRandomRange,
                Template = Template,
                ReverbPreset = ReverbPreset
            };
        }
    }
}
