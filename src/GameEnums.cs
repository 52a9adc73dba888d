/// <summary>
/// Takes no arguments and returns nothing. Invoking a null instance directly throws
/// NullReferenceException.
/// </summary>
public delegate void DoneCallback();

/// <summary>
/// Cast to the Animator int "ActID"; 0 means no act, so NoAct is 0.
/// </summary>
public enum Act
{
    NoAct
}

public enum AgentEnum
{
    KatyaCovertOpsWarm,
    KatyaHeadquarters,
    KatyaLowProfileWarm,
    KatyaParty,
    KatyaCovertOpsWarmBuzzcut,
    KatyaLowProfileWarmBuzzcut,
    KatyaHeadquartersBuzzcut,
    WenZhi,
    Alnevan
}

public enum AICivilianType
{
    Generic,
    Special,
    Friendly,
    Neutral,
    Citizen,
    Character
}

public enum AIGender
{
    Male,
    Female
}

/// <summary>
/// Cast to the Animator int "MoveMode", which the agent feeds from PlayerModeMode, so Walk and
/// Run keep the same numbers in both.
/// </summary>
public enum AIMoveMode
{
    Walk,
    Run,
    Idle,
    Patrol
}

public enum AIState
{
    Patrolling,
    Investigating,
    Combat
}

public enum AIType
{
    Civilian,
    Enemy
}

/// <summary>
/// An alarm node's on/off state; the node casts 0 for anything but Disabled, so Enabled stays 0.
/// </summary>
public enum AlarmOnOffState
{
    Enabled,
    Disabled
}

/// <summary>
/// An alarm node's sound state; the node casts 0 for an alarm that is On, so TurnOn stays 0.
/// </summary>
public enum AlarmSoundStates
{
    TurnOn,
    TurnOff
}

public enum AmmunitionType
{
    None,
    Empty,
    Ball,
    AP,
    Salvo,
    Uranium,
    Airfoil
}

/// <summary>
/// How the line between two network nodes is drawn.
/// </summary>
public enum AnimationLines
{
    Null,
    Animated,
    AnimatedInverted,
    ImmediateConnect,
    ImmediateDisconnect,
    Disconnected
}

/// <summary>
/// Progress of an animation the AI waits for (a turn on the spot, an unholster, a one-shot):
/// Initianted once asked for, Playing once its state is seen, Done once it has been left. Done is
/// 0, so a field not yet used reads as Done.
/// </summary>
public enum AnimationSequence
{
    Done,
    Initianted,
    Playing
}

public enum Armor
{
    Random,
    BodyArmor,
    Unarmored
}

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

/// <summary>
/// Member names are scene names. A story mission's number builds its "MissionNN_Done" flag; the
/// parts of one mission share it. Levels that are no story mission have a negative number.
/// </summary>
public enum GameLevels
{
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    StartLogo,
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    Lobby,
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    Credits,
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    IntroCinematic,
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    KBEHQ,
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    KBEHQSub,
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    HotelSafehouse,
    [MissionNumber(0)]
    Mission00_Mexico,
    [MissionNumber(1)]
    Mission01_ConstructionSite,
    [MissionNumber(1)]
    Mission01_Slotsholmen,
    [MissionNumber(1)]
    Mission01_Christiansborg,
    [MissionNumber(2)]
    Mission02_London,
    [MissionNumber(3)]
    Mission03_VatkovMansion,
    [MissionNumber(5)]
    Mission05_CeruleanOffices,
    [MissionNumber(5)]
    Mission05_Spectrum,
    [MissionNumber(7)]
    Mission07_Paris,
    [MissionNumber(9)]
    Mission09_KBEHQ,
    [MissionNumber(9)]
    Mission09_KBEHQSub,
    [MissionNumber(10)]
    Mission10_Russia,
    [MissionNumber(10)]
    Mission10_EchoHotel,
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    EndCinematicRogue,
    [MissionNumber(MissionNumber.NOT_UNIQUE_ID)]
    EndCinematicLoyal,
    [MissionNumber(-2)]
    CM_Loft,
    [MissionNumber(-3)]
    CM_Corporate,
    [MissionNumber(-4)]
    CM_Interpol,
    [MissionNumber(-5)]
    CM_ConstructionSite
}

public enum GameMode
{
    Single,
    MultiCoop,
    MultiVersus
}

/// <summary>
/// Subtitle is compared as an int with the Subtitles game option, whose default is 2: always show.
/// </summary>
public static class GameOptionsType
{
    public enum Subtitle
    {
        AlwaysHide,
        OnlyOptions,
        AlwaysShow
    }
}

