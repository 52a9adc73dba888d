using UnityEngine;

/// <summary>
/// A tutorial overlay that blocks one hacker panel until the tutorial unlocks it.
/// </summary>
public class UIBlocker : MonoBehaviour
{
	public enum Position
	{
		CameraFeed,
		Console,
		NetworkView
	}

	public Position position;

	/// <summary>
	/// Fades the overlay out over the given seconds, then disables it.
	/// </summary>
	public void FadeOutAndDisable(float time)
	{
		TweenAlpha tween = TweenAlpha.Begin(gameObject, time, 0f);
		tween.onFinished.Add(new EventDelegate(Disable));
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
