/*
 * Plays weapon sound effects through the level SFX audio bus, either at the gun's position or at a
 * hit point. Each method returns quietly when no WeaponSounds asset is assigned; otherwise it
 * builds a highest-priority sound from the matching clip via JallaTec.Factory and plays it. The
 * parent Weapon is used only to pick the silenced fire sound. Impact sounds use the IMPACT
 * template, and the overload that takes a material name chooses the clip by material type.
 */
using UnityEngine;

public class GunSoundEffects : MonoBehaviour 
{
	public WeaponSounds sounds;

	/// <summary>
	/// Cached on the first successful lookup through the Weapon property. While it stays null,
	/// every access searches the parents again.
	/// </summary>
	private Weapon _weapon;

	public Weapon Weapon
	{
		get
		{
			if (_weapon == null)
			{
				_weapon = gameObject.GetComponentInParent<Weapon>();
			}
			
			return _weapon;
		}
	}
	
	public void PlayFireSFX()
	{
		if (sounds == null)
		{
			return;
		}
		
		// Requires a Weapon component on this object or one of its parents.
		if (Weapon.HasAttachment(Attachment.AttachmentTypes.Silencer))
		{
			JallaTec.Factory.NewWithHighestPriority(sounds.fireSilenced, transform.position)
				.SetAudioBus(AudioBusManager.GetLevelSFXBus())
				.InstantiateAndPlay();
		}
		else
		{
			JallaTec.Factory.NewWithHighestPriority(sounds.fire, transform.position)
				.SetAudioBus(AudioBusManager.GetLevelSFXBus())
				.InstantiateAndPlay();
		}
	}
	
	public void PlayMagInsertSFX()
	{
		if (sounds == null)
		{
			return;
		}
		
		JallaTec.Factory.NewWithHighestPriority(sounds.slideInMagazine, transform.position)
			.SetAudioBus(AudioBusManager.GetLevelSFXBus())
			.InstantiateAndPlay();
	}
	
	public void PlayMagReleaseSFX()
	{
		if (sounds == null)
		{
			return;
		}
		
		JallaTec.Factory.NewWithHighestPriority(sounds.releaseMagazine, transform.position)
			.SetAudioBus(AudioBusManager.GetLevelSFXBus())
			.InstantiateAndPlay();
	}
	
	public void PlaySlideActionSFX()
	{
		if (sounds == null)
		{
			return;
		}
		
		JallaTec.Factory.NewWithHighestPriority(sounds.slideBackSlide, transform.position)
			.SetAudioBus(AudioBusManager.GetLevelSFXBus())
			.InstantiateAndPlay();
	}
	
	public void PlayImpactSFX(Vector3 point)
	{
		if (sounds == null)
		{
			return;
		}
		
		JallaTec.Factory.NewWithHighestPriority(sounds.hitCharacter, point)
			.SetTemplate("IMPACT")						 
			.SetAudioBus(AudioBusManager.GetLevelSFXBus())
			.InstantiateAndPlay();
	}
	
	//overload where we pass the material 
	public void PlayImpactSFX(string material, Vector3 point)
	{
		if (sounds == null)
		{
			return;
		}
		
		// The name must match a MaterialTypes member exactly, because this Enum.Parse overload is
		// case-sensitive and throws on an unknown name. As a result, unrecognised strings never
		// reach the stone default below.
		ObjectProperties.MaterialTypes matType = (ObjectProperties.MaterialTypes)System.Enum.Parse(typeof(ObjectProperties.MaterialTypes), material);
		switch (matType)
		{
		case ObjectProperties.MaterialTypes.Plaster:
			JallaTec.Factory.NewWithHighestPriority(sounds.hitPlaster, point)
				.SetTemplate("IMPACT")						 
				.SetAudioBus(AudioBusManager.GetLevelSFXBus())
				.InstantiateAndPlay();
			break;
		case ObjectProperties.MaterialTypes.Wood:
			JallaTec.Factory.NewWithHighestPriority(sounds.hitWood, point)
				.SetTemplate("IMPACT")						 
				.SetAudioBus(AudioBusManager.GetLevelSFXBus())
				.InstantiateAndPlay();
			break;
		case ObjectProperties.MaterialTypes.Metal:
			JallaTec.Factory.NewWithHighestPriority(sounds.hitMetal, point)
				.SetTemplate("IMPACT")						 
				.SetAudioBus(AudioBusManager.GetLevelSFXBus())
				.InstantiateAndPlay();
			break;
		case ObjectProperties.MaterialTypes.Glass:
			JallaTec.Factory.NewWithHighestPriority(sounds.hitGlass, point)
				.SetTemplate("IMPACT")						 
				.SetAudioBus(AudioBusManager.GetLevelSFXBus())
				.InstantiateAndPlay();
			break;
		// Every other material type plays the stone hit clip.
		default:
			JallaTec.Factory.NewWithHighestPriority(sounds.hitStone, point)
				.SetTemplate("IMPACT")						 
				.SetAudioBus(AudioBusManager.GetLevelSFXBus())
				.InstantiateAndPlay();
			break;
		}
	}
}
