using System;
using UnityEngine;

/// <summary>
/// The options menu (prefab UI/OptionsMenuManager). Activate shows it in place of the menu it was
/// opened from (mainMenuHUD); Deactivate or Escape closes it and shows that menu again.
/// Its public methods are the hooks the BindOptionValue* widgets invoke by name (controllerName)
/// with the new value; a widget has already written the setting to GameOptions, except a slider,
/// which calls its hook while dragging and writes at the end of the drag. Each hook applies its
/// option at once.
/// </summary>
public class OptionsMenuController : MonoBehaviour
{
	public static OptionsMenuController instance;

	public GameObject optionsHUD;
	[HideInInspector]
	public GameObject mainMenuHUD;

	public event Action<OptionsMenuController> OptionsMenuControllerClosed;

	private bool isVisible;

	public bool IsVisible
	{
		get { return isVisible; }
	}

	private void Awake()
	{
		instance = this;
		NGUITools.SetActive(optionsHUD, false);
	}

	/// <summary>
	/// Late, so that PlayerControls has already seen the menu open in this frame and does not take
	/// the same Escape for the pause menu.
	/// </summary>
	private void LateUpdate()
	{
		if (isVisible && Input.GetKeyUp(KeyCode.Escape))
		{
			Deactivate();
		}
	}

	public void Activate()
	{
		NGUITools.SetActive(optionsHUD, true);
		isVisible = true;
	}

	public void Deactivate()
	{
		NGUITools.SetActive(optionsHUD, false);
		isVisible = false;
		NGUITools.SetActive(mainMenuHUD, true);

		if (OptionsMenuControllerClosed != null)
			OptionsMenuControllerClosed(this);
	}

	public void OnDragFinished(BindOptionValue.SectionTuple section, BindOptionValue.SettingTuple setting)
	{
		Debug.Log("Option set: " + section.propertyInfo.Name + "." + setting.propertyInfo.Name);
	}

	#region video

	public void ApplyResolution(Resolution resolution)
	{
		LAVideoSettings.ApplyResolution(resolution, GameOptions.instance.VideoOptions.FullScreen.Value);
	}

	public void ApplyFullScreen(bool fullScreen)
	{
		LAVideoSettings.ApplyResolution(GameOptions.instance.VideoOptions.Resolution.Value, fullScreen);
	}

	public void ApplyVSync(bool active)
	{
		LAVideoSettings.ApplyVSync(active);
	}

	public void ApplyFieldOfView(float fieldOfView)
	{
		GameObject agentCamera = GameInfoHelper.GetAgentCamera();
		if (agentCamera != null)
			agentCamera.GetComponent<Camera>().fieldOfView = fieldOfView;
	}

	public void ApplyQualityPreset(int qualityLevel)
	{
		LAVideoSettings.ApplyQualityLevel(qualityLevel);
	}

	public void ApplyTextureResolution(int textureLevel)
	{
		LAVideoSettings.ApplyTextureLevel(textureLevel);
	}

	public void ApplyShadowDistance(float shadowDistance)
	{
		LAVideoSettings.ApplyShadowDistance(shadowDistance);
	}

	public void ApplyFXAA(bool active)
	{
		LAVideoSettings.ApplyFXAA(active);
	}

	public void ApplyBloom(bool active)
	{
		LAVideoSettings.ApplyBloom(active);
	}

	public void ApplySSAO(bool active)
	{
		LAVideoSettings.ApplySSAO(active);
	}

	public void ApplyDepthOfField(int mode)
	{
		LAVideoSettings.ApplyDOF(mode);
	}

	public void ApplyGlobalFog(bool active)
	{
		LAVideoSettings.ApplyGlobalFog(active);
	}

	#endregion

	#region audio

	public void ApplyMasterVolume(float volume)
	{
		JallaTecSettings.ApplyMasterVolume(volume);
	}

	public void ApplyMusicVolume(float volume)
	{
		JallaTecSettings.ApplyMusicVolume(volume);
	}

	public void ApplyEffectsVolume(float volume)
	{
		JallaTecSettings.ApplyEffectsVolume(volume);
	}

	public void ApplyVoiceVolume(float volume)
	{
		JallaTecSettings.ApplyVoiceVolume(volume);
	}

	#endregion

	#region controls

	public void ApplyMouseSensitivity(float sensitivity)
	{
		LAInput.sensitivity = sensitivity;
	}

	public void ApplyInvertMouseYAxis(bool inverted)
	{
		LAInput.AxisInverted(Controls.AxisLookVertical, inverted);
	}

	#endregion

	#region difficulty

	/// <summary>
	/// A preset other than Custom overwrites the five single difficulty values.
	/// </summary>
	public void ApplyDifficultyPreset(int preset)
	{
		LADifficultySettings.ApplyNewPreset(LADifficultySettings.IntToDifficulty(preset));
	}

	#endregion

	#region options read where they are used

	// For the options the game reads from GameOptions where it uses them (subtitles, blood
	// effects, the single difficulty values) and those nothing applies (auto reload, aim assist,
	// toggle aim, shadow quality, minimal interface): the widget's write is all there is to do.

	public void OnBoolOptionChanged(bool value)
	{
	}

	public void OnIntOptionChanged(int value)
	{
	}

	public void OnFloatOptionChanged(float value)
	{
	}

	#endregion
}
