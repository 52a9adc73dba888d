// Stand-in for Colorful: CC_DoubleVision, its displacement held.
using UnityEngine;

public class CC_DoubleVision : CC_Base
{
	public Vector2 displace;
}
