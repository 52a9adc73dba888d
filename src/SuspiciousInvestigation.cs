using UnityEngine;

/*	SuspiciousInvestigation
 *
 *	Since we only know the position (or latest sound hear area) in
 *	order to check out the situation, this class needs a position to
 *	store in.
 */
public class SuspiciousInvestigation
{
	/// <summary>
	/// Set only by the constructor.
	/// </summary>
	public Vector3 position { get; private set; }

	public SuspiciousInvestigation(Vector3 position)
	{
		this.position = position;
	}
}
