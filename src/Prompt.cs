/// <summary>
/// This class is used to store a prompt string and its priority. So that the prompt can be displayed and removed when it comes to it.
/// </summary>
public class Prompt {
    /// <summary>
    /// Holds a localization id, not display text, so the shown text follows the selected language.
    /// </summary>
    public string textID; // contains the identifyable string fo a object in the localization manager, so that when picked up from XML the prompt will display in the currently selected localized language
    /// <summary>
    /// Lower numbers mean higher priority, so 0 outranks 5.
    /// </summary>
    public int priority; // the lower the higher the priority.

    // Constructor to assign values
    public Prompt(string textID, int priority)
    {
        this.textID = textID;
        this.priority = priority;
    }
}
