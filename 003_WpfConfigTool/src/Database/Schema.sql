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
-- tblPanelOptions: options of each panel.
-- ----------------------------------------------------------------------------
CREATE TABLE tblPanelOptions (
    PanelID TINYINT,
    NetworkType TINYINT,
    UseNetworkZones BIT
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
-- tblDevices: the loop devices of each panel.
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
    Description TEXT(32)
);

-- ----------------------------------------------------------------------------
-- tblModuleSpec: module settings of the loop devices.
-- ----------------------------------------------------------------------------
CREATE TABLE tblModuleSpec (
    PanelID TINYINT,
    NetworkType TINYINT,
    DeviceType TINYINT,
    InputFunction TINYINT
);

-- ----------------------------------------------------------------------------
-- tblSensorSpec: sensor settings of the loop devices.
-- ----------------------------------------------------------------------------
CREATE TABLE tblSensorSpec (
    PanelID TINYINT,
    NetworkType TINYINT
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
-- tblCells: the cells of each panel, as the cause and effect editor offers them.
-- ----------------------------------------------------------------------------
CREATE TABLE tblCells (
    PanelID TINYINT,
    NetworkType TINYINT,
    CellID TINYINT,
    Description TEXT(32)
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
