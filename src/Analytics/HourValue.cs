namespace Analytics
{
	/// <summary>
	/// The hour of the day, sent by name; each value is its hour (0 to 23).
	/// </summary>
	public enum HourValue
	{
		h00 = 0,
		h01 = 1,
		h02 = 2,
		h03 = 3,
		h04 = 4,
		h05 = 5,
		h06 = 6,
		h07 = 7,
		h08 = 8,
		h09 = 9,
		h10 = 10,
		h11 = 11,
		h12 = 12,
		h13 = 13,
		h14 = 14,
		h15 = 15,
		h16 = 16,
		h17 = 17,
		h18 = 18,
		h19 = 19,
		h20 = 20,
		h21 = 21,
		h22 = 22,
		h23 = 23
	}
}
