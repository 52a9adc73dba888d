// Stand-in for Colorful: CC_Levels, its settings held.
public class CC_Levels : CC_Base
{
	/// <summary>
	/// Every field starts at 0 here; Colorful starts the maxima at 255 and the gammas at 1.
	/// </summary>
	public int mode;
	public float inputMinL;
	public float inputMaxL;
	public float inputGammaL;
	public float inputMinR;
	public float inputMaxR;
	public float inputGammaR;
	public float inputMinG;
	public float inputMaxG;
	public float inputGammaG;
	public float inputMinB;
	public float inputMaxB;
	public float inputGammaB;
	public float outputMinL;
	public float outputMaxL;
	public float outputMinR;
	public float outputMaxR;
	public float outputMinG;
	public float outputMaxG;
	public float outputMinB;
	public float outputMaxB;
}
