// Stand-in for Sonic Ether's SE Natural Bloom & Dirty Lens, which the scripts only turn on and off.
using UnityEngine;

public class SENaturalBloomAndDirtyLens : MonoBehaviour
{
}
