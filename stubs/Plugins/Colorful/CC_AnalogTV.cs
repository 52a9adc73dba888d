// Stand-in for Colorful: CC_AnalogTV, which the scripts only turn on and off.
public class CC_AnalogTV : CC_Base
{
}
