/*
 * Drives the game frame by frame through PlayerLoop to check the chat cheats, the developer
 * console and the F8 debug capture, each test ending with NoExceptions on the error log. The
 * constructor sends standard output to a StringWriter, and the explicit Dispose puts it back
 * before running GameTest's cleanup. Chat helpers open the chat with T, set the input, press
 * Return and read the label's last line. ConsoleLines reads the console's private line list by
 * reflection.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>L: cheats typed into the agent's chat (J61), the developer console and the QA capture (J62).</summary>
public class DevToolsTests : GameTest, IDisposable
{
	/// <summary>
	/// Takes what the game writes to standard output while a test runs.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// Standard output as it was before the constructor, restored on disposal.
	/// </summary>
	readonly TextWriter stdout = Console.Out;

	public DevToolsTests()
	{
		// Runs after GameTest's constructor, which has already redirected Console.Error.
		Console.SetOut(log);
	}

	/// <summary>
	/// xUnit disposes through IDisposable, so this re-implementation runs instead of GameTest's
	/// public Dispose.
	/// </summary>
	void IDisposable.Dispose()
	{
		Console.SetOut(stdout);
		// Binds to GameTest's public Dispose, not back to this explicit method, so there is no
		// recursion.
		Dispose();
	}

	/// <summary>A solo game of a challenge map, its agent on the ground.</summary>
	static void ChallengeMap()
	{
		Solo("CM_Corporate", () =>
		{
			// The box is 1 high with its centre at -0.5, so its top face lies at y 0.
			var ground = new GameObject("Ground", typeof(BoxCollider));
			ground.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
		});
	}

	static AgentTextChatManager Chat
	{
		get { return AgentTextChatManager.instance; }
	}

	/// <summary>Opens the chat with its key (T), types the line and lets Return go.</summary>
	static void Type(string line)
	{
		// Two frames after T let the chat open before the input is set, and two more after Return
		// let the line be handled.
		PlayerLoop.PressKey(KeyCode.T);
		PlayerLoop.Run(2);
		Chat.InputControl.value = line;
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.Run(2);
	}

	static string LastLine
	{
		// Splits the label on newlines and takes the last piece; an empty label gives "".
		get { return Chat.UiTextList.textLabel.text.Split('\n').Last(); }
	}

	[Fact]
	public void J61_TypeCheatInChat_SetsTheStoryFlagAndAnswersInChat()
	{
		ChallengeMap();
		Type("/skipmexico");
		Assert.True(GlobalStoryDictionary.instance.GetBool("Mission00_Done"));
		Assert.Equal("[007de6]Mission00_Done set to true[-]", LastLine);
		// After a cheat the chat closes and its input is cleared, but the window object stays
		// active.
		Assert.False(Chat.IsEnabled);
		Assert.Equal("", Chat.InputControl.value);
		Assert.True(Chat.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void J61_SetGlobalAndLocal_RefuseAchievementKeysAndBadSyntax_StoreIntsAndStrings()
	{
		ChallengeMap();
		Type("/setglobal ACH_Ghost true");
		Assert.Equal("[FF0000]Nice idea, but you'll have to try marginally harder than that[-]", LastLine);
		Assert.False(GlobalStoryDictionary.instance.HasKey("ACH_Ghost"));
		// A refused line keeps the chat open, so the next line is typed straight in and sent with
		// Return, without T.
		Assert.True(Chat.IsEnabled);

		Chat.InputControl.value = "/setglobal AlarmsRaised 3";
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.Run(2);
		// The value 3 is stored as an int.
		Assert.Equal(3, GlobalStoryDictionary.instance.GetInt("AlarmsRaised"));
		Assert.False(Chat.IsEnabled);

		// Two words after the key make a syntax error, and nothing is stored.
		Type("/setglobal Contact Jonas Berg");
		Assert.Equal("[FF0000]Invalid syntax for setglobal command![-]", LastLine);
		Assert.False(GlobalStoryDictionary.instance.HasKey("Contact"));

		Chat.InputControl.value = "/setlocal Contact Jonas";
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.Run(2);
		// With setlocal the value goes to the local dictionary as a string, and the global one
		// stays without the key.
		Assert.Equal("Jonas", LocalStoryDictionary.instance.GetString("Contact"));
		Assert.Equal("[007de6]Contact added to local dictionary as STRING with value Jonas[-]", LastLine);
		Assert.False(GlobalStoryDictionary.instance.HasKey("Contact"));
		NoExceptions();
	}

	[Fact]
	public void J61_OtherCodes_IgnoreCase_UnknownOnesAreEchoed_WipeNeedsSteam()
	{
		ChallengeMap();
		PlayerPrefs.SetString("Viking", "true");
		// Commands ignore case: /SpeedUp sets the time scale to 2 and /speeddown sets it back to
		// 1.
		Type("/SpeedUp");
		Assert.Equal(2f, Time.timeScale);
		Type("/speeddown");
		Assert.Equal(1f, Time.timeScale);

		Type("/xyzzy");
		Assert.Equal("[FF0000]/xyzzy is not a valid command![-]", LastLine);

		// No Steam client: nothing is wiped, though the answer says so.
		Type("/wipeuser");
		Assert.Equal("[007de6]Wiped user data[-]", LastLine);
		Assert.Equal("true", PlayerPrefs.GetString("Viking"));
		NoExceptions();
	}

	// The developer console's lines, as its window lists them.
	static string[] ConsoleLines()
	{
		DeveloperConsole console = UnityEngine.Object.FindObjectOfType<DeveloperConsole>();
		// consoleInput is a non-public instance field holding an ArrayList; if it is renamed,
		// GetField returns null and this throws.
		var lines = (ArrayList)typeof(DeveloperConsole).GetField("consoleInput", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(console);
		return lines.Cast<string>().ToArray();
	}

	static void TypeInConsole(string line)
	{
		// Each character goes in as a key event with KeyCode.None, then Return with '\n' submits
		// the line, and three frames let the reply be added.
		foreach (char c in line)
		{
			PlayerLoop.KeyEvent(KeyCode.None, c);
		}
		PlayerLoop.KeyEvent(KeyCode.Return, '\n');
		PlayerLoop.Run(3);
	}

	[Fact]
	public void J62_DeveloperConsole_F1OpensIt_ATypedLineGetsItsReply()
	{
		// The console comes with the first scene and stays.
		Load("StartLogo");
		// Gives the logo scene at most 600 frames to reach the lobby.
		RunUntil(() => Application.loadedLevelName == "Lobby", 600);
		PlayerLoop.Run(2);
		Assert.Equal(new[] { "# Developer console version 1.0.0.1" }, ConsoleLines());

		// Closed, it takes no typing.
		TypeInConsole("hello");
		// While the console is closed, only the version line is there.
		Assert.Single(ConsoleLines());

		// F1 opens the console, and one frame takes the key press.
		PlayerLoop.PressKey(KeyCode.F1);
		PlayerLoop.Run(1);
		TypeInConsole("hello");
		Assert.Equal(new[] { "# Developer console version 1.0.0.1", "hello" }, ConsoleLines());

		TypeInConsole("iamjasonbourne");
		// The typed line is listed first, then the console's reply.
		Assert.Equal(new[] { "# Developer console version 1.0.0.1", "hello", "iamjasonbourne", "# God mode not yet implemented" }, ConsoleLines());
		PlayerLoop.Run(5);
		// Five more frames add no lines, so the reply is not repeated.
		Assert.Equal(4, ConsoleLines().Length);
		NoExceptions();
	}

	[Fact]
	public void J62_PressF8InAMission_ZipsScreenshotSavesSettingsAndMissionDataIntoATimedFolder()
	{
		ChallengeMap();
		PlayerLoop.PressKey(KeyCode.F8);
		PlayerLoop.Run(2);

		// Assert.Single checks there is only one folder under the root whose name starts with
		// "20", and returns it.
		DirectoryInfo capture = Assert.Single(new DirectoryInfo(GamePaths.GetRootDirPath()).GetDirectories("20*"));
		// The capture folder holds only the zip.
		FileInfo zip = Assert.Single(capture.GetFiles());
		Assert.Equal("Debug_" + capture.Name + ".zip", zip.Name);
		using (ZipArchive archive = ZipFile.OpenRead(zip.FullName))
		{
			// An ordinal sort puts upper case before lower case, which is why the two ini files
			// come last.
			string[] names = archive.Entries.Select(entry => entry.Name).OrderBy(name => name, StringComparer.Ordinal).ToArray();
			// The profile's saves (its mission start save among them), the settings and the mission's state now.
			Assert.Equal(new[] { "Clandestine_" + capture.Name + ".png", "MissionDebugData.sav", "MissionStart.sav", "Profile.sav", "controls.ini", "settings.ini" }, names);
			// The settings entry must not be empty.
			Assert.True(archive.GetEntry("settings.ini").Length > 0);
		}
		NoExceptions();
	}
}
