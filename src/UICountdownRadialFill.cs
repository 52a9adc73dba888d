/*
 * Shows a countdown as a sprite's fill amount; the sprite stays hidden until BeginCountdown and is
 * hidden again on stop.
 */
using UnityEngine;

public class UICountdownRadialFill : UICountdown {

	private UISprite uiSprite;

	void Awake() {
		uiSprite = GetComponent<UISprite>();
		uiSprite.enabled = false;
	}
	
	public override void UpdateLoop(){
		base.UpdateLoop();
		if(uiSprite != null) {
			UpdateSprite();
		}
	}

	public override void StopCountdown()
	{
		base.StopCountdown();
		uiSprite.enabled = false;
	}

	public override void BeginCountdown(float timeout) {
		base.BeginCountdown(timeout);
		UpdateSprite();
		uiSprite.enabled = true;
	}

	private void UpdateSprite() {
		// Fill is the fraction of time left, for example 3 seconds left of 12 gives 0.25.
		uiSprite.fillAmount = RemainingTimeout / timeout;
	}

}
