using UnityEngine;

// Kind of a hybrid config/data storage class and factory.
// For editor use, enemy spawners are represented by this guy,
// who can populate an appropriate AIData object upon deployment
public abstract class AISpawnerEnemy : AISpawner
{
    public EnemySpawnerType spawnerType;

    [Space(20)] public WeaponType initialWeapon;
    public bool weaponSilenced;
    public bool agitatedPatrol;
    public bool ignoreCuriousInvestigations;
    public bool dropWeaponWhenDead = true;

    public static int voiceSetCounter = 0;

    /// <summary>
    /// Hands out letters from 'A' in turn across every spawner through the shared static counter.
    /// For example, with 4 sets the calls give A, B, C, D, A, and so on. The order depends on spawn
    /// order.
    /// </summary>
    protected string VoiceSetSuffix(int nVoiceSets)
    {
        int charIndex = 65 + (voiceSetCounter % nVoiceSets);
        char voiceChar = (char)charIndex;
        voiceSetCounter++;
        return voiceChar.ToString();
    }
}
