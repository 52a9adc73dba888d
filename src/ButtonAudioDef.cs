/*
 * Holds audio cues for button hover, select and release and plays them at highest priority without
 * pausing. Hover is silenced for 0.2 s after a select that started playing, using a static
 * timestamp shared by every instance.
 */
using System;
using UnityEngine;

[Serializable]
public class ButtonAudioDef : ScriptableObject 
{
    [SerializeField]
    public SECTR_AudioCue hover;
    [SerializeField]
    public SECTR_AudioCue select;
    [SerializeField]
    public SECTR_AudioCue release;

    private static float LastSelectTimestamp = 0;
    private static bool CanPlayHover
    {
        get
        {
            float now = Time.realtimeSinceStartup;
            float timeSinceLastSelect = (now - LastSelectTimestamp);
            const float blockTime = 0.2f;
            
            // Example: a select at 10.0 s blocks a hover at 10.15 s and allows one at 10.25 s; a
            // negative difference also allows it.
            return (timeSinceLastSelect < 0 || timeSinceLastSelect > blockTime);
        }
    }

    public void Hover()
    {
        if (!CanPlayHover)
            return;

		JallaTec.Factory.NewWithHighestPriority(hover).SetPausable(false).InstantiateAndPlay();
	}

	public void Release()
	{

	}

	public void Select()
	{
		if (JallaTec.Factory.NewWithHighestPriority(select).SetPausable(false).InstantiateAndPlay())
		{
			LastSelectTimestamp = Time.realtimeSinceStartup;
		}
	}


}
