using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>L: cheats typed into the agent's chat (J61) and the QA capture (J62).</summary>
public class DevToolsTests : GameTest, IDisposable
{
	readonly StringWriter log = new StringWriter();
	readonly TextWriter stdout = Console.Out;
	readonly TextWriter stderr = Console.Error;

	AgentTextChatManager chat;
	UILabel lines;

	public DevToolsTests()
	{
		Console.SetOut(log);
		Console.SetError(log);
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.isServer = true;
		GameInfo.isClient = false;
	}

	void IDisposable.Dispose()
	{
		Console.SetOut(stdout);
		Console.SetError(stderr);
		MissionFlowManager.gameHasStarted = false;
		Dispose();
	}

	/// <summary>
	/// A running mission as the chat sees it: the story dictionaries, the level info object with its
	/// cheat manager, and the agent's chat window with its input field and lines.
	/// </summary>
	void ChatScene()
	{
		MissionFlowManager.gameHasStarted = true;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);
		Active("StoryDictionaries", typeof(PhotonView), typeof(LocalStoryDictionary), typeof(GlobalStoryDictionary));
		GameObject info = Inactive("InfoLevel", typeof(CheatManager));
		info.tag = "InfoLevel";
		// Its own Update reads the HUD, which belongs to other jobs.
		info.GetComponent<CheatManager>().enabled = false;
		info.SetActive(true);

		GameObject window = Inactive("AgentTextChat", typeof(UITextList), typeof(AgentTextChatManager));
		chat = window.GetComponent<AgentTextChatManager>();
		lines = Active("Lines", typeof(UILabel)).GetComponent<UILabel>();
		lines.transform.parent = window.transform;
		chat.UiTextList = window.GetComponent<UITextList>();
		chat.UiTextList.textLabel = lines;
		chat.InputControl = Active("Input", typeof(UIInput)).GetComponent<UIInput>();
		chat.InputControl.transform.parent = window.transform;
		chat.InputControl.label = Active("Entry", typeof(UILabel)).GetComponent<UILabel>();
		chat.EntryLabel = chat.InputControl.label;
		window.SetActive(true);
		PlayerLoop.Run(1);
	}

	/// <summary>Opens the chat, types the line and lets Return go.</summary>
	void Type(string line)
	{
		chat.EnableChat();
		chat.InputControl.value = line;
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.Run(2);
	}

	string LastLine
	{
		get { return lines.text.Split('\n').Last(); }
	}

	[Fact]
	public void J61_TypeCheatInChat_SetsTheStoryFlagAndAnswersInChat()
	{
		ChatScene();
		Type("/skipmexico");
		Assert.True(GlobalStoryDictionary.instance.GetBool("Mission00_Done"));
		Assert.Equal("[007de6]Mission00_Done set to true[-]", LastLine);
		Assert.False(chat.IsEnabled);
		Assert.Equal("", chat.InputControl.value);
		Assert.True(chat.gameObject.activeSelf);
	}

	[Fact]
	public void J61_SetGlobalAndLocal_RefuseAchievementKeysAndBadSyntax_StoreIntsAndStrings()
	{
		ChatScene();
		Type("/setglobal ACH_Ghost true");
		Assert.Equal("[FF0000]Nice idea, but you'll have to try marginally harder than that[-]", LastLine);
		Assert.False(GlobalStoryDictionary.instance.HasKey("ACH_Ghost"));
		Assert.True(chat.IsEnabled);

		Type("/setglobal AlarmsRaised 3");
		Assert.Equal(3, GlobalStoryDictionary.instance.GetInt("AlarmsRaised"));
		Assert.False(chat.IsEnabled);

		Type("/setglobal Contact Jonas Berg");
		Assert.Equal("[FF0000]Invalid syntax for setglobal command![-]", LastLine);
		Assert.False(GlobalStoryDictionary.instance.HasKey("Contact"));

		Type("/setlocal Contact Jonas");
		Assert.Equal("Jonas", LocalStoryDictionary.instance.GetString("Contact"));
		Assert.Equal("[007de6]Contact added to local dictionary as STRING with value Jonas[-]", LastLine);
		Assert.False(GlobalStoryDictionary.instance.HasKey("Contact"));
	}

	[Fact]
	public void J61_OtherCodes_IgnoreCase_UnknownOnesAreEchoed_WipeNeedsSteam()
	{
		ChatScene();
		PlayerPrefs.SetString("Viking", "true");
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
	}

	[Fact]
	public void J62_PressF8_ZipsScreenshotProfileAndSettingsIntoATimedFolder()
	{
		ProfileManager.CreateNewCurrentProfile("Katya");
		SaveManager.SaveNewProfileData();
		// The options and key bindings write settings.ini and controls.ini as they wake.
		GameObject options = Inactive("Options", typeof(GameOptions), typeof(SetupDefaultKeys));
		options.GetComponent<GameOptions>().enabled = false;
		options.SetActive(true);
		Active("QADebugTool", typeof(QADebugTool));
		PlayerLoop.Run(1);

		PlayerLoop.PressKey(KeyCode.F8);
		PlayerLoop.Run(2);

		DirectoryInfo capture = Assert.Single(new DirectoryInfo(GamePaths.GetRootDirPath()).GetDirectories("20*"));
		FileInfo zip = Assert.Single(capture.GetFiles());
		Assert.Equal("Debug_" + capture.Name + ".zip", zip.Name);
		using (ZipArchive archive = ZipFile.OpenRead(zip.FullName))
		{
			string[] names = archive.Entries.Select(entry => entry.Name).OrderBy(name => name, StringComparer.Ordinal).ToArray();
			Assert.Equal(new[] { "Clandestine_" + capture.Name + ".png", "Profile.sav", "controls.ini", "settings.ini" }, names);
			Assert.True(archive.GetEntry("settings.ini").Length > 0);
		}
	}
}
