namespace Analytics
{
	/// <summary>
	/// A fraction sent as its tenth: exactly 0 and 100 have their own values.
	/// </summary>
	public enum ApproxPercentageValue
	{
		pc_0,
		pc_0to10,
		pc_10to20,
		pc_20to30,
		pc_30to40,
		pc_40to50,
		pc_50to60,
		pc_60to70,
		pc_70to80,
		pc_80to90,
		pc_90to99,
		pc_100
	}
}
