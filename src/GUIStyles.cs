/*
 * Holds inspector-set GUI styles behind a static instance, plus a shared debug style built on
 * first use.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class GUIStyles : MonoBehaviour
{
	public static GUIStyles instance;
	
	private static GUIStyle _aiDebug;
	
	/// <summary>
	/// The first read builds a white-text style over a 1x1 opaque black texture and caches it in a
	/// static field, so every later read returns the same object.
	/// </summary>
	public static GUIStyle Debugging
	{
		get
		{
			if (_aiDebug != null)
				return _aiDebug;
			
			var tmpAiDebug = new GUIStyle { normal = { textColor = Color.white } };
			var backgroundTexture = new Texture2D(1, 1);
			backgroundTexture.SetPixel(0, 0, new Color(0, 0, 0, 1));
			tmpAiDebug.normal.background = backgroundTexture;

			// Initialization
			_aiDebug = tmpAiDebug;
			
			return _aiDebug;
		}
	}

	public GUIStyle triggerObjective;
	public GUIStyle interactableObjects;
	public GUIStyle SkipMovieLabel;
	
	private void Awake()
	{
		instance = this;
	}
}
