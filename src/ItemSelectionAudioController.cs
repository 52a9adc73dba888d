/*
 * Plays a short cue whenever the ItemSelectionManager on the same GameObject adds or removes an
 * item, picking the cue by entry type: weapon, ammo or gadget. Handlers are attached in Awake and
 * detached in OnDestroy. Each cue is built fresh through JallaTec.Factory on the SFX bus, not
 * pausable and with a fixed 2D pan.
 */
using UnityEngine;

public class ItemSelectionAudioController : MonoBehaviour
{
	[SerializeField] private SECTR_AudioCue _weaponAddedSound;
	[SerializeField] private SECTR_AudioCue _weaponRemovedSound;
	[SerializeField] private SECTR_AudioCue _ammoAddedSound;
	[SerializeField] private SECTR_AudioCue _ammoRemovedSound;
	[SerializeField] private SECTR_AudioCue _gadgetAddedSound;
	[SerializeField] private SECTR_AudioCue _gadgetRemovedSound;

	private ItemSelectionManager _itemSelectionManager;

	private void Awake()
	{
		ItemSelectionManager itemSelectionManager = GetComponent< ItemSelectionManager >();
		// Without a manager nothing is subscribed, and _itemSelectionManager stays unset, so
		// OnDestroy skips unsubscribing.
		if ( !itemSelectionManager )
		{
			return;
		}

		itemSelectionManager.OnItemAdded += OnItemAdded;
		itemSelectionManager.OnItemRemoved += OnItemRemoved;

		_itemSelectionManager = itemSelectionManager;
	}

    private void OnDestroy()
    {
        if ( _itemSelectionManager )
        {
            _itemSelectionManager.OnItemAdded -= OnItemAdded;
            _itemSelectionManager.OnItemRemoved -= OnItemRemoved;
        }
    }

	private void OnItemAdded( ItemSelectionManager itemSelectionManager, ItemEntry itemEntry )
	{
		// Checks run in order and the first matching type wins; any other entry type plays
		// nothing.
		if ( itemEntry is WeaponEntry )
		{
			Play( _weaponAddedSound );
		}
		else if ( itemEntry is AmmoEntry )
		{
			Play( _ammoAddedSound );
		}
		else if ( itemEntry is GadgetEntry )
		{
			Play( _gadgetAddedSound );
		}
	}

	private void OnItemRemoved( ItemSelectionManager itemSelectionManager, ItemEntry itemEntry )
	{
		if ( itemEntry is WeaponEntry )
		{
			Play( _weaponRemovedSound );
		}
		else if ( itemEntry is AmmoEntry )
		{
			Play( _ammoRemovedSound );
		}
		else if ( itemEntry is GadgetEntry )
		{
			Play( _gadgetRemovedSound );
		}
	}

    private void Play( SECTR_AudioCue cue )
    {
        // A new instance is created and played on every call, so rapid item changes can overlap
        // their sounds.
        JallaTec.Factory.New( cue )
                  .SetAudioBus( AudioBusManager.GetSFXBus() )
                  .SetPausable( false )
                  .SetPan2D( -0.2f )
                  .InstantiateAndPlay();
    }
}
