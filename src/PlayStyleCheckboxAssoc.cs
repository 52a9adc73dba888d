using System;

/// <summary>
/// A play style and the tick the mission selection shows when the mission was finished in it.
/// </summary>
[Serializable]
public class PlayStyleCheckboxAssoc
{
	public PlayStyle Style;
	public UISprite Checkbox;
}
