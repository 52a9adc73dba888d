/// <summary>
/// A play style tracked through a mission by the component PlayStyleTracker adds for it.
/// </summary>
public interface IPlayStyle
{
	/// <summary>
	/// Whether the mission, ended now, was played in this style.
	/// </summary>
	bool HasSucceeded();

	/// <summary>
	/// Whether the style can still be achieved; only those are kept in a save.
	/// </summary>
	bool IsStillValid();
}
