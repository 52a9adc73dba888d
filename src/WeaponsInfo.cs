using System.Collections.Generic;

/// <summary>
/// The stats of each weapon type: magazine capacity, handling and the damage of each ammo type.
/// </summary>
public class WeaponsInfo
{
	public class WeaponStats
	{
		public int ammoCapacity;
		public bool automatic;
		public bool concealable;
		/// <summary>
		/// Seconds between two shots.
		/// </summary>
		public float fireInterval;
		/// <summary>
		/// Spread in degrees when aiming still and at its widest.
		/// </summary>
		public float minInaccuracy;
		public float maxInaccuracy;
		/// <summary>
		/// How much each shot widens the spread.
		/// </summary>
		public float recoil;
		/// <summary>
		/// How many degrees a second the spread narrows again.
		/// </summary>
		public float handling;
		public AmmoInfo ammo;
	}

	public static readonly WeaponsInfo instance = new WeaponsInfo();

	private readonly Dictionary<WeaponType, WeaponStats> weaponStats = new Dictionary<WeaponType, WeaponStats>();

	private WeaponsInfo()
	{
		weaponStats.Add(WeaponType.SG551, new WeaponStats
		{
			ammoCapacity = 30, automatic = true, concealable = false, fireInterval = 0.1f,
			minInaccuracy = 1f, maxInaccuracy = 6f, recoil = 1.5f, handling = 4f,
			ammo = new AmmoInfo
			{
				ballDamage = 40f, ballPenetration = 0.5f, apDamage = 35f, apPenetration = 0.9f,
				salvoDamage = 60f, salvoPenetration = 0.3f, uraniumDamage = 60f, uraniumPenetration = 1f
			}
		});
		weaponStats.Add(WeaponType.SR1Vector, new WeaponStats
		{
			ammoCapacity = 18, automatic = false, concealable = true, fireInterval = 0.2f,
			minInaccuracy = 1f, maxInaccuracy = 5f, recoil = 1f, handling = 5f,
			ammo = new AmmoInfo
			{
				ballDamage = 35f, ballPenetration = 0.4f, apDamage = 30f, apPenetration = 0.8f,
				salvoDamage = 50f, salvoPenetration = 0.2f, uraniumDamage = 50f, uraniumPenetration = 1f
			}
		});
		weaponStats.Add(WeaponType.RugerMKII, new WeaponStats
		{
			ammoCapacity = 10, automatic = false, concealable = true, fireInterval = 0.2f,
			minInaccuracy = 0.5f, maxInaccuracy = 4f, recoil = 0.5f, handling = 6f,
			ammo = new AmmoInfo
			{
				ballDamage = 25f, ballPenetration = 0.2f, apDamage = 20f, apPenetration = 0.6f,
				salvoDamage = 35f, salvoPenetration = 0.1f, uraniumDamage = 40f, uraniumPenetration = 0.9f
			}
		});
		weaponStats.Add(WeaponType.Grishin1911, new WeaponStats
		{
			ammoCapacity = 7, automatic = false, concealable = true, fireInterval = 0.25f,
			minInaccuracy = 1f, maxInaccuracy = 5f, recoil = 2f, handling = 4f,
			ammo = new AmmoInfo
			{
				ballDamage = 45f, ballPenetration = 0.4f, apDamage = 40f, apPenetration = 0.8f,
				salvoDamage = 60f, salvoPenetration = 0.2f, uraniumDamage = 60f, uraniumPenetration = 1f
			}
		});
	}

	public WeaponStats GetWeaponStats(WeaponType weaponType)
	{
		return weaponStats[weaponType];
	}

	public AmmoInfo GetAmmoStats(WeaponType weaponType)
	{
		return weaponStats[weaponType].ammo;
	}
}
