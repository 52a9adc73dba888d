// Stand-in for the Unity engine: HostData, a game listed by the legacy MasterServer (never connected here, so none is listed).
namespace UnityEngine
{
	public sealed class HostData
	{
	}
}
