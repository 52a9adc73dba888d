// Stand-in for NGUI: UIFont, a label's bitmap font (no art here).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
