/// <summary>
/// How a filter sweeps between its start and end cutoffs: EqPwr in log space, Linear straight.
/// </summary>
public enum TransitionCurve
{
	EqPwr,
	Linear
}
