// Stand-in for NGUI: UIAtlas, the sprite atlas a sprite names its sprite in (no art here).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
