/*
 * Applies video options to Unity's Screen and QualitySettings and to the post effects of the agent
 * and mission controller cameras, writing values back into GameOptions. Each per-effect Apply
 * method first switches to the last quality level, treated as custom, and then pushes its effect.
 * The private Set helpers do nothing until the game has started and touch only cameras that exist.
 * ApplyQualityLevel ties both halves together by choosing effect options for each built-in preset.
 */
using System.Collections.Generic;
using UnityEngine;


public static class LAVideoSettings
{
	public static void ApplyResolution(Resolution resolution, bool fullScreen)
	{
		Screen.SetResolution(resolution.width, resolution.height, fullScreen, resolution.refreshRate);
	}

	public static void SetHackerQualitySettings()
	{
	}

	public static void RefreshQualitySettings()
	{
		// The false argument skips expensive changes such as anti-aliasing when switching level;
		// shadow distance and vsync are then overwritten from the stored options.
		QualitySettings.SetQualityLevel(GameOptions.instance.VideoOptions.QualityPreset.Value, false);
		QualitySettings.shadowDistance = GameOptions.instance.VideoOptions.ShadowDistance.Value;
		QualitySettings.vSyncCount = GameOptions.instance.VideoOptions.VSync.Value ? 1 : 0;
	}
	
	public static Resolution GetDefaultResolution()
	{
		// Takes the last entry of Screen.resolutions, which throws if the array is empty. Unlike
		// GetAllAvailableResolutions, it applies no size filter.
		return Screen.resolutions[Screen.resolutions.Length-1]; // Easier to select the last resolution supported by the computer. Have not taken refreshRate into account. 
	}
	
	public static void ApplyVSync(bool active)
	{
		// A count of 1 waits for every vertical blank; 0 turns vsync off.
		QualitySettings.vSyncCount = active ? 1 : 0;
	}
	
	public static void ApplyVSync(int count)
	{
		QualitySettings.vSyncCount = count;
	}
	
	
	// Quality levels
	public static void ApplyQualityLevel(int val)
	{
        // Indices outside the names array are only logged. The stored effect options are still
        // pushed to the cameras, and QualityPreset still receives val.
        if (val >= QualitySettings.names.Length || val < 0)
		{
			ProdLog.Log("Unknown quality lvl set = " + val);
		}
        else if(val == QualitySettings.names.Length - 1)
        {
            // The last quality level counts as custom and restores the user's stored shadow
            // distance and texture limit instead of a preset's.
            SetCustomLevel();
        }
		else
		{
			// The texture limit and shadow distance that this level brings are copied into the
			// options, so the custom level can restore them later.
			QualitySettings.SetQualityLevel(val);
			GameOptions.instance.VideoOptions.TextureResolution.Value = QualitySettings.masterTextureLimit;
			GameOptions.instance.VideoOptions.ShadowDistance.Value = QualitySettings.shadowDistance;
			// Level 0 turns every effect off, and levels 1 and 2 enable only bloom. Level 3 adds
			// SSAO, fog and dialogue-only depth of field; levels 4 and 5 add FXAA and full depth
			// of field. A higher level matches no case and keeps its current effect options.
			switch(val)
			{
			case 0:
				GameOptions.instance.VideoOptions.FastApproximateAA.Value = false;
				GameOptions.instance.VideoOptions.Bloom.Value = false;
				GameOptions.instance.VideoOptions.ScreenSpaceAmbientOcclusion.Value = false;
				GameOptions.instance.VideoOptions.DepthOfField.Value = (int)OptionsCamera.DepthOfFieldMode.Off;
				GameOptions.instance.VideoOptions.GlobalFog.Value = false;
				break;
				
			case 1:
				GameOptions.instance.VideoOptions.Bloom.Value = true;
				GameOptions.instance.VideoOptions.FastApproximateAA.Value = false;
				GameOptions.instance.VideoOptions.ScreenSpaceAmbientOcclusion.Value = false;
				GameOptions.instance.VideoOptions.DepthOfField.Value = (int)OptionsCamera.DepthOfFieldMode.Off;
				GameOptions.instance.VideoOptions.GlobalFog.Value = false;
				break;
				
			case 2:
				GameOptions.instance.VideoOptions.Bloom.Value = true;
				GameOptions.instance.VideoOptions.FastApproximateAA.Value = false;
				GameOptions.instance.VideoOptions.ScreenSpaceAmbientOcclusion.Value = false;
				GameOptions.instance.VideoOptions.DepthOfField.Value = (int)OptionsCamera.DepthOfFieldMode.Off;
				GameOptions.instance.VideoOptions.GlobalFog.Value = false;
				break;
				
			case 3:
				GameOptions.instance.VideoOptions.Bloom.Value = true;
				GameOptions.instance.VideoOptions.ScreenSpaceAmbientOcclusion.Value = true;
				GameOptions.instance.VideoOptions.DepthOfField.Value = (int)OptionsCamera.DepthOfFieldMode.DialogueOnly;
				GameOptions.instance.VideoOptions.GlobalFog.Value = true;
				GameOptions.instance.VideoOptions.FastApproximateAA.Value = false;
				break;
				
			case 4:
			case 5:
				GameOptions.instance.VideoOptions.FastApproximateAA.Value = true;
				GameOptions.instance.VideoOptions.Bloom.Value = true;
				GameOptions.instance.VideoOptions.ScreenSpaceAmbientOcclusion.Value = true;
				GameOptions.instance.VideoOptions.DepthOfField.Value = (int)OptionsCamera.DepthOfFieldMode.Full;
				GameOptions.instance.VideoOptions.GlobalFog.Value = true;
				break;
			}
		}
		// These run in every branch, including out-of-range and custom, so once the game has
		// started the cameras match the stored effect options.
		SetFXAA(GameOptions.instance.VideoOptions.FastApproximateAA.Value);
		SetBloom(GameOptions.instance.VideoOptions.Bloom.Value);
		SetSSAO(GameOptions.instance.VideoOptions.ScreenSpaceAmbientOcclusion.Value);
		SetDOF(GameOptions.instance.VideoOptions.DepthOfField.Value);
		SetGlobalFog(GameOptions.instance.VideoOptions.GlobalFog.Value);
		GameOptions.instance.VideoOptions.QualityPreset.Value = val;
	}

