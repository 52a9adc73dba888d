// Stand-in for Colorful: the base of its colour effects, with the effect's shader; effects hold their settings and draw nothing.
using UnityEngine;

public class CC_Base : MonoBehaviour
{
	public Shader shader;
}
