using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>A: profiles (J2), options (J3), key bindings (J4), text in the chosen language (J5), the pause menu (J6), quitting and going back (J7).</summary>
public class ProfileAndOptionsTests : GameTest, IDisposable
{
	readonly StringWriter log = new StringWriter();
	readonly TextWriter stdout = Console.Out;
	readonly TextWriter stderr = Console.Error;

	MainMenuLobbyManager menu;
	NewProfilePopupManager newProfile;
	PopupController newProfileWindow;
	UILabel nameInput;
	DeleteProfileButton deleteButton;

	public ProfileAndOptionsTests()
	{
		Console.SetOut(log);
		Console.SetError(log);
		// The game's root is the local application data folder, which counts only where it exists.
		Directory.CreateDirectory(Path.Combine(folder, "local"));
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.isServer = false;
		GameInfo.isClient = false;
		GameInfo.QuitGame = false;
		MissionFlowManager.gameHasStarted = false;
		Popup.ClosePopup();
		FreshStart();
	}

	void IDisposable.Dispose()
	{
		Console.SetOut(stdout);
		Console.SetError(stderr);
		// cInput keeps its bindings for the whole run: put back what a rebinding changed.
		cInput.ResetInputs();
		Dispose();
	}

	string SaveFolder
	{
		get { return Path.Combine(folder, "local", "Clandestine", "Saves"); }
	}