	/// <summary>
	/// SetQualityLevel resets per-level settings, so the stored shadow distance and texture limit
	/// are reapplied right after the switch.
	/// </summary>
	private static void SetCustomLevel()
	{
        QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
        GameOptions.instance.VideoOptions.QualityPreset.Value = QualitySettings.names.Length - 1;
		QualitySettings.shadowDistance = GameOptions.instance.VideoOptions.ShadowDistance.Value;
		QualitySettings.masterTextureLimit = GameOptions.instance.VideoOptions.TextureResolution.Value;
	}
	
	public static void ApplyTextureLevel(int val)
	{
		// Only 0, 1 and 2 are accepted. The custom level is entered first so that its restore of
		// the stored limit does not overwrite val.
		if(val == 0 || val == 1 || val == 2 )
		{
			SetCustomLevel();
			QualitySettings.masterTextureLimit = val;
		}
		else 
		{
			ProdLog.Log("Unknown texture level, value being set is " + val);
		}
	}
	
	public static void ApplyShadowDistance(float val)
	{
		// Any non-negative distance is accepted, zero included, in the same custom-level-first
		// order as ApplyTextureLevel.
		if(val >= 0)
		{
			SetCustomLevel();
			QualitySettings.shadowDistance = val;
		}
		else
		{
			ProdLog.Log("Unknown shadow distance, value being set is " + val);
		}
	}
	
	
	
	// FXAA
	
	public static void ApplyFXAA(bool val)
	{
		// Every Apply method marks quality as custom before pushing its change, so touching any
		// single effect moves the preset to the last level.
		SetCustomLevel();
		SetFXAA(val);
	}
	
	
	// Bloom
	
	public static void ApplyBloom(bool val)
	{
		SetCustomLevel();
		SetBloom(val);
	}
	
