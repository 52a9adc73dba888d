/// <summary>
/// One weapon's damage for each ammo type. A penetration is the share of the damage that goes
/// through body armour (0.6 turns 50 damage into 30).
/// </summary>
public class AmmoInfo
{
	public float ballDamage;
	public float ballPenetration;
	public float apDamage;
	public float apPenetration;
	public float salvoDamage;
	public float salvoPenetration;
	public float uraniumDamage;
	public float uraniumPenetration;
}
