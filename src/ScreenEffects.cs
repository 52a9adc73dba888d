using UnityEngine;

/// <summary>
/// Finds the scene's full-screen effects: the fade to and from a colour and the text typed on
/// screen. Each is looked up on first use and again once its object has gone with its scene; null
/// while the scene has none.
/// </summary>
public static class ScreenEffects
{
	private static FadeScreen _fadeScreen;
	private static TypeOnScreen _typeOnScreen;

	public static FadeScreen FadeScreen
	{
		get
		{
			if (_fadeScreen == null)
			{
				_fadeScreen = Object.FindObjectOfType<FadeScreen>();
			}
			return _fadeScreen;
		}
	}

	public static TypeOnScreen TypeOnScreen
	{
		get
		{
			if (_typeOnScreen == null)
			{
				_typeOnScreen = Object.FindObjectOfType<TypeOnScreen>();
			}
			return _typeOnScreen;
		}
	}
}
