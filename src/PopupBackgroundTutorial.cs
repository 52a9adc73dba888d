using UnityEngine;

/// <summary>
/// Background of a tutorial popup window; BackgroundWidth names its width.
/// </summary>
public class PopupBackgroundTutorial : MonoBehaviour
{
	public enum BackgroundWidth
	{
		Normal
	}
}
