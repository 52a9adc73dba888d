// Stand-in for the CameraFade script: a full-screen colour overlay whose alpha fades in the frame loop, calling back when the fade ends.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	private static CameraFade instance;

	// The overlay's colour now; its alpha is how much of the screen it covers.
	public Color currentScreenOverlayColor = new Color(0f, 0f, 0f, 0f);

	[NonSerialized]
	private Color startColor;
	[NonSerialized]
	private Color targetColor;
	[NonSerialized]
	private float fadeDuration;
	[NonSerialized]
	private float fadeDelay;
	[NonSerialized]
	private float elapsed;
	[NonSerialized]
	private bool fading;
	[NonSerialized]
	private Action onFadeFinish;

	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay, bool option)
	{
		StartAlphaFade(newScreenOverlayColor, isFadeIn, fadeDuration, fadeDelay, null, option);
	}

	// A fade in goes from the colour to clear, a fade out from clear to the colour; it starts after fadeDelay seconds,
	// lasts fadeDuration seconds and replaces a fade still running. The trailing flag is the game's own addition:
	// no caller shows what it changes, so the fade runs the same either way.
	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay, Action onFadeFinish = null, bool option = false)
	{
		if (instance == null)
			instance = new GameObject("CameraFade").AddComponent<CameraFade>();
		Color opaque = newScreenOverlayColor;
		opaque.a = 1f;
		Color clear = newScreenOverlayColor;
		clear.a = 0f;
		instance.startColor = isFadeIn ? opaque : clear;
		instance.targetColor = isFadeIn ? clear : opaque;
		instance.currentScreenOverlayColor = instance.startColor;
		instance.fadeDuration = fadeDuration;
		instance.fadeDelay = fadeDelay;
		instance.elapsed = 0f;
		instance.onFadeFinish = onFadeFinish;
		instance.fading = true;
	}

	private void Update()
	{
		if (!fading)
			return;
		elapsed += Time.deltaTime;
		if (elapsed < fadeDelay)
			return;
		float t = fadeDuration > 0f ? (elapsed - fadeDelay) / fadeDuration : 1f;
		currentScreenOverlayColor = Color.Lerp(startColor, targetColor, t);
		if (t < 1f)
			return;
		fading = false;
		Action finished = onFadeFinish;
		onFadeFinish = null;
		if (finished != null)
			finished();
	}
}
