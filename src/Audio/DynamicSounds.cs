/*
 * Keeps at most one LA_AudioSource per clip name, creating it through JallaTec.Factory the first
 * time a clip is requested and handing back the same source for later requests. Sources live in an
 * array that is replaced on every add or remove. The callback given to Instantiate removes a
 * source from that array. If StopAudioSource or FadeOutAudioSource marked the source beforehand,
 * the callback also releases its clip from AudioClipCache.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Audio
{
    public class DynamicSounds : AudioManagerMember< DynamicSounds >
    {
        /// <summary>
        /// Sources whose clip should be released from AudioClipCache when the Instantiate callback
        /// runs for them; entries are added by Stop/FadeOut and removed by that callback.
        /// </summary>
        private readonly HashSet< LA_AudioSource > _releaseClipFromCache = new HashSet<LA_AudioSource>();
        /// <summary>
        /// Stays null until the first AddAudioSource; after that it is swapped for a new array on
        /// each add or remove rather than edited in place.
        /// </summary>
        private LA_AudioSource[] _audioSources;

        private LA_AudioSource GetAudioSource( string clipName )
        {
            if ( _audioSources == null )
            {
                return null;
            }

            // Sources whose clip is null are skipped, so a source whose clip has been cleared can
            // no longer be found by name.
            return _audioSources.FirstOrDefault( laas => laas.CurrentClip != null && laas.CurrentClip.name == clipName );
        }

        private void AddAudioSource( LA_AudioSource audioSource )
        {
            LA_AudioSource[] newSources = new []{ audioSource };
            if ( _audioSources == null )
            {
                _audioSources = newSources;
            }
            else
            {
                _audioSources = _audioSources.Concat( newSources ).ToArray();
            }
        }

        private void RemoveAudioSource( LA_AudioSource audioSource )
        {
            if ( _audioSources != null )
            {
                // Filters by reference; an unknown source leaves the contents unchanged.
                _audioSources = _audioSources.Where( a => a != audioSource ).ToArray();
            }
        }

        public LA_AudioSource GetAudioSource( AudioClip audioClip )
        {
            string clipName = audioClip.name;
            // Matching is by name only, so two different clips with the same name share one
            // source.
            LA_AudioSource audioSource = GetAudioSource( clipName );
            if ( audioSource == null )
            {
                audioSource =
                    JallaTec.Factory.New().SetAudioClip( audioClip )
                           .Instantiate( delegate( LA_AudioSource laas )
                               {
                                   this.RemoveAudioSource( laas );
                                   // The clip is only released if a Stop/FadeOut call asked for
                                   // it; otherwise the cache entry is left alone.
                                   if ( _releaseClipFromCache.Contains( laas ) )
                                   {
                                       if ( AudioClipCache.IsInstantiated && laas.CurrentClip != null )
                                       {
                                           AudioClipCache.Instance.Release( laas.CurrentClip.name );
                                       }

                                       _releaseClipFromCache.Remove( laas );
                                   }
                               } );
                AddAudioSource( audioSource );
            }

            return audioSource;
        }

        public void StopAudioSource( string clipName, bool releaseClipFromCache = false )
        {
            LA_AudioSource laas = GetAudioSource( clipName );
            if ( laas == null )
            {
                return;
            }
            if ( releaseClipFromCache )
            {
                // Marked before Stop is called, so the mark is already in place whenever the
                // Instantiate callback runs for this source.
                _releaseClipFromCache.Add( laas );
            }
            laas.Stop();
        }

        public void FadeOutAudioSource( string clipName, float fadeOutTime, bool releaseClipFromCache = false )
        {
            LA_AudioSource laas = GetAudioSource( clipName );
            if ( laas == null )
            {
                return;
            }
            if ( releaseClipFromCache )
            {
                _releaseClipFromCache.Add( laas );
            }
            laas.FadeOutFixed( fadeOutTime );
        }
    }
}