	// A new run of the game: no profile chosen yet in memory.
	static void FreshStart()
	{
		typeof(ProfileManager).GetField("currentProfile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// Profiles a former run left behind, each with its Profile.sav.
	static void ProfilesOnDisk(params string[] names)
	{
		foreach (string name in names)
		{
			ProfileManager.CreateNewCurrentProfile(name);
			SaveManager.SaveNewProfileData();
		}
		FreshStart();
	}
	// The audio root the first scene brings, with its buses.
	static void Audio()
	{
		Active("AudioManager", typeof(AudioManager), typeof(AudioBusManager));
	}

	static DropdownList Dropdown(GameObject parent, string name)
	{
		GameObject go = Under(parent, name, typeof(UISprite), typeof(DropdownList));
		DropdownList dropdown = go.GetComponent<DropdownList>();
		dropdown.DefaultLabel = Under(go, "Label", typeof(UILabel)).GetComponent<UILabel>();
		dropdown.ArrowSprite = Under(go, "Arrow", typeof(UISprite)).GetComponent<UISprite>();
		return dropdown;
	}
	static PopupController ShownPopup()
	{
		return UnityEngine.Object.FindObjectsOfType<PopupController>().FirstOrDefault(p => p.gameObject.name == "PopupWindow(Clone)");
	}

	// Clicks OK or Cancel on the shown two-button popup.
	static void ClickPopup(bool ok)
	{
		PopupButtons buttons = ShownPopup().buttonOK_Cancel.GetComponent<PopupButtons>();
		(ok ? buttons.OK_Button : buttons.Cancel_Button).SendMessage("OnClick");
	}

	// The lobby's main menu with its profile widgets, as the Lobby scene holds it.
	void Lobby()
	{
		LocalizationObject().SetActive(true);
		PopupPrefab();
		GameObject hud = Inactive("menu_LobbyHUD");
		GameObject main = Inactive("MainMenu", typeof(MainMenuLobbyManager));
		menu = main.GetComponent<MainMenuLobbyManager>();
		menu.MainMenuHUD = hud;
		menu.MultiplayerLobby = Inactive("MultiplayerLobby");
		menu.MultiplayerTestHUD = Inactive("MultiplayerTestHUD");
		menu.MissionSelectionLoadoutManager = Inactive("MissionSelectionLoadoutManager");
		menu.ProfileDropdownList = Dropdown(hud, "Profiles");
		menu.ProfileDropdownList.translateItems = false;
		deleteButton = Under(hud, "DeleteProfile", typeof(UIButton), typeof(DeleteProfileButton)).GetComponent<DeleteProfileButton>();
		menu.deleteProfileButton = deleteButton;

		GameObject popup = Inactive("NewProfilePopup", typeof(PopupController), typeof(NewProfilePopupManager));
		popup.transform.parent = hud.transform;
		newProfileWindow = PopupWindow(popup);
		newProfile = popup.GetComponent<NewProfilePopupManager>();
		newProfile.popupControlller = newProfileWindow;
		nameInput = Under(popup, "Input", typeof(UILabel)).GetComponent<UILabel>();
		nameInput.text = "Enter a name";
		newProfile.inputField = nameInput;
		menu.newProfilePopup = newProfile;

		hud.SetActive(true);
		main.SetActive(true);
		PlayerLoop.Run(2);
	}

	void TypeNameAndClickOk(string name)
	{
		nameInput.text = name;
		PlayerLoop.Run(1);
		PopupButtons shown = (newProfileWindow.buttonOK_Cancel.activeSelf ? newProfileWindow.buttonOK_Cancel : newProfileWindow.buttonOK).GetComponent<PopupButtons>();
		shown.OK_Button.SendMessage("OnClick");
		PlayerLoop.Run(1);
	}

	void ChooseInDropdown(string item)
	{
		ChooseInDropdown(menu.ProfileDropdownList, item);
	}

	// Opens the dropdown and presses the item with this text.
	static void ChooseInDropdown(DropdownList dropdown, string item)
	{
		dropdown.SendMessage("OnClick");
		UILabel label = dropdown.GetComponentsInChildren<UILabel>().First(l => l != dropdown.DefaultLabel && l.text == item);
		label.SendMessage("OnPress", true);
		PlayerLoop.Run(1);
	}

	string ProfileSave(uint number)
	{
		return Path.Combine(SaveFolder, "Profile" + number, "Profile.sav");
	}

	// ---- J2: create, select or delete a profile ----

	[Fact]
	public void J02_FirstStart_NewProfilePopupWritesProfileSave()
	{
		Lobby();
		Assert.True(newProfile.gameObject.activeSelf);
		// No profile yet: the popup offers OK only, no way around creating one.
		Assert.True(newProfileWindow.buttonOK.activeSelf);
		Assert.False(newProfileWindow.buttonOK_Cancel.activeSelf);

		// Enter confirms it too.
		nameInput.text = "Katya";
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.Run(1);

		Assert.True(File.Exists(ProfileSave(0)), log.ToString());
		Assert.Equal("Katya", ProfileManager.GetAllProfilesInfo().Single().Name);
		Assert.Equal("Katya", ProfileManager.CurrentProfile.Name);
		Assert.Equal(new[] { "Katya", "Create new profile" }, menu.ProfileDropdownList.DropdownListItems);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);
		Assert.False(newProfile.gameObject.activeSelf);
		// The only profile can't be deleted.
		Assert.False(deleteButton.GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void J02_NewProfileName_BlankTooLongTakenOrPlaceholder_IsRefused()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		ChooseInDropdown("Create new profile");
		Assert.True(newProfile.gameObject.activeSelf);
		Assert.True(newProfileWindow.buttonOK_Cancel.activeSelf);
		Assert.False(newProfileWindow.buttonOK.activeSelf);

		foreach (string name in new[] { "   ", "Nineteen characters", "Katya", " Katya ", "Enter a name" })
		{
			TypeNameAndClickOk(name);
			Assert.False(newProfileWindow.buttonOK_Cancel.GetComponent<PopupButtons>().OK_Button.GetComponent<UIButton>().isEnabled, name);
			Assert.Single(ProfileManager.GetAllProfilesInfo());
		}

		TypeNameAndClickOk("Eighteen character");
		Assert.Equal(new[] { "Katya", "Eighteen character" }, ProfileManager.GetAllProfilesInfo().Select(p => p.Name));
		Assert.True(File.Exists(ProfileSave(1)));
		Assert.Equal("Eighteen character", ProfileManager.CurrentProfile.Name);
		Assert.True(deleteButton.GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void J02_ChooseProfileInDropdown_RemembersItAsLastPlayed()
	{
		ProfilesOnDisk("Katya", "Second");
		Lobby();
		List<string> changes = new List<string>();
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

		Assert.Equal(new[] { "Second", "Katya", "Create new profile" }, menu.ProfileDropdownList.DropdownListItems);
		Assert.Equal("Katya", ProfileManager.CurrentProfile.Name);
		Assert.Equal(0, PlayerPrefs.GetInt("LastPlayerProfile"));
		Assert.Equal(new[] { "Katya" }, changes);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);
	}

	[Fact]
	public void J02_GameStart_SelectsLastPlayedProfileElseTheLowest()
	{
		ProfilesOnDisk("Katya", "Second", "Third");
		PlayerPrefs.SetInt("LastPlayerProfile", 1);
		Lobby();
		Assert.Equal("Second", ProfileManager.CurrentProfile.Name);
		Assert.Equal("Second", menu.ProfileDropdownList.DefaultLabel.text);
		Assert.False(newProfile.gameObject.activeSelf);

		// The last played profile is gone: the one with the lowest number is taken.
		PlayerLoop.Reset();
		FreshStart();
		Directory.Delete(Path.Combine(SaveFolder, "Profile1"), true);
		Lobby();
		Assert.Equal("Katya", ProfileManager.CurrentProfile.Name);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);
	}

	[Fact]
	public void J02_CreateNewThenCancelOrEscape_KeepsCurrentProfile()
	{
		ProfilesOnDisk("Katya", "Second");
		Lobby();
		ChooseInDropdown("Create new profile");
		Assert.True(newProfile.gameObject.activeSelf);
		newProfileWindow.buttonOK_Cancel.GetComponent<PopupButtons>().Cancel_Button.SendMessage("OnClick");
		Assert.False(newProfile.gameObject.activeSelf);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);

		ChooseInDropdown("Create new profile");
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Assert.False(newProfile.gameObject.activeSelf);
		Assert.Equal("Katya", menu.ProfileDropdownList.DefaultLabel.text);
		Assert.Equal(2, ProfileManager.GetProfileCount());
	}

	[Fact]
	public void J02_DeleteProfile_ConfirmRemovesItsFolderAndSelectsAnother()
	{
		ProfilesOnDisk("Katya", "Second", "Third");
		PlayerPrefs.SetInt("LastPlayerProfile", 1);
		Lobby();
		deleteButton.SendMessage("OnClick");
		Assert.Equal("Delete this profile and all of its saves?", ShownPopup().UiLabel.text);

		// Cancel keeps it.
		ClickPopup(false);
		Assert.True(File.Exists(ProfileSave(1)));

		deleteButton.SendMessage("OnClick");
		ClickPopup(true);
		PlayerLoop.Run(1);

		Assert.False(Directory.Exists(Path.Combine(SaveFolder, "Profile1")));
		Assert.True(File.Exists(ProfileSave(0)) && File.Exists(ProfileSave(2)));
		Assert.Equal("Third", ProfileManager.CurrentProfile.Name);
		Assert.Equal(2, PlayerPrefs.GetInt("LastPlayerProfile"));
		Assert.Equal(new[] { "Third", "Katya", "Create new profile" }, menu.ProfileDropdownList.DropdownListItems);
		Assert.Equal("Third", menu.ProfileDropdownList.DefaultLabel.text);
		Assert.True(deleteButton.GetComponent<UIButton>().isEnabled);

		deleteButton.SendMessage("OnClick");
		ClickPopup(true);
		PlayerLoop.Run(1);
		Assert.Equal("Katya", ProfileManager.GetAllProfilesInfo().Single().Name);
		Assert.False(deleteButton.GetComponent<UIButton>().isEnabled);
	}

	// ---- J5: text in the chosen language ----

	[Fact]
	public void J05_LocalizationManagerAwake_LoadsEveryTableAndLocalizesLabels()
	{
		LocalizationObject().SetActive(true);
		GameObject upper = Inactive("NewProfileLabel", typeof(UILabel), typeof(LALocalizeUILabel));
		upper.GetComponent<LALocalizeUILabel>().localizationString = "CreateNewProfile";
		upper.SetActive(true);
		GameObject plain = Active("ConnectingLabel", typeof(UILabel), typeof(LocalizeLabel));
		plain.GetComponent<LocalizeLabel>().localizedText = "CONNECTING";
		PlayerLoop.Run(1);

		Assert.Equal(GameLanguage.English, LocalizationManager.instance.CurrentLanguageSelected);
		Assert.Equal("CREATE NEW PROFILE", upper.GetComponent<UILabel>().text);
		Assert.Equal("Connecting...", plain.GetComponent<UILabel>().text);
		Assert.Equal("I'm in. Can you see me on the cameras?", LocalizationConversation.instance.Localized_Data["M00_KATYA_01"]);
		Assert.Equal("Katya", LocalizationKBE_Backend.instance.Localized_Data["8f3c2a10-0001-4c2e-9a51-5b7e0d3f1a01"]);
		Assert.Equal("Open door", LocalizationPrompts.instance.Localized_Data["Open_Door"]);
		Assert.Equal("Home", LocalizationNetworkViewIcons.instance.Localized_Data["HOME"]);
		Assert.Equal("Move around", LocalizationTutorial.instance.LocalizedObjectives["a05b91b8-c810-453d-8a94-c8d67260fe33"]);
	}

	[Fact]
	public void J05_GuiTextOfALaterMission_IsLeftOutUntilThatMission()
	{
		Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
		PlayerLoop.SceneLoader = scene =>
		{
			GameObject localization = LocalizationObject();
			localization.SetActive(true);
			tables[scene] = localization.GetComponent<LocalizationGUI>().Localized_Data;
		};
		foreach (string scene in new[] { "Lobby", "Mission00_Mexico", "Mission01_ConstructionSite", "Mission02_London" })
		{
			Application.LoadLevel(scene);
			PlayerLoop.Run(1);
		}

		foreach (Dictionary<string, string> table in tables.Values)
		{
			Assert.Equal("The agent and the hacker only succeed together.", table["LoadingHint1"]);
			Assert.Equal("Move around", table["Tutorial_a05b91b8-c810-453d-8a94-c8d67260fe33"]);
		}
		Assert.False(tables["Lobby"].ContainsKey("LoadingHint2"));
		Assert.False(tables["Mission00_Mexico"].ContainsKey("LoadingHint2"));
		Assert.True(tables["Mission01_ConstructionSite"].ContainsKey("LoadingHint2"));
		Assert.True(tables["Mission02_London"].ContainsKey("LoadingHint2"));
	}

	[Fact]
	public void J05_TutorialText_TakesTheVariantOfTheGameMode()
	{
		LocalizationObject().SetActive(true);
		GameInfo.gameMode = GameMode.Single;
		Assert.StartsWith("Press [input]SwitchPerspective[/input]", LocalizationTutorial.instance.TryGetLocalizedData("PromptAgentSwitchHackerSecDoor"));
		GameInfo.gameMode = GameMode.MultiCoop;
		Assert.Equal("Ask the hacker to open the security door.", LocalizationTutorial.instance.TryGetLocalizedData("PromptAgentSwitchHackerSecDoor"));
		Assert.Equal("Skip the tutorial?", LocalizationTutorial.instance.TryGetLocalizedData("PromptSkipTutorial"));
		GameInfo.gameMode = GameMode.Single;
	}

	// ---- J3: options ----

	string SettingsIni
	{
		get { return Path.Combine(folder, "local", "Clandestine", "settings.ini"); }
	}

	// The options menu with its hidden HUD, and GameOptions, which reads settings.ini; widgets go
	// under the HUD before the menu is woken.
	static GameObject OptionsMenu(out GameObject hud)
	{
		Audio();
		Active("GameOptions", typeof(GameOptions));
		GameObject go = Inactive("OptionsMenuManager", typeof(OptionsMenuController));
		hud = Under(go, "OptionsHUD");
		go.GetComponent<OptionsMenuController>().optionsHUD = hud;
		return go;
	}

	static T Bind<T>(GameObject parent, string name, int section, int setting, string controller) where T : BindOptionValue
	{
		T bind = Under(parent, name, typeof(T)).GetComponent<T>();
		bind.sectionIndex = section;
		bind.settingIndex = setting;
		bind.controllerName = controller;
		return bind;
	}

	// A checkbox: its on and off graphics are the buttons that uncheck and check it.
	static LACheckbox Checkbox(GameObject hud, string name, int section, int setting, string controller)
	{
		GameObject bind = Bind<BindOptionValueCheckbox>(hud, name, section, setting, controller).gameObject;
		GameObject box = Inactive("Checkbox", typeof(LACheckbox));
		box.transform.parent = bind.transform;
		LACheckbox checkbox = box.GetComponent<LACheckbox>();
		checkbox.onGo = Under(box, "On", typeof(UIButton));
		checkbox.offGo = Under(box, "Off", typeof(UIButton));
		checkbox.onGo.GetComponent<UIButton>().onClick.Add(new EventDelegate(checkbox.Uncheck));
		checkbox.offGo.GetComponent<UIButton>().onClick.Add(new EventDelegate(checkbox.Check));
		box.SetActive(true);
		return checkbox;
	}

	static UISlider Slider(GameObject hud, string name, int section, int setting, string controller)
	{
		GameObject bind = Bind<BindOptionValueSlider>(hud, name, section, setting, controller).gameObject;
		return Under(bind, "Slider", typeof(UISlider)).GetComponent<UISlider>();
	}

	static void Drag(UISlider slider, float value)
	{
		slider.SendMessage("OnPress", true);
		slider.value = value;
	}

	static void Release(UISlider slider)
	{
		slider.SendMessage("OnPress", false);
	}

	[Fact]
	public void J03_OptionsFromMainMenu_UncheckVSync_RewritesSettingsIni()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		GameObject hud;
		GameObject options = OptionsMenu(out hud);
		// Video (section 2), VSync (setting 2).
		LACheckbox vsync = Checkbox(hud, "VSync", 2, 2, "ApplyVSync");
		options.SetActive(true);
		Assert.Contains("VSync=True", File.ReadAllText(SettingsIni));

		menu.OptionsMenu();
		PlayerLoop.Run(1);
		Assert.True(hud.activeSelf);
		Assert.False(menu.MainMenuHUD.activeSelf);
		Assert.True(vsync.value);

		vsync.onGo.SendMessage("OnClick");
		Assert.False(vsync.value);
		Assert.Contains("VSync=False", File.ReadAllText(SettingsIni));
		Assert.Equal(0, QualitySettings.vSyncCount);

		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Assert.False(hud.activeSelf);
		Assert.True(menu.MainMenuHUD.activeSelf);
	}

