using System;
using UnityEngine;

/// <summary>
/// Serializable reverb preset. It can be captured from an AudioReverbZone and applied to a zone or
/// to an AudioReverbFilter. Level fields are integers in millibels, where 0 means no attenuation
/// and -10000 means silent.
/// </summary>
[Serializable]
public class ReverbZoneDef : ScriptableObject 
{
	/// <summary>
	/// Mix level of dry signal in output in mb. Ranges from 0 to -10000. Default is 0.
	/// </summary>
	[SerializeField]
	[Range(-10000, 0)]
	public int dryLevel;

	/// <summary>
	/// Reverberation room effect level at low frequencies in mB. Ranges from -10000 to 0. Default is 0.
	/// </summary>
	[SerializeField]
	public int room;

	/// <summary>
	/// Like <i>AudioReverbFilter.room</i>, but for attenuation at high frequencies. Ranges from -10000 
	/// to 0. Default is 0.
	/// </summary>
	[SerializeField]
	public int roomHF;

	/// <summary>
	/// Like <i>AudioReverbFilter.room</i>, but for attenuation at low frequencies. Ranges from -10000
	/// to 0. Default is 0.
	/// </summary>
	[SerializeField]
	public int roomLF;

	/// <summary>
	/// Reverberation decay time at low frequencies in seconds. Ranges from 0.1 to 20. Default is 1.0. 
	/// </summary>
	[SerializeField]
	public float decayTime;

	/// <summary>
	/// High-frequency to low-frequency decay time ratio. Ranges from 0.1 to 2.0. Default is 0.5.
	/// </summary>
	[SerializeField]
	public float decayHFRatio;

	/// <summary>
	/// Reflections effect level in mB. Ranges from -10000 to 1000. Default is -10000.
	/// </summary>
	[SerializeField]
	public int reflections;

	/// <summary>
	/// Initial reflection delay time in seconds. Ranges from 0.0 to 0.3. Default is 0.02.
	/// </summary>
	[SerializeField]
	public float reflectionsDelay;

	/// <summary>
	/// Level of late reverberation effect in mB. Ranges from -10000 to 2000. Default is -10000.
	/// </summary>
	[SerializeField]
	public int reverb;

	/// <summary>
	/// Late reverberation effect time in seconds. Ranges from 0.0 to 0.1. Default is 0.04.
	/// </summary>
	[SerializeField]
	public float reverbDelay;

	/// <summary>
	/// Reference high frequency. Ranges from 1000 to 20000. Default is 5000.
	/// </summary>
	[SerializeField]
	public float HFReference;

	/// <summary>
	/// Reference low frequency. Ranges from 20 to 1000. Default is 250.
	/// </summary>
	[SerializeField]
	public float LFReference;

	/// <summary>
	/// Like RolloffScale in the distance attenuation section of the inspector, 
	/// but this property applies only to the room effect i.e. it is a scaling factor for 
	/// attenuation caused by <i>AudioReverbFilter</i>. Ranges from 0.0 to 10.0. Default is 0.0.
	/// </summary>
	[SerializeField]
	public float roomRolloffFactor;

	/// <summary>
	/// Reverberation diffusion (echo density) in percent. Ranges from 0.0 to 100.0. Default is 100.0.
	/// </summary>
	[SerializeField]
	public float diffusion;

	/// <summary>
	/// Reverberation density (modal density) in percent. Ranges from 0.0 to 100.0. Default is 100.0.
	/// </summary>
	[SerializeField]
	public float density;

