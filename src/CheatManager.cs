/*
 * Turns a typed command into a game-state change and returns a short status string, wrapped in a
 * color prefix and "[-]", for the caller to show. ParseCheatCode normalizes the text and hands it
 * to one private handler. Each handler either flips one of the public flags, calls into a
 * singleton elsewhere in the game, or raises one of the events so subscribers can react, and its
 * string is passed back unchanged. The static instance is assigned in Awake, so callers reach
 * ParseCheatCode through it only after that. OnGUI draws the fixed key help text while
 * debuggingMode is on.
 */
using System;
using System.Text;
using UnityEngine;

// ReSharper disable CheckNamespace
public class CheatManager : MonoBehaviour
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Set in Awake; if several components exist, the one whose Awake runs last wins.
    /// </summary>
    public static CheatManager instance;
    public AudioClip soundCommandAccepted;
    /// <summary>
    /// Built once in Awake and only drawn by OnGUI; it is plain text and is never parsed.
    /// </summary>
    string help;
    /// <summary>
    /// Only read by OnGUI in this class, which shows the help label while it is true.
    /// </summary>
    public bool debuggingMode   = false;
    /// <summary>
    /// These flags are written only by the toggle handlers below; each command flips its flag, so
    /// sending it twice restores the old value.
    /// </summary>
    public bool invisibility    = false;
    public bool immortality     = false;
    public bool detachedCamera  = false;
    public bool hackSecurityKeypads = false;
    public bool deafAI = false;

    /// <summary>
    /// The four events are raised only after a null check, because an event with no subscribers is
    /// null and invoking it would throw.
    /// </summary>
    public delegate void DisabledHUDHandler();
    public event DisabledHUDHandler DisabledHUDEvent;
    
    public delegate void AllItemsAvailableHandler();
    public event AllItemsAvailableHandler CheatAllItemsAvailableEvent;
    
    public delegate void AllLevelsAvailableHandler();
    public event AllLevelsAvailableHandler CheatAllLevelsAvailableEvent;

	public delegate void ValueDebuggingHandler();
	public event ValueDebuggingHandler ValueDebuggingEnabled;
    
	/// <summary>
	/// ToggleAgentHUD sets this to true, and nothing in this class sets it back to false.
	/// </summary>
	public bool IsHUDDisabled { get; set; }

	private void Awake()
	{
		instance = this;
        help = new StringBuilder()
            .AppendLine("CHEATS ENABLED")
            .AppendLine("I : Invisibility")
            .AppendLine("P : Infinite Health")
            .AppendLine("Y : Detach Camera")
            .AppendLine("Del : PersonShot Player")
            .AppendLine("+ : Speed Up")
            .AppendLine("- : Slow Down")
            .AppendLine("F1 : Crack Keypad")
            .AppendLine("F8 : Deaf AI")
            .AppendLine("J : Add 6 Frag Grenades")
            .AppendLine("N : Add 6 Pagers")
            .AppendLine("M : Add 6 Nervegas Grenades")
            .AppendLine("Pause : Restore timsscale / Slow down time to 0.05x")
            .ToString();
        // Overrides whatever value was serialized in the inspector, so invisibility always starts
        // off when the component loads.
        invisibility = false;
	}

	public string ParseCheatCode(string command)
	{
		// Matching ignores case and every "/", so "/SpeedUp" becomes "speedup". A null command
		// throws on ToLower before any case is tried.
		switch (command.ToLower().Replace("/", string.Empty))
		{
			case "disablehud":
			    return ToggleAgentHUD();
			    
			case "neo":
			    return ToggleFreeCamera();

			case "martinbishop":
			    return SetPublicSecurityOverride();

			case "jcdenton":
			    return SetHighSecurityOverride();
			
			case "jasonbourne":
			    return ToggleInvisibility();
			
			case "jamesbond":
			    return ToggleImmortality();
			
			case "garrett":
			    return ToggleDeafAI();

			case "harrytasker":
			    return RefillMagazines();
			
			case "47":
			    return ToggleHair();
			
			case "nathanmuir":
			    return AddSupportAssets();

			case "erwinwhistler":
			    return DisableAdmin();
			
			case "lutherstickell":
			    return UnlockAllMissions();
			
			case "johnmatrix":
			    return UnlockAllEquipment();
			
			case "ishikawa":
			    return ValueDebugging();
			
			case "wipeuser":
                return WipeUser();

			case "speedup":
			    return IncreaseSpeed();

			case "speeddown":
			    return DecreaseSpeed();

			// Writes the story flag directly, without playing the acceptance sound.
			case "skipmexico":
			    GlobalStoryDictionary.instance.SetVariable("Mission00_Done", true);
			    return "[007de6]Mission00_Done set to true[-]";

			// Echoes the original command, not the normalized form, behind the error prefix.
			default:
			    return "[FF0000]" + command + " is not a valid command![-]";
	    }
    }

    /// <summary>
    /// Sets the flag and raises DisabledHUDEvent before hiding the HUD pieces, so subscribers run
    /// before the HUD camera, magazine HUD, hotbar and spy-tag caster are switched off.
    /// </summary>
    private string ToggleAgentHUD()
    {
        IsHUDDisabled = true;
        if (DisabledHUDEvent != null)
        {
            DisabledHUDEvent();
        }
        AgentHUDManager.instance.ToggleAgentHUDCamera();
        AgentHUDManager.instance.DisableMagazineHUD();
        AgentHUDManager.instance.DisableEquipmentHotbar();
        AgentCameraController.instance.GetComponent<SpyTagCaster>().SetCasterActive(false);
        return "[007de6]Toggled Agent HUD visualization[-]";
    }
    
    /// <summary>
    /// Like most handlers, this plays the acceptance sound at the object tagged Player, so that
    /// object must exist or the lookup throws before any state changes.
    /// </summary>
    private string ToggleFreeCamera()
    {
        AudioSource.PlayClipAtPoint(soundCommandAccepted, GameObject.FindGameObjectWithTag("Player").transform.position);
        // The returned message is chosen from the flag's new value, after the flip.
        detachedCamera = !detachedCamera;
        Debug.Log("Detached Camera " + (detachedCamera ? "ENABLED" : "DISABLED"));
        return detachedCamera ? "[007de6]Free camera mode activated[-] (There is no spoon)" : 
            "[007de6]Free camera mode deactivated[-]";
    }
    
    private string SetPublicSecurityOverride()
    {
        AudioSource.PlayClipAtPoint(soundCommandAccepted, GameObject.FindGameObjectWithTag("Player").transform.position);
        // Applies one level to every security zone through a static call; no flag here records the
        // override.
        SecurityZoneManager.OverrideSecurityLevels(SecurityLevel.Public);
        return "[007de6]Global security level set to Public[-] (It's a living)";
    }

    private string SetHighSecurityOverride()
    {
        AudioSource.PlayClipAtPoint(soundCommandAccepted, GameObject.FindGameObjectWithTag("Player").transform.position);
        SecurityZoneManager.OverrideSecurityLevels(SecurityLevel.HighSecurity);
        return "[007de6]Global security level set to High[-] (Bravery is not a function of firepower)";
    }
    
    private string ToggleInvisibility()
    {
        AudioSource.PlayClipAtPoint(soundCommandAccepted, GameObject.FindGameObjectWithTag("Player").transform.position);
        invisibility = !invisibility;
        Debug.Log("Invisibility " + (invisibility ? "ENABLED" : "DISABLED"));
        return invisibility ? "[007de6]Invisibility activated[-] (You are nine hours behind the toughest target you have ever tracked)" : "[007de6]Invisibility deactivated[-]";
    }
    
    private string ToggleDeafAI()
    {
        AudioSource.PlayClipAtPoint(soundCommandAccepted, GameObject.FindGameObjectWithTag("Player").transform.position);
        deafAI = !deafAI;
        Debug.Log("Deaf AI " + (deafAI ? "ENABLED" : "DISABLED"));
        return deafAI ? "[007de6]Silent running activated[-] (I'd rather not tread where the dead sleep)" : "[007de6]Silent running deactivated[-]";
    }
    
    /// <summary>
    /// Refills every magazine in the inventory, not only those already matching the weapon in use.
    /// </summary>
    private string RefillMagazines()
    {
        AudioSource.PlayClipAtPoint(soundCommandAccepted, GameObject.FindGameObjectWithTag("Player").transform.position);

        // retrieve current weapon type - assume none to start with
        bool haveCurrentWeaponType = false;
        // This initial value is written into magazines only when haveCurrentWeaponType becomes
        // true; otherwise it is never read.
        WeaponType currentWeaponType = WeaponType.SR1Vector;
        // The weapon in hand takes precedence over the holstered one; with neither, the magazine
        // types are left as they are.
        if (AgentWeaponController.instance.currentWeapon != null)
        {
            currentWeaponType = AgentWeaponController.instance.currentWeapon.weaponType;
            haveCurrentWeaponType = true;
        }
        else if (Inventory.instance.holster != null)
        {
            currentWeaponType = Inventory.instance.holster.GetComponent<Weapon>().weaponType;
            haveCurrentWeaponType = true;
        }

        // fill all clips for the current weapon type
        for (int i = 0; i < Inventory.instance.AllMagazines.Count; i++)
        {
            if (haveCurrentWeaponType)
            {
                // Every magazine is retyped to the current weapon, so after the command all of
                // them fit it.
                Inventory.instance.AllMagazines[i].weaponType = currentWeaponType;
            }
            Inventory.instance.AllMagazines[i].currentBulletCount = Inventory.instance.AllMagazines[i].maxBulletCount;
            // A slider value of 1 matches the full count just set, keeping the display in step
            // with currentBulletCount.
            Inventory.instance.AllMagazines[i].SetSliderValue(1f);
        }
        return "[007de6]All magazines refilled[-] (If I break it, they can take it outta my pay)";
    }
    
    /// <summary>
    /// Adds 10 of each of the five asset types on every call and plays no sound; repeated calls
    /// keep adding.
    /// </summary>
    private string AddSupportAssets()
    {
        HackerController.instance.AddLocalAsset(LocalAssetType.Ammo, 10);
        HackerController.instance.AddLocalAsset(LocalAssetType.HealthKit, 10);
        HackerController.instance.AddLocalAsset(LocalAssetType.SocialEngineer, 10);
        HackerController.instance.AddLocalAsset(LocalAssetType.Cleaner, 10);
        HackerController.instance.AddLocalAsset(LocalAssetType.Bribe, 10);
        return "[007de6]Support assets added[-] (Don't ever risk your life for an asset. If it comes down to you or them... send flowers.)";
    }
    
    private string ToggleImmortality()
    {
        AudioSource.PlayClipAtPoint(soundCommandAccepted, GameObject.FindGameObjectWithTag("Player").transform.position);
        immortality = !immortality;
        Debug.Log("immortality " + (immortality ? "ENABLED" : "DISABLED"));
        return immortality ? "[007de6]Immortality activated[-] (You expect me to talk?)" : "[007de6]Immortality deactivated[-]";
    }
    
    /// <summary>
    /// Walks actor_grp, then Model, then Hair under the local avatar. If any step is missing it
    /// changes nothing and returns an empty string instead of a message.
    /// </summary>
    private string ToggleHair()
    {
        bool valid = false;
        bool deactivated = false;
        Transform tAvatarGrp = GameInfoHelper.GetMyAvatar().transform.FindChild("actor_grp");
        if (tAvatarGrp != null)
        {
            Transform tModel = tAvatarGrp.FindChild("Model");
            if (tModel != null)
            {
                Transform tHair = tModel.FindChild("Hair");
                if (tHair != null)
                {
                    valid = true;
                    // Flips the renderer's enabled state and records which way it went, so the
                    // message reports the new state.
                    if (tHair.renderer.enabled)
                    {
                        tHair.renderer.enabled = false;
                        deactivated = true;
                    }
                    else
                    {
                        tHair.renderer.enabled = true;
                        deactivated = false;
                    }
                }
            }
        }

        if (!valid)
        {
            return string.Empty;
        }
        
        return deactivated ? "[007de6]Hair deactivated[-] (Names are for friends, so I don't need one)" : "[007de6]Hair reactivated[-]";
    }

	private string DisableAdmin()
	{
	    AudioSource.PlayClipAtPoint(soundCommandAccepted, GameObject.FindGameObjectWithTag("Player").transform.position);
	    InfoLevel.instance.DisableAdmin = true;
        return "[007de6]Admin deactivated[-] (Anybody want to shut down the Federal Reserve?)";
	}

	/// <summary>
	/// The handler's Unity object check fails when no instance exists or it has been destroyed;
	/// then nothing is set and the error message is returned.
	/// </summary>
	private string UnlockAllMissions()
	{
		if (MissionSelectionLoadoutHandler.instance)
		{
	        MissionSelectionLoadoutHandler.instance.AllLevelsAvailableCheat = true;
	        // The event is raised only after AllLevelsAvailableCheat is set, so subscribers
	        // already see the new value.
	        if (CheatAllLevelsAvailableEvent != null)
	            CheatAllLevelsAvailableEvent();
	        return "[007de6]All levels available[-] (Man, I don't know. I'm gonna miss bein' disreputable)";
		}
	    return "[FF0000]No level transition in this level[-]";
	}

	private string UnlockAllEquipment()
	{
		// Raises the event after the story variable is written, so subscribers can read the new
		// total.
		GlobalStoryDictionary.instance.SetVariable("TotalIntelCollectedInGame", 300000);
		if (CheatAllItemsAvailableEvent != null)
			CheatAllItemsAvailableEvent();
	    return "[007de6]All equipment unlocked[-] (Hey Sully, remember when I said I'd kill you last? ...I lied!)";
	}
	
	/// <summary>
	/// Holds no state of its own; every call raises the event again for whoever is subscribed.
	/// </summary>
	private string ValueDebugging()
	{
		if (ValueDebuggingEnabled != null)
			ValueDebuggingEnabled();
        return "[007de6]Value debugging enabled[-] (Don't screw with us punk, Section 9 practically invented dirty tricks and information warfare.)";
	}

    private string WipeUser()
	{
        // Stats, achievements included by the true argument, and all PlayerPrefs are cleared only
        // when Steam is initialized, yet the success message is returned either way.
        if (SteamManager.Initialized)
		{
			Steamworks.SteamUserStats.ResetAllStats(true);
	  	    PlayerPrefs.DeleteAll();
	    }
	    return "[007de6]Wiped user data[-]";
	}

	void Update()
	{
	    if (GameInfo.isClient || PlayerControls.instance.IsHUDVisible() || GameInfo.IsChatOpened)
	        return;
	}

	/// <summary>
	/// Halves the global time scale. Starting from 1 it goes to 0.5, then 0.25, and one
	/// IncreaseSpeed call undoes one DecreaseSpeed call exactly, since both use a factor of 2.
	/// </summary>
	private string DecreaseSpeed()
	{
		Time.timeScale /= 2f;
        Debug.Log("TIME SCALE: " + Time.timeScale);
		return "[007de6]Slowing down...[-]";
	}

	private string IncreaseSpeed()
	{
		// Doubles the time scale with no upper limit: 1, 2, 4, and so on.
		Time.timeScale *= 2f;
        Debug.Log("TIME SCALE: " + Time.timeScale);
		return "[007de6]Speeding up[-]";
	}

	void OnGUI ()
    {
        if (debuggingMode)
            GUI.Label(new Rect(5, 5 ,150, 500), help);
    }
}
