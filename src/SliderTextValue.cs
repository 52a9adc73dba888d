using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps an option slider's 0..1 value to what it stands for, either a number in Range or an index
/// into StringValues, and shows that value in a label.
/// </summary>
public class SliderTextValue : MonoBehaviour
{
	public UISlider slider;
	public UILabel valueLabel;

	/// <summary>
	/// The option's minimum and maximum (x, y); null when the slider is not a numeric range.
	/// </summary>
	public Vector2? Range { get; set; }
	/// <summary>
	/// One entry per slider step; null when the slider has no named steps.
	/// </summary>
	public List<string> StringValues { get; set; }
	/// <summary>
	/// StringValues are GUI localization keys rather than the text itself.
	/// </summary>
	public bool HasTextualInformation { get; set; }
	/// <summary>
	/// The label shows the slider position as a percentage.
	/// </summary>
	public bool Percentage { get; set; }
	/// <summary>
	/// Shown instead of the value while the slider is at its minimum (e.g. "Off"); empty for none.
	/// </summary>
	public string MinValue { get; set; }

	private void Start()
	{
		slider.onChange.Add(new EventDelegate(UpdateValue));
		UpdateValue();
	}

	public void UpdateValue()
	{
		float sliderValue = slider.value;

		if (!string.IsNullOrEmpty(MinValue) && sliderValue <= 0f)
		{
			valueLabel.text = MinValue;
		}
		else if (StringValues != null)
		{
			string stringValue = StringValues[FromSliderToStringValueIndex(sliderValue)];
			valueLabel.text = HasTextualInformation ? LocalizationGUI.instance.GetLocalizedText(stringValue) : stringValue;
		}
		else if (Percentage)
		{
			valueLabel.text = Mathf.RoundToInt(sliderValue * 100f) + "%";
		}
		else if (Range.HasValue)
		{
			valueLabel.text = FromSliderToRange(sliderValue).ToString("0.#");
		}
		else
		{
			valueLabel.text = sliderValue.ToString("0.##");
		}
	}

	public float FromRangeToSlider(float value)
	{
		return (value - Range.Value.x) / (Range.Value.y - Range.Value.x);
	}

	public float FromSliderToRange(float sliderValue)
	{
		return Mathf.Lerp(Range.Value.x, Range.Value.y, sliderValue);
	}

	public float FromStringValueIndexToSlider(int index)
	{
		return StringValues.Count > 1 ? (float)index / (StringValues.Count - 1) : 0f;
	}

	public int FromSliderToStringValueIndex(float sliderValue)
	{
		return Mathf.RoundToInt(sliderValue * (StringValues.Count - 1));
	}
}
