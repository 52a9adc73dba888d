// Stand-in for NGUI: UIAnchor, the object that holds a group of widgets at a side of the screen.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
