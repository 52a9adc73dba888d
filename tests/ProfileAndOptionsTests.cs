/*
 * Drives the game's real menus with simulated clicks, key presses and player-loop frames, then
 * checks what changed: profile saves on disk, settings.ini and controls.ini, PlayerPrefs, time
 * scale, network state and the loaded scene. Each test first sets up disk state, either with
 * ProfilesOnDisk or a hand-written ini file. It then loads a scene and acts on widgets found by
 * name, running frames with PlayerLoop.Run so that updates which land later are in place before
 * the asserts. Lobby fills the fields that hold the lobby's managers, so every helper that reads
 * menu, newProfile, nameInput or deleteButton needs Lobby to have run first. Console output goes
 * into log for the test's lifetime and is handed back in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>A: profiles (J2), options (J3), key bindings (J4), text in the chosen language (J5), the pause menu (J6), quitting and going back (J7), the credits (J8).</summary>
public class ProfileAndOptionsTests : RussiaTest
{
	/// <summary>
	/// Collects everything written to Console while this test instance lives. The first-start test
	/// passes it as the assertion message, so a missing save shows what the game printed.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// The console writer at construction time, kept so Cleanup can point Console back at it.
	/// </summary>
	readonly TextWriter stdout = Console.Out;

	/// <summary>
	/// Lobby's managers and widgets. Only Lobby sets them, so they are null in any test until Lobby
	/// has run.
	/// </summary>
	MainMenuLobbyManager menu;
	NewProfilePopupManager newProfile;
	PopupController newProfileWindow;
	UILabel nameInput;
	DeleteProfileButton deleteButton;

	public ProfileAndOptionsTests()
	{
		// Redirected in the constructor, so output from scene loading and setup inside the test
		// body lands in log.
		Console.SetOut(log);
	}

	protected override void Cleanup()
	{
		// Undoes the constructor's redirection.
		Console.SetOut(stdout);
		// cInput keeps its bindings for the whole run: put back what a rebinding changed.
		cInput.ResetInputs();
	}

	string SaveFolder
	{
		// Each profile is a ProfileN subfolder of this folder and holds a Profile.sav; ProfileSave
		// builds the full path.
		get { return Path.Combine(folder, "local", "Clandestine", "Saves"); }
	}

	// Profiles a former run left behind, each with its Profile.sav.
	static void ProfilesOnDisk(params string[] names)
	{
		foreach (string name in names)
		{
			// Makes each name the current profile in turn and writes its save. Profiles are
			// numbered in creation order: ProfilesOnDisk("A", "B") puts A in Profile0 and B in
			// Profile1, and the tests' PlayerPrefs values and folder deletions rely on this.
			ProfileManager.CreateNewCurrentProfile(name);
			SaveManager.SaveNewProfileData();
		}
		// Starts a new run afterwards, so the next scene finds these profiles on disk as an
		// earlier run's leftovers.
		NewRun();
	}

	static PopupController ShownPopup()
	{
		// Matches the popup prefab's clone by name. FindObjectsOfType only finds active objects,
		// so this returns null when no popup is open, and the co-op hacker test relies on that.
		return UnityEngine.Object.FindObjectsOfType<PopupController>().FirstOrDefault(p => p.gameObject.name == "PopupWindow(Clone)");
	}

	// Clicks OK or Cancel on the shown two-button popup.
	static void ClickPopup(bool ok)
	{
		// Assumes a popup is shown and uses its two-button set; with no popup this throws.
		PopupButtons buttons = ShownPopup().buttonOK_Cancel.GetComponent<PopupButtons>();
		(ok ? buttons.OK_Button : buttons.Cancel_Button).SendMessage("OnClick");
	}

	/// <summary>
	/// The game's main menu: the Lobby through the start's loader; the early-access notice is
	/// clicked away.
	/// </summary>
	void Lobby()
	{
		Load("Lobby");
		// Two frames are run so the lobby's start-up happens before its managers are looked up.
		PlayerLoop.Run(2);
		menu = UnityEngine.Object.FindObjectOfType<MainMenuLobbyManager>();
		newProfile = menu.newProfilePopup;
		newProfileWindow = newProfile.popupControlller;
		nameInput = newProfile.inputField;
		deleteButton = menu.deleteProfileButton;
		// The notice is clicked away before any test touches the menu, and the extra frame lets
		// that click take effect.
		GameObject.Find("EarlyAccessInfo").SendMessage("OnClick");
		PlayerLoop.Run(1);
	}

	// The widget of the shown options panel's row bound to the setting, under its section's group.
	static T Widget<T>(string group, string setting) where T : Component
	{
		// Looks up group/setting under the options HUD and takes the first T on that row or its
		// children. For example, Widget<LACheckbox>("Video", "VSync") finds Video/VSync. Find
		// returns null for a path that doesn't exist, so a renamed row fails with
		// NullReferenceException.
		return OptionsMenuController.instance.optionsHUD.transform.Find(group + "/" + setting).GetComponentInChildren<T>();
	}

	void TypeNameAndClickOk(string name)
	{
		// The frame after setting the text lets the popup check the name before OK is clicked.
		nameInput.text = name;
		PlayerLoop.Run(1);
		// The popup shows one of two button sets: OK alone on first start, OK and Cancel once a
		// profile exists. The visible set is picked so the helper works in both cases.
		PopupButtons shown = (newProfileWindow.buttonOK_Cancel.activeSelf ? newProfileWindow.buttonOK_Cancel : newProfileWindow.buttonOK).GetComponent<PopupButtons>();
		shown.OK_Button.SendMessage("OnClick");
		PlayerLoop.Run(1);
	}

	void ChooseInDropdown(string item)
	{
		// The lobby's profile dropdown, so Lobby must have run first.
		ChooseInDropdown(menu.ProfileDropdownList, item);
	}

	// Opens the dropdown and presses the item with this text.
	static void ChooseInDropdown(DropdownList dropdown, string item)
	{
		dropdown.SendMessage("OnClick");
		// The closed list's DefaultLabel also shows the current item's text, so it is left out
		// here. First throws if no item has the given text.
		UILabel label = dropdown.GetComponentsInChildren<UILabel>().First(l => l != dropdown.DefaultLabel && l.text == item);
		// Pressing the item's label is what selects it.
		label.SendMessage("OnPress", true);
		PlayerLoop.Run(1);
	}

	string ProfileSave(uint number)
	{
		// For example, number 1 gives SaveFolder/Profile1/Profile.sav.
		return Path.Combine(SaveFolder, "Profile" + number, "Profile.sav");
	}

	// ---- J2: create, select or delete a profile ----

	[Fact]
	public void J02_FirstStart_NewProfilePopupWritesProfileSave()
	{
		Lobby();
		// With no profile on disk the lobby opens the new-profile popup by itself.
		Assert.True(newProfile.gameObject.activeSelf);
		// No profile yet: the popup offers OK only, no way around creating one; Esc does nothing.
		Assert.True(newProfileWindow.buttonOK.activeSelf);
		Assert.False(newProfileWindow.buttonOK_Cancel.activeSelf);
		// Escape is ignored while no profile exists, so the popup stays open after the frames run.
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Assert.True(newProfile.gameObject.activeSelf);
		// With no profiles, the dropdown holds only its create entry.
		Assert.Equal(new[] { "Create new profile" }, menu.ProfileDropdownList.DropdownListItems);

		// Enter confirms it.
		nameInput.text = "Katya";
		// Return submits the name, as OK does.
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.Run(1);

		// The save is looked up by the new current profile's number.
		Assert.True(File.Exists(ProfileSave(ProfileManager.CurrentProfile.Number)), log.ToString());
		Assert.Equal("Katya", ProfileManager.GetAllProfilesInfo().Single().Name);
		Assert.Equal("Katya", ProfileManager.CurrentProfile.Name);
		Assert.Equal(new[] { "Katya", "Create new profile" }, menu.ProfileDropdownList.DropdownListItems);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);
		Assert.False(newProfile.gameObject.activeSelf);
		// The only profile can't be deleted.
		Assert.False(deleteButton.GetComponent<UIButton>().isEnabled);
		NoExceptions();
	}

	[Fact]
	public void J02_NewProfileName_BlankTooLongTakenOrPlaceholder_IsRefused()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		// Choosing the create entry reopens the popup, this time with a Cancel button because a
		// profile exists.
		ChooseInDropdown("Create new profile");
		Assert.True(newProfile.gameObject.activeSelf);
		Assert.True(newProfileWindow.buttonOK_Cancel.activeSelf);
		Assert.False(newProfileWindow.buttonOK.activeSelf);

		// The input's placeholder is "Name".
		foreach (string name in new[] { "   ", "Nineteen characters", "Katya", " Katya ", "Name" })
		{
			TypeNameAndClickOk(name);
			// The name is the assertion message, so a failure shows which name got through. After
			// each refused name, OK is disabled and no profile is added.
			Assert.False(newProfileWindow.buttonOK_Cancel.GetComponent<PopupButtons>().OK_Button.GetComponent<UIButton>().isEnabled, name);
			Assert.Single(ProfileManager.GetAllProfilesInfo());
		}

		TypeNameAndClickOk("Eighteen character");
		// Profiles are listed in creation order.
		Assert.Equal(new[] { "Katya", "Eighteen character" }, ProfileManager.GetAllProfilesInfo().Select(p => p.Name));
		// The new profile gets number 1, after the existing Profile0.
		Assert.True(File.Exists(ProfileSave(1)));
		Assert.Equal("Eighteen character", ProfileManager.CurrentProfile.Name);
		// With two profiles the delete button is enabled.
		Assert.True(deleteButton.GetComponent<UIButton>().isEnabled);
		NoExceptions();
	}

	[Fact]
	public void J02_ChooseProfileInDropdown_RemembersItAsLastPlayed()
	{
		ProfilesOnDisk("Katya", "Second");
		Lobby();
		List<string> changes = new List<string>();
		// The handler is added only around the choice and removed in finally, so a failing choice
		// doesn't leave it on the static event for later tests.
		ProfileManager.ProfileChangedHandler onChange = p => changes.Add(p.Name);
		ProfileManager.ProfileChanged += onChange;
		try
		{
			ChooseInDropdown("Katya");
		}
		finally
		{
			ProfileManager.ProfileChanged -= onChange;
		}

		// The chosen profile moves to the top, ahead of the others, with the create entry always
		// last.
		Assert.Equal(new[] { "Second", "Katya", "Create new profile" }, menu.ProfileDropdownList.DropdownListItems);
		Assert.Equal("Katya", ProfileManager.CurrentProfile.Name);
		// LastPlayerProfile stores the profile's number, and the first profile created is number
		// 0.
		Assert.Equal(0, PlayerPrefs.GetInt("LastPlayerProfile"));
		// Exactly one change event fires, for the chosen profile.
		Assert.Equal(new[] { "Katya" }, changes);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);
		NoExceptions();
	}

	[Fact]
	public void J02_GameStart_SelectsLastPlayedProfileElseTheLowest()
	{
		ProfilesOnDisk("Katya", "Second", "Third");
		// Number 1 is the second profile created, so the game must start on "Second".
		PlayerPrefs.SetInt("LastPlayerProfile", 1);
		Lobby();
		Assert.Equal("Second", ProfileManager.CurrentProfile.Name);
		Assert.Equal("Second", menu.ProfileDropdownList.DefaultLabel.text);
		Assert.False(newProfile.gameObject.activeSelf);

		// The last played profile is gone: the one with the lowest number is taken.
		NewRun();
		// Removes the last played profile while PlayerPrefs still points at number 1.
		Directory.Delete(Path.Combine(SaveFolder, "Profile1"), true);
		Lobby();
		Assert.Equal("Katya", ProfileManager.CurrentProfile.Name);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);
		NoExceptions();
	}

	[Fact]
	public void J02_CreateNewThenCancelOrEscape_KeepsCurrentProfile()
	{
		ProfilesOnDisk("Katya", "Second");
		Lobby();
		ChooseInDropdown("Create new profile");
		Assert.True(newProfile.gameObject.activeSelf);
		// Cancel closes the popup without switching away from the current profile.
		newProfileWindow.buttonOK_Cancel.GetComponent<PopupButtons>().Cancel_Button.SendMessage("OnClick");
		Assert.False(newProfile.gameObject.activeSelf);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);

		ChooseInDropdown("Create new profile");
		// Now that a profile exists, Escape does close the popup, unlike on first start.
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Assert.False(newProfile.gameObject.activeSelf);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);
		// Neither the cancelled nor the escaped popup created a profile.
		Assert.Equal(2, ProfileManager.GetProfileCount());
		NoExceptions();
	}

	[Fact]
	public void J02_DeleteProfile_ConfirmRemovesItsFolderAndSelectsAnother()
	{
		ProfilesOnDisk("Katya", "Second", "Third");
		PlayerPrefs.SetInt("LastPlayerProfile", 1);
		Lobby();
		deleteButton.SendMessage("OnClick");
		// The delete button asks for confirmation first.
		Assert.Equal("Delete this profile and all of its saves?", ShownPopup().UiLabel.text);

		// Cancel keeps it.
		ClickPopup(false);
		// Cancelling leaves profile 1's save in place.
		Assert.True(File.Exists(ProfileSave(1)));

		deleteButton.SendMessage("OnClick");
		ClickPopup(true);
		// One frame is run for the deletion and the menu refresh to apply.
		PlayerLoop.Run(1);

		Assert.False(Directory.Exists(Path.Combine(SaveFolder, "Profile1")));
		// Numbers are not shifted: after deleting Profile1, the remaining profiles stay 0 and 2.
		Assert.True(File.Exists(ProfileSave(0)) && File.Exists(ProfileSave(2)));
		// "Third" (number 2) becomes the current profile and the last played one, and moves to the
		// top of the dropdown.
		Assert.Equal("Third", ProfileManager.CurrentProfile.Name);
		Assert.Equal(2, PlayerPrefs.GetInt("LastPlayerProfile"));
		Assert.Equal(new[] { "Third", "Katya", "Create new profile" }, menu.ProfileDropdownList.DropdownListItems);
		Assert.Equal("Third", menu.ProfileDropdownList.DefaultLabel.text);
		Assert.True(deleteButton.GetComponent<UIButton>().isEnabled);

		// Deleting again leaves one profile, and the delete button turns off again.
		deleteButton.SendMessage("OnClick");
		ClickPopup(true);
		PlayerLoop.Run(1);
		Assert.Equal("Katya", ProfileManager.GetAllProfilesInfo().Single().Name);
		Assert.False(deleteButton.GetComponent<UIButton>().isEnabled);
		NoExceptions();
	}

	// ---- J5: text in the chosen language ----

	[Fact]
	public void J05_LocalizationManagerAwake_LoadsEveryTableAndLocalizesLabels()
	{
		// The first start: the new-profile popup, its title upper-cased.
		Lobby();
		// English is the language in use.
		Assert.Equal(GameLanguage.English, LocalizationManager.instance.CurrentLanguageSelected);
		// The popup's title label is localized and shown upper-cased.
		Assert.Equal("CREATE NEW PROFILE", newProfile.GetComponentInChildren<LALocalizeUILabel>().GetComponent<UILabel>().text);
		TypeNameAndClickOk("Katya");
		// The co-op panel's warning while no game is open.
		menu.MainMenuHUD.transform.Find("CoopButton").SendMessage("OnClick");
		// Waits until Photon reports being in its lobby before the warning is read.
		RunUntil(() => PhotonNetwork.insideLobby, 60);
		PlayerLoop.Run(1);
		Assert.Equal("No games were found for this type.", SetRoomTuples.instance.warning.GetComponent<UILabel>().text);
		// Each localization table is reached through its instance and checked with one key, which
		// shows every table was loaded by the time the lobby ran.
		Assert.Equal("I'm in. Can you see me on the cameras?", LocalizationConversation.instance.Localized_Data["M00_KATYA_01"]);
		Assert.Equal("Katya", LocalizationKBE_Backend.instance.Localized_Data["8f3c2a10-0001-4c2e-9a51-5b7e0d3f1a01"]);
		Assert.Equal("Open door", LocalizationPrompts.instance.Localized_Data["Open_Door"]);
		Assert.Equal("Home", LocalizationNetworkViewIcons.instance.Localized_Data["HOME"]);
		Assert.Equal("Move around", LocalizationTutorial.instance.LocalizedObjectives["a05b91b8-c810-453d-8a94-c8d67260fe33"]);
		NoExceptions();
	}

	[Fact]
	public void J05_GuiTextOfALaterMission_IsLeftOutUntilThatMission()
	{
		Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
		foreach (string scene in new[] { "Lobby", "Mission00_Mexico", "Mission01_ConstructionSite", "Mission02_London" })
		{
			Load(scene);
			// A copy is stored, so loading the next scene can't change what was recorded for this
			// one.
			tables[scene] = new Dictionary<string, string>(LocalizationGUI.instance.Localized_Data);
		}

		foreach (Dictionary<string, string> table in tables.Values)
		{
			// These entries are present in every scene's table.
			Assert.Equal("The agent and the hacker only succeed together.", table["LoadingHint1"]);
			Assert.Equal("Move around", table["Tutorial_a05b91b8-c810-453d-8a94-c8d67260fe33"]);
		}
		// LoadingHint2 appears only from Mission01_ConstructionSite on, so it is absent in the
		// lobby and the first mission.
		Assert.False(tables["Lobby"].ContainsKey("LoadingHint2"));
		Assert.False(tables["Mission00_Mexico"].ContainsKey("LoadingHint2"));
		Assert.True(tables["Mission01_ConstructionSite"].ContainsKey("LoadingHint2"));
		Assert.True(tables["Mission02_London"].ContainsKey("LoadingHint2"));
	}

	[Fact]
	public void J05_TutorialText_TakesTheVariantOfTheGameMode()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		// Before hosting, the prompt is the solo text, which names its key through an [input] tag.
		Assert.StartsWith("Press [input]SwitchPerspective[/input]", LocalizationTutorial.instance.TryGetLocalizedData("PromptAgentSwitchHackerSecDoor"));
		Assert.Equal("Skip the tutorial?", LocalizationTutorial.instance.TryGetLocalizedData("PromptSkipTutorial"));

		// Hosting a co-op game from the menu.
		menu.MainMenuHUD.transform.Find("CoopButton").SendMessage("OnClick");
		RunUntil(() => PhotonNetwork.insideLobby, 60);
		// Hosting switches the game mode to MultiCoop. The same key then returns the co-op text,
		// while a key with only one text keeps it.
		GameObject.Find("HostButton").SendMessage("OnClick");
		Assert.Equal(GameMode.MultiCoop, GameInfo.gameMode);
		Assert.Equal("Ask the hacker to open the security door.", LocalizationTutorial.instance.TryGetLocalizedData("PromptAgentSwitchHackerSecDoor"));
		Assert.Equal("Skip the tutorial?", LocalizationTutorial.instance.TryGetLocalizedData("PromptSkipTutorial"));
		NoExceptions();
	}

	// ---- J3: options ----

	string SettingsIni
	{
		get { return Path.Combine(folder, "local", "Clandestine", "settings.ini"); }
	}

	/// <summary>
	/// The slider is pressed before its value is set, so the change happens while it is held.
	/// </summary>
	static void Drag(UISlider slider, float value)
	{
		slider.SendMessage("OnPress", true);
		slider.value = value;
	}

	static void Release(UISlider slider)
	{
		// Releasing the press is what saves a held slider's value (see the volume and difficulty
		// tests).
		slider.SendMessage("OnPress", false);
	}

	[Fact]
	public void J03_OptionsFromMainMenu_UncheckVSyncAndPickResolution_RewritesSettingsIni()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		// The settings file already exists with VSync on before the options are opened.
		Assert.Contains("VSync=True", File.ReadAllText(SettingsIni));
		GameObject hud = OptionsMenuController.instance.optionsHUD;
		Assert.False(hud.activeSelf);

		menu.MainMenuHUD.transform.Find("OptionsButton").SendMessage("OnClick");
		PlayerLoop.Run(1);
		Assert.True(hud.activeSelf);
		// The options panel replaces the main menu.
		Assert.False(menu.MainMenuHUD.activeSelf);
		LACheckbox vsync = Widget<LACheckbox>("Video", "VSync");
		Assert.True(vsync.value);

		// The checkbox takes the click on its onGo object. The new value is written to the file at
		// once and applied to QualitySettings, where a vSyncCount of 0 means off.
		vsync.onGo.SendMessage("OnClick");
		Assert.False(vsync.value);
		Assert.Contains("VSync=False", File.ReadAllText(SettingsIni));
		Assert.Equal(0, QualitySettings.vSyncCount);
		// The screen's modes of at least 1024 x 768.
		DropdownList resolution = Widget<DropdownList>("Video", "Resolution");
		// Only the screen's modes of at least 1024 x 768 are listed.
		Assert.Equal(new List<string> { "1024x768 at 60Hz", "1152x864 at 60Hz" }, resolution.DropdownListItems);
		ChooseInDropdown(resolution, "1152x864 at 60Hz");
		Assert.Contains("ResolutionWidth=1152", File.ReadAllText(SettingsIni));
		// The chosen resolution is saved and applied at once.
		Assert.Equal(864, Screen.height);

		// Escape closes the options and brings back the main menu.
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Assert.False(hud.activeSelf);
		Assert.True(menu.MainMenuHUD.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void J03_DifficultyPreset_SetsAllFiveValuesAndOneChangeMakesItCustom()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		menu.MainMenuHUD.transform.Find("OptionsButton").SendMessage("OnClick");
		PlayerLoop.Run(2);
		DropdownList dropdown = Widget<DropdownList>("Difficulty", "DifficultyPreset");
		UISlider enemyHealth = Widget<UISlider>("Difficulty", "EnemyHealth");
		// The slider's text label shows the level's name, not a number.
		UILabel enemyHealthText = Widget<SliderTextValue>("Difficulty", "EnemyHealth").valueLabel;
		Assert.Equal("Normal", dropdown.DefaultLabel.text);
		Assert.Equal("Normal", enemyHealthText.text);

		ChooseInDropdown(dropdown, "Hard");
		string ini = File.ReadAllText(SettingsIni);
		// Hard writes 2 to DifficultyLevel and to each of the five values the preset sets.
		foreach (string key in new[] { "DifficultyLevel", "PlayerHealth", "EnemyHealth", "EnemyAwareness", "EnemySightRange", "AdminSpeed" })
		{
			Assert.Contains(key + "=2", ini);
		}
		Assert.Equal("Hard", enemyHealthText.text);

		// While the slider is held, the label follows it but the file still holds 2.
		Drag(enemyHealth, 0f);
		Assert.Equal("Easy", enemyHealthText.text);
		Assert.Contains("EnemyHealth=2", File.ReadAllText(SettingsIni));
		// On release, EnemyHealth is saved as 0 (Easy), and the preset becomes Custom, stored as
		// 4. The dropdown then shows "Custom (Easy)".
		Release(enemyHealth);
		ini = File.ReadAllText(SettingsIni);
		Assert.Contains("EnemyHealth=0", ini);
		Assert.Contains("DifficultyLevel=4", ini);
		Assert.Equal(DifficultyLevel.Custom, LADifficultySettings.CurrentDifficultyPreset);
		Assert.Equal("Custom (Easy)", dropdown.DefaultLabel.text);
		NoExceptions();
	}

	[Fact]
	public void J03_QualityPreset_SetsItsEffectsAndOneTweakMakesItCustom()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		menu.MainMenuHUD.transform.Find("OptionsButton").SendMessage("OnClick");
		PlayerLoop.Run(2);
		DropdownList dropdown = Widget<DropdownList>("Video", "QualityPreset");
		LACheckbox fxaa = Widget<LACheckbox>("Video", "FastApproximateAA");
		Assert.Equal("Fantastic", dropdown.DefaultLabel.text);

		// Fastest is stored as preset 0 and turns each listed effect off, including the FXAA
		// checkbox.
		ChooseInDropdown(dropdown, "Fastest");
		string ini = File.ReadAllText(SettingsIni);
		Assert.Contains("QualityPreset=0", ini);
		foreach (string effect in new[] { "FXAA=False", "Bloom=False", "SSAO=False", "DepthOfField=0", "GlobalFog=False" })
		{
			Assert.Contains(effect, ini);
		}
		Assert.False(fxaa.value);

		// Fantastic is stored as preset 5 and turns the same effects on, with DepthOfField at 2.
		ChooseInDropdown(dropdown, "Fantastic");
		ini = File.ReadAllText(SettingsIni);
		Assert.Contains("QualityPreset=5", ini);
		foreach (string effect in new[] { "FXAA=True", "Bloom=True", "SSAO=True", "DepthOfField=2", "GlobalFog=True" })
		{
			Assert.Contains(effect, ini);
		}
		Assert.True(fxaa.value);

		// Changing one effect by hand saves preset 6, which the dropdown shows as "Custom".
		fxaa.onGo.SendMessage("OnClick");
		ini = File.ReadAllText(SettingsIni);
		Assert.Contains("FXAA=False", ini);
		Assert.Contains("QualityPreset=6", ini);
		Assert.Equal("Custom", dropdown.DefaultLabel.text);
		NoExceptions();
	}

	[Fact]
	public void J03_SettingsFromLastRun_KeptAndAppliedOrResetWhenUnreadable()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(SettingsIni));
		// Written before any profile or scene exists, so the game reads it at start. MusicVolume
		// holds a value that is not a number, and no Difficulty section is present.
		File.WriteAllText(SettingsIni, "[Audio]\nMasterVolume=0.25\nMusicVolume=loud\n[Video]\nVSync=False\nFieldOfView=65.5\nResolutionWidth=640\nResolutionHeight=480\nResolutionRefreshRate=60\n");
		ProfilesOnDisk("Katya");
		Lobby();

		GameOptions options = GameOptions.instance;
		// Readable values are kept and applied to the audio buses.
		Assert.Equal(0.25f, options.AudioOptions.MasterVolume.Value);
		Assert.Equal(0.25f, AudioBusManager.GetMasterBus().Volume);
		// The unreadable music volume falls back to 0.7, both in the options and on the bus.
		Assert.Equal(0.7f, options.AudioOptions.MusicVolume.Value);
		Assert.Equal(0.7f, AudioBusManager.GetMusicBus().Volume);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Equal(65.5f, options.VideoOptions.FieldOfView.Value);
		// A resolution the screen doesn't have is not applied, but stays saved.
		Assert.NotEqual(640, Screen.width);
		string ini = File.ReadAllText(SettingsIni);
		// The rewritten file replaces the unreadable value and adds the missing Difficulty
		// section.
		Assert.Contains("MusicVolume=0.7", ini);
		Assert.Contains("ResolutionWidth=640", ini);
		Assert.Contains("[Difficulty]", ini);
		NoExceptions();
	}

	// ---- J4: rebind keys ----

	string ControlsIni
	{
		get { return Path.Combine(folder, "local", "Clandestine", "controls.ini"); }
	}

	static KeybindingButton KeyButtonOf(string action, KeybindingButton.Type type)
	{
		// Single throws unless exactly one button matches the action and slot.
		return UnityEngine.Object.FindObjectsOfType<KeybindingButton>().Single(b => b.Action == action && b.keybindingType == type);
	}

	[Fact]
	public void J04_RebindKey_TakesTheNextKeyAndWritesControlsIni()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		menu.MainMenuHUD.transform.Find("OptionsButton").SendMessage("OnClick");
		PlayerLoop.Run(2);
		// Index 1 is the primary slot, and the default key there is H.
		Assert.Contains("SwitchPerspective1=H", File.ReadAllText(ControlsIni));
		KeybindingButton primary = KeyButtonOf("SwitchPerspective", KeybindingButton.Type.Primary);
		Assert.Equal("SWITCH AGENT AND HACKER", primary.transform.parent.GetComponent<KeybindingRow>().nameLabel.text);
		Assert.Equal("H", primary.keyLabel.text);

		// Clicking the button sets it waiting for a key, shown as the dots.
		primary.SendMessage("OnClick");
		PlayerLoop.Run(1);
		Assert.Equal(". . .", primary.keyLabel.text);
		// The next key pressed becomes the binding.
		PlayerLoop.PressKey(KeyCode.J);
		PlayerLoop.Run(2);

		Assert.Equal("J", primary.keyLabel.text);
		string ini = File.ReadAllText(ControlsIni);
		Assert.Contains("SwitchPerspective1=J", ini);
		// The secondary slot's entry is still written.
		Assert.Contains("SwitchPerspective2=", ini);
		// The input layer itself reports the new key.
		Assert.Equal("J", LAInput.GetText(Controls.Misc.SwitchPerspective));

		// Back to the defaults.
		OptionsMenuController.instance.optionsHUD.transform.Find("ResetKeys").SendMessage("OnClick");
		PlayerLoop.Run(1);
		Assert.Equal("H", primary.keyLabel.text);
		Assert.Contains("SwitchPerspective1=H", File.ReadAllText(ControlsIni));
		NoExceptions();
	}

	[Fact]
	public void J04_KeybindingLists_ShowEachActionsLookedUpName()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		menu.MainMenuHUD.transform.Find("OptionsButton").SendMessage("OnClick");
		PlayerLoop.Run(2);

		KeybindingButton forward = KeyButtonOf("Forward", KeybindingButton.Type.Primary);
		Assert.Equal("MOVE FORWARD", forward.transform.parent.GetComponent<KeybindingRow>().nameLabel.text);
		Assert.Equal("W", forward.keyLabel.text);
		// Rows are built for many actions, not just the two checked here.
		Assert.True(UnityEngine.Object.FindObjectsOfType<KeybindingRow>().Length > 10);
		// No row's name lookup failed.
		Assert.DoesNotContain("Couldn't find localization", errors.ToString());
		NoExceptions();
	}

	[Fact]
	public void J04_ControlsFromLastRun_AppliedAndMissingOnesFilledIn()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(ControlsIni));
		// Only two actions are written, each with both slots.
		File.WriteAllText(ControlsIni, "[Keybindings]\nSwitchPerspective1=K\nSwitchPerspective2=\nInteract1=F\nInteract2=Joystick1Button3\n");
		ProfilesOnDisk("Katya");
		Lobby();

		// GetText with 1 or 2 reads the primary or secondary slot, here taken from the file.
		Assert.Equal("K", LAInput.GetText("SwitchPerspective", 1));
		Assert.Equal("F", LAInput.GetText("Interact", 1));
		Assert.Equal("Joystick1Button3", LAInput.GetText("Interact", 2));
		string ini = File.ReadAllText(ControlsIni);
		Assert.Contains("SwitchPerspective1=K", ini);
		// Actions missing from the file are written back with their defaults. W is the default for
		// both Forward and MoveUp.
		Assert.Contains("Forward1=W", ini);
		Assert.Contains("Crouch2=Joystick1Button8", ini);
		Assert.Contains("MoveUp1=W", ini);
		NoExceptions();
	}

	// ---- J6: the pause menu ----

	static PlayerControls Player
	{
		get { return PlayerControls.instance; }
	}

	static PauseMenuManager PauseMenu
	{
		get { return Player.PlayerPauseMenu.GetComponent<PauseMenuManager>(); }
	}

	// The player presses Escape in the level.
	static void Escape()
	{
		PlayerLoop.PressKey(KeyCode.Escape);
		// Two frames let the press be handled.
		PlayerLoop.Run(2);
	}

	[Fact]
	public void J06_PauseThenResume_StopsAndRestartsTime()
	{
		Russia();
		List<bool> pauses = new List<bool>();
		Player.PauseStateChangedEvent += paused => pauses.Add(paused);

		Escape();
		// With the time scale at 0, Time.time doesn't move over the next ten frames.
		float time = Time.time;
		PlayerLoop.Run(10);
		Assert.True(Player.IsPausemenuVisible);
		Assert.True(PauseMenu.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(time, Time.time);

		// Resume closes the menu and sets the time scale back to 1.
		PauseMenu.transform.Find("Resume").SendMessage("OnClick");
		PlayerLoop.Run(1);
		Assert.False(PauseMenu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Time.time > time);
		// One event per change: paused, then resumed.
		Assert.Equal(new[] { true, false }, pauses);
		NoExceptions();
	}

	[Fact]
	public void J06_PauseMenuButtons_EnabledByLevel()
	{
		Russia();
		Escape();
		Assert.True(PauseMenu.abortButton.isEnabled);
		// In this level, abort and both reload buttons are on, and invite is off.
		Assert.True(PauseMenu.loadFromCheckpointButton.isEnabled && PauseMenu.loadFromStartButton.isEnabled);
		Assert.False(PauseMenu.inviteButton.isEnabled);

		// The tutorial before it was ever finished: no abort. (Its level script, without its level
		// content here, holds the pause key; the menu is opened as the key opens it.)
		PlayerLoop.Reset();
		Solo("Mission00_Mexico");
		Player.SwitchPauseMenuOnOff();
		Assert.False(PauseMenu.abortButton.isEnabled);

		// Headquarters: nothing to abort or reload.
		PlayerLoop.Reset();
		Solo("KBEHQ", () =>
		{
			foreach (string iobject in new[] { "SubBayDoorPostIt", "PhoneSwitchJosiah", "PhoneSwitchSarah", "PhoneSwitchRadko" })
			{
				Interactable<LevelTransitionIObject>(iobject);
			}
		});
		Escape();
		Assert.False(PauseMenu.abortButton.isEnabled);
		// At headquarters, abort and both reload buttons are off.
		Assert.False(PauseMenu.loadFromCheckpointButton.isEnabled || PauseMenu.loadFromStartButton.isEnabled);
	}

	[Fact]
	public void J06_AbortMission_ConfirmRemovesMissionSavesAndLoadsHeadquarters()
	{
		Russia();
		// The level start's save is written a frame later.
		PlayerLoop.Run(2);
		// Both paths come from the current profile's number.
		string start = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionStart);
		string progress = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionProgress);
		// A checkpoint's save.
		SaveManager.instance.SaveMissionData(false);
		Assert.True(File.Exists(start) && File.Exists(progress));
		Escape();

		PauseMenu.transform.Find("Abort").SendMessage("OnClick");
		// Abort asks for confirmation first.
		Assert.Equal("Abort the mission and return to headquarters?", ShownPopup().UiLabel.text);
		ClickPopup(false);
		// Cancelling keeps both saves and leaves the pause menu open.
		Assert.True(File.Exists(start) && File.Exists(progress));
		Assert.True(Player.IsPausemenuVisible);

		PauseMenu.transform.Find("Abort").SendMessage("OnClick");
		ClickPopup(true);
		// Confirming deletes both mission saves, closes the pause menu and restores the time
		// scale.
		Assert.False(File.Exists(start) || File.Exists(progress));
		Assert.False(Player.IsPausemenuVisible);
		Assert.Equal(1f, Time.timeScale);
		// Headquarters is then loaded as a new scene, not as a save being loaded.
		RunUntil(() => Application.loadedLevelName == "KBEHQ", 300);
		Assert.Equal("KBEHQ", Application.loadedLevelName);
		Assert.Equal(SaveManager.GameLoading.NotLoading, MissionFlowManager.LoadingType);
	}

	[Fact]
	public void J06_AbortMission_TheCoopHackerMayNot()
	{
		CoopHackerRussia();
		// The host's agent arrives, and its word that it has loaded starts the level.
		GameObject katya = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Characters/Player/Variations/Katya_CovertOps_Warm"));
		// The agent is owned by the master client, so it counts as the host's.
		katya.GetComponent<PhotonView>().ownerId = PhotonNetwork.masterClient.ID;
		katya.GetComponent<PhotonView>().RPC("SpawnSetupRPC", PhotonTargets.All);
		MissionFlowManager.instance.photonView.RPC("SpyHasLoaded", PhotonTargets.All);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Escape();
		Assert.True(Player.IsPausemenuVisible);
		PauseMenu.transform.Find("Abort").SendMessage("OnClick");
		// For the co-op hacker, Abort opens no confirmation popup.
		Assert.Null(ShownPopup());
		NoExceptions();
	}

	[Fact]
	public void J06_MainMenuButton_ConfirmDisconnectsAndLoadsLobby()
	{
		CoopRussia();
		Escape();
		// In co-op the game goes on behind the menu.
		Assert.True(Player.IsPausemenuVisible);
		Assert.Equal(1f, Time.timeScale);
		// Confirming the main menu button disconnects from Photon and loads the lobby.
		PauseMenu.transform.Find("MainMenu").SendMessage("OnClick");
		ClickPopup(true);
		RunUntil(() => Application.loadedLevelName == "Lobby", 300);
		Assert.False(PhotonNetwork.connected || PhotonNetwork.inRoom);
		Assert.Equal("Lobby", Application.loadedLevelName);
		NoExceptions();
	}

	[Fact]
	public void J03_OptionsFromPauseMenu_VolumeSliderAppliesWhileDraggedAndSavesOnRelease()
	{
		Russia();
		Escape();

		PauseMenu.transform.Find("Settings").SendMessage("OnClick");
		PlayerLoop.Run(1);
		// The pause menu hides while its options panel is shown.
		Assert.True(OptionsMenuController.instance.IsVisible);
		Assert.False(PauseMenu.gameObject.activeSelf);
		// The options menu the pause menu makes.
		UISlider volume = Widget<UISlider>("Audio", "MasterVolume");
		// The volume starts at full.
		Assert.Equal(1f, volume.value);

		Drag(volume, 0.25f);
		// While dragging, the new volume already reaches the master bus, but the file keeps 1
		// until release.
		Assert.Equal(0.25f, AudioBusManager.GetMasterBus().Volume);
		Assert.Contains("MasterVolume=1", File.ReadAllText(SettingsIni));
		Release(volume);
		Assert.Contains("MasterVolume=0.25", File.ReadAllText(SettingsIni));
		// Subtitles: the default, always show, keeps the dialog panel on; always hide takes it off.
		Assert.True(ConversationHUDManager.instance.panelDialog.enabled);
		// Choosing "Always hide" turns the dialog panel off at once.
		ChooseInDropdown(Widget<DropdownList>("Game", "Subtitles"), "Always hide");
		Assert.False(ConversationHUDManager.instance.panelDialog.enabled);

		// Escape closes the options and returns to the pause menu, which stays open.
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Assert.False(OptionsMenuController.instance.IsVisible);
		Assert.True(PauseMenu.gameObject.activeSelf);
		Assert.True(Player.IsPausemenuVisible);
		NoExceptions();
	}

	// ---- J7: quit, or back to the main menu ----

	[Fact]
	public void J07_QuitFromMainMenu_QuitsTheGame()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		menu.MainMenuHUD.transform.Find("QuitButton").SendMessage("OnClick");
		PlayerLoop.Run(1);
		// Quitting from the main menu asks the application to quit without setting
		// GameInfo.QuitGame. The co-op pause-menu quit below sets it.
		Assert.True(PlayerLoop.quitRequested);
		Assert.False(GameInfo.QuitGame);
		NoExceptions();
	}

	[Fact]
	public void J07_QuitFromCoopPauseMenu_DisconnectsThenQuits()
	{
		CoopRussia();
		Escape();
		PauseMenu.transform.Find("Quit").SendMessage("OnClick");
		// The pause menu's quit asks for confirmation first.
		Assert.Equal("Quit the game? Unsaved progress will be lost.", ShownPopup().UiLabel.text);
		ClickPopup(true);
		// Confirming closes the menu, disconnects, sets QuitGame and asks the application to quit.
		Assert.False(Player.IsPausemenuVisible);
		Assert.False(PhotonNetwork.connected);
		Assert.True(GameInfo.QuitGame);
		Assert.True(PlayerLoop.quitRequested);
		NoExceptions();
	}

	[Fact]
	public void J07_BackFromCoopLobby_LeavesRoomAndShowsMainMenu()
	{
		ProfilesOnDisk("Katya");
		RoomOptions options = new RoomOptions();
		options.maxPlayers = 2;
		// The host's room carries the properties the co-op lobby lists games by, so JoinButton has
		// a game to join.
		options.customRoomProperties = new ExitGames.Client.Photon.Hashtable { { "Mode", "Coop" }, { "AgentOne", "1" },
			{ LobbyNetworkLogic.GAMETYPE, "PUBLIC" }, { LobbyNetworkLogic.MISSIONTYPE, "STORYLINE" } };
		options.customRoomPropertiesForLobby = new[] { LobbyNetworkLogic.MISSIONTYPE, LobbyNetworkLogic.GAMETYPE };
		PhotonHost.CreateRoom("Host's game", options, "Host");
		// The room is created before the lobby loads.
		Lobby();

		// Co-op: the co-op lobby in place of the menu, then a game joined, waiting for its host.
		menu.MainMenuHUD.transform.Find("CoopButton").SendMessage("OnClick");
		RunUntil(() => PhotonNetwork.insideLobby, 60);
		// The co-op lobby replaces the main menu.
		Assert.True(menu.MultiplayerLobby.activeSelf);
		Assert.False(menu.MainMenuHUD.activeSelf);
		GameObject.Find("JoinButton").SendMessage("OnClick");
		RunUntil(() => PhotonNetwork.inRoom, 60);

		GameObject.Find("BackButton").SendMessage("OnClick");
		PlayerLoop.Run(1);
		// Back leaves the room and disconnects, then shows the main menu again.
		Assert.False(PhotonNetwork.inRoom || PhotonNetwork.connected);
		Assert.False(menu.MultiplayerLobby.activeSelf);
		Assert.True(menu.MainMenuHUD.activeSelf);
		NoExceptions();
	}

	// ---- J8: the credits ----

	[Fact]
	public void J08_CreditsFromMainMenu_LoadsTheCreditsScene()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		menu.MainMenuHUD.transform.Find("CreditsButton").SendMessage("OnClick");
		PlayerLoop.Run(1);
		// The credits scene is loaded one frame after the click.
		Assert.Equal("Credits", Application.loadedLevelName);
		NoExceptions();
	}
}
