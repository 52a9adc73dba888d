/*
 * Empty marker component; EvenOddManager looks it up to find each row's container.
 */
using UnityEngine;

public class EvenOddColoring : MonoBehaviour {
}
