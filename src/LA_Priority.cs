/// <summary>
/// AudioSource priorities, cast to int: 0 is the most important, 256 the least (128 by default).
/// </summary>
public enum LA_Priority
{
	Highest = 0,
	Maximum = 256
}
