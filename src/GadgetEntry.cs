/// <summary>
/// A gadget in the loadout menu.
/// </summary>
public class GadgetEntry : ItemEntry
{
	public GadgetType gadgetType;
}
