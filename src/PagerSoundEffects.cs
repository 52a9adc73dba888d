/*
 * Plays the pager's sound cues through the audio factory on separate buses. A beep creates two
 * cues: one parented to the pager with the PAGER template on the agent SFX bus, and one at the
 * origin on the bus returned by GetMCSFXBus.
 */
using UnityEngine;
using Pellatia.Common;

public class PagerSoundEffects : MonoBehaviour
{
    public SECTR_AudioCue pagerBeepSound = null;
    public SECTR_AudioCue pagerBeepSoundMC = null;
    public SECTR_AudioCue pagerDestroySound = null;

    public void PlayPagerBeepSFX()
    {
        JallaTec.Factory.New(pagerBeepSound, Vector3.zero).SetParent(transform).SetTemplate("PAGER").SetAudioBus(AudioBusManager.GetAgentSFXBus()).InstantiateAndPlay();
        JallaTec.Factory.New(pagerBeepSoundMC, Vector3.zero).SetAudioBus(AudioBusManager.GetMCSFXBus()).InstantiateAndPlay();
    }

    public void PlayPagerDestroySFX()
    {
        // The destroy cue follows the pager, using the IMPACT template on the level SFX bus.
        JallaTec.Factory.New(pagerDestroySound, Vector3.zero).SetParent(transform).SetTemplate("IMPACT").SetAudioBus(AudioBusManager.GetLevelSFXBus()).InstantiateAndPlay();
    }
}
