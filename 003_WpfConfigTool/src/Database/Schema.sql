-- Schema of a panel configuration database (one SQLite file per project).
-- The DataAccessLayer stand-in runs this script when the database file named by the
-- ConnectionString does not exist yet. It ships beside the program.
--
-- Declared types give the column types the callers unbox:
--   TINYINT -> Byte, SMALLINT -> Int16, INTEGER -> Int32, BIT -> Boolean,
--   DOUBLE -> Double, TEXT -> String.
-- One CREATE TABLE per block; add new tables at the end, each under its own comment header.

-- ----------------------------------------------------------------------------
-- tblDbVersion: its presence marks a valid panel configuration database.
-- ----------------------------------------------------------------------------
CREATE TABLE tblDbVersion (
    DbVersion TEXT
);

-- ----------------------------------------------------------------------------
-- tblPanels: the panels of the project (columns in the order GetPanelList reads them).
-- ----------------------------------------------------------------------------
CREATE TABLE tblPanels (
    PanelName TEXT,
    PanelID TINYINT,
    NetworkType TINYINT,
    NumberOfZones TINYINT,
    DeviceLEDBlinkOperation TINYINT,
    NumberOfLoops TINYINT,
    PanelType TINYINT,
    PanelVer DOUBLE,
    PanelInfo TEXT
);

-- ----------------------------------------------------------------------------
-- tblPanelOptions: options of each panel (WpfConfigTool.Model.PanelSettings), then its
-- pulse options (WpfConfigTool.Model.PulseOptions).
-- ----------------------------------------------------------------------------
CREATE TABLE tblPanelOptions (
    PanelID TINYINT,
    NetworkType TINYINT,
    UseNetworkZones BIT,
    UseGermanSettings BIT DEFAULT 0,
    ResoundAction TINYINT DEFAULT 0,
    LCDPowerSafeMode BIT DEFAULT 0,
    DelayForMainsFailure TINYINT DEFAULT 0,
    InternalBuzzerMode TINYINT DEFAULT 0,
    AutoEnableOps BIT DEFAULT 0,
    FireRelayOption TINYINT DEFAULT 0,
    NonLatchMainsFail BIT DEFAULT 0,
    OperationMode TINYINT DEFAULT 0,
    LocalDisableTimeout TINYINT DEFAULT 0,
    PreventLocalSilence BIT DEFAULT 0,
    MaxBroadcastRetry TINYINT DEFAULT 0,
    SynchronizeSounders BIT DEFAULT 0,
    ON_Period TINYINT DEFAULT 0,
    OFF_Period TINYINT DEFAULT 0
);

-- ----------------------------------------------------------------------------
-- tblNetworkSetting: the nodes of the panel network (NetworkType 2).
-- ----------------------------------------------------------------------------
CREATE TABLE tblNetworkSetting (
    SiteID TINYINT,
    NetworkType TINYINT,
    Address TINYINT,
    StationName TEXT(33),
    NodeType TINYINT,
    PanelID TINYINT,
    Exist BIT,
    OnLine BIT,
    NtwPingInterval TINYINT,
    CommFaultDelay TINYINT
);

-- ----------------------------------------------------------------------------
-- tblDevices: the loop devices of each panel, one row per device (Channel 0, or 1
-- for a module carrying channel A) and one per further channel of a module
-- (Channel = its sub address, 2 on). The zone is in NetworkZoneNum when the panel
-- uses network zones, else in InternalZoneNum.
-- ----------------------------------------------------------------------------
CREATE TABLE tblDevices (
    PanelID TINYINT,
    NetworkType TINYINT,
    LoopNumber TINYINT,
    DeviceID SMALLINT,
    Channel TINYINT,
    DeviceType TINYINT,
    DeviceCategory BIT,
    ZoneRefNum TINYINT,
    InternalZoneNum TINYINT,
    NetworkZoneNum SMALLINT,
    Description TEXT(32),
    ChannelAText TEXT(32) DEFAULT '',
    ItemCode TEXT DEFAULT '',
    CellNum TINYINT DEFAULT 0,
    BlinkOption TINYINT DEFAULT 0,
    PriorityDevice BIT DEFAULT 0,
    IsAdvanced BIT DEFAULT 0
);