	[Fact]
	public void J03_DifficultyPreset_SetsAllFiveValuesAndOneChangeMakesItCustom()
	{
		LocalizationObject().SetActive(true);
		GameObject hud;
		GameObject options = OptionsMenu(out hud);
		// Difficulty (section 4): DifficultyPreset (1), EnemyHealth (3).
		GameObject preset = Bind<BindOptionValueDifficultyPreset>(hud, "Difficulty", 4, 1, "ApplyDifficultyPreset").gameObject;
		DropdownList dropdown = Dropdown(preset, "Presets");
		dropdown.DropdownListItems = new List<string> { "OptionsNameDifficultyEasy", "OptionsNameDifficultyNormal", "OptionsNameDifficultyHard", "OptionsNameDifficultyInsane" };
		UISlider enemyHealth = Slider(hud, "EnemyHealth", 4, 3, "OnFloatOptionChanged");
		options.SetActive(true);
		OptionsMenuController.instance.Activate();
		PlayerLoop.Run(2);
		Assert.Equal("Normal", dropdown.DefaultLabel.text);

		ChooseInDropdown(dropdown, "Hard");
		string ini = File.ReadAllText(SettingsIni);
		foreach (string key in new[] { "DifficultyLevel", "PlayerHealth", "EnemyHealth", "EnemyAwareness", "EnemySightRange", "AdminSpeed" })
		{
			Assert.Contains(key + "=2", ini);
		}
		Assert.Equal(1f, enemyHealth.value);

		Drag(enemyHealth, 0f);
		Assert.Contains("EnemyHealth=2", File.ReadAllText(SettingsIni));
		Release(enemyHealth);
		ini = File.ReadAllText(SettingsIni);
		Assert.Contains("EnemyHealth=0", ini);
		Assert.Contains("DifficultyLevel=4", ini);
		Assert.Equal(DifficultyLevel.Custom, LADifficultySettings.CurrentDifficultyPreset);
		Assert.Equal("Custom (Easy)", dropdown.DefaultLabel.text);
	}

