// Stand-in for Sonic Ether's SSAO effect, which the scripts only turn on and off.
using UnityEngine;

public class SESSAO : MonoBehaviour
{
}
