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
