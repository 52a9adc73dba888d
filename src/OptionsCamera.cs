/*
 * Applies the stored video options to post effects on this camera. Awake caches each effect
 * component, any of which may be absent, and every setter skips absent ones. Start pushes the
 * stored values, sets the field of view and subscribes to hacker side switches. Update drives
 * DialogueOnly depth of field each frame from the conversation state.
 */
using UnityEngine;

public class OptionsCamera : MonoBehaviour
{
	/// <summary>
	/// Cameras with higher depth draw on top, so -1 puts this camera underneath while 0.5 keeps it
	/// above depth-0 cameras.
	/// </summary>
	private const float cameraDepthDialog = -1;
	private const float cameraDepthNormal = 0.5f;

	public enum DepthOfFieldMode
	{
		Off,
		DialogueOnly,
		Full
	}

	private SESSAO 	ssaoEffect;
	private DepthOfFieldScatter dof;
	private GlobalFog globalFog;
	private AntialiasingAsPostEffect antialiasingAsPostEffect;
	private SENaturalBloomAndDirtyLens bloom;

	/// <summary>
	/// Starts at Full until SetDOF runs; only DialogueOnly makes Update act.
	/// </summary>
	private DepthOfFieldMode depthOfFieldMode = DepthOfFieldMode.Full;
			
	
	void Awake () 
	{
		ssaoEffect = this.GetComponent<SESSAO>();
		dof = this.GetComponent<DepthOfFieldScatter>();
		globalFog = this.GetComponent<GlobalFog>();
		antialiasingAsPostEffect = this.GetComponent<AntialiasingAsPostEffect>();
		bloom = this.GetComponent<SENaturalBloomAndDirtyLens>();
	}

	void Start()
	{
		SetSSAO(GameOptions.instance.VideoOptions.ScreenSpaceAmbientOcclusion.Value);
		SetAntialiasingAsPostEffect(GameOptions.instance.VideoOptions.FastApproximateAA.Value);
		SetBloom(GameOptions.instance.VideoOptions.Bloom.Value);
		if(InfoLevel.instance.hasDof)
		{
			SetDOF( (DepthOfFieldMode)GameOptions.instance.VideoOptions.DepthOfField.Value);
		}
		if(InfoLevel.instance.hasGlobalFog)
		{
			SetGlobalFog(GameOptions.instance.VideoOptions.GlobalFog.Value);
		}
		camera.fieldOfView = GameOptions.instance.VideoOptions.FieldOfView.Value;
		// A side switch moves the camera only on clients: an inactive view sends it behind, and an
		// active one brings it in front.
		PlayerControls.instance.HackerSideSwitched += delegate(bool viewActive) 
		{
			if(GameInfo.isClient)
			{
				if(!viewActive)
				{
					camera.depth = cameraDepthDialog;
				}
				else
				{
					camera.depth = cameraDepthNormal;
				}
			}
		};
	}
	
	void Update () 
	{
		if(depthOfFieldMode == DepthOfFieldMode.DialogueOnly)
		{
			// Depth of field is on only during a dialog conversation, and enabled is written only
			// when the state changes.
			bool shouldActivate = ConversationHandler.instance.ConversationState == ConversationStates.Dialog;
			if(shouldActivate && !dof.enabled)
			{
				dof.enabled = true;
			}
			else if(!shouldActivate && dof.enabled)
			{
				dof.enabled = false;
			}
		}
	}
	
	public void SetSSAO(bool isActive)
	{
		if(ssaoEffect == null)
		{
			return;
		}
		ssaoEffect.enabled = isActive;
	}

	public void SetDOF(DepthOfFieldMode mode)
	{
		if((!InfoLevel.instance.hasDof) || dof == null)
		{
			return;
		}
		depthOfFieldMode = mode;
		// DialogueOnly leaves enabled as it is here; Update sets it on the next frame.
		if(mode == DepthOfFieldMode.Off)
		{
			dof.enabled = false;
		}
		else if(mode == DepthOfFieldMode.Full)
		{
			dof.enabled = true;
		}
	}
	
	public void SetGlobalFog(bool isActive)
	{
		if((!InfoLevel.instance.hasGlobalFog) || globalFog == null)
		{
			return;
		}
		globalFog.enabled = isActive;
	}
		
	public void SetAntialiasingAsPostEffect(bool isActive)
	{
		if(antialiasingAsPostEffect == null)
		{
			return;
		}
		antialiasingAsPostEffect.enabled = isActive;
	}
	
	public void SetBloom(bool isActive)
	{
		if(bloom == null)
		{
			return;
		}
		bloom.enabled = isActive;
	}
}
