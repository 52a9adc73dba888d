// Stand-in for Colorful: CC_HueSaturationValue, its settings held.
public class CC_HueSaturationValue : CC_Base
{
	public float saturation;
	public float value;
}
