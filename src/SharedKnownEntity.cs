/*
 * Creates a KnownEntity for this object in Awake; Init marks it armed if any child has a Weapon.
 */
using UnityEngine;

public class SharedKnownEntity : MonoBehaviour
{
    public KnownEntity knownEntity { get; private set; }

    public void Awake()
    {
        knownEntity = new KnownEntity();
    }

    public void Init()
    {
        knownEntity.armed = GetComponentInChildren<Weapon>() != null;
    }
}