	[Fact]
	public void J03_QualityPreset_SetsItsEffectsAndOneTweakMakesItCustom()
	{
		LocalizationObject().SetActive(true);
		GameObject hud;
		GameObject options = OptionsMenu(out hud);
		// Video (section 2): QualityPreset (4), FXAA (8).
		GameObject preset = Bind<BindOptionValueDropdownList>(hud, "Quality", 2, 4, "ApplyQualityPreset").gameObject;
		DropdownList dropdown = Dropdown(preset, "Presets");
		dropdown.DropdownListItems = new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic", "Custom" }.Select(n => "OptionsValueQualityPreset" + n).ToList();
		LACheckbox fxaa = Checkbox(hud, "FXAA", 2, 8, "ApplyFXAA");
		options.SetActive(true);
		OptionsMenuController.instance.Activate();
		PlayerLoop.Run(2);
		Assert.Equal("Fantastic", dropdown.DefaultLabel.text);

		ChooseInDropdown(dropdown, "Fastest");
		string ini = File.ReadAllText(SettingsIni);
		Assert.Contains("QualityPreset=0", ini);
		foreach (string effect in new[] { "FXAA=False", "Bloom=False", "SSAO=False", "DepthOfField=0", "GlobalFog=False" })
		{
			Assert.Contains(effect, ini);
		}
		Assert.False(fxaa.value);

		ChooseInDropdown(dropdown, "Fantastic");
		ini = File.ReadAllText(SettingsIni);
		Assert.Contains("QualityPreset=5", ini);
		foreach (string effect in new[] { "FXAA=True", "Bloom=True", "SSAO=True", "DepthOfField=2", "GlobalFog=True" })
		{
			Assert.Contains(effect, ini);
		}
		Assert.True(fxaa.value);

		fxaa.onGo.SendMessage("OnClick");
		ini = File.ReadAllText(SettingsIni);
		Assert.Contains("FXAA=False", ini);
		Assert.Contains("QualityPreset=6", ini);
		Assert.Equal("Custom", dropdown.DefaultLabel.text);
	}

