/*
 * Empty MonoBehaviour; it declares no fields, methods or behaviour.
 */
using UnityEngine;


public class KeybindingButtonManager : MonoBehaviour
{
}
