// Stand-in for Colorful: CC_ChannelMixer, its settings held.
public class CC_ChannelMixer : CC_Base
{
	public float redR;
	public float redG;
	public float redB;
	public float greenR;
	public float greenG;
	public float greenB;
	public float blueR;
	public float blueG;
	public float blueB;
	public float constantR;
	public float constantG;
	public float constantB;
}
