/*
 * Shows a countdown as whole seconds in a UILabel that stays hidden until BeginCountdown and is
 * hidden again on stop.
 */
using UnityEngine;

public class UICountdownLabel : UICountdown {

	private UILabel uiLabel;

	void Awake() {
		uiLabel = GetComponent<UILabel>();
		uiLabel.enabled = false;
	}

	public override void UpdateLoop() {
		base.UpdateLoop();
		if(uiLabel != null) {
			UpdateLabel();
		}
	}

	public override void StopCountdown()
	{
		base.StopCountdown();
		uiLabel.enabled = false;
	}
	
	public override void BeginCountdown(float timeout) {
		base.BeginCountdown(timeout);
		UpdateLabel();
		uiLabel.enabled = true;
	}

	private void UpdateLabel() {
		// CeilToInt rounds up, so 2.3 seconds left shows 3 and the text reads 0 only once the time
		// reaches zero.
		uiLabel.text = Mathf.CeilToInt(RemainingTimeout).ToString();
	}
}
