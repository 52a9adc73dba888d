/*
 * Plays one-off UI sound cues through a singleton kept on the audio manager's object. The
 * singleton is found on first use, and the component is added there when absent. The banshee cue
 * plays at the active auditor's position, while the magazine hover cue is played without a
 * position. Health-state cues, the current state and a per-state audio source dictionary are
 * declared here but not used by the code shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISounds : MonoBehaviour 
{
    private static UISounds _instance;
    public static UISounds Instance
    {
        get
        {
            // Unity's overloaded null check is also true once the cached component is destroyed,
            // so the lookup runs again.
            if (_instance == null)
            {
                _instance = AudioManager.AudioManagerTransform.GetComponent<UISounds>();

                if (_instance == null)
                    _instance = AudioManager.AudioManagerTransform.gameObject.AddComponent<UISounds>();
            }
            return _instance;
        }
    }

    public SECTR_AudioCue banshee;
	public SECTR_AudioCue magazineSelectionHover;
    public SECTR_AudioCue playerHealthNormal;
    public SECTR_AudioCue playerHealthErratic;
    public SECTR_AudioCue playerHealthCritical;

    private PlayerHealth.HealthState                    _currentState;
    private Dictionary<PlayerHealth.HealthState, LA_AudioSource>    _audioSources = new Dictionary<PlayerHealth.HealthState, LA_AudioSource>();

    protected void Start() 
    {
        
    }

    public void PlayBansheeSound()
    {
        JallaTec.Factory.NewWithHighestPriority(banshee, AudioManager.ActiveAuditor.transform.position).InstantiateAndPlay();
	}

	public void PlayMagazineSelectionHover()
	{
		JallaTec.Factory.NewWithHighestPriority(magazineSelectionHover).InstantiateAndPlay();
	}

    void HandlePlayerHealthUpdated(PlayerHealth.HealthState state, float health) 
    {
        
    }
    
}
