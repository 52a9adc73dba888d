/// <summary>
/// Turns the markup of localized text into NGUI colour codes.
/// </summary>
public static class TextManipulation
{
	private const string INPUT_TAG_ENTER = "[input]";
	private const string INPUT_TAG_EXIT = "[/input]";

	/// <summary>
	/// Replaces each "[input]Action[/input]" with the key bound to that action, in the colour
	/// hexColor ("rrggbb"), e.g. "[ffffff]E[-]".
	/// </summary>
	public static void ProcessTagsInText(ref string text, string hexColor)
	{
		int start = text.IndexOf(INPUT_TAG_ENTER);
		while (start >= 0)
		{
			int end = text.IndexOf(INPUT_TAG_EXIT, start + INPUT_TAG_ENTER.Length);
			if (end < 0)
				break;

			string action = text.Substring(start + INPUT_TAG_ENTER.Length, end - start - INPUT_TAG_ENTER.Length);
			string key = "[" + hexColor + "]" + LAInput.GetText(action) + "[-]";
			text = text.Substring(0, start) + key + text.Substring(end + INPUT_TAG_EXIT.Length);
			start = text.IndexOf(INPUT_TAG_ENTER, start + key.Length);
		}
	}
}
