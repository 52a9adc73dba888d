/*
 * Defines every remappable action as a member of one of three enums, one per control context, and
 * tags each member with whether players may rebind it. It also names the virtual axes built from
 * those actions. The member names are the action names: the ToString overloads turn a member into
 * the string that SetupDefaultKeys passes to LAInput and uses, with a 1 or 2 suffix, as ini row
 * names.
 */
using System;
using EnumOptimization.Generics;

public static class Controls
{
    #region Misc

    /// <summary>
    /// Member names must stay unique across Misc, Spy and Hacker, since all three share one ini
    /// section and one set of action names.
    /// </summary>
    public enum Misc
    {
        [IsBindable(true)]
        SwitchPerspective,
        [IsBindable(true)]
        TextMessage,
        [IsBindable(false)]
        QuickSave,
        [IsBindable(false)]
        QuickLoad
    }

    #endregion

    #region Hacker

    public enum Hacker
    {
        [IsBindable(true)]
        MoveUp,
        [IsBindable(true)]
        MoveDown,
        [IsBindable(true)]
        MoveLeft,
        [IsBindable(true)]
        MoveRight,
        [IsBindable(true)]
        CameraPanUp,
        [IsBindable(true)]
        CameraPanDown,
        [IsBindable(true)]
        CameraPanLeft,
        [IsBindable(true)]
        CameraPanRight,
        [IsBindable(true)]
        ActivateNodeHackerTool,
        [IsBindable(true)]
        HighlightNode,
        [IsBindable(true)]
        CenterView,
        [IsBindable(true)]
        VPNTunnel,
        [IsBindable(true)]
        HelpOverlay,
        [IsBindable(true)]
        ReturnCameraFeed,
        [IsBindable(true)]
        DisableCamera,
        [IsBindable(true)]
        CloseWindow,
        [IsBindable(true)]
        CycleActiveWindow,
        [IsBindable(true)]
        CycleActiveWindowBackwards,
        [IsBindable(true)]
        MaximizeCurrentWindow,
        [IsBindable(true)]
        MaximizeNetworkView,
        [IsBindable(true)]
        MaximizeCameraFeed,
        [IsBindable(true)]
        MaximizeTacticalMap,
        [IsBindable(true)]
        ZoomOut,
        [IsBindable(true)]
        ZoomIn
    }

    #endregion

    #region Spy

    public enum Spy
    {
        /// <summary>
        /// The mouse look entries are marked not bindable, yet they still get defaults and ini
        /// rows, because SetupDefaultKeys walks every member whatever this flag says.
        /// </summary>
        [IsBindable(false)]
        LookUp,
        [IsBindable(false)]
        LookDown,
        [IsBindable(false)]
        LookLeft,
        [IsBindable(false)]
        LookRight,
        [IsBindable(true)]
        Forward,
        [IsBindable(true)]
        Backward,
        [IsBindable(true)]
        Left,
        [IsBindable(true)]
        Right,
        [IsBindable(true)]
        Crouch,
        [IsBindable(true)]
        RunSprint,
        [IsBindable(true)]
        Cover,
        [IsBindable(true)]
        Climb,
        [IsBindable(true)]
        ShootTakedownForcelock,
        [IsBindable(true)]
        AimZoom,
        [IsBindable(true)]
        SwitchCameraSide,
        [IsBindable(true)]
        Reload,
        [IsBindable(true)]
        NextMagazine,
        [IsBindable(true)]
        PreviousMagazine,
        [IsBindable(true)]
        UseGadget,
        [IsBindable(true)]
        DrawHolsterWeapon,
        [IsBindable(true)]
        SelectItem1,
        [IsBindable(true)]
        SelectItem2,
        [IsBindable(true)]
        SelectItem3,
        [IsBindable(true)]
        SelectItem4,
        [IsBindable(true)]
        SelectItem5,
        [IsBindable(true)]
        SelectItem6,
        [IsBindable(true)]
        Interact,
        [IsBindable(true)]
        MarkObject,
        [IsBindable(true)]
        CancelDropItem,
        /// <summary>
        /// These gamepad stick half-axes feed the Gamepad virtual axes declared below rather than
        /// acting as actions on their own.
        /// </summary>
        [IsBindable(false)]
        GamepadForward,
        [IsBindable(false)]
        GamepadBackward,
        [IsBindable(false)]
        GamepadLeft,
        [IsBindable(false)]
        GamepadRight,
        [IsBindable(false)]
        GamepadLookUp,
        [IsBindable(false)]
        GamepadLookDown,
        [IsBindable(false)]
        GamepadLookLeft,
        [IsBindable(false)]
        GamepadLookRight,
        [IsBindable(false)]
        GamepadMoveUp,
        [IsBindable(false)]
        GamepadMoveDown,
        [IsBindable(false)]
        GamepadMoveLeft,
        [IsBindable(false)]
        GamepadMoveRight
    }

    #endregion

    /// <summary>
    /// Virtual axis names. SetupDefaultKeys builds each one from a negative and a positive action,
    /// for example Horizontal from Spy.Left as negative and Spy.Right as positive.
    /// </summary>
    public const string AxisHorizontal = "Horizontal";
    public const string AxisVertical = "Vertical";
    public const string AxisLookHorizontal = "Look Horizontal";
    public const string AxisLookVertical = "Look Vertical";
    public const string AxisCycleMagazines = "Cycle Magazines";
    public const string AxisGamepadVertical = "Gamepad Vertical";
    public const string AxisGamepadHorizontal = "Gamepad Horizontal";
    public const string AxisGamepadLookVertical = "Gamepad Look Vertical";
    public const string AxisGamepadLookHorizontal = "Gamepad Look Horizontal";

    /// <summary>
    /// GetAllKeyNames in SetupDefaultKeys uses the built-in enum ToString instead, so both must
    /// yield the same text for the ini rows and the registered defaults to line up.
    /// </summary>
    public static string ToString(Spy binding)
    {
        return Enum<Spy>.ToString(binding);
    }

    public static string ToString(Hacker binding)
    {
        return Enum<Hacker>.ToString(binding);
    }

    public static string ToString(Misc binding)
    {
        return Enum<Misc>.ToString(binding);
    }

    /// <summary>
    /// Enum members compile to fields, so limiting the attribute to fields lets it tag each member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IsBindable : Attribute
    {
        public IsBindable(bool isBindable)
        {
            Value = isBindable;
        }

        public bool Value { get; set; }
    }
}
