/*
 * Launches a firework's sound. Fire plays the whine cue at this object and drags it straight up
 * over two seconds through a pooled interpolator. The completion handler then plays the blow cue
 * at the top and, after a random delay, the fizz cue at the same point. _isRunning blocks a second
 * launch until that handler runs, and WhineIsDone clears the stored whine source once the pool
 * releases it, so the interpolator stops moving it.
 */
using Audio.Interpolation;
using UnityEngine;

/// <summary>
/// Fireworks contain objectproperties and "fuzes on" is played from there.
/// </summary>
public class FireworksAudioController : MonoBehaviour
{
    #region Member variables
    [SerializeField]
    public SECTR_AudioCue FireworksBlowSound;
    [SerializeField]
    public SECTR_AudioCue FireworksFizzSound;
    [SerializeField]
    public SECTR_AudioCue FireworksWhineSound;
    [SerializeField]
    public ReverbZoneDef FireworksReverb;
    [SerializeField]
    public LA_AudioBus FireworksBus;
    [SerializeField]
    public string FireworksAudioSourceTemplate = "FIREWORKS";

    [SerializeField] 
    private float _flyUpDistance = 44.0f;

    private LA_AudioSource _whineAudioSource;
    private bool _isRunning = false;
    #endregion

    public void Fire()
    {
        if (_isRunning)
        {
            return;
        }
        _isRunning = true;

        Vector3 startPosition = this.transform.position;
        // With the default 44, a start at y = 10 gives an end at y = 54; the value handler places
        // the whine at start plus f times that offset, so f = 0.5 puts it at y = 32.
        Vector3 endPosition = this.transform.position + new Vector3(0.0f, _flyUpDistance, 0.0f);

        _whineAudioSource = AudioSource(FireworksWhineSound, startPosition, WhineIsDone);
        var interpolatorWhine = Audio.Interpolation.NInterpolatorPool.GetInterpolator(null)
            .SetStartAndEnd(0.0f, 1.0f)
            .SetInterpolationTime(2.0f)
            .AddValueChangedHandler((f) =>
            {
                // Uses Unity's overloaded bool check, which is false once WhineIsDone has cleared
                // the field or the source object is destroyed.
                if (_whineAudioSource)
                {
                    _whineAudioSource.transform.position = Vector3.Lerp(startPosition, endPosition, f);
                }
            }).AddCompletedHandler((sender) =>
            {
                PlayBoom(endPosition);
                _isRunning = false;
            });
    }

    private void WhineIsDone(LA_AudioSource audioSource)
    {
        if (audioSource == _whineAudioSource)
        {
            _whineAudioSource = null;
        }
    }

    private void PlayBoom(Vector3 endPosition)
    {
        AudioSource(FireworksBlowSound, endPosition);
        // The fizz follows the blow by 0.4 to 1.0 seconds, picked fresh for each launch.
        Audio.Interpolation.NInterpolatorPool.GetTimer(Random.Range(0.4f, 1.0f), (sender) => 
        {
            AudioSource(FireworksFizzSound, endPosition);
        });
    }

    /// <summary>
    /// Play the given audio.
    /// </summary>
    /// <param name="audioAsset">The audio cue to play.</param>
    private LA_AudioSource AudioSource(SECTR_AudioCue audioAsset, Vector3 position, LA_AudioSourcePool.AudioSourceReleasedFromPoolHandler handler = null)
    {
        return JallaTec.Factory.New(audioAsset, default(Vector3))
            .SetTemplate(this.FireworksAudioSourceTemplate)
            .SetReverbPreset(this.FireworksReverb)
            .SetPosition(position)
            .SetAudioBus(FireworksBus)
            .InstantiateAndPlay(handler);
    }
}
