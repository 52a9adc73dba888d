/// <summary>
/// Takes no arguments and returns nothing. Invoking a null instance directly throws
/// NullReferenceException.
/// </summary>
public delegate void DoneCallback();

/// <summary>
/// Random is 0, so an unset field picks Random rather than None. Face, FederaleHair and
/// FederaleSkin follow the same rule.
/// </summary>
public enum Cap
{
    Random,
    None,
    Cap1,
    Cap2
}

public enum Clearance
{
    Ignore,
    Arrest,
    Engage
}

public enum CoverCornerGizmos
{
    Selected,
    All
}

public enum CoverCornerShow
{
    None,
    OnlyValid,
    OnlyInvalid,
    All
}

public enum DbEntryTypes
{
    Group,
    Location,
    People
}

public enum DeadDropType
{
    Ammo,
    Health
}

/// <summary>
/// Easy to Insane rise in value, but Custom is 4, so a numeric comparison ranks Custom above
/// Insane.
/// </summary>
public enum DifficultyLevel
{
    Easy,
    Normal,
    Hard,
    Insane,
    Custom
}

public enum DoorSecurityState
{
    Locked,
    Unlocked
}

public enum DoorState
{
    Closed,
    Opened
}

public enum EaseType
{
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInQuart,
    easeOutQuart,
    easeInOutQuart,
    easeInQuint,
    easeOutQuint,
    easeInOutQuint,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeInExpo,
    easeOutExpo,
    easeInOutExpo,
    easeInCirc,
    easeOutCirc,
    easeInOutCirc,
    linear,
    spring,
    easeInBounce,
    easeOutBounce,
    easeInOutBounce,
    easeInBack,
    easeOutBack,
    easeInOutBack,
    easeInElastic,
    easeOutElastic,
    easeInOutElastic,
    punch
}

public enum EnemySpawnerType
{
    OnInit,
    OnMissionEvent,
    OnReinforcements
}

public enum EquipmentType
{
    Magazine,
    Attachment_Gun,
    Gadget
}

public enum Face
{
    Random,
    Balaclava,
    Shaven,
    Beard
}

public enum Faction
{
    Civilian,
    Player,
    Police,
    Merc
}

public enum FederaleHair
{
    Random,
    Normal,
    Curly,
    Bald
}

public enum FederaleSkin
{
    Random,
    Light,
    Dark
}

/// <summary>
/// Values follow list order with no explicit numbers, so inserting an event shifts every later one.
/// </summary>
public enum FootprintEvent
{
    SurvivingWitness,
    DeadBody,
    UnconsciousBody,
    SpottedByCamera,
    AlarmsTriggered,
    AmmoBall,
    AmmoAP,
    AmmoSalvo,
    AmmoRing,
    AmmoDU,
    BrokenCamera,
    BrokenAlarm,
    BrokenLock,
    BrokenSteamPipe,
    BrokenTransfomer,
    BrokenGlass,
    BrokenLight,
    BrokenMisc,
    GrenadeSmoke,
    GrenadeFlash,
    GrenadeKO,
    GrenadeFrag,
    GrenadeNerve,
    RemoteFragMine,
    RemoteKnockoutMine,
    RemoteNerveGasMine,
    GadgetSpyCamera,
    GadgetSpyDroneAbandoned,
    GadgetSpyDroneDetonated,
    GadgetPacificationDroneAbandoned,
    DeadDropAbandoned,
    HackerSniperKill,
    HackerCaught,
    HackerDDOS,
    HackerVirus,
    HackerCrash
}

/// <summary>
/// None is 0, so an unset gadget field means no gadget.
/// </summary>
public enum GadgetType
{
    None,
    GrenadeFlashbang,
    GrenadeFragmentation,
    GrenadeKnockoutGas,
    GrenadeSmoke,
    GrenadeNerveGas,
    RemoteFragMine,
    RemoteKnockoutMine,
    RemoteNerveGasMine,
    GadgetBanshee,
    GadgetPager,
    GadgetSpyCamera,
    GadgetSpyDrone,
    GadgetPacificationDrone,
    GadgetRemoteModem
}

public enum GameLanguage
{
    English,
    Spanish,
    Italian,
    German
}
