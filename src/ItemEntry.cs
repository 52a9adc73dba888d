using UnityEngine;

/// <summary>
/// An item that can be picked in the loadout menu: a WeaponEntry, AmmoEntry or GadgetEntry.
/// </summary>
public class ItemEntry : MonoBehaviour
{
}
