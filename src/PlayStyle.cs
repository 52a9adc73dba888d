/// <summary>
/// The styles a mission can be played in. Each names the component that tracks it and the role
/// that keeps it in co-op; saved and localized by name ("PlayerStyle_" + name).
/// </summary>
public enum PlayStyle
{
	[PlayStyleTracker.StyleClass(typeof(PlayStyleAnonymous))]
	[PlayStyleTracker.StyleRole(GameRole.MC)]
	Anonymous,

	[PlayStyleTracker.StyleClass(typeof(PlayStyleBlitz))]
	[PlayStyleTracker.StyleRole(GameRole.Agent)]
	Blitz,

	[PlayStyleTracker.StyleClass(typeof(PlayStyleGhost))]
	[PlayStyleTracker.StyleRole(GameRole.Agent)]
	Ghost,

	[PlayStyleTracker.StyleClass(typeof(PlayStyleMacGyver))]
	[PlayStyleTracker.StyleRole(GameRole.Agent)]
	MacGyver,

	[PlayStyleTracker.StyleClass(typeof(PlayStylePacifist))]
	[PlayStyleTracker.StyleRole(GameRole.Agent)]
	Pacifist
}