	private static void SetFXAA(bool val)
	{
		if(!MissionFlowManager.gameHasStarted)
		{	//skip this if game hasn't started yet.
			return;
		}

		// Each camera that is found is updated through its OptionsCamera; a missing camera is
		// skipped.
		GameObject camera = GameInfoHelper.GetAgentCamera();
		if(camera != null)
		{
			camera.GetComponent<OptionsCamera>().SetAntialiasingAsPostEffect(val);
		}
		GameObject MCCamera = GameObject.FindGameObjectWithTag("MissionControllerCamera");
		if(MCCamera != null)
		{
			MCCamera.GetComponent<OptionsCamera>().SetAntialiasingAsPostEffect(val);
		}
	}

	private static void SetBloom(bool val)
	{
		if(!MissionFlowManager.gameHasStarted)
		{	//skip this if game hasn't started yet.
			return;
		}

		GameObject camera = GameInfoHelper.GetAgentCamera();
		if(camera != null)
		{
			camera.GetComponent<OptionsCamera>().SetBloom(val);
		}

		GameObject MCCamera = GameObject.FindGameObjectWithTag("MissionControllerCamera");
		if(MCCamera != null)
		{
			MCCamera.GetComponent<OptionsCamera>().SetBloom(val);
		}
	}
	
	
	// SSAO
	
	public static void ApplySSAO(bool val)
	{
		SetCustomLevel();
		SetSSAO(val);
	}
	
	private static void SetSSAO(bool val)
	{
		if(!MissionFlowManager.gameHasStarted)
		{	//skip this if game hasn't started yet.
			return;
		}

		GameObject camera = GameInfoHelper.GetAgentCamera();
		if(camera != null)
		{
			camera.GetComponent<OptionsCamera>().SetSSAO(val);
		}
		GameObject MCCamera = GameObject.FindGameObjectWithTag("MissionControllerCamera");
		if(MCCamera != null)
		{
			MCCamera.GetComponent<OptionsCamera>().SetSSAO(val);
		}
	}

	// DOF
	
	public static void ApplyDOF(int val)
	{
		SetCustomLevel();
		SetDOF(val);
	}

	private static void SetDOF(int val)
	{
		if(!MissionFlowManager.gameHasStarted)
		{	//skip this if game hasn't started yet.
			return;
		}
		GameObject camera = GameInfoHelper.GetAgentCamera();
		if(camera != null)
		{
			// The int is cast straight to DepthOfFieldMode: 0 Off, 1 DialogueOnly, 2 Full.
			camera.GetComponent<OptionsCamera>().SetDOF( (OptionsCamera.DepthOfFieldMode)val);
		}
		GameObject MCCamera = GameObject.FindGameObjectWithTag("MissionControllerCamera");
		if(MCCamera != null)
		{
			MCCamera.GetComponent<OptionsCamera>().SetDOF((OptionsCamera.DepthOfFieldMode)val);
		}
	}
	
	// Global Fog
	
	public static void ApplyGlobalFog(bool val)
	{
		SetCustomLevel();
		SetGlobalFog(val);
	}
	
	private static void SetGlobalFog(bool val)
	{
		if(!MissionFlowManager.gameHasStarted)
		{	//skip this if game hasn't started yet.
			return;
		}		
		GameObject camera = GameInfoHelper.GetAgentCamera();
		if(camera != null)
		{
			camera.GetComponent<OptionsCamera>().SetGlobalFog(val);
		}
		GameObject MCCamera = GameObject.FindGameObjectWithTag("MissionControllerCamera");
		if(MCCamera != null)
		{
			MCCamera.GetComponent<OptionsCamera>().SetGlobalFog(val);
		}
	}
		
	public static Resolution[] GetAllAvailableResolutions()
	{
		List<Resolution> resolutions = new List<Resolution>();
		for(int i = 0; i < Screen.resolutions.Length; i++)
		{
			// Uses the same 1024 by 768 minimum as the resolution dropdown, so both produce the
			// same resolutions in the same order.
			if(Screen.resolutions[i].width >= 1024 && Screen.resolutions[i].height >= 768)
			{
				resolutions.Add(Screen.resolutions[i]);
			}
		}
		// Have not taken RefreshRate into account.
		return resolutions.ToArray();
	}
}