-- ----------------------------------------------------------------------------
-- tblModuleSpec: module settings of the loop devices, one row per row of
-- tblDevices (same LoopNumber, DeviceID, Channel). A channel keeps its view sensor
-- in SensorRef1.
-- ----------------------------------------------------------------------------
CREATE TABLE tblModuleSpec (
    PanelID TINYINT,
    NetworkType TINYINT,
    DeviceType TINYINT,
    InputFunction TINYINT,
    LoopNumber TINYINT DEFAULT 0,
    DeviceID SMALLINT DEFAULT 0,
    Channel TINYINT DEFAULT 0,
    OutputFunction TINYINT DEFAULT 0,
    LoopPowered BIT DEFAULT 0,
    ShortCC BIT DEFAULT 0,
    OpenCC BIT DEFAULT 0,
    AlarmDelay TINYINT DEFAULT 0,
    FaultDelay TINYINT DEFAULT 0,
    NonSilenceable BIT DEFAULT 0,
    Latched BIT DEFAULT 0,
    DisplayMode BIT DEFAULT 0,
    SensorRef1 TINYINT DEFAULT 0,
    SensorRef2 TINYINT DEFAULT 0
);

-- ----------------------------------------------------------------------------
-- tblSensorSpec: sensor settings of the loop devices, one row per sensor.
-- ----------------------------------------------------------------------------
CREATE TABLE tblSensorSpec (
    PanelID TINYINT,
    NetworkType TINYINT,
    LoopNumber TINYINT DEFAULT 0,
    DeviceID SMALLINT DEFAULT 0,
    TypeOption BIT DEFAULT 0,
    AlarmLev TINYINT DEFAULT 0,
    PrealarmLev TINYINT DEFAULT 0,
    AWACgroups TINYINT DEFAULT 0,
    AlarmDelay TINYINT DEFAULT 0,
    FaultDelay TINYINT DEFAULT 0,
    NonSilenceable BIT DEFAULT 0,
    TOD TINYINT DEFAULT 0,
    ThermalOnlyByZone BIT DEFAULT 0,
    UseApplNum BIT DEFAULT 0,
    ApplNum TINYINT DEFAULT 0,
    RemOutput TINYINT DEFAULT 0,
    TODAlarmLev TINYINT DEFAULT 0,
    CoincidenceConfT TINYINT DEFAULT 0,
    ThermalAlarmMode TINYINT DEFAULT 0,
    GasProfileNumber TINYINT DEFAULT 0,
    CalibRationValue INTEGER DEFAULT 0,
    CurrentValue DOUBLE DEFAULT 0,
    Pw4 INTEGER DEFAULT 0
);

-- ----------------------------------------------------------------------------
-- tblLoopResistanceThresholds: maintenance threshold of each loop of a panel.
-- ----------------------------------------------------------------------------
CREATE TABLE tblLoopResistanceThresholds (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PanelId INTEGER,
    LoopNumber TINYINT,
    ResistanceThreshold TINYINT
);

-- ----------------------------------------------------------------------------
-- tblMaintenanceInfo: the maintenance company's contact details (one row, ID 1).
-- ----------------------------------------------------------------------------
CREATE TABLE tblMaintenanceInfo (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    CompanyName TEXT,
    CompanyReference TEXT,
    CompanyTelephone TEXT,
    CompanyEmail TEXT
);

-- ----------------------------------------------------------------------------
-- tblZoneReference: the zones of each panel (PanelID is the 4th column).
-- ----------------------------------------------------------------------------
CREATE TABLE tblZoneReference (
    ZoneRefID INTEGER PRIMARY KEY AUTOINCREMENT,
    SiteID TINYINT,
    NetworkType TINYINT,
    PanelID TINYINT,
    LocalZoneID TINYINT,
    Description TEXT(32),
    AlarmStatusCoincCnt TINYINT,
    AutoResetFrom1stAlarm BIT,
    AlarmStatusTimeout TINYINT,
    NetworkZoneID SMALLINT,
    ThAlarmStatusCoincCnt TINYINT
);

-- ----------------------------------------------------------------------------
-- tblCeRules: the cause and effect rules of each panel (ControlMatrix), one row per
-- line that holds a rule or a comment. RuleData is the line's record as in
-- ControlMatrixRules.cfg (see ControlMatrix.ViewModels.RuleViewModel); InputText
-- and OutputText are the descriptions of its cause and effect.
-- ----------------------------------------------------------------------------
CREATE TABLE tblCeRules (
    PanelID TINYINT,
    NetworkType TINYINT,
    RuleID SMALLINT,
    RuleData BLOB,
    InputText TEXT,
    OutputText TEXT,
    Comments TEXT
);

