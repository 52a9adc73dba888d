// Stand-in for Unity's standard-assets image effects: the base of the post effects; effects hold their settings and draw nothing.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
}
