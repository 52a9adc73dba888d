/*
 * Fetches tutorial text by tag from LocalizationTutorial and, for popups, turns it into
 * upper-cased text wrapped in color markup; the constants name the objective prefix and the two
 * shared button tags.
 */
using System;

public static class TutorialLocalization
{
	public const string TUTORIAL_OBJECTIVE_PREFIX = "Tutorial_";	
	public const string BUTTON_XML_CONFIRM = "PromptButtonConfirmation";
	public const string BUTTON_XML_DECLINE = "PromptButtonDecline";
	
	public static string GetText(string xmlTag)
	{
		return LocalizationTutorial.instance.TryGetLocalizedData (xmlTag);
	}
	
	public static string GetFormattedText(string xmlTag)
	{
		string text = GetText (xmlTag);
		
		// An empty lookup comes back as is, with no color markup added.
		if (text == string.Empty)
			return text;
		
		TextManipulation.ProcessTagsInText (ref text, "ffffff");
		
		// add color
		text = text.Insert (0, "[68ace1]");
		text = text.Insert (text.Length, "[-]");
		text = text.ToUpper ();
		return text;
	}
}
