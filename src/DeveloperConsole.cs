/*
 * Keeps an F1-toggled IMGUI console window that survives scene loads, lists text lines and takes
 * typed input. Each window draw walks every stored line and leaves processed set to the newest
 * one. Update compares that line with fixed command words and appends a reply line. Pressing Enter
 * with text in the field appends that text.
 */
using UnityEngine;

public class DeveloperConsole : MonoBehaviour
{
    private string startText;
    private Rect consolewindow = new Rect(0, 0, 375, 200);
    /// <summary>
    /// Holds strings that are cast back when drawn; lines are only ever added.
    /// </summary>
    private System.Collections.ArrayList consoleInput = new System.Collections.ArrayList();
    private string inputField = string.Empty;
    private Vector2 scrollPosition;
    private bool developerconsole = false;
    /// <summary>
    /// Null until the window is first drawn.
    /// </summary>
    private string processed;
    private GameObject objectAICentralManager;

    private void Awake()
    {
        // Keeps the console and its lines across scene loads.
        DontDestroyOnLoad(transform.gameObject);
        startText = "# Developer console version 1.0.0.1";
    }

    private void Start()
    {
        ConsoleText(startText);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            if (!developerconsole)
            {
                developerconsole = true;
            }
            else
            {
                developerconsole = false;
            }
        }

        // Matches against the newest line as of the last window draw, so a typed command is seen
        // only after the window has drawn it.
        switch (processed)
        {
            case "iamjasonbourne":
                ConsoleText("# God mode not yet implemented");
                break;
            case "iamethanhunt":
                ConsoleText("# Invisibility mode not yet implemented");
                break;
            case "iambryanmills":
                ConsoleText("# Perfect accuracy not yet implemented");
                break;
            case "iamharrytasker":
                ConsoleText("# Infinite ammo not yet implemented");
                break;
            case "iamjamesbond":
                ConsoleText("# Unrestricted gadgets mode not yet implemented");
                break;
            default:
                break;
        }
    }

    private void OnGUI()
    {
        if (developerconsole)
        {
            // The window id is 1, and keeping the returned rect keeps the position the user
            // dragged it to.
            consolewindow = GUI.Window(1, consolewindow, ConsoleWindow, "Developer console");
        }
    }

    void ConsoleWindow(int id)
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        foreach (var item in consoleInput)
        {
            processed = (string)item;
            GUILayout.BeginHorizontal();
            GUILayout.Label((string)item);
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        // Enter is checked before the text field is drawn, so the typed text is stored and cleared
        // in the same pass; an empty field is ignored.
        if (Event.current.character == '\n' && Event.current.type == EventType.KeyDown && inputField.Length > 0)
        {
            ConsoleText(inputField);
            inputField = string.Empty;
        }
        inputField = GUILayout.TextField(inputField);
        // With no rect given, the whole window acts as the drag handle.
        GUI.DragWindow();
    }

    private void ConsoleText(string text)
    {
        consoleInput.Add(text);
    }
}