-- ----------------------------------------------------------------------------
-- tblTODPrograms: the ten time-of-day programs of each panel (ProgID 1..10).
-- Start1..End4 are minutes after midnight; Days has bit 0 Monday .. bit 6 Sunday.
-- ----------------------------------------------------------------------------
CREATE TABLE tblTODPrograms (
    PanelID TINYINT,
    NetworkType TINYINT,
    ProgID TINYINT,
    Start1 SMALLINT,
    End1 SMALLINT,
    Start2 SMALLINT,
    End2 SMALLINT,
    Start3 SMALLINT,
    End3 SMALLINT,
    Start4 SMALLINT,
    End4 SMALLINT,
    Days TINYINT,
    ManualOverride BIT,
    DayModeAutoEntry BIT,
    DayModeAutoExit BIT,
    DayModeAffectLed BIT
);

-- ----------------------------------------------------------------------------
-- tblVirtualOutputs: the virtual outputs of each panel (VopID 1..512).
-- VopType: 0 inactive, 1 sounder, 2 control.
-- ----------------------------------------------------------------------------
CREATE TABLE tblVirtualOutputs (
    PanelID TINYINT,
    NetworkType TINYINT,
    VopID SMALLINT,
    VopType TINYINT,
    Silenceable BIT,
    ZoneID SMALLINT,
    PanelAddress TINYINT,
    Description TEXT(32)
);

-- ----------------------------------------------------------------------------
-- tblCommsOptions: the base card's comms port and the add-on comms cards A and B
-- of each panel (WpfConfigTool.Model.CommsCardSettings). Baud rates are codes 0..7
-- (1200..115200), the cards' RS485 baud rates are in baud.
-- ----------------------------------------------------------------------------
CREATE TABLE tblCommsOptions (
    PanelID TINYINT,
    NetworkType TINYINT,
    BaseCardProtocol TINYINT,
    BaudRateBC TINYINT,
    CommsModeBC TINYINT,
    PanelControlBC TINYINT,
    SuspendLimitBC TINYINT,
    CardA_Present BIT,
    CardA_address TINYINT,
    CardA_Protocol TINYINT,
    CardA_BaudRate TINYINT,
    CardA_CommsMode TINYINT,
    CardA_DLinkMon TINYINT,
    CardA_SuspendLimit TINYINT,
    CardA_PanelControl TINYINT,
    CardA_BusDevices TINYINT,
    CardA_RS485Prot TINYINT,
    CardA_RS485BaudRate INTEGER,
    CardA_RS485CommsMode TINYINT,
    CardA_RS485DLinkMon TINYINT,
    CardA_RS485PanelControl TINYINT,
    CardA_RS485QtyRep TINYINT,
    CardA_RS485SuspendLimit TINYINT,
    CardB_Present BIT,
    CardB_address TINYINT,
    CardB_Protocol TINYINT,
    CardB_BaudRate TINYINT,
    CardB_CommsMode TINYINT,
    CardB_DLinkMon TINYINT,
    CardB_SuspendLimit TINYINT,
    CardB_PanelControl TINYINT,
    CardB_RS485Prot TINYINT,
    CardB_RS485BaudRate INTEGER,
    CardB_RS485CommsMode TINYINT,
    CardB_RS485DLinkMon TINYINT,
    CardB_RS485PanelControl TINYINT,
    CardB_RS485QtyRep TINYINT,
    CardB_RS485SuspendLimit TINYINT
);

-- ----------------------------------------------------------------------------
-- tblRemoteFireOptions: the remote fire (VdS) card and its UE output of each panel
-- (WpfConfigTool.Model.VdSCardSettings).
-- ----------------------------------------------------------------------------
CREATE TABLE tblRemoteFireOptions (
    PanelID TINYINT,
    NetworkType TINYINT,
    CardPresent BIT,
    CardAddress TINYINT,
    Protocol TINYINT,
    BaudRate TINYINT,
    CommsMode TINYINT,
    DataLinkMon TINYINT,
    SuspendLimit TINYINT,
    Panelcontrol TINYINT,
    BusDevices TINYINT,
    Output1EOL TINYINT,
    Output2EOL TINYINT,
    UE_SignlaRequired BIT,
    UEPulseLength TINYINT,
    UEPulseInTest TINYINT,
    UEdisabledTestInhibit BIT,
    UEFunctionEnabled BIT,
    Sounder2OutMode TINYINT,
    UsedInRedundantDisp BIT,
    UEDisableMode TINYINT,
    UEResistance TINYINT,
    UseDigitalInput TINYINT
);

