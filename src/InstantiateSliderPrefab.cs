/*
 * Spawns a slider prefab and copies the inspector display settings onto its first SliderTextValue,
 * which is found even on inactive objects, then removes itself. When a field keeps its default
 * value, the matching slider setting is left untouched.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InstantiateSliderPrefab : InstantiateUIPrefab
{
	public bool hasTextualInformation = false;
	public Vector2 showRange = Vector2.zero;
	public List<string> showStringValues = new List<string>();
	public bool showPercentage = false;
    public string replaceMinValue = string.Empty;

    protected override void Awake ()
	{		
		base.Awake();
		SliderTextValue sliderText = child.GetComponentsInChildren<SliderTextValue>(true).FirstOrDefault();
		sliderText.HasTextualInformation = hasTextualInformation;
		if(showRange != Vector2.zero){
			sliderText.Range = showRange;
		}
		// A non-empty list also fixes the slider's step count, so three strings give three steps,
		// one per string.
		if(showStringValues.Count > 0){
			sliderText.StringValues = showStringValues;
			UISlider slider = child.GetComponentsInChildren<UISlider>(true).FirstOrDefault();
			slider.numberOfSteps = showStringValues.Count;
		}
		if(showPercentage){
			sliderText.Percentage = showPercentage;
		}
        if(!string.IsNullOrEmpty(replaceMinValue))
        {
            sliderText.MinValue = replaceMinValue;
        }
        Destroy(this);
    }	
}
