/*
 * Registers default key and axis bindings with LAInput and keeps them in step with a controls ini
 * file. The defaults are registered on the first Awake of the process. Every Awake then makes sure
 * the file has a primary and a secondary row for each action, fills gaps from LAInput, saves, and
 * reads every row back into LAInput so that saved bindings override the defaults. Rebinds that
 * cInput finishes are written to the file through the scanning callback, and ResetDefaultKeys
 * restores the defaults and rewrites the whole section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SetupDefaultKeys : MonoBehaviour
{
    /// <summary>
    /// Each Awake sets this without a check, so it points at the most recently awakened instance.
    /// </summary>
    public static SetupDefaultKeys instance = null;
    /// <summary>
    /// All bindings live in this one ini section, as rows named by action plus slot number.
    /// </summary>
    private const string section = "Keybindings";
    /// <summary>
    /// Static, so it survives scene changes: defaults are registered only on the first Awake, and
    /// later Awakes rely on what LAInput and the ini already hold.
    /// </summary>
    private static bool hasInitialized;

    /// <summary>
    /// Feeds every default binding through the two callbacks so the caller chooses how each is
    /// applied: SetKey on first setup and ChangeKey on reset. Key calls pass action name, primary
    /// and secondary, with an empty string where the action has no secondary default. Axis calls
    /// pass the axis name, then the negative action, then the positive action.
    /// </summary>
    public void AlterDefaultKeys(Action<string, string, string> alterKey, Action<string, string, string> alterAxis)
    {
        alterKey(Controls.ToString(Controls.Spy.Forward), "W", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.Backward), "S", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.Left), "A", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.Right), "D", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.LookLeft), "Mouse Left", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.LookRight), "Mouse Right", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.LookDown), "Mouse Down", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.LookUp), "Mouse Up", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.Crouch), "C", "Joystick1Button8");
        alterKey(Controls.ToString(Controls.Spy.RunSprint), "LeftShift", "Joystick1Button4");
        alterKey(Controls.ToString(Controls.Spy.Cover), "Space", "Joystick1Button1");
        alterKey(Controls.ToString(Controls.Spy.Climb), "Q", "Joystick1Button3");
        alterKey(Controls.ToString(Controls.Spy.ShootTakedownForcelock), "Mouse0", Keys.Xbox1TriggerRight);
        alterKey(Controls.ToString(Controls.Spy.AimZoom), "Mouse1", Keys.Xbox1TriggerLeft);
        alterKey(Controls.ToString(Controls.Spy.SwitchCameraSide), "V", "Joystick1Button9");
        alterKey(Controls.ToString(Controls.Spy.Reload), "R", "Joystick1Button2");
        alterKey(Controls.ToString(Controls.Spy.NextMagazine), "Mouse Wheel Up", "Joy1 Axis 6-");
        alterKey(Controls.ToString(Controls.Spy.PreviousMagazine), "Mouse Wheel Down", "Joy1 Axis 6+");
        alterKey(Controls.ToString(Controls.Spy.UseGadget), "G", "Joystick1Button5");
        alterKey(Controls.ToString(Controls.Spy.DrawHolsterWeapon), "Alpha1", "Joy1 Axis 7+");
        alterKey(Controls.ToString(Controls.Spy.SelectItem1), "Alpha2", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.SelectItem2), "Alpha3", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.SelectItem3), "Alpha4", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.SelectItem4), "Alpha5", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.SelectItem5), "Alpha6", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.SelectItem6), "Alpha7", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.Interact), "E", "Joystick1Button0");
        alterKey(Controls.ToString(Controls.Spy.MarkObject), "F", "Joystick1Button6");
        alterKey(Controls.ToString(Controls.Spy.CancelDropItem), "Tab", "Joy1 Axis 7-");

        alterKey(Controls.ToString(Controls.Misc.TextMessage), "T", string.Empty);
        alterKey(Controls.ToString(Controls.Misc.QuickSave), "F5", string.Empty);
        alterKey(Controls.ToString(Controls.Misc.QuickLoad), "F9", string.Empty);

        alterKey(Controls.ToString(Controls.Hacker.MoveUp), "W", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.MoveDown), "S", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.MoveLeft), "A", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.MoveRight), "D", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.CameraPanUp), "UpArrow", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.CameraPanDown), "DownArrow", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.CameraPanLeft), "LeftArrow", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.CameraPanRight), "RightArrow", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.ActivateNodeHackerTool), "E", "Joystick1Button2");
        alterKey(Controls.ToString(Controls.Hacker.HighlightNode), "Space", "Joystick1Button0");
        alterKey(Controls.ToString(Controls.Hacker.CenterView), "G", "Joystick1Button9");
        alterKey(Controls.ToString(Controls.Hacker.VPNTunnel), "V", "Joystick1Button3");
        alterKey(Controls.ToString(Controls.Hacker.HelpOverlay), "Backspace", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.ReturnCameraFeed), "Q", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.DisableCamera), "C", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.CloseWindow), "Joystick1Button1", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.CycleActiveWindow), "Tab", "Joystick1Button5");
        alterKey(Controls.ToString(Controls.Hacker.CycleActiveWindowBackwards), "LeftControl", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.MaximizeCurrentWindow), "M", "Joystick1Button4");
        alterKey(Controls.ToString(Controls.Hacker.MaximizeNetworkView), "F1", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.MaximizeCameraFeed), "F2", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.MaximizeTacticalMap), "F3", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.ZoomOut), "Mouse Wheel Down", string.Empty);
        alterKey(Controls.ToString(Controls.Hacker.ZoomIn), "Mouse Wheel Up", string.Empty);
        alterKey(Controls.ToString(Controls.Misc.SwitchPerspective), "H", string.Empty);

        alterKey(Controls.ToString(Controls.Spy.GamepadForward), "Joy1 Axis 1+", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadBackward), "Joy1 Axis 1-", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadLeft), "Joy1 Axis 2-", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadRight), "Joy1 Axis 2+", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadLookUp), "Joy1 Axis 5-", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadLookDown), "Joy1 Axis 5+", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadLookLeft), "Joy1 Axis 4+", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadLookRight), "Joy1 Axis 4-", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadMoveUp), "Joy1 Axis 7+", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadMoveDown), "Joy1 Axis 7-", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadMoveLeft), "Joy1 Axis 6-", string.Empty);
        alterKey(Controls.ToString(Controls.Spy.GamepadMoveRight), "Joy1 Axis 6+", string.Empty);

        // Axes are built from actions registered above: Vertical takes Spy.Backward as its
        // negative input and Spy.Forward as its positive input.
        alterAxis(Controls.AxisHorizontal, Controls.ToString(Controls.Spy.Left), Controls.ToString(Controls.Spy.Right));
        alterAxis(Controls.AxisVertical, Controls.ToString(Controls.Spy.Backward), Controls.ToString(Controls.Spy.Forward));
        alterAxis(Controls.AxisLookHorizontal, Controls.ToString(Controls.Spy.LookLeft), Controls.ToString(Controls.Spy.LookRight));
        alterAxis(Controls.AxisLookVertical, Controls.ToString(Controls.Spy.LookDown), Controls.ToString(Controls.Spy.LookUp));
        alterAxis(Controls.AxisCycleMagazines, Controls.ToString(Controls.Spy.PreviousMagazine), Controls.ToString(Controls.Spy.NextMagazine));

        alterAxis(Controls.AxisGamepadVertical, Controls.ToString(Controls.Spy.GamepadBackward), Controls.ToString(Controls.Spy.GamepadForward));
        alterAxis(Controls.AxisGamepadHorizontal, Controls.ToString(Controls.Spy.GamepadRight), Controls.ToString(Controls.Spy.GamepadLeft));
        alterAxis(Controls.AxisGamepadLookVertical, Controls.ToString(Controls.Spy.GamepadLookDown), Controls.ToString(Controls.Spy.GamepadLookUp));
        alterAxis(Controls.AxisGamepadLookHorizontal, Controls.ToString(Controls.Spy.GamepadLookRight), Controls.ToString(Controls.Spy.GamepadLookLeft));
    }

    private void Awake()
    {
        instance = this;
        // OnDestroy removes this handler. The event is static on cInput, so without that step a
        // destroyed instance would stay referenced.
        cInput.OnScanningComplete += CInputOnOnScanningComplete;
        // Set before any default is registered. Several keys are shared between contexts, such as
        // W for Spy.Forward and Hacker.MoveUp, and Tab for Spy.CancelDropItem and
        // Hacker.CycleActiveWindow.
        LAInput.allowDuplicates = true;
        if (!hasInitialized)
        {
            AlterDefaultKeys(SetKeyWrapper, SetAxisWrapper);
        }

        // Each call makes a fresh parser; this one is filled, saved and then read back within
        // Awake.
        IniParser iniParser = CreateControlsIniParser();
        List<string> keyNames = GetAllKeyNames();

        foreach (string name in keyNames)
        {
            // Rows are named action plus slot, for example Forward1 and Forward2, or SelectItem11
            // for the first slot of SelectItem1.
            const int maxKeysPerAction = 2;
            for (int i = 1; i <= maxKeysPerAction; i++)
            {
                // Only rows that are absent or empty are written, so bindings the player saved
                // earlier are left as they are.
                if (string.IsNullOrEmpty(iniParser.GetSetting(section, name + i)))
                {
                    string keyName = string.Empty;
                    // If GetText throws, the error is logged and an empty value is stored for that
                    // slot.
                    try
                    {
                        keyName = LAInput.GetText(name, i);
                    }
                    catch (Exception)
                    {
                        Debug.LogError("Couldn't find " + name + " in cInput");
                    }

                    iniParser.AddSetting(section, name + i, keyName);
                }
            }
        }

        // saving new controls warrants to default file
        iniParser.SaveSettings();

        foreach (string keySetting in iniParser.EnumSection(section))
        {
            int last;
            // The action name is everything before the final character. Example: SelectItem12 ends
            // in 2 and is skipped, while SelectItem11 gives SelectItem1 with slot 1. Each slot-1
            // row then pulls its slot-2 partner by name, so every action is applied once with both
            // keys.
            if (int.TryParse(keySetting.Substring(keySetting.Length - 1), out last))
            {
                if (last != 1)
                {
                    continue;
                }

                string key = keySetting.Substring(0, keySetting.Length - 1);

                // Rows naming actions LAInput doesn't know are skipped without touching LAInput.
                if (!LAInput.IsKeyDefined(key))
                {
                    continue;
                }

                string primaryKey = iniParser.GetSetting(section, keySetting);
                string secondaryKey = iniParser.GetSetting(section, key + 2);
                // ChangeKey applies the saved values, overriding the defaults set earlier in this
                // Awake or in a previous one.
                LAInput.ChangeKey(key, primaryKey, secondaryKey);
            }
            else
            {
                Debug.LogError("There is a row in the ini file which doesn't end with number");
            }
        }

        // Set only after the file pass completes, so an exception above leaves the defaults to be
        // registered again on the next Awake.
        hasInitialized = true;
    }

    private void OnDestroy()
    {
        cInput.OnScanningComplete -= CInputOnOnScanningComplete;
    }

    /// <summary>
    /// cInput calls this when the player finishes rebinding an action; both slots are written and
    /// saved at once.
    /// </summary>
    private void CInputOnOnScanningComplete(string action, string primary, string secondary)
    {
        // A new parser is created here rather than kept from Awake, so each rebind goes through
        // CreateControlsIniParser again.
        IniParser iniParser = CreateControlsIniParser();
        iniParser.AddSetting(section, action + 1, primary);
        iniParser.AddSetting(section, action + 2, secondary);
        iniParser.SaveSettings();
    }

    /// <summary>
    /// Calls IoUtil.FileCreate on the GamePaths controls path before handing that path to a new
    /// IniParser; Awake, the rebind callback and ResetDefaultKeys all go through here.
    /// </summary>
    private IniParser CreateControlsIniParser()
    {
        string path = GamePaths.GetCreateControlsFilePath();
        IoUtil.FileCreate(path);
        IniParser iniParser = new IniParser(path);
        return iniParser;
    }

    /// <summary>
    /// Lists every action name, Misc then Spy then Hacker, using the built-in enum ToString. Names
    /// must not repeat across the enums because they share the ini section.
    /// </summary>
    private List<string> GetAllKeyNames()
    {
        List<string> list = Enum.GetValues(typeof (Controls.Misc)).Cast<Controls.Misc>().Select(value => value.ToString()).ToList();
        list.AddRange(Enum.GetValues(typeof (Controls.Spy)).Cast<Controls.Spy>().Select(value => value.ToString()));
        list.AddRange(Enum.GetValues(typeof (Controls.Hacker)).Cast<Controls.Hacker>().Select(value => value.ToString()));
        return list;
    }

    /// <summary>
    /// SetKeyWrapper and SetAxisWrapper wrap LAInput.SetKey and LAInput.SetAxis so they can be
    /// passed as the Action callbacks of AlterDefaultKeys.
    /// </summary>
    private void SetKeyWrapper(string keyName, string primary, string secondary)
    {
        LAInput.SetKey(keyName, primary, secondary);
    }

    private void SetAxisWrapper(string axisName, string negative, string positive)
    {
        LAInput.SetAxis(axisName, negative, positive);
    }

    /// <summary>
    /// Clears LAInput, then reapplies the defaults with ChangeKey instead of SetKey. It then writes
    /// both slots of every action into the ini from LAInput's current text, so the file matches the
    /// defaults again.
    /// </summary>
    public void ResetDefaultKeys()
    {
        LAInput.ResetInputs();
        AlterDefaultKeys(LAInput.ChangeKey, SetAxisWrapper);

        IniParser iniParser = CreateControlsIniParser();
        List<string> keyNames = GetAllKeyNames();

        //use CInput format to translate into INIFormat
        for (int i = 0; i < keyNames.Count; i++)
        {
            // The slot suffixes here are 1 and 2, matching the names Awake reads back.
            iniParser.AddSetting(section, keyNames[i] + 1, LAInput.GetText(keyNames[i], 1));
            iniParser.AddSetting(section, keyNames[i] + 2, LAInput.GetText(keyNames[i], 2));
        }

        iniParser.SaveSettings();
    }
}
