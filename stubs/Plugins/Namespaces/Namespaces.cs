// Stand-in for the plugins whose namespaces the scripts only import (A* Pathfinding, Lean Pool, PoolManager, InControl, Prime31): one placeholder type each, so the namespace exists.
namespace Pathfinding
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Pathfinding.RVO
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Pathfinding.Behave
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Lean.Pool
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace PathologicalGames
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace InControl
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Prime31
{
	internal static class NamespacePlaceholder
	{
	}
}
