/*
 * Manages the scene's single reverb zone and exposes its parameters as properties. Start registers
 * this component with AudioManager. ApplyPreset copies a ReverbZoneDef into the zone, or turns
 * reverb off when given none. EncapsulateLevel centres and sizes the zone so that it covers the
 * renderers FindObjectsOfType returns.
 */
using UnityEngine;

public class MasterReverbZone : MonoBehaviour
{
	AudioReverbZone _reverbZone;
	
	public AudioReverbZone ReverbZone
	{
		get
		{
			// On first use, the zone is found or added through AddMissingComponent and set to the
			// User preset, the preset for custom parameter values.
			if(_reverbZone == null)
			{
				_reverbZone					= NGUITools.AddMissingComponent<AudioReverbZone>(this.gameObject);
				_reverbZone.reverbPreset	= AudioReverbPreset.User;
			}
			
			return _reverbZone;
		}
	}
	/// <summary>
	/// Each property below reads and writes the same-named field of ReverbZone, creating the zone
	/// on first access.
	/// </summary>
	public int Room
	{
		get
		{
			return ReverbZone.room;
		}
		
		set
		{
			ReverbZone.room				= value;
		}
	}
	
	public int RoomHF
	{
		get
		{
			return ReverbZone.roomHF;
		}
		
		set
		{
			ReverbZone.roomHF			= value;
		}
	}
	
	public int RoomLF
	{
		get
		{
			return ReverbZone.roomLF;
		}
		
		set
		{
			ReverbZone.roomLF			= value;
		}
	}
	
	public float DecayTime
	{
		get
		{
			return ReverbZone.decayTime;
		}
		
		set
		{
			ReverbZone.decayTime		= value;
		}
	}
	
	public float DecayHFRatio
	{
		get
		{
			return ReverbZone.decayHFRatio;
		}
		
		set
		{
			ReverbZone.decayHFRatio		= value;
		}
	}
	
	public int Reflections
	{
		get
		{
			return ReverbZone.reflections;
		}
		
		set
		{
			ReverbZone.reflections		= value;
		}
	}
	
	public float ReflectionsDelay
	{
		get
		{
			return ReverbZone.reflectionsDelay;
		}
		
		set
		{
			ReverbZone.reflectionsDelay	= value;
		}
	}
	public int Reverb
	{
		get
		{
			return ReverbZone.reverb;
		}
		
		set
		{
			ReverbZone.reverb			= value;
		}
	}
	
	public float ReverbDelay
	{
		get
		{
			return ReverbZone.reverbDelay;
		}
		
		set
		{
			ReverbZone.reverbDelay		= value;
		}
	}
	
	public float HFReference
	{
		get
		{
			return ReverbZone.HFReference;
		}
		
		set
		{
			ReverbZone.HFReference		= value;
		}
	}
	
	public float LFReference
	{
		get
		{
			return ReverbZone.LFReference;
		}
		
		set
		{
			ReverbZone.LFReference		= value;
		}
	}
	
	public float RoomRolloffFactor
	{
		get
		{
			return ReverbZone.roomRolloffFactor;
		}
		
		set
		{
			ReverbZone.roomRolloffFactor= value;
		}
	}
	
	public float Diffusion
	{
		get
		{
			return ReverbZone.diffusion;
		}
		
		set
		{
			ReverbZone.diffusion		= value;
		}
	}
	
	public float Density
	{
		get
		{
			return ReverbZone.density;
		}
		
		set
		{
			ReverbZone.density			= value;
		}
	}
	
	void Start ()
	{
		AudioManager.MasterReverbZone	= this;
	}
	
	public void TurnOffReverb()
	{
		// Sets the Off preset, then writes a fixed value to each parameter the wrapper exposes,
		// directly on the component.
		ReverbZone.reverbPreset		= AudioReverbPreset.Off;
		ReverbZone.room				= -10000;
		ReverbZone.roomHF			= -10000;
		ReverbZone.roomLF			= 0;
		ReverbZone.decayTime		= 1.0f;
		ReverbZone.decayHFRatio		= 1.0f;
		ReverbZone.reflections		= -2602;
		ReverbZone.reflectionsDelay	= 0.007f;
		ReverbZone.reverb			= 200;
		ReverbZone.reverbDelay		= 0.011f;
		ReverbZone.HFReference		= 5000.0f;
		ReverbZone.LFReference		= 250.0f;
		ReverbZone.roomRolloffFactor= 0.0f;
		ReverbZone.diffusion		= 0.0f;
		ReverbZone.density			= 0.0f;
	}
	
	public void ApplyPreset(ReverbZoneDef reverbZoneDef)
	{
		if(reverbZoneDef == null)
		{
			TurnOffReverb();
			return;
		}
		
		// Switches back to User, since an earlier TurnOffReverb may have set Off, and then copies
		// the definition's parameters.
		ReverbZone.reverbPreset		= AudioReverbPreset.User;
		Room						= reverbZoneDef.room;
		RoomHF						= reverbZoneDef.roomHF;
		RoomLF						= reverbZoneDef.roomLF;
		DecayTime					= reverbZoneDef.decayTime;
		DecayHFRatio				= reverbZoneDef.decayHFRatio;
		Reflections					= reverbZoneDef.reflections;
		Reverb						= reverbZoneDef.reverb;
		ReverbDelay					= reverbZoneDef.reverbDelay;
		HFReference					= reverbZoneDef.HFReference;
		LFReference					= reverbZoneDef.LFReference;
		RoomRolloffFactor			= reverbZoneDef.roomRolloffFactor;
		Diffusion					= reverbZoneDef.diffusion;
		Density						= reverbZoneDef.density;
		ReflectionsDelay			= reverbZoneDef.reflectionsDelay;
	}
	
	public void EncapsulateLevel()
	{
		// The bounds start as a zero-size box at the origin, so the result always contains the
		// origin. Example: renderers spanning x 10..20 give bounds x 0..20 with the centre at 10.
		Bounds levelBounds			= new Bounds(Vector3.zero, Vector3.zero);
		
		foreach(Renderer renderer in FindObjectsOfType<Renderer>())
		{
			levelBounds.Encapsulate(renderer.bounds);
		}
		
		transform.position			= levelBounds.center;
		// Both distances take the largest bounds dimension. Example: a size of (40, 10, 30) sets
		// the min and max distance to 40.
		float max					= Mathf.Max(new float[] {levelBounds.size.x, levelBounds.size.y, levelBounds.size.z});
		ReverbZone.maxDistance		= max;
		ReverbZone.minDistance		= max;
	}
}
