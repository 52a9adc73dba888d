/*
 * Makes the attached light fail at random, stay dark for a randomised time, and then come back
 * with a sound. On each fixed step while the light is on, a random roll may switch it off and draw
 * a target downtime. While it is off, elapsed fixed time adds up until that target is reached, and
 * then the light is re-enabled and PlaySound runs.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour
{
    public int failureProbability = 3;
    public float averageDowntime = 0.2f;
    public float downtimeVariation = 0.1f;

    private float targetDowntime;
    private float currentDowntime;

	[SerializeField]
	private SECTR_AudioCue _lightFlickerSound;

	[SerializeField]
	private AudioZoneActor _audioZoneActor;

	void FixedUpdate()
    {
        if (light != null)
        {
            if (light.enabled)
            {
                // The integer Random.Range excludes its maximum, so rand is 1 to 99. With the
                // default failureProbability of 3, only 1 and 2 fail, which is 2 chances in 99 per
                // fixed step.
                int rand = Random.Range(1, 100);
                if (rand < failureProbability)
                {
                    light.enabled = false;
                    // This keeps the drawn downtime from going below zero, and it overwrites the
                    // public field. For example, an average of 0.2 with a variation of 0.3 is
                    // clamped to 0.2, giving a target between 0 and 0.4 seconds.
                    if (downtimeVariation > averageDowntime)
                    {
                        downtimeVariation = averageDowntime;
                    }
                    targetDowntime = averageDowntime + Random.Range(-downtimeVariation, downtimeVariation);
                }
            }
            else
            {
                // currentDowntime is reset only when the light comes back, so each outage starts
                // counting from zero.
                currentDowntime += Time.fixedDeltaTime;
                if (currentDowntime >= targetDowntime)
                {
                    light.enabled = true;
                    currentDowntime = 0;
					PlaySound();
                }
            }
        }
	}

	void PlaySound()
	{
		// The sound is optional: it is skipped when the zone actor or the cue is missing, or when
		// the zone reports no audible bus.
		if (_audioZoneActor == null)
			return;
		if (_lightFlickerSound == null)
			return;
		
		var jallaTecBus = _audioZoneActor.GetAudibleBus();
		if( !jallaTecBus )
			return;
		
		var jallaTec = JallaTec.Factory.New(_lightFlickerSound) ;
		jallaTec.SetParent(transform).
			        SetAudioZoneBus(jallaTecBus).
			        InstantiateAndPlay();
	}

}
