/*
 * Loads, caches and persists the game's options in an INI settings file, and applies the video,
 * difficulty and audio options at startup. Awake publishes the singleton, makes sure the file
 * exists, opens it with a static IniParser and builds the five option sections, whose constructors
 * create one Setting object per key. Each Setting reads its key through that parser and writes its
 * default when the stored text does not parse. On assignment it writes and saves the file and
 * raises ValueChanged. Video and difficulty are applied at the end of Awake, audio in Start.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class GameOptions : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; other components read the options through it, so they cannot use it
	/// before this object's Awake has run.
	/// </summary>
	public static GameOptions instance;

    /// <summary>
    /// Static because the nested Setting classes reach it as GameOptions.iniParser; every read and
    /// write goes through this field, so creating another GameOptions replaces it for all settings.
    /// </summary>
    private static IniParser iniParser;

	#region public properties and fields

	public OptionsSectionGame GameplayOptions { get; private set; }
    public OptionsSectionAudio AudioOptions { get; private set; }
    public OptionsSectionVideo VideoOptions { get; private set; }
    public OptionsSectionControls ControlsOptions { get; private set; }
    public OptionsSectionDifficulty DifficultyOptions { get; private set; }

    #endregion

    #region Unity

    private void Awake()
    {
		instance = this;

        // Must run before the Apply calls, which read the section objects it creates.
        InitializeOptions();

        ApplyDefaultVideoOptions();
        ApplyDefaultDifficultyOptions();
    }

    private void Start()
    {
        // Audio is applied in Start, after the scene's Awake calls have run, whereas video and
        // difficulty are applied in Awake.
        ApplyDefaultAudioOptions();
    }

    #endregion

    private void InitializeOptions()
    {
        string path = GamePaths.GetCreateSettingsFilePath();
        // Called so that a file exists at the path before the parser is given it.
        IoUtil.FileCreate(path);

        // The parser has to be in place before the sections are built, because every Setting
        // constructor reads from it.
        iniParser = new IniParser(path);

        GameplayOptions = new OptionsSectionGame();
        AudioOptions = new OptionsSectionAudio();
        VideoOptions = new OptionsSectionVideo();
        ControlsOptions = new OptionsSectionControls();
        DifficultyOptions = new OptionsSectionDifficulty();
    }

    private void ApplyDefaultVideoOptions()
    {
        // Check if the resolution saved in the INI file is actually valid.
        Resolution[] resolutions = LAVideoSettings.GetAllAvailableResolutions();
        // Uses SettingResolution.Equals, so width, height and refresh rate must all match an
        // available mode exactly.
        bool isResolutionValid = resolutions.Any(res => VideoOptions.Resolution.Equals(res));

        if (isResolutionValid)
        {
            LAVideoSettings.ApplyResolution(VideoOptions.Resolution.Value, VideoOptions.FullScreen.Value);
        }
        else
        {
			// The fallback resolution is applied only; the stored width, height and refresh rate
			// stay in the INI unchanged.
			LAVideoSettings.ApplyResolution(LAVideoSettings.GetDefaultResolution(), VideoOptions.FullScreen.Value);
        }

        LAVideoSettings.ApplyVSync(VideoOptions.VSync.Value);
        LAVideoSettings.ApplyQualityLevel((VideoOptions.QualityPreset.Value));
    }

    private void ApplyDefaultAudioOptions()
    {
        JallaTecSettings.ApplyMasterVolume(AudioOptions.MasterVolume.Value);
        JallaTecSettings.ApplyMusicVolume(AudioOptions.MusicVolume.Value);
        JallaTecSettings.ApplyEffectsVolume(AudioOptions.EffectsVolume.Value);
        JallaTecSettings.ApplyVoiceVolume(AudioOptions.VoiceVolume.Value);
    }

    private void ApplyDefaultDifficultyOptions()
    {
        LADifficultySettings.ApplyNewPreset(DifficultyOptions.DifficultyPreset.Value);
    }

    #region setting classes

    /// <summary>
    /// Base for all stored options: key names the INI entry, needsUpdate starts true so the first
    /// read of Value parses the file, and hasBeenInitialized enables the setters' skip of unchanged
    /// values.
    /// </summary>
    public abstract class Setting
    {
        protected string key;
        protected bool hasBeenInitialized;

        /// <summary>
        /// Cleared after the first read; setters update the cache directly and leave this flag as
        /// it is.
        /// </summary>
        protected bool needsUpdate = true;

        public string Key
        {
            get { return key; }
        }
    }

    public sealed class SettingBool : Setting
    {
        private readonly string section;

        private bool _cachedValue;

        public delegate void ValueChangedHandler(bool value);

        public event ValueChangedHandler ValueChanged;

        public SettingBool(string section, string key, bool defaultValue)
        {
            this.section = section;
            this.key = key;

            var setting = GameOptions.iniParser.GetSetting(section, key);

            bool parsedValue;
            // The parsed result is discarded: a readable entry is left as it is and read lazily. A
            // missing or unreadable entry is overwritten with the default, which also saves the
            // file and raises ValueChanged before anyone can have subscribed.
            if (!bool.TryParse(setting, out parsedValue))
            {
                Value = defaultValue;
            }
        }

        public bool Value
        {
            get
            {
                if (needsUpdate)
                {
                    // bool.Parse accepts True or False in any letter case, which matches what the
                    // setter writes.
                    _cachedValue = bool.Parse(GameOptions.iniParser.GetSetting(section, key));
                    needsUpdate = false;
                }

                return _cachedValue;
            }
            set
            {
                // The equality shortcut applies only once hasBeenInitialized is true; until then,
                // every assignment, even of the same value, rewrites the entry, saves the file and
                // raises ValueChanged.
                if (hasBeenInitialized && _cachedValue == value)
                    return;

                _cachedValue = value;

                // Write-through: each assignment saves the whole file at once, before listeners
                // are told.
                GameOptions.iniParser.AddSetting(section, key, value.ToString(CultureInfo.InvariantCulture));
                GameOptions.iniParser.SaveSettings();

                if (ValueChanged != null)
                    ValueChanged(value);
            }
        }
    }

    public sealed class SettingFloat : Setting
    {
        private readonly string section;

        private float _cachedValue;

        public delegate void ValueChangedHandler(float value);

        public event ValueChangedHandler ValueChanged;

        public SettingFloat(string section, string key, float defaultValue)
        {
            this.section = section;
            this.key = key;

            var setting = GameOptions.iniParser.GetSetting(section, key);

            float parsedValue;
            // Invariant culture on both parse and write keeps the decimal point as a dot, so a
            // value such as 0.7 reads back the same under any system locale.
            if (!float.TryParse(setting, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
            {
                Value = defaultValue;
            }
        }

        public float Value
        {
            get
            {
                if (needsUpdate)
                {
                    _cachedValue = float.Parse(GameOptions.iniParser.GetSetting(section, key), CultureInfo.InvariantCulture);
                    needsUpdate = false;
                }

                return _cachedValue;
            }
            set
            {
                if (hasBeenInitialized && _cachedValue == value)
                    return;

                _cachedValue = value;

                GameOptions.iniParser.AddSetting(section, key, value.ToString(CultureInfo.InvariantCulture));
                GameOptions.iniParser.SaveSettings();

                if (ValueChanged != null)
                    ValueChanged(value);
            }
        }
    }

    public sealed class SettingInt : Setting
    {
        private readonly string section;

        private int _cachedValue;

        public delegate void ValueChangedHandler(int value);

        public event ValueChangedHandler ValueChanged;

        public SettingInt(string section, string key, int defaultValue)
        {
            this.section = section;
            this.key = key;

            var setting = GameOptions.iniParser.GetSetting(section, key);

            int parsedValue;
            // Any integer text is accepted and no range is checked, e.g. a stored QualityPreset of
            // 99 is returned as 99.
            if (!int.TryParse(setting, out parsedValue))
            {
                Value = defaultValue;
            }
        }

        public int Value
        {
            get
            {
                if (needsUpdate)
                {
                    _cachedValue = int.Parse(GameOptions.iniParser.GetSetting(section, key));
                    needsUpdate = false;
                }

                return _cachedValue;
            }
            set
            {
                if (hasBeenInitialized && _cachedValue == value)
                    return;

                _cachedValue = value;

                GameOptions.iniParser.AddSetting(section, key, value.ToString(CultureInfo.InvariantCulture));
                GameOptions.iniParser.SaveSettings();

                if (ValueChanged != null)
                    ValueChanged(value);
            }
        }
    }

    public sealed class SettingDifficulty : Setting
    {
        private readonly string section;

        private DifficultyLevel _cachedValue;

        /// <summary>
        /// Value received from the host in multiplayer; null until something assigns MpValue.
        /// </summary>
        private DifficultyLevel? _mpValue;
        
        public delegate void ValueChangedHandler(DifficultyLevel value);

        public event ValueChangedHandler ValueChanged;

        public SettingDifficulty(string section, string key, DifficultyLevel defaultValue)
        {
            this.section = section;
	        this.key = key;

            var setting = GameOptions.iniParser.GetSetting(section, key);

            int parsedValue;
            if (!int.TryParse(setting, out parsedValue))
            {
                Value = defaultValue;
            }
        }

	    public DifficultyLevel Value
	    {
		    get
		    {
                if (needsUpdate)
                {
                    // The enum is stored as its integer, so any integer that parses is cast as it
                    // is, even one that matches no DifficultyLevel member.
                    _cachedValue = (DifficultyLevel)(int.Parse(GameOptions.iniParser.GetSetting(section, key)));
                    needsUpdate = false;
                }

			    // On a multiplayer client, a synced value takes precedence over the local one when
			    // present; the local cache and INI entry are still kept.
			    if (GameInfo.IsMulti() && GameInfo.isClient)
				{					
					return _mpValue ?? _cachedValue;
				}
			    return _cachedValue;
		    }
		    set
		    {
			    // Compares with the local cached value, not the synced one, so a local change is
			    // written and announced even while a synced value masks it on clients.
			    if (hasBeenInitialized && _cachedValue == value)
				    return;

			    _cachedValue = value;

			    GameOptions.iniParser.AddSetting(section, key, ((int)value).ToString(CultureInfo.InvariantCulture));
                GameOptions.iniParser.SaveSettings();

			    if (ValueChanged != null)
				    ValueChanged(value);
		    }
	    }

	    /// <summary>
	    /// Assigning this changes only what Value returns on clients; it does not touch the INI or
	    /// raise ValueChanged.
	    /// </summary>
	    public DifficultyLevel? MpValue
	    {
		    get { return _mpValue; }
		    set { _mpValue = value; }
	    }
    }

    /// <summary>
    /// Stores one Resolution as three INI keys; nothing is cached, so every read of Value parses
    /// all three entries, and there is no change event.
    /// </summary>
    public sealed class SettingResolution : Setting
    {
        private readonly string section;

        private readonly string keyW;
        private readonly string keyH;
        private readonly string keyR;

        public SettingResolution(string section, string keyW, string keyH, string keyR, Resolution defaultValue)
        {
            this.section = section;
            this.keyW = keyW;
            this.keyH = keyH;
            this.keyR = keyR;

			var settingW = GameOptions.iniParser.GetSetting(section, keyW);
            var settingH = GameOptions.iniParser.GetSetting(section, keyH);
            var settingR = GameOptions.iniParser.GetSetting(section, keyR);

            int parsedValue;
			// Each part falls back independently, e.g. a readable width with a missing height
			// keeps the width and writes only the default height.
			if (!int.TryParse(settingW, out parsedValue))
            {
                ValueWidth = defaultValue.width;
            }
            if (!int.TryParse(settingH, out parsedValue))
            {
                ValueHeight = defaultValue.height;
            }
            if (!int.TryParse(settingR, out parsedValue))
            {
                ValueRefreshRate = defaultValue.refreshRate;
            }
        }

        private int ValueWidth
        {
            get
            {
                return int.Parse(GameOptions.iniParser.GetSetting(section, keyW));
            }
            set
            {
                GameOptions.iniParser.AddSetting(section, keyW, value.ToString(CultureInfo.InvariantCulture));
                GameOptions.iniParser.SaveSettings();
            }
        }

        private int ValueHeight
        {
            get
            {
                return int.Parse(GameOptions.iniParser.GetSetting(section, keyH));
            }
            set
            {
                GameOptions.iniParser.AddSetting(section, keyH, value.ToString(CultureInfo.InvariantCulture));
                GameOptions.iniParser.SaveSettings();
            }
        }

        private int ValueRefreshRate
        {
			get
            {
                return int.Parse(GameOptions.iniParser.GetSetting(section, keyR));
            }
            set
            {
                GameOptions.iniParser.AddSetting(section, keyR, value.ToString(CultureInfo.InvariantCulture));
                GameOptions.iniParser.SaveSettings();
            }
        }
        
        public Resolution Value
        {
            get
            {
                return new Resolution()
                       {
                           width = ValueWidth,
                           height = ValueHeight,
                           refreshRate = ValueRefreshRate
                       };
            }
            // Three separate writes, each followed by its own save of the file.
            set
            {
                ValueWidth = value.width;
                ValueHeight = value.height;
                ValueRefreshRate = value.refreshRate;
            }
        }

		/// <summary>
		/// An overload taking a Resolution, not an override of object.Equals, so it is used only
		/// when called with a Resolution directly.
		/// </summary>
		public bool Equals(Resolution resolution)
        {
            return resolution.height == ValueHeight && resolution.width == ValueWidth && resolution.refreshRate == ValueRefreshRate;
        }
    }

    #endregion

    #region subsections

    /// <summary>
    /// Each subclass names one INI section and builds its settings in its constructor, so reading
    /// and defaulting happen when InitializeOptions creates the section.
    /// </summary>
    public abstract class OptionsSection
    {
        protected abstract string SectionName
        {
			get;
        }
    }

    public class OptionsSectionGame : OptionsSection
	{
		protected override string SectionName
		{
			// Changing a section name or a key string points the setting at a new INI entry; the
			// old stored value is then ignored and the default is written.
			get { return "Game"; }
		}

	    public SettingInt Subtitles { get; private set; }

	    public OptionsSectionGame()
	    {
		    Subtitles = new SettingInt(SectionName, "Subtitles", 2);
		    AutoReload = new SettingBool(SectionName, "AutoReload", true);
		    AimAssist = new SettingFloat(SectionName, "AimAssist", 0);

		    BloodEffects = new SettingBool(SectionName, "BloodEffects", true);
	    }

	    /// <summary>
	    /// These are declared after the constructor but still assigned inside it; declaration order
	    /// has no effect.
	    /// </summary>
	    public SettingBool AutoReload { get; private set; }
        public SettingFloat AimAssist { get; private set; }
		public SettingBool BloodEffects { get; private set; }
    }

	public class OptionsSectionDifficulty : OptionsSection
	{
		protected override string SectionName
		{
			get { return "Difficulty"; }
		}

		public SettingBool MinimalInterface { get; private set; }
		public SettingDifficulty DifficultyPreset { get; private set; }
        public SettingDifficulty PlayerHealth { get; private set; }
        public SettingDifficulty EnemyHealth { get; private set; }
		public SettingDifficulty EnemyAwareness { get; private set; }
		public SettingDifficulty EnemySightRange { get; private set; }
		public SettingDifficulty AdminSpeed { get; private set; }
		
		public OptionsSectionDifficulty()
		{
			MinimalInterface = new SettingBool(SectionName, "MinimalInterface", false);
			// Stored under the key DifficultyLevel, not under the property name.
			DifficultyPreset = new SettingDifficulty(SectionName, "DifficultyLevel", DifficultyLevel.Normal);
			PlayerHealth = new SettingDifficulty(SectionName, "PlayerHealth", DifficultyLevel.Normal);
			EnemyHealth = new SettingDifficulty(SectionName, "EnemyHealth", DifficultyLevel.Normal);
			EnemyAwareness = new SettingDifficulty(SectionName, "EnemyAwareness", DifficultyLevel.Normal);
			EnemySightRange = new SettingDifficulty(SectionName, "EnemySightRange", DifficultyLevel.Normal);
			AdminSpeed = new SettingDifficulty(SectionName, "AdminSpeed", DifficultyLevel.Normal);
		}
	}

    public class OptionsSectionAudio : OptionsSection
    {
        protected override string SectionName
        {
			get { return "Audio"; }
        }

        public SettingFloat MasterVolume { get; private set; }
        public SettingFloat MusicVolume { get; private set; }
        public SettingFloat EffectsVolume { get; private set; }
        public SettingFloat VoiceVolume { get; private set; }

        public OptionsSectionAudio()
        {
            MasterVolume = new SettingFloat(SectionName, "MasterVolume", 1f);
            MusicVolume = new SettingFloat(SectionName, "MusicVolume", .7f);
            EffectsVolume = new SettingFloat(SectionName, "EffectsVolume", .7f);
            VoiceVolume = new SettingFloat(SectionName, "VoiceVolume", .7f);
        }
    }

    public class OptionsSectionVideo : OptionsSection
    {
        public const int RES_MIN_WIDTH = 1024;
        public const int RES_MIN_HEIGHT = 768;

        protected override string SectionName
        {
			get { return "Video"; }
        }

        public SettingBool FullScreen { get; private set; }
        public SettingResolution Resolution { get; private set; }
        /// <summary>
        /// Unlike the other video settings, this property has a public setter, so outside code can
        /// replace the Setting object itself.
        /// </summary>
        public SettingBool VSync { get; set; }
        public SettingFloat FieldOfView { get; private set; }
        public SettingInt QualityPreset { get; private set; }
        public SettingInt TextureResolution { get; private set; }
        public SettingFloat ShadowDistance { get; private set; }
        public SettingInt ShadowQuality { get; private set; }
        public SettingBool FastApproximateAA { get; private set; }
        public SettingBool Bloom { get; private set; }
        public SettingBool ScreenSpaceAmbientOcclusion { get; private set; }
        public SettingInt DepthOfField { get; private set; }
        public SettingBool GlobalFog { get; private set; }

        public OptionsSectionVideo()
        {
            FullScreen = new SettingBool(SectionName, "FullScreen", true);
			// The default resolution is queried when the section is built and used only for parts
			// whose stored text does not parse.
			Resolution = new SettingResolution(SectionName, "ResolutionWidth", "ResolutionHeight", "ResolutionRefreshRate", LAVideoSettings.GetDefaultResolution());
            VSync = new SettingBool(SectionName, "VSync", true);
            FieldOfView = new SettingFloat(SectionName, "FieldOfView", 50);
            QualityPreset = new SettingInt(SectionName, "QualityPreset", 5);
            TextureResolution = new SettingInt(SectionName, "TextureResolution", 0);
            ShadowDistance = new SettingFloat(SectionName, "ShadowDistance", 40);
            ShadowQuality = new SettingInt(SectionName, "ShadowQuality", 3);
            // The INI keys FXAA and SSAO differ from the property names; renaming the properties
            // does not move the stored values.
            FastApproximateAA = new SettingBool(SectionName, "FXAA", true);
            Bloom = new SettingBool(SectionName, "Bloom", true);
            ScreenSpaceAmbientOcclusion = new SettingBool(SectionName, "SSAO", true);
            DepthOfField = new SettingInt(SectionName, "DepthOfField", 2);
            GlobalFog = new SettingBool(SectionName, "GlobalFog", true);
        }
    }

    public class OptionsSectionControls : OptionsSection
    {
        protected override string SectionName
        {
            get { return "Controls"; }
        }

        public SettingFloat MouseSensitivity { get; private set; }
        public SettingBool InvertMouseYAxis { get; private set; }
        public SettingBool ToggleAim { get; private set; }

        public OptionsSectionControls()
        {
            MouseSensitivity = new SettingFloat(SectionName, "MouseSensitivity", 3);
            InvertMouseYAxis = new SettingBool(SectionName, "InvertMouseYAxis", false);
            ToggleAim = new SettingBool(SectionName, "ToggleAim", false);
        }
    }

    #endregion
}
