/*
 * Tracks the progress of a slider through OnProgressBarValueChange: the first value above zero
 * marks it begun, and reaching 1 or falling back to 0 after beginning clears it. A progress player
 * for the audio definition is fetched in Awake.
 */
using UnityEngine;

public class NGUISliderSoundLink : MonoBehaviour
{
    public ProgressBarAudioDef progressBarAudioDefinition;
    public UISlider uiSlider;

    private Audio.Player.ProgressPlayer _progressPlayer;
    
    private bool _hasBegun = false;

	/// <summary>
	/// Falls back to the UISlider on this object when the field is empty.
	/// </summary>
	protected UISlider UISlider
    {
        get
        {
            if (uiSlider == null)
            {
                uiSlider = GetComponent<UISlider>();
            }
            return uiSlider;
        }
    }

    void Awake()
	{
		_progressPlayer		= Audio.Player.ProgressPlayer.GetPlayer(this.gameObject, progressBarAudioDefinition);
	}

	public void OnProgressBarValueChange()
	{
        if (UISlider == null) { return; }

        // Example: 0.3 begins, 1.0 finishes; a 0 before beginning does nothing.
        if (UISlider.value <= 0)
        {
            if (_hasBegun) OnAbort();
            return;
        }

		if(!_hasBegun) OnBegin();

		if(UISlider.value >= 1)
			OnFinished();
	}

	public void OnBegin()
	{
		_hasBegun = true;
	}

	public void OnFinished()
	{
		_hasBegun = false;
	}

	public void OnAbort()
    {
		_hasBegun = false;
	}
}
