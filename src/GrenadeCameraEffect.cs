/*
 * Blinds the camera with its colour effects. Enabling the component resets the state, switches on
 * the hue/saturation, double-vision and RGB-split components, and starts a per-frame coroutine.
 * The coroutine first lowers brightness along thresholdCurve. Once value is at or below minValue,
 * it fades the desaturation out along the same curve while Perlin noise jitters the image, then
 * eases the jitter to zero. When perlinX drops under deactivateThreshold the script disables
 * itself: OnDisable resets the components and the loop ends.
 */
using UnityEngine;
using System.Collections;

public class GrenadeCameraEffect : MonoBehaviour {

	public AnimationCurve thresholdCurve;
	private Camera playerCamera;
	private CC_DoubleVision doubleVision;
	private CC_HueSaturationValue hueSaturationEffect;
	private CC_RGBSplit rgbSplit;
	public float hueSatValue;
	public float hueSat;
	public float perlinX;
	public float perlinY;

	public float intensity = 100.0f;
	public float maximumIntensityAdaption = 6.0f;
	public float recoverSpeed = 0.3f;
	public float adaptionSpeed = 0.8f;
	public float restoreVisionThreshold = 1f;
	public float minValue = 2.0f;
	private float sec = 100f;
	public float deactivateThreshold = 0.07f;
	void OnEnable() {
		intensity = 100f;
		sec = 100.0f;
		perlinX = 1f;
		perlinY = 1f;
		// StartCoroutine runs the coroutine up to its first yield right away, before the
		// components below are fetched. On the first enable hueSaturationEffect is still null, so
		// the coroutine's opening loop waits for it.
		StartCoroutine(GrenadeBlindingEffect());

		hueSaturationEffect = GetComponent<CC_HueSaturationValue>();
		hueSaturationEffect.enabled = true;
		hueSaturationEffect.saturation = -100;
		hueSaturationEffect.value = 100f;
		hueSat = -100;

		doubleVision = GetComponent<CC_DoubleVision>();
		doubleVision.enabled = true;
		doubleVision.displace = new Vector2(0f, 0f);
		rgbSplit = GetComponent<CC_RGBSplit>();
		rgbSplit.enabled = true;
		rgbSplit.amount = 8f;
	}

	void OnDisable() {
		if(hueSaturationEffect) {
			hueSaturationEffect.saturation = 0f;
			hueSaturationEffect.value = 0f;
			hueSaturationEffect.enabled = false;
			doubleVision.displace = new Vector2(0f, 0f);
			doubleVision.enabled = false;
			rgbSplit.enabled = false;
		}
	}

	private IEnumerator GrenadeBlindingEffect() {
		while(!hueSaturationEffect) {
			yield return null;
			MiscUtils.RegisterWhileLoop( this );
		}
		while(enabled) {
			// Intensity falls by recoverSpeed per second: at 0.3/s, 100 becomes 97 after ten
			// seconds. The curve reads intensity/50, so its input runs from 2 down to 0.
			intensity = intensity - (Time.deltaTime * recoverSpeed);
			intensity = Mathf.Max(0f, intensity);
			if(Mathf.Abs(hueSat) >= restoreVisionThreshold) {
				float displacementRadius = 2f;
				SetDoubleVisionDisplacement(displacementRadius);
				float angleAmplitude = 15f;
				SetRGBSplit(angleAmplitude);
			}
			hueSatValue = thresholdCurve.Evaluate(intensity / 50.0f) * 100;
			hueSaturationEffect.value = hueSatValue;
			if(hueSaturationEffect.value <= minValue) {
				// This second timer runs at twice recoverSpeed and reaches the curve as sec/100.
				sec = sec - (Time.deltaTime * recoverSpeed * 2.0f);
				hueSat = -(thresholdCurve.Evaluate(sec / 100.0f) * 100.0f);
				hueSaturationEffect.saturation = hueSat;
				if(Mathf.Abs(hueSat) < restoreVisionThreshold) {
					RestoreDoubleVisionDisplacement();
					RestoreRGBSplit();
				}
			}
			if(perlinX < deactivateThreshold) {
				enabled = false;
			}
			yield return null;
			MiscUtils.RegisterWhileLoop( this );
		}
	}

	private void SetRGBSplit(float angleAmplitude) {
		rgbSplit.angle = (angleAmplitude * Mathf.PerlinNoise(Time.time, 0));
	}

	private void RestoreRGBSplit() {
		rgbSplit.amount = Mathf.Lerp(rgbSplit.amount, 0f, Time.deltaTime);
		rgbSplit.angle = Mathf.Lerp(rgbSplit.angle, 0f, Time.deltaTime);
	}

	private void RestoreDoubleVisionDisplacement() {
		// Lerping by Time.deltaTime removes about that fraction each frame, roughly an exponential
		// decay: a perlinX near 2 falls below 0.07 after about 3.3 s.
		perlinX = Mathf.Lerp(perlinX, 0.0f, Time.deltaTime * 1.0f);
		perlinY = Mathf.Lerp(perlinY, 0.0f, Time.deltaTime * 1.0f);
		doubleVision.displace = new Vector2(perlinX, perlinY);
	}

	private void SetDoubleVisionDisplacement(float displacementRadius) {
		perlinX = displacementRadius * Mathf.PerlinNoise(Time.time, 0);
		perlinY = displacementRadius * Mathf.PerlinNoise(0, Time.time);
		doubleVision.displace = new Vector2(perlinX, perlinY);
	}
}