-- ----------------------------------------------------------------------------
-- tblToneVolume: the eight tone and volume programs of each panel (PrgID 1..8).
-- ----------------------------------------------------------------------------
CREATE TABLE tblToneVolume (
    PanelID TINYINT,
    NetworkType TINYINT,
    PrgID TINYINT,
    Tone TINYINT,
    Volume TINYINT,
    Name TEXT
);

-- ----------------------------------------------------------------------------
-- tblSoftKeys: the four soft keys of each panel (KeyID 1..4). FunctionID: 1
-- toggles the key status output, 2 and 4 activate or deactivate it, 3 opens a
-- password protected submenu.
-- ----------------------------------------------------------------------------
CREATE TABLE tblSoftKeys (
    PanelID TINYINT,
    NetworkType TINYINT,
    KeyID TINYINT,
    FunctionID TINYINT,
    AccessLevel TINYINT,
    Name TEXT,
    KeyActiveDesc TEXT,
    KeyInactiveDesc TEXT
);

-- ----------------------------------------------------------------------------
-- tblUsers: the users of each panel.
-- ----------------------------------------------------------------------------
CREATE TABLE tblUsers (
    PanelID TINYINT,
    NetworkType TINYINT,
    UserID TINYINT,
    Name TEXT
);

-- ----------------------------------------------------------------------------
-- tblGasProfiles: the ten gas interface profiles of each panel (ProfileNum 1..10).
-- DetectorType: 0 saturation, 1 depletion, 2 two ppm, 3 three ppm.
-- ----------------------------------------------------------------------------
CREATE TABLE tblGasProfiles (
    PanelID TINYINT,
    NetworkType TINYINT,
    ProfileNum TINYINT,
    LatchAlarm1 BIT,
    LatchAlarm2 BIT,
    DetectorType TINYINT,
    MinFaultThreshold DOUBLE,
    MaxFaultThreshold DOUBLE,
    AnalogueLev_0ppm DOUBLE,
    AnalogueLev_100ppm DOUBLE,
    Action1_Entry DOUBLE,
    Action1_Exit DOUBLE,
    Action2_Entry DOUBLE,
    Action2_Exit DOUBLE,
    Alarm1_Entry DOUBLE,
    Alarm1_Exit DOUBLE,
    Alarm2_Entry DOUBLE,
    Alarm2_Exit DOUBLE
);

-- ----------------------------------------------------------------------------
-- tblNtwZoneMap: the network zones of each panel by map position (1..255).
-- ----------------------------------------------------------------------------
CREATE TABLE tblNtwZoneMap (
    PanelID TINYINT,
    NetworkType TINYINT,
    MapPosition TINYINT,
    NetworkZone SMALLINT
);

-- ----------------------------------------------------------------------------
-- tblDisplayFilter: the display filters of each panel (PanelFilteringVm).
-- FilterType: 0 panel, 1 zone, 2 control event.
-- ----------------------------------------------------------------------------
CREATE TABLE tblDisplayFilter (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PanelID TINYINT,
    FilterType TINYINT,
    RangeFrom INTEGER,
    RangeTo INTEGER
);

-- ----------------------------------------------------------------------------
-- tblPanelAccessKey: the security level each panel key needs, one row per panel
-- (PanelAccessKeyVM; levels as PanelAccessSecurityLevel).
-- ----------------------------------------------------------------------------
CREATE TABLE tblPanelAccessKey (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PanelID TINYINT,
    KeyMuteBuzzer TINYINT,
    KeyExtendDelay TINYINT,
    KeyEndDelay TINYINT,
    KeySilenceAlarms TINYINT,
    KeySoundAlarms TINYINT,
    KeyReset TINYINT,
    KeyDisableFireOutput TINYINT,
    KeyDisableFireProtection TINYINT,
    KeyDisableAlarms TINYINT
);
