/*
 * Runs the in-game hacking console shown through NGUI. Awake parses the fileSystem XML into a
 * folder tree rooted at the first Documents element, registers the command help texts, picks a
 * random username and password, resets the suspicious-meter material and then calls
 * BringUpConsole. Every posting method funnels into AddTextToUITextList, which appends one entry
 * to the UITextList beside the tagged consoleLabel and snaps the scrollbar to the bottom. Colors
 * come from ConsoleColors as an NGUI markup prefix and are closed with endColorTag.
 * consoleTextWritten holds only the most recently posted text, not the whole log, and
 * BringUpConsole must run before any post because it sets nguiConsoleTextList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

/// <summary>
/// This class handles the ingame console after launching a malware.
/// It contains commands like cd, dir ect...
/// These commands are used to progress and unlock folders to the final hard drive.
/// </summary>
public class ConsoleWindow : Photon.MonoBehaviour
{
	public UILabel ConsoleTextLabel;
	public UIScrollBar scrollbarConsole; 
	public string IPAddress = "192.168.1.55";
	public TextAsset fileSystem;
	public GUIStyle timeTextStyle;
	public GUIStyle textStyle;
	public GUIStyle windowStyle;

    /*---- Change in Game -----*/
    public string[] usernames;
    public string[] passwords;
	public Material suspiciousMeter;

	/// <summary>
	/// Set in Awake; with several consoles in a scene, the one that woke last is the one reachable
	/// here.
	/// </summary>
	public static ConsoleWindow instance;

    float alphaCutoffThreshold = 0.39f;

    string currentUsername = string.Empty;
    string currentPassword = string.Empty;

	UILabel nguiConsoleText;
	UITextList nguiConsoleTextList;
	UILabel nguiConsoleInput;
	int numberOflines;

    //a dictionary of commands available to the user
    Dictionary<string, string> commands = new Dictionary<string, string>();

    //Holds the text that is displayed
    string consoleTextWritten = string.Empty;

    /// <summary>
    /// Parsed file-system tree; currentFolder points into it, and folderPath starts with just the
    /// Documents root.
    /// </summary>
    XmlDocument XMLDoc;
    XmlNode currentFolder;
    List<XmlNode> folderPath;


    string square = "[]";
    /// <summary>
    /// Closes the color opened by the ConsoleColors prefix, so a colored post does not tint later
    /// text.
    /// </summary>
    string endColorTag = "[-]";
	
	void Awake()
	{
		instance = this;
		
        folderPath = new List<XmlNode>();
        XMLDoc = new XmlDocument();
        // LoadXml throws XmlException on text that is not well-formed, which stops Awake before
        // any command is registered.
        XMLDoc.LoadXml(fileSystem.text);


        // Item(0) returns null when no Documents element exists, and that null then becomes the
        // first folderPath entry.
        currentFolder = XMLDoc.GetElementsByTagName("Documents").Item(0);
        folderPath.Add(currentFolder);

        // Dictionary.Add throws on a repeated key, so each command name may appear only once here.
        commands.Add("cd", "Change directory");
        commands.Add("dir", "Show directory contents");
        commands.Add("back", "Go to previous directory");
        commands.Add("open", "Open the contents from the current file");
        commands.Add("copy", "Copy A to B");
        commands.Add("exit", "Close the console");


        // Random.Range with int arguments excludes the upper bound, so three usernames give index
        // 0, 1 or 2. An empty array gives index 0 and an IndexOutOfRangeException. The username
        // and password are picked independently.
        currentUsername = usernames[Random.Range(0, usernames.Length)];
        currentPassword = passwords[Random.Range(0, passwords.Length)];

		// Writes to the material asset itself, so every renderer using suspiciousMeter sees the
		// reset cutoff.
		suspiciousMeter.SetFloat("_Cutoff", 1f);
		
		BringUpConsole();
	}
	
    void Start()
    {
		ConsoleTextLabel.pivot = UIWidget.Pivot.BottomLeft;
    }

	
	public void BringUpConsole()
	{
        //This is the ngui stuff
		nguiConsoleText = GameObject.FindGameObjectWithTag("consoleLabel").GetComponent<UILabel>();

        // GetComponent yields null when the tagged object has no UILabel. Returning here leaves
        // nguiConsoleTextList unset, so no post can reach the list until a later call succeeds.
        if (nguiConsoleText == null)
        {
            Debug.LogWarning("Console window cannot find game object with tag consoleLabel");
            return;
        }

		// The UITextList sits on the label's parent object, not on the label itself.
		nguiConsoleTextList = nguiConsoleText.gameObject.transform.parent.gameObject.GetComponent<UITextList>();

		// Each call starts from an empty list, so after it the header below is the only entry.
		ClearText();
        //If there is no text


        if (consoleTextWritten == string.Empty)
        {
			string textColor = ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.HackingToolMessage);
			
		    consoleTextWritten = textColor + "USGOVT Mobile Surveillance Suite V1.6.2 (C) LA SYSTEMS." + endColorTag + "\n" + textColor + "BlueOS :: POST complete. Connection established." + endColorTag + "\n";
			AddTextToUITextList(consoleTextWritten);
        }
        
		nguiConsoleText.pivot = UIWidget.Pivot.BottomLeft;

        consoleTextWritten = string.Empty;
	}
	
	void Update()
	{
		// Re-applies the bottom-left pivot every frame, so any change to it is undone by the next
		// frame.
		if(ConsoleTextLabel.pivot != UIWidget.Pivot.BottomLeft)
		{
			ConsoleTextLabel.pivot = UIWidget.Pivot.BottomLeft;
		}
	}

  
	
	/// <summary>
	/// Works only on consoleTextWritten, not on the displayed list. Split always returns at least
	/// one element, so RemoveAt is safe. For example, "a", newline, "b", newline splits into a, b
	/// and an empty string; dropping the empty one leaves "a", newline, "b". An empty string stays
	/// empty.
	/// </summary>
	public void RemoveLastLine()
	{
		string[] Lines = consoleTextWritten.Split('\n');

        List<string> secondLines = new List<string>();
        for (int i = 0; i < Lines.Length; i++)
            secondLines.Add(Lines[i]);


        secondLines.RemoveAt(secondLines.Count - 1);


        consoleTextWritten = string.Join("\n", secondLines.ToArray());
	}

	//Use this for comands
    public void PostNewLineText(string text)
    {
        // Stores and posts the text as given, with no color prefix or end tag.
        consoleTextWritten = text;

        if (nguiConsoleText == null) nguiConsoleText = GameObject.FindGameObjectWithTag("consoleLabel").GetComponent<UILabel>();

		AddTextToUITextList(consoleTextWritten);
    }
	
	/// <summary>
	/// With replicate set, the line goes through photonView to every client, this one included, so
	/// it is not also posted locally. The enum is passed as its int value, and PostNewLine casts it
	/// back.
	/// </summary>
	public void PostNewLineText(string text, ConsoleColors.ConsoleColor consoleColor, bool replicate=false)
	{
		if(replicate==false)
			PostNewLine(text,(int)consoleColor);
		else 
			this.photonView.RPC("PostNewLine", PhotonTargets.All,text,(int)consoleColor);
	}
	
	[RPC]
	private void PostNewLine(string text, int consoleColorInt)
	{	
		ConsoleColors.ConsoleColor consoleColor = (ConsoleColors.ConsoleColor)consoleColorInt;
        string textColor = ConsoleColors.GetConsoleColor(consoleColor);

        // Wraps the text in its color prefix and endColorTag before posting.
        consoleTextWritten = textColor + text + endColorTag;

        if (nguiConsoleText == null) nguiConsoleText = GameObject.FindGameObjectWithTag("consoleLabel").GetComponent<UILabel>();

		AddTextToUITextList(consoleTextWritten);
		
    }
	
    //This is mainly used for the auto scrolling text in main mission
	//Test of coloring text
    public void PostText(string text, ConsoleColors.ConsoleColor consoleColor)
    {
        string textColor = ConsoleColors.GetConsoleColor(consoleColor);
        // The stored text keeps the end tag but not the color prefix, which is added only to the
        // posted entry.
        consoleTextWritten = text + endColorTag;
		
		AddTextToUITextList(textColor + consoleTextWritten);
    }
	
	private void AddTextToUITextList(string textToPost)
	{
		nguiConsoleTextList.Add(textToPost);
		// A value of 1 moves the scrollbar to its end, so the newest line is in view.
		scrollbarConsole.value = 1f;
	}

	/// <summary>
	/// Removes the given number of paragraphs, counted from the newest end of the list.
	/// </summary>
	public void ClearText(int paragraphFromTheEnd)
	{
		nguiConsoleTextList.RemoveParagraphFromEnd(paragraphFromTheEnd);
	}
	
	public void ClearText()
	{
		nguiConsoleTextList.Clear();
	}
	
	/// <summary>
	/// Edits the label text directly, bypassing the UITextList. It cuts as many characters from the
	/// end as the new text has and then appends the colored text. For new text "04", the last 2
	/// characters are removed before the color prefix, "04" and the end tag are added. The label
	/// must already hold at least text.Length characters, or String.Remove throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void PostCounterText(string text, ConsoleColors.ConsoleColor consoleColor)
	{
		string textColor = ConsoleColors.GetConsoleColor(consoleColor);
		
		nguiConsoleText.text = nguiConsoleText.text.Remove(nguiConsoleText.text.Length - text.Length, text.Length);
		nguiConsoleText.text = nguiConsoleText.text + textColor + text + endColorTag;
	}
	
}