	/// <summary>
	/// Copies all values from an AudioReverbZone component to the Def.
	/// </summary>
	public static void ApplyReverbZoneToDef(AudioReverbZone reverbZone, ReverbZoneDef reverbZoneDef)
	{
		// Only the zone's properties are read. dryLevel, which AudioReverbZone does not have,
		// keeps whatever value the asset already holds.
		reverbZoneDef.room				= reverbZone.room;
		reverbZoneDef.roomHF			= reverbZone.roomHF;
		reverbZoneDef.roomLF			= reverbZone.roomLF;
		reverbZoneDef.decayTime			= reverbZone.decayTime;
		reverbZoneDef.decayHFRatio		= reverbZone.decayHFRatio;
		reverbZoneDef.reflections		= reverbZone.reflections;
		reverbZoneDef.reverb			= reverbZone.reverb;
		reverbZoneDef.reverbDelay		= reverbZone.reverbDelay;
		reverbZoneDef.HFReference		= reverbZone.HFReference;
		reverbZoneDef.LFReference		= reverbZone.LFReference;
		reverbZoneDef.roomRolloffFactor	= reverbZone.roomRolloffFactor;
		reverbZoneDef.diffusion			= reverbZone.diffusion;
		reverbZoneDef.density			= reverbZone.density;
        reverbZoneDef.reflectionsDelay	= reverbZone.reflectionsDelay;
    }

	/// <summary>
	/// Copies all values from Def to an AudioReverbZone component.
	/// </summary>
	public static void ApplyDefToReverbZone(ReverbZoneDef reverbZoneDef, AudioReverbZone reverbZone)
	{
		// dryLevel is not written here, because AudioReverbZone has no dry level.
		reverbZone.room				= reverbZoneDef.room;
		reverbZone.roomHF			= reverbZoneDef.roomHF;
		reverbZone.roomLF			= reverbZoneDef.roomLF;
		reverbZone.decayTime		= reverbZoneDef.decayTime;
		reverbZone.decayHFRatio		= reverbZoneDef.decayHFRatio;
		reverbZone.reflections		= reverbZoneDef.reflections;
		reverbZone.reverb			= reverbZoneDef.reverb;
		reverbZone.reverbDelay		= reverbZoneDef.reverbDelay;
		reverbZone.HFReference		= reverbZoneDef.HFReference;
		reverbZone.LFReference		= reverbZoneDef.LFReference;
		reverbZone.roomRolloffFactor= reverbZoneDef.roomRolloffFactor;
		reverbZone.diffusion		= reverbZoneDef.diffusion;
		reverbZone.density			= reverbZoneDef.density;
        reverbZone.reflectionsDelay = reverbZoneDef.reflectionsDelay;
    }

	/// <summary>
	/// Copies all values from Def to an AudioReverbFilter component.
	/// </summary>
	public static void ApplyDefToReverbFilter(ReverbZoneDef reverbZoneDef, AudioReverbFilter reverbFilter)
	{
		// The preset is set to User first. Under a built-in preset, the filter's individual values
		// are governed by that preset rather than by the values assigned below.
		reverbFilter.reverbPreset		= AudioReverbPreset.User;
		reverbFilter.dryLevel			= reverbZoneDef.dryLevel;
		reverbFilter.room				= reverbZoneDef.room;
		reverbFilter.roomHF				= reverbZoneDef.roomHF;
		reverbFilter.roomLF				= reverbZoneDef.roomLF;
		reverbFilter.decayTime			= reverbZoneDef.decayTime;
		reverbFilter.decayHFRatio		= reverbZoneDef.decayHFRatio;
		// The filter names these reflectionsLevel and reverbLevel. The zone and this asset call
		// them reflections and reverb.
		reverbFilter.reflectionsLevel	= reverbZoneDef.reflections;
		reverbFilter.reverbLevel		= reverbZoneDef.reverb;
		reverbFilter.reverbDelay		= reverbZoneDef.reverbDelay;
		reverbFilter.hfReference		= reverbZoneDef.HFReference;
		reverbFilter.lFReference		= reverbZoneDef.LFReference;
		reverbFilter.roomRolloff		= reverbZoneDef.roomRolloffFactor;
		reverbFilter.diffusion			= reverbZoneDef.diffusion;
        reverbFilter.density			= reverbZoneDef.density;
        reverbFilter.reflectionsDelay	= reverbZoneDef.reflectionsDelay;
	}
}
