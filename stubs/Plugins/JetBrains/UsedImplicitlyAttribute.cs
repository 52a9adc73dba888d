// Stand-in for JetBrains.Annotations' UsedImplicitly: marks members used by reflection. In the global namespace, as FootSteps.cs uses it with no using.
using System;

[AttributeUsage(AttributeTargets.All)]
public sealed class UsedImplicitlyAttribute : Attribute
{
}
