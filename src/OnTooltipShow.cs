using UnityEngine;

/// <summary>
/// Shows tooltipText in the tooltip label while NGUI reports the object hovered (OnTooltip).
/// </summary>
public class OnTooltipShow : MonoBehaviour
{
	public string tooltipText;
	public UILabel tooltipLabel;

	private void OnTooltip(bool show)
	{
		tooltipLabel.text = tooltipText;
		NGUITools.SetActive(tooltipLabel.gameObject, show);
	}
}
