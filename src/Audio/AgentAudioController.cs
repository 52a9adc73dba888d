/*
 * Plays agent-related sound effects in response to static game events: object pickups, hotbar slot
 * selection, smoke grenade triggers and metal detector triggers. Only the component on the same
 * object as AudioManager.Instance stays; any other copy destroys itself in Awake before
 * subscribing. Three inspector arrays map gadget, pickable object and intel types to cues, and the
 * handlers search them in order and play the first match. A scene refresh re-arms the hotbar skip
 * flag and hooks each metal detector then present in the scene.
 */
using System;
using UnityEngine;
using Audio;
using Audio.Interpolation;


namespace Audio
{
	public class AgentAudioController : MonoBehaviour
	{
		#region Structures

		/// <summary>
		/// Pairs a gadget type with the cue played when a hotbar slot holding that gadget is
		/// selected.
		/// </summary>
		[Serializable]
		private struct GadgetTypeAudioAssetLink
		{
			public GadgetType GadgetType;
			public SECTR_AudioCue AudioAsset;
		}

		[Serializable]
		private struct PickableObjectAudioAssetLink
		{
			public PickableObjectType PickableObjectType;
			public SECTR_AudioCue AudioAsset;
		}

		[Serializable]
		private struct IntelObjectAudioAssetLink
		{
			public IntelObject IntelObjectType;
			public SECTR_AudioCue AudioAsset;
		}

		#endregion

		#region Serialized Variables

		/// <summary>
		/// Searched in order by OnHotbarSlotSelected; the first entry with a matching GadgetType
		/// wins, and a type with no entry plays nothing.
		/// </summary>
		[SerializeField]
		private GadgetTypeAudioAssetLink[] _gadgetEquipSounds;

		[SerializeField]
		private PickableObjectAudioAssetLink[] _pickableObjectSounds;

		[SerializeField]
		private IntelObjectAudioAssetLink[] _pickableIntelSounds;
		
		[SerializeField]
		private SECTR_AudioCue _metalDetectorSound;

		[SerializeField]
		private SECTR_AudioCue _smokeDeployedSound;

		[SerializeField]
		private SECTR_AudioCue _intelPickedUpMessageSound;

		#endregion

		#region Protected Functions

		/// <summary>
		/// Set only after the singleton check passes, so OnDestroy removes only the handlers that
		/// Awake actually added.
		/// </summary>
		private bool _hasInitialized = false;
		/// <summary>
		/// Cleared on every scene refresh so that the first hotbar selection afterwards is
		/// swallowed without a sound.
		/// </summary>
		private bool _playedFirstHotbarSound = false;

		protected void Awake()
		{
			// A controller not sitting on the AudioManager singleton's object removes itself here,
			// so only one copy subscribes to the static events.
			if(AudioManager.Instance != GetComponent<AudioManager>()) {
				Destroy(this);
				return;
			}
			_hasInitialized = true;

			// Null arrays become empty ones so the handlers' loops can read Length without null
			// checks.
			if(_gadgetEquipSounds == null) {
				_gadgetEquipSounds = new GadgetTypeAudioAssetLink[0];
			}
			if(_pickableObjectSounds == null) {
				_pickableObjectSounds = new PickableObjectAudioAssetLink[0];
			}
			if(_pickableIntelSounds == null) {
				_pickableIntelSounds = new IntelObjectAudioAssetLink[0];
			}
			
			// These are static events, so each subscription here is matched by a removal in
			// OnDestroy.
			AudioManager.OnRefreshSceneEvent += OnRefreshSceneEvent;
			PickableIObject.OnObjectPickedUp += OnObjectPickedUp;
			HotbarSlot.OnHotbarSlotSelected += OnHotbarSlotSelected;
			SmokeGrenadeTrigger.OnSmokeGrenadeTriggered += OnSmokeGrenadeTriggered;
		}

		protected void OnDestroy()
		{
			if(!_hasInitialized) {
				return;
			}
			
			AudioManager.OnRefreshSceneEvent -= OnRefreshSceneEvent;
			PickableIObject.OnObjectPickedUp -= OnObjectPickedUp;
			HotbarSlot.OnHotbarSlotSelected -= OnHotbarSlotSelected;
			SmokeGrenadeTrigger.OnSmokeGrenadeTriggered -= OnSmokeGrenadeTriggered;
		}

