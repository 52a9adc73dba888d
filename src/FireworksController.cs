/*
 * Periodically fires a random firework on the host side and mirrors each firing to coop peers over
 * RPC. Update rolls a chance every checkFrequency seconds. FireParticle plays the chosen particle
 * system only while the active auditor stands in one of the outside zones, and adds its audio
 * controller the first time. FixedUpdate watches for the auditor crossing between outside and
 * inside and sweeps the fireworks bus low-pass filter to match. Start sets up the bus before
 * anything fires, so the lazily created audio controllers always receive a bus.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
// ReSharper disable once CheckNamespace
public class FireworksController : Photon.MonoBehaviour
{
	public List<ParticleSystem> listFireworks;

	[Tooltip("How often (in seconds) we should check to see if a particle should fire")]
	public float checkFrequency;

	[Tooltip("The probability (from 0 to 100 %) that one of the particles fires every time the check is made")]
	public int fireProbability;

	/// <summary>
	/// Seconds since the last roll; it is reset to 0 after each check.
	/// </summary>
	private float checkTime;

	#region AudioExtras
	[SerializeField] private string _fireworksAudioSourceTemplate = "FIREWORKS";
	[SerializeField] private SECTR_AudioCue _fireworksBlowSound;
	[SerializeField] private SECTR_AudioCue _fireworksFizzSound;
	[SerializeField] private SECTR_AudioCue _fireworksWhineSound;
	[SerializeField] private ReverbZoneDef _fireworksReverb;
	[SerializeField] private AudioZone[] _outsideAudioZones;
	[SerializeField] private LA_AudioBus _fireworksBus;
	[SerializeField] private AudioZone _fireworksContentumZone;

	private bool _wasOutside;
	/// <summary>
	/// True only when zones are assigned, an active auditor exists, it has a zone, and that zone is
	/// one of _outsideAudioZones.
	/// </summary>
	private bool AuditorIsOutside
	{
		get
		{
			if ( _outsideAudioZones == null )
				return false;
			if ( !AudioManager.ActiveAuditor )
				return false;

			var auditorZone = AudioManager.ActiveAuditor.AudioZone;
			if ( !auditorZone )
				return false;

			for ( int iOutside = 0; iOutside < _outsideAudioZones.Length; iOutside++ )
				if ( _outsideAudioZones[ iOutside ] == auditorZone )
					return true;
			return false;
		}
	}

	protected void Start()
	{
		if ( _fireworksBus )
		{
			// An assigned bus is attached under the level SFX bus; without one, the level SFX bus
			// is used directly.
			_fireworksBus.AddToBus( AudioBusManager.GetLevelSFXBus() );
		}
		else
		{
			_fireworksBus = AudioBusManager.GetLevelSFXBus();
		}

		// Starting from the opposite of the real state makes the FixedUpdate call below see a
		// change and set the filter at once.
		_wasOutside = !AuditorIsOutside;
		FixedUpdate();
	}
	#endregion

	protected void Update()
	{
		if (!MissionFlowManager.gameHasStarted)
		{
			return;
		}
		
		if (GameInfo.isClient)
		{
			return;
		}
		
		checkTime += Time.deltaTime;
		
		if (checkTime > checkFrequency)
		{
		    // The integer overload returns 0 to 99, so a fireProbability of 30 fires on 30 of the
		    // 100 values; 0 never fires and 100 or more always does.
		    float randomLimit = Random.Range(0, 100);

		    if (randomLimit < fireProbability)
			{
				// The upper bound is exclusive, so every list index can be chosen; the list needs
				// at least one entry.
				var randomParticle = Random.Range(0, listFireworks.Count);
				FireParticle(randomParticle);
				if (GameInfo.gameMode == GameMode.MultiCoop)
				{
					photonView.RPC("FireParticle", PhotonTargets.Others, randomParticle);
				}
			}
			
			checkTime = 0f;
		}
	}

	#region AudioExtras
	protected void FixedUpdate()
	{
		var isOutside = AuditorIsOutside;
		if ( _wasOutside == isOutside )
			return;
		

		if (isOutside)
		{
			// The outside cutoff is higher than the inside one, so the fireworks sound muffled
			// indoors; each change is spread over 1 second.
			_fireworksBus.InterpolateLowpass(22000f, 1f, false);
		}
		else
		{
			_fireworksBus.InterpolateLowpass(1000f, 1f, false);
		}

		_wasOutside = isOutside;
	}
	#endregion

	[RPC]
	private void FireParticle(int randomParticle)
	{
		// The Unity object check skips entries that are unassigned or destroyed. Peers also test
		// their own auditor, so each peer plays the firework only while outside.
		var fireWorkParticle = listFireworks[randomParticle];
		// Ghetto method: checking if there is a ParticleSystem component
		if ( fireWorkParticle && AuditorIsOutside )
		{
			listFireworks[randomParticle].Play();
			// The controller is created and configured on the first firing only; later firings
			// reuse it with the settings copied at that time.
			var fireworkController = fireWorkParticle.GetComponent<FireworksAudioController>();
			if ( !fireworkController )
			{
				fireworkController = fireWorkParticle.gameObject.AddComponent<FireworksAudioController>();
				fireworkController.FireworksAudioSourceTemplate = _fireworksAudioSourceTemplate;
				fireworkController.FireworksBlowSound = _fireworksBlowSound;
				fireworkController.FireworksFizzSound = _fireworksFizzSound;
				fireworkController.FireworksWhineSound = _fireworksWhineSound;
				fireworkController.FireworksReverb = _fireworksReverb;
				fireworkController.FireworksBus = _fireworksBus;
			}
			fireworkController.Fire();
		}
	}
}