	[Fact]
	public void J03_SettingsFromLastRun_KeptAndAppliedOrResetWhenUnreadable()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(SettingsIni));
		File.WriteAllText(SettingsIni, "[Audio]\nMasterVolume=0.25\nMusicVolume=loud\n[Video]\nVSync=False\nFieldOfView=65.5\nResolutionWidth=640\nResolutionHeight=480\nResolutionRefreshRate=60\n");
		GameObject hud;
		OptionsMenu(out hud).SetActive(true);
		PlayerLoop.Run(1);

		GameOptions options = GameOptions.instance;
		Assert.Equal(0.25f, options.AudioOptions.MasterVolume.Value);
		Assert.Equal(0.25f, AudioBusManager.GetMasterBus().Volume);
		Assert.Equal(0.7f, options.AudioOptions.MusicVolume.Value);
		Assert.Equal(0.7f, AudioBusManager.GetMusicBus().Volume);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Equal(65.5f, options.VideoOptions.FieldOfView.Value);
		// A resolution the screen doesn't have is not applied, but stays saved.
		Assert.NotEqual(640, Screen.width);
		string ini = File.ReadAllText(SettingsIni);
		Assert.Contains("MusicVolume=0.7", ini);
		Assert.Contains("ResolutionWidth=640", ini);
		Assert.Contains("[Difficulty]", ini);
	}

	// ---- J4: rebind keys ----

	string ControlsIni
	{
		get { return Path.Combine(folder, "local", "Clandestine", "controls.ini"); }
	}

	// The key list of the options menu: a row per bindable shared action, each with a primary and
	// a secondary key button.
	static void KeybindingList()
	{
		GameObject row = Inactive("KeybindingRow", typeof(KeybindingRow));
		KeybindingRow rowScript = row.GetComponent<KeybindingRow>();
		rowScript.nameLabel = Under(row, "Name", typeof(UILabel)).GetComponent<UILabel>();
		rowScript.primaryButtonGo = KeyButton(row, "Primary", KeybindingButton.Type.Primary);
		rowScript.secondaryButtonGo = KeyButton(row, "Secondary", KeybindingButton.Type.Secondary);
		PlayerLoop.RegisterAsset("Test/KeybindingRow", row);
		row.SetActive(true);

		GameObject view = Inactive("Keybindings", typeof(UIPanel), typeof(UIScrollView));
		GameObject grid = Under(view, "Misc", typeof(UIGrid), typeof(CreateKeybindings));
		CreateKeybindings list = grid.GetComponent<CreateKeybindings>();
		list.type = CreateKeybindings.Type.MiscKeyBindings;
		list.rowPrefab = rowScript;
		list.background = Under(view, "Background", typeof(UISprite)).GetComponent<UISprite>();
		view.SetActive(true);
	}

	static GameObject KeyButton(GameObject row, string name, KeybindingButton.Type type)
	{
		GameObject go = Under(row, name, typeof(UIButton), typeof(KeybindingButton));
		KeybindingButton button = go.GetComponent<KeybindingButton>();
		button.keybindingType = type;
		button.keyLabel = Under(go, "Key", typeof(UILabel)).GetComponent<UILabel>();
		return go;
	}

	static KeybindingButton KeyButtonOf(string action, KeybindingButton.Type type)
	{
		return UnityEngine.Object.FindObjectsOfType<KeybindingButton>().Single(b => b.Action == action && b.keybindingType == type);
	}

	[Fact]
	public void J04_RebindKey_TakesTheNextKeyAndWritesControlsIni()
	{
		LocalizationObject().SetActive(true);
		Audio();
		Active("SetupDefaultKeys", typeof(SetupDefaultKeys));
		KeybindingList();
		PlayerLoop.Run(2);
		Assert.Contains("SwitchPerspective1=H", File.ReadAllText(ControlsIni));
		KeybindingButton primary = KeyButtonOf("SwitchPerspective", KeybindingButton.Type.Primary);
		Assert.Equal("SWITCH AGENT AND HACKER", primary.transform.parent.GetComponent<KeybindingRow>().nameLabel.text);
		Assert.Equal("H", primary.keyLabel.text);

		primary.SendMessage("OnClick");
		PlayerLoop.Run(1);
		Assert.Equal(". . .", primary.keyLabel.text);
		PlayerLoop.PressKey(KeyCode.J);
		PlayerLoop.Run(2);

		Assert.Equal("J", primary.keyLabel.text);
		string ini = File.ReadAllText(ControlsIni);
		Assert.Contains("SwitchPerspective1=J", ini);
		Assert.Contains("SwitchPerspective2=", ini);
		Assert.Equal("J", LAInput.GetText(Controls.Misc.SwitchPerspective));

		// Back to the defaults.
		SetupDefaultKeys.instance.ResetDefaultKeys();
		PlayerLoop.Run(1);
		Assert.Equal("H", primary.keyLabel.text);
		Assert.Contains("SwitchPerspective1=H", File.ReadAllText(ControlsIni));
	}

	[Fact]
	public void J04_ControlsFromLastRun_AppliedAndMissingOnesFilledIn()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(ControlsIni));
		File.WriteAllText(ControlsIni, "[Keybindings]\nSwitchPerspective1=K\nSwitchPerspective2=\nInteract1=F\nInteract2=Joystick1Button3\n");
		Active("SetupDefaultKeys", typeof(SetupDefaultKeys));

		Assert.Equal("K", LAInput.GetText("SwitchPerspective", 1));
		Assert.Equal("F", LAInput.GetText("Interact", 1));
		Assert.Equal("Joystick1Button3", LAInput.GetText("Interact", 2));
		string ini = File.ReadAllText(ControlsIni);
		Assert.Contains("SwitchPerspective1=K", ini);
		Assert.Contains("Forward1=W", ini);
		Assert.Contains("Crouch2=Joystick1Button8", ini);
		Assert.Contains("MoveUp1=W", ini);
	}

	// ---- J6: the pause menu ----

	readonly List<string> loaded = new List<string>();
	PlayerControls controls;
	PauseMenuManager pauseMenu;

	// A mission scene's pause menu: PlayerControls with the menu (its HUD under Camera/PausemenuHUD),
	// the save manager, and the in-game HUDs as they are once they have hidden themselves.
	void Mission(string level, GameMode mode)
	{
		if (ProfileManager.GetProfileCount() == 0)
		{
			ProfilesOnDisk("Katya");
		}
		PlayerLoop.SceneLoader = scene => loaded.Add(scene);
		Application.LoadLevel(level);
		PlayerLoop.RunFrame();
		loaded.Clear();
		GameInfo.gameMode = mode;
		GameInfo.isServer = true;
		if (mode == GameMode.Single)
		{
			PhotonNetwork.offlineMode = true;
		}
		else
		{
			PhotonNetwork.ConnectUsingSettings("v1061");
			PlayerLoop.Run(1);
		}
		PhotonNetwork.CreateRoom(null);
		PlayerLoop.Run(1);

		LocalizationObject().SetActive(true);
		Audio();
		PopupPrefab();
		Active("SaveManager", typeof(SaveManager));
		Active("LevelTransition", typeof(LevelTransition));
		Under(Active("AgentHUD"), "HUDCamera", typeof(Camera)).transform.parent.tag = "AgentHUDElements";
		PCLoginHUD.instance = Inactive("PCLoginHUD", typeof(PCLoginHUD)).GetComponent<PCLoginHUD>();
		LockPickingHUD.instance = Inactive("LockPickingHUD", typeof(LockPickingHUD)).GetComponent<LockPickingHUD>();
		ConversationHUDManager.instance = Inactive("ConversationHUD", typeof(ConversationHUDManager)).GetComponent<ConversationHUDManager>();
		KeyPadNumHUDHandler.instance = Inactive("KeyPadHUD", typeof(KeyPadNumHUDHandler)).GetComponent<KeyPadNumHUDHandler>();
		LevelTransitionAgentPopup.instance = Inactive("LevelTransitionPopup", typeof(LevelTransitionAgentPopup)).GetComponent<LevelTransitionAgentPopup>();
		ReadableIObjectPopUp.instance = Inactive("ReadablePopUp", typeof(ReadableIObjectPopUp)).GetComponent<ReadableIObjectPopUp>();
		InfoLevel.instance = Inactive("InfoLevel", typeof(InfoLevel)).GetComponent<InfoLevel>();

		GameObject menuGo = Inactive("PauseMenu", typeof(PauseMenuManager));
		pauseMenu = menuGo.GetComponent<PauseMenuManager>();
		pauseMenu.abortButton = Under(menuGo, "Abort", typeof(UIButton)).GetComponent<UIButton>();
		pauseMenu.inviteButton = Under(menuGo, "Invite", typeof(UIButton)).GetComponent<UIButton>();
		pauseMenu.loadFromCheckpointButton = Under(menuGo, "Checkpoint", typeof(UIButton)).GetComponent<UIButton>();
		pauseMenu.loadFromStartButton = Under(menuGo, "Start", typeof(UIButton)).GetComponent<UIButton>();
		Under(Under(menuGo, "Camera"), "PausemenuHUD");
		GameObject controlsGo = Inactive("PlayerControls", typeof(PlayerControls));
		controlsGo.tag = "PlayerControls";
		controls = controlsGo.GetComponent<PlayerControls>();
		controls.playerPauseMenu = menuGo;
		controlsGo.SetActive(true);
		PlayerLoop.Run(1);
	}

	// The loading screen the level loader shows.
	static void LoadingScreenPrefab()
	{
		GameObject go = Inactive("LoadingScreen", typeof(LoadingScreenManager));
		go.tag = "LoadingScreen";
		LoadingScreenManager screen = go.GetComponent<LoadingScreenManager>();
		screen.slider = Under(go, "Slider", typeof(UISlider)).GetComponent<UISlider>();
		screen.loadingLabel = Under(go, "Loading", typeof(UILabel)).GetComponent<UILabel>();
		screen.hintLabel = Under(go, "Hint", typeof(UILabel)).GetComponent<UILabel>();
		PlayerLoop.RegisterAsset("LoadingScreen/LoadingScreen", go);
		go.SetActive(true);
	}

	[Fact]
	public void J06_PauseThenResume_StopsAndRestartsTime()
	{
		Mission("Mission02_London", GameMode.Single);
		List<bool> pauses = new List<bool>();
		controls.PauseStateChangedEvent += paused => pauses.Add(paused);

		controls.SwitchPauseMenuOnOff();
		float time = Time.time;
		PlayerLoop.Run(10);
		Assert.True(controls.IsPausemenuVisible);
		Assert.True(pauseMenu.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(time, Time.time);

		pauseMenu.ResumeButtonClick();
		PlayerLoop.Run(1);
		Assert.False(pauseMenu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Time.time > time);
		Assert.Equal(new[] { true, false }, pauses);
	}

	[Fact]
	public void J06_PauseMenuButtons_EnabledByLevel()
	{
		Mission("Mission02_London", GameMode.Single);
		controls.SwitchPauseMenuOnOff();
		Assert.True(pauseMenu.abortButton.isEnabled);
		Assert.True(pauseMenu.loadFromCheckpointButton.isEnabled && pauseMenu.loadFromStartButton.isEnabled);
		Assert.False(pauseMenu.inviteButton.isEnabled);

		// The tutorial before it was ever finished: no abort.
		PlayerLoop.Reset();
		Mission("Mission00_Mexico", GameMode.Single);
		controls.SwitchPauseMenuOnOff();
		Assert.False(pauseMenu.abortButton.isEnabled);

		// Headquarters: nothing to abort or reload.
		PlayerLoop.Reset();
		Mission("KBEHQ", GameMode.Single);
		controls.SwitchPauseMenuOnOff();
		Assert.False(pauseMenu.abortButton.isEnabled);
		Assert.False(pauseMenu.loadFromCheckpointButton.isEnabled || pauseMenu.loadFromStartButton.isEnabled);
	}

	[Fact]
	public void J06_AbortMission_ConfirmRemovesMissionSavesAndLoadsHeadquarters()
	{
		Mission("Mission02_London", GameMode.Single);
		LoadingScreenPrefab();
		string start = GamePaths.GetSaveFilepath(0, GamePaths.SaveType.MissionStart);
		string progress = GamePaths.GetSaveFilepath(0, GamePaths.SaveType.MissionProgress);
		File.WriteAllText(start, "");
		File.WriteAllText(progress, "");
		controls.SwitchPauseMenuOnOff();

		// Only the master may abort.
		GameInfo.isClient = true;
		pauseMenu.AbortClicked();
		Assert.Null(ShownPopup());
		GameInfo.isClient = false;

		pauseMenu.AbortClicked();
		Assert.Equal("Abort the mission and return to headquarters?", ShownPopup().UiLabel.text);
		ClickPopup(false);
		Assert.True(File.Exists(start) && File.Exists(progress));
		Assert.True(controls.IsPausemenuVisible);

		pauseMenu.AbortClicked();
		ClickPopup(true);
		Assert.False(File.Exists(start) || File.Exists(progress));
		Assert.False(controls.IsPausemenuVisible);
		Assert.Equal(1f, Time.timeScale);
		PlayerLoop.Run(1);
		Assert.Equal(new[] { "KBEHQ" }, loaded);
		Assert.Equal(SaveManager.GameLoading.NotLoading, MissionFlowManager.LoadingType);
	}

	[Fact]
	public void J06_MainMenuButton_ConfirmDisconnectsAndLoadsLobby()
	{
		Mission("Mission02_London", GameMode.MultiCoop);
		controls.SwitchPauseMenuOnOff();
		// In co-op the game goes on behind the menu.
		Assert.Equal(1f, Time.timeScale);
		pauseMenu.MainMenuButtonClick();
		ClickPopup(true);
		PlayerLoop.Run(1);
		Assert.False(PhotonNetwork.connected || PhotonNetwork.inRoom);
		Assert.Equal(new[] { "Lobby" }, loaded);
	}

	[Fact]
	public void J03_OptionsFromPauseMenu_VolumeSliderAppliesWhileDraggedAndSavesOnRelease()
	{
		Mission("Mission02_London", GameMode.Single);
		Active("GameOptions", typeof(GameOptions));
		GameObject prefab = Inactive("OptionsMenuManager", typeof(OptionsMenuController));
		GameObject prefabHud = Under(prefab, "OptionsHUD");
		prefab.GetComponent<OptionsMenuController>().optionsHUD = prefabHud;
		// Audio (section 1), MasterVolume (setting 0).
		Slider(prefabHud, "MasterVolume", 1, 0, "ApplyMasterVolume");
		PlayerLoop.RegisterAsset("UI/OptionsMenuManager", prefab);
		prefab.SetActive(true);
		controls.SwitchPauseMenuOnOff();

		pauseMenu.SettingsButtonClick();
		PlayerLoop.Run(1);
		Assert.True(OptionsMenuController.instance.IsVisible);
		Assert.False(pauseMenu.gameObject.activeSelf);
		UISlider volume = OptionsMenuController.instance.optionsHUD.GetComponentInChildren<UISlider>();
		Assert.Equal(1f, volume.value);

		Drag(volume, 0.25f);
		Assert.Equal(0.25f, AudioBusManager.GetMasterBus().Volume);
		Assert.Contains("MasterVolume=1", File.ReadAllText(SettingsIni));
		Release(volume);
		Assert.Contains("MasterVolume=0.25", File.ReadAllText(SettingsIni));

		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Assert.False(OptionsMenuController.instance.IsVisible);
		Assert.True(pauseMenu.gameObject.activeSelf);
		Assert.True(controls.IsPausemenuVisible);
	}

	// ---- J7: quit, or back to the main menu ----

	[Fact]
	public void J07_QuitFromMainMenu_QuitsTheGame()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		menu.QuitGame();
		PlayerLoop.Run(1);
		Assert.True(PlayerLoop.quitRequested);
		Assert.False(GameInfo.QuitGame);
	}

	[Fact]
	public void J07_QuitFromCoopPauseMenu_DisconnectsThenQuits()
	{
		Mission("Mission02_London", GameMode.MultiCoop);
		controls.SwitchPauseMenuOnOff();
		pauseMenu.QuitButtonClick();
		Assert.Equal("Quit the game? Unsaved progress will be lost.", ShownPopup().UiLabel.text);
		ClickPopup(true);
		Assert.False(controls.IsPausemenuVisible);
		Assert.False(PhotonNetwork.connected);
		Assert.True(GameInfo.QuitGame);
		Assert.True(PlayerLoop.quitRequested);
		GameInfo.QuitGame = false;
	}

	[Fact]
	public void J07_BackFromCoopLobby_LeavesRoomAndShowsMainMenu()
	{
		ProfilesOnDisk("Katya");
		Lobby();
		GameInfo.gameMode = GameMode.MultiCoop;
		PhotonNetwork.ConnectUsingSettings("v1061");
		PlayerLoop.Run(1);
		PhotonNetwork.CreateRoom("Katya's game");
		PlayerLoop.Run(1);
		menu.MainMenuHUD.SetActive(false);
		menu.MultiplayerLobby.SetActive(true);
		menu.MissionSelectionLoadoutManager.SetActive(true);

		// Back from mission selection in co-op: the co-op lobby again.
		menu.BackButton();
		Assert.False(menu.MissionSelectionLoadoutManager.activeSelf);
		Assert.True(menu.MultiplayerLobby.activeSelf);
		Assert.False(menu.MainMenuHUD.activeSelf);
		Assert.True(PhotonNetwork.inRoom);

		menu.BackToMainMenuFromLobby();
		PlayerLoop.Run(1);
		Assert.False(PhotonNetwork.inRoom || PhotonNetwork.connected);
		Assert.False(menu.MultiplayerLobby.activeSelf);
		Assert.True(menu.MainMenuHUD.activeSelf);

		// Back from mission selection in a solo game: the main menu.
		GameInfo.gameMode = GameMode.Single;
		menu.MainMenuHUD.SetActive(false);
		menu.MissionSelectionLoadoutManager.SetActive(true);
		menu.BackButton();
		Assert.False(menu.MissionSelectionLoadoutManager.activeSelf);
		Assert.True(menu.MainMenuHUD.activeSelf);
	}
}