		private void OnObjectPickedUp(PickableIObject pickableIObject)
		{
			Debug.Log ("Object picked up: " + pickableIObject.name);
			
			//// Special case for intel....
			if(pickableIObject.pickableType == PickableObjectType.Intel) {
				// An Intel-type object that is not an IntelPickupIObject plays nothing and does
				// not fall back to the general pickable table.
				var intel = pickableIObject as IntelPickupIObject;
				if(intel == null) {
					return;
				}
				for(var i = 0; i < _pickableIntelSounds.Length; i++) {
					if(_pickableIntelSounds[i].IntelObjectType == intel.intelObjectType) {
						JallaTec.Factory.NewWithHighestPriority(_pickableIntelSounds[i].AudioAsset)
							.SetAudioBus(AudioBusManager.GetLevelSFXBus())
							.InstantiateAndPlay();
						break;
					}
				} 
			//// Default case for the rest of object types
			} else {
				for(var i = 0; i < _pickableObjectSounds.Length; i++) {
					if(_pickableObjectSounds[i].PickableObjectType == pickableIObject.pickableType) {
						JallaTec.Factory.NewWithHighestPriority(_pickableObjectSounds[i].AudioAsset)
							.SetAudioBus(AudioBusManager.GetLevelSFXBus())
							.InstantiateAndPlay();
						break;
					}
				}
			}
		}

		private void OnRefreshSceneEvent(AudioManager audioManager)
		{
			if(AgentHUDManager.instance == null) {
				return;
			}

			//// We don't want to play the sound when just starting to play back,
			//// but due to the current system design,
			//// I don't know any better way than to lock it with this
			_playedFirstHotbarSound = false;

			// Detectors are found by a scene-wide search at refresh time, so only detectors
			// present at that moment get the handler.
			var metalDetectors = FindObjectsOfType<MetalDetectorTriggerIObject>();
			for(var i= 0; i < metalDetectors.Length; i++) {
				metalDetectors[i].OnMetalDetectorTriggered += OnMetalDetectorTriggered;
			}
		}

		private void OnMetalDetectorTriggered(MetalDetectorTriggerIObject metalDetectorTriggerIObject, bool isServer)
		{
			// Parented to the detector's transform so the sound is placed at it, and built with
			// New rather than the highest-priority factory used elsewhere here.
			JallaTec.Factory.New(_metalDetectorSound)
				.SetAudioBus(AudioBusManager.GetLevelSFXBus())
				.SetParent(metalDetectorTriggerIObject.transform)
				.InstantiateAndPlay();
		}

		private void OnHotbarSlotSelected(HotbarSlot hotbarSlot)
		{
			// Example: after a refresh the flag is false, so the first selection only sets it to
			// true; the second and later selections look up and play their gadget sound.
			if(!_playedFirstHotbarSound) {
				_playedFirstHotbarSound = true;
				return;
			}

			// Equip sounds go to the agent SFX bus, while the other sounds in this class use the
			// level SFX bus.
			for(var i = 0; i < _gadgetEquipSounds.Length; i++) {
				if (_gadgetEquipSounds[i].GadgetType == hotbarSlot.GadgetType) {
					JallaTec.Factory.NewWithHighestPriority(_gadgetEquipSounds[i].AudioAsset)
						.SetAudioBus(AudioBusManager.GetAgentSFXBus())
						.InstantiateAndPlay();
					break;
				}
			}
		}

		private void OnSmokeGrenadeTriggered(SmokeGrenadeTrigger smokeGrenadeTrigger)
		{
			// We need to delay to wait after the audio bus gets relocated
			NInterpolatorPool.GetTimer(1f, (sender) => {
						JallaTec.Factory.NewWithHighestPriority(_smokeDeployedSound)
							.SetAudioBus(AudioBusManager.GetLevelSFXBus())
							.SetPosition(smokeGrenadeTrigger.transform.position)
							.SetTemplate("LONGRANGE")
							.InstantiateAndPlay();
			});
		}

		#endregion
	}
}
