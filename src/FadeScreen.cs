/*
 * Fades a full-screen sprite between transparent and opaque in a chosen color and returns the fade
 * coroutine so callers can wait on it.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class FadeScreen : MonoBehaviour
{
	public enum Direction
	{
		ToColor = 0,
		FromColor = 1
	}

	public UISprite blackScreenSprite;

	private void Awake()
	{
		blackScreenSprite.gameObject.SetActive(true);
		blackScreenSprite.alpha = 0f;
	}
	
	public Coroutine Fade(Direction direction, float fadeInTime, Color color)
	{
		// For ToColor the color's own alpha is zeroed, and the sprite's alpha is then faded from 0
		// to 1. For FromColor it is faded from 1 to 0.
		if (direction == Direction.ToColor)
			color.a = 0f;
		blackScreenSprite.color = color;
		
		var fromOpacity = direction == Direction.FromColor ? 1f : 0f;
		var toOpacity = direction == Direction.FromColor ? 0f : 1f;

		return UIUtil.StartAlphaFade(blackScreenSprite, fromOpacity, toOpacity, fadeInTime);
	}
	
	public void SetFullOpacity()
	{
		blackScreenSprite.alpha = 1f;
	}
}