/// <summary>
/// Interaction prompts. Each name is also the prompt's localisation key (PromptMessages).
/// </summary>
public enum GamePrompts
{
    EnterMissionSelection,
    Close_Door,
    Open_Door,
    Interact,
    Move_around_corner,
    Switch_Cover,
    Door_Locked,
    CrackSecurityKeyPad,
    EnterSecurityKeyPadNumber,
    SwitchLight,
    ReadObject,
    ExamineObject,
    PlaceSemtex,
    CutOpen,
    AlarmActivate,
    AlarmDeactivate,
    AlarmSabotage,
    NonlethalTakedown,
    LethalTakedown,
    TalkToNPC,
    AddRemoteModem,
    InstallRootkit,
    RemoveRemoteModem,
    LogIn_PC,
    ReadEmail,
    LevelTransition,
    PickableAmmo,
    PickableHealth,
    PickableWeapon,
    PickableRemoteModem,
    PickableSemtex,
    PickableWrench,
    IntelPickup,
    DossierPickup,
    PagerPickUp,
    PickableGrenadeFlashbang,
    PickableGrenadeFrag,
    PickableGrenadeKnockoutGas,
    PickableGrenadeNerveGas,
    EndMission,
    Vault,
    Mantle,
    ElevatorButtonPanel,
    ElevatorCallElevator,
    LockPicking,
    LockPickingPressFire,
    WeaponMagazine_Load,
    WeaponMagazine_Drop,
    AddAttachment,
    RemoveAttachment,
    CameraTag,
    Weapon,
    Email,
    Book,
    Dotmatrix,
    Folder,
    FileFolderOpen,
    Letter,
    Newspaper,
    NewspaperFolded,
    Notepad,
    PaperSingle,
    Postit,
    Ammo,
    Health,
    Grenade,
    Modem,
    Semtex,
    DossierBribe,
    DossierHealth,
    DossierAmmo,
    DossierSocEng,
    DossierCleaner,
    Wrench,
    CD,
    Cassette,
    VHS,
    MD,
    Floppy,
    Save,
    Checkpoint,
    Objective,
    Pager,
    FragGrenade,
    FlashbangGrenade,
    KnockoutGasGrenade,
    NerveGasGrenade
}

public enum GameRole
{
    Agent,
    MC
}

public enum GameRoleID
{
    AgentOne,
    AgentTwo,
    MCOne,
    MCTwo
}

/// <summary>
/// Oldest first, the current version last: saves compare versions by order and by int value
/// (5, 8, 42, 45, 47), so Version20, v30, Version31 and v45 carry their numbers.
/// </summary>
public enum GameVersion
{
    v07,
    v07p1,
    v08,
    v08pb3,
    v08pb4,
    V_Nov_7th_2012_Device,
    V_Nov_15th_2012_Device,
    SAVE_7,
    Version20 = 20,
    v30 = 30,
    Version31,
    v0309_Ambush,
    v45 = 45,
    v2_0_0,
    v2_1_2,
    v2_3_2,
    v2_6_0,
    V5_1_0,
    GV_0_101,
    LivingAlone,
    [GameVersionFullname("Version 1.0.61")]
    v1061
}

public enum Glasses
{
    Random,
    None,
    Shades,
    Goggles,
    GogglesHelmet
}

/// <summary>
/// Depth-first search colours of the network layout: White not reached, Gray on the path, Black
/// done, Red met again.
/// </summary>
public enum GraphColor
{
    White,
    Gray,
    Black,
    Red
}

public enum Hair
{
    Random,
    Black,
    Blond,
    CurlyBlack,
    CurlyGrey,
    Red
}

public enum Haircut
{
    Random,
    Mohawk,
    Bald
}

public enum Hat
{
    Random,
    Enabled,
    Disabled
}

public enum HelmetStrap
{
    Random,
    Enabled,
    Disabled
}

public enum IncapacitationType
{
    ShotDead,
    ShotUnconscious,
    LethalTakedown,
    NonlethalTakedown,
    FragGrenade,
    KnockoutGasGrenade,
    NerveGasGrenade,
    Steampipe,
    Transformer,
    FallThroughGeometry
}

/// <summary>
/// What a spawned AI does first: Patrol follows its waypoints, Wait stands passive until its
/// conversation (or a target) comes.
/// </summary>
public enum InitialBehaviour
{
    Patrol,
    Wait
}

/// <summary>
/// The names are the info device prefab names under "InfoDevices/", and are saved by name.
/// </summary>
public enum IntelObject
{
    Random,
    InfoDeviceCasette,
    InfoDeviceCD,
    InfoDeviceFloppy,
    InfoDeviceMD,
    InfoDeviceVHS
}

