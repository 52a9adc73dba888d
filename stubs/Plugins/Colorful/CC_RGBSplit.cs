// Stand-in for Colorful: CC_RGBSplit, its settings held.
public class CC_RGBSplit : CC_Base
{
	public float amount;
	public float angle;
}
