/*
 * Clicking this tactical-map icon clears the map's current selection and pulses the icon with a
 * short ping-pong scale tween. It also deactivates the network view camera if one was ever
 * switched to. The child ControlMapIconScale components are disabled while the tween runs, so
 * their per-frame scale writes do not fight it. The tween's finish callback turns them back on.
 */
using UnityEngine;

public class KatyaTacMapIcon : MonoBehaviour {

	private TacticalMapSelection tacticalMapSelection;

	private Vector3 previousScale;
	private float maxMagnitude;
	private bool maxMagnitudeSet = false;

	private float duration = 0.2f;
	private Vector3 pulseScale = new Vector3(1.25f, 1.25f, 1.25f);

	private void OnClick()
	{
		PulseIcon();

		if (NetworkViewLogic.instance.HasEverSwitchedToOtherCamera)
		{
			NetworkViewLogic.instance.DeactivateCamera();
		}
	}
	
	public void PulseIcon() 
	{
		if(tacticalMapSelection == null){
			tacticalMapSelection = TacticalMapHelper.MapRoot().GetComponent<TacticalMapSelection>();
		}
		
		if(tacticalMapSelection.currentSelection != null){
			tacticalMapSelection.currentSelection.SetActive(false);
			tacticalMapSelection.currentSelection = null;
		}
		
		// The cap is twice the X scale seen at the first pulse after the last ReEnableScale.
		// Example: scale (1,1,1) gives a cap of 2, which is above its magnitude of about 1.73, so
		// the scale is not clamped.
		if(!maxMagnitudeSet)
		{
			maxMagnitude = transform.localScale.x * 2;
			maxMagnitudeSet = true;
		}
		
		transform.localScale = Vector3.ClampMagnitude(transform.localScale, maxMagnitude);
		previousScale = transform.localScale;
		
		EnableMapScale(false);
		
		// Grows to 1.25 times the current scale over 0.2 s and back once. Replacing onFinished
		// makes ReEnableScale the only callback.
		TweenScale tween = TweenScale.Begin(gameObject, duration, Vector3.Scale(transform.localScale, pulseScale));
		
		EventDelegate callback = new EventDelegate(ReEnableScale);
		System.Collections.Generic.List<EventDelegate> delegateList = new System.Collections.Generic.List<EventDelegate>();
		delegateList.Add(callback);
		tween.onFinished = delegateList;
		tween.style = UITweener.Style.PingPongOnce;
	}
	
	void EnableMapScale(bool enabled)
	{
		ControlMapIconScale[] mapScales = GetComponentsInChildren<ControlMapIconScale>();
		for(int i = 0; i < mapScales.Length; i++)
		{
			mapScales[i].enabled = enabled;
		}
	}
	
	public void ReEnableScale()
	{
		maxMagnitudeSet = false;
		EnableMapScale(true);
	}
}