public enum InteractableObjectType
{
    Alarm,
    ConversationCamera,
    Door,
    EndGame,
    Glass,
    IntelPickup,
    Light,
    LightSwitch,
    ObjectiveTrigger,
    PC,
    PickableObject,
    SecurityCamera,
    SecurityDoor,
    SecurityKeyPad,
    SteamPipe,
    Transformer
}

public enum InvestigationType
{
    None,
    PerpetualInvestigation,
    AlarmingNoise,
    PostStun,
    LostTarget,
    DeadBody,
    AlarmSetOff
}

public enum LeftRight
{
    Left,
    Right
}

public enum LocalAssetType
{
    None,
    Ammo,
    HealthKit,
    Bribe,
    SocialEngineer,
    Cleaner
}

public enum LowerBody
{
    Random,
    Shoes,
    Boots
}

/// <summary>
/// The hacker's tool window that takes the controls.
/// </summary>
public enum MC_View
{
    NetworkView,
    CameraFeed,
    TacticalMap,
    NetworkPC,
    PasswordNuker,
    HashRipper,
    LocalAssetList
}

/// <summary>
/// What the mission controller player looks at; Normal is the default.
/// </summary>
public enum MCView
{
    Normal,
    Alnevan3rdPerson,
    Dialogue,
    Desktop,
    MapView,
    MultiPlayerView
}

public enum MercenaryType
{
    Random,
    Light,
    Medium,
    Heavy
}

public enum Mustache
{
    Random,
    Enabled,
    Disabled
}

/// <summary>
/// The names are localization keys.
/// </summary>
public enum NetworkViewCamOnOffStates
{
    On,
    Off,
    Broken
}

/// <summary>
/// Network map node types; the names are sprite names, so keep them exact.
/// </summary>
public enum NetWorkViewTypeIcons
{
    PC,
    PCOff,
    Domain,
    Firewall,
    FirewallLock,
    Server,
    SurveillanceCamera,
    Door,
    Elevator,
    Printer,
    Alarm,
    Connector,
    Lights,
    Ventilation,
    Power,
    PressureControl,
    PCHomenode,
    Computer,
    RemoteModem
}

public enum Nightvision
{
    Random,
    Enabled,
    Disabled
}

public enum NoiseType
{
    Curious,
    Suspicious,
    Alarming
}

public enum ObstacleTypes
{
    CM50,
    CM100,
    CM150,
    CM200
}

public enum PartyGuardBeard
{
    Random,
    Enabled,
    Disabled
}

public enum PartyGuardEquipment
{
    Enabled,
    Disabled
}

public enum PartyGuardHair
{
    Random,
    Full,
    Mohawk,
    Bald
}

public enum PartyGuardHairColor
{
    Random,
    Black,
    Blond,
    Brown
}

public enum Phenotype
{
    Random,
    Fit,
    Unfit
}

public enum PickableObjectType
{
    Ammo,
    Health,
    Intel,
    AssetDossier,
    Pager,
    RemoteModem,
    Weapon,
    FragGrenade,
    FlashbangGrenade,
    KnockoutGrenade,
    NervegasGrenade,
    Semtex,
    Wrench
}

public enum PlayerModeMode
{
    Walk,
    Run
}

/// <summary>
/// Background of a popup (PopupController.Initalize): None has no blocker, Transparent a nearly
/// invisible one, Blocking fades in to the prefab's alpha, Tinted keeps the prefab's look.
/// </summary>
public enum PopupBlock
{
    None,
    Blocking,
    Tinted,
    Transparent
}

/// <summary>
/// Button layout of a popup.
/// </summary>
public enum PopupButton
{
    None,
    One,
    Two
}

public enum Race
{
    White,
    Black
}

public enum RandomSetting
{
    Mild,
    Configuration1,
    AllOniW
}

public enum SecurityLevel
{
    NoSecurity,
    Public,
    LowSecurity,
    HighSecurity
}

public enum Skin
{
    Random,
    Skin01,
    Skin02,
    Skin03,
    SkinDark01,
    SkinDark02,
    SkinDark03
}

/// <summary>
/// Ordered by danger: the sensors compare levels by order.
/// </summary>
public enum ThreatLevel
{
    None,
    Threatening,
    Hostile
}

public enum UpperBody
{
    Random,
    LongSleeve,
    Pullover,
    ShortSleeve,
    Jacket,
    Vest,
    Armor
}

public enum VisualEventContext
{
    Lockpicking,
    PlayerShoot,
    Takedown,
    PersonKilled,
    GadgetThrow
}

public enum WeaponType
{
    SG551,
    SR1Vector,
    RugerMKII,
    Grishin1911
}
