/// <summary>
/// A magazine of one ammo type in the loadout menu.
/// </summary>
public class AmmoEntry : ItemEntry
{
	public AmmunitionType ammoType;
}
