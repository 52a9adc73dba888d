// Stand-in for NGUI: UIWidgetContainer, the base of the controls that hold widgets.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
