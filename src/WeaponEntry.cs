/// <summary>
/// A weapon in the loadout menu.
/// </summary>
public class WeaponEntry : ItemEntry
{
	public WeaponType weaponType;
}
