/*
 * Audio source that joins the SFX bus on Start only when it has no Parent, and that drops its pool
 * records on destruction if pooled.
 */
using UnityEngine;

public class LA_AudioSource : LA_AudioBase
{
    public bool IsPooledInstance { get; set; }

    private void Start()
    {
        if (Parent == null)
        {
            AddToSFXBus();
        }
    }

    protected new void OnDestroy()
    {
        base.OnDestroy();

        if (IsPooledInstance)
        {
            LA_AudioSourcePool.RemovePooledAudioSource(this);
        }
    }

    public void SetReleaseCallback(LA_AudioSourcePool.AudioSourceReleasedFromPoolHandler releaseCallback)
    {
        // A null callback is ignored, so an existing one cannot be cleared this way.
        if (releaseCallback != null)
        {
            LA_AudioSourcePool.SetReleaseCallback(this, releaseCallback);
        }
    }
}
