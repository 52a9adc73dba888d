using System;

/// <summary>
/// An entry of FloorGroups.floorGroupList.
/// </summary>
[Serializable]
public class FloorGroup
{
}
