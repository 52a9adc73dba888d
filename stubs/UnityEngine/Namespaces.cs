// Stand-in for the Unity engine: the namespaces UnityEngine.UI and UnityEngine.Events, which the scripts import but take no type from.
namespace UnityEngine.UI
{
	// a namespace needs a type to be seen from the game's assembly
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.Events
{
	internal static class NamespaceMarker
	{
	}
}
