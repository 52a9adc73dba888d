// Stand-in for NGUI: UISpriteAnimation, holds the name prefix of the sprite frames it plays (no atlas frames here).
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = "";
}
