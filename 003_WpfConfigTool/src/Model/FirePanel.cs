using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// A panel of the project: its row of tblPanels, its settings and programs, its zones and the
    /// configuration received for it. CurrentPanel is the panel being edited.
    /// </summary>
    internal class FirePanel
    {
        /// <summary>
        /// The tables of the settings, programs and zone map that Save writes for a panel.
        /// </summary>
        private static readonly string[] SettingsTables =
        {
            "tblPanelOptions", "tblCommsOptions", "tblRemoteFireOptions", "tblTODPrograms", "tblToneVolume", "tblSoftKeys",
            "tblUsers", "tblVirtualOutputs", "tblGasProfiles", "tblNtwZoneMap"
        };

        /// <summary>
        /// The tables of the loops and zones, which the loop and zone view models write.
        /// </summary>
        private static readonly string[] DeviceTables = { "tblDevices", "tblModuleSpec", "tblSensorSpec", "tblZoneReference" };

        /// <summary>
        /// The columns of tblPanelOptions that hold the pulse options.
        /// </summary>
        private static readonly string[] PulseOptionFields = { "SynchronizeSounders", "ON_Period", "OFF_Period" };

        public FirePanel()
        {
            Description = string.Empty;
            PanelTypeName = string.Empty;
            PanelVerDisplay = string.Empty;
            PanelVerInfo = string.Empty;
            AutoTestOptions = new AutoTestOptions();
            PulseOptions = new PulseOptions();
            TODPrograms = new ObservableCollection<TODProgram>();
            TVPrograms = new ObservableCollection<TVProgram>();
            SoftKeys = new ObservableCollection<SoftKey>();
            Users = new ObservableCollection<User>();
            Vops = new ObservableCollection<VirtualOutput>();
            GasProfies = new ObservableCollection<GasProfile>();
            PanelZones = new ObservableCollection<PanelZone>();
            NetworkZones = new ObservableCollection<NetworkZone>();
            ReservedZones = new ObservableCollection<NetworkZone>();
            NtwZoneMap = new Dictionary<byte, int>();
        }

        public static FirePanel CurrentPanel { get; set; }

        #region tblPanels

        public byte PanelID { get; set; }

        /// <summary>
        /// 0 for a stand-alone panel, 2 for a node of the panel network.
        /// </summary>
        public byte NetworkType { get; set; }

        public bool IsNetworked { get; set; }

        /// <summary>
        /// The node address of a networked panel (tblNetworkSetting), else 0.
        /// </summary>
        public byte Address { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 1 Pearl, 2 ID2000, 3 ID3000.
        /// </summary>
        public byte PanelType { get; set; }

        public string PanelTypeName { get; set; }

        public byte NumberOfZones { get; set; }

        public byte NumberOfLoops { get; set; }

        public byte DeviceLEDBlinkOP { get; set; }

        public double PanelVer { get; set; }

        public string PanelVerDisplay { get; set; }

        public string PanelVerInfo { get; set; }

        #endregion tblPanels

        #region Settings and programs

        /// <summary>
        /// Set by every edit; cleared when the panel is loaded or saved.
        /// </summary>
        public bool HasChanged { get; set; }

        public PanelSettings PanelSettings { get; set; }

        public CommsCardSettings CommsCardSetting { get; set; }

        public VdSCardSettings VdSCardSettings { get; set; }

        public AutoTestOptions AutoTestOptions { get; set; }

        public PulseOptions PulseOptions { get; set; }

        public ObservableCollection<TODProgram> TODPrograms { get; set; }

        public ObservableCollection<TVProgram> TVPrograms { get; set; }

        public ObservableCollection<SoftKey> SoftKeys { get; set; }

        public ObservableCollection<User> Users { get; set; }

        public ObservableCollection<VirtualOutput> Vops { get; set; }

        public ObservableCollection<GasProfile> GasProfies { get; set; }

        /// <summary>
        /// Configuration received from the panel or read from files, until it is saved.
        /// </summary>
        public ConfigData ConfigData { get; set; }

        #endregion Settings and programs

        #region Zones

        /// <summary>
        /// The local zones and their references, under German zone referencing.
        /// </summary>
        public ObservableCollection<PanelZone> PanelZones { get; set; }

        /// <summary>
        /// The network zones the panel's devices are in, and their references.
        /// </summary>
        public ObservableCollection<NetworkZone> NetworkZones { get; set; }

        /// <summary>
        /// The network zones that devices of the other panels are in.
        /// </summary>
        public ObservableCollection<NetworkZone> ReservedZones { get; set; }

        /// <summary>
        /// The panel's network zones by their position 1 to 255.
        /// </summary>
        public Dictionary<byte, int> NtwZoneMap { get; set; }

        public bool ZoneMapHasChanged { get; set; }

        #endregion Zones

        #region Loading

        /// <summary>
        /// Reads the node address of a networked panel from its node of tblNetworkSetting.
        /// </summary>
        public void GetAddress()
        {
            object address = DataAccessLayerFactory.GetDataAccessLayer().ExecuteScalar(
                "SELECT Address FROM tblNetworkSetting WHERE NetworkType=2 AND PanelID=?", PanelID);
            if (address != null)
            {
                Address = (byte)address;
            }
        }

        /// <summary>
        /// The panel's 10 time-of-day programs; those not stored are empty.
        /// </summary>
        public ObservableCollection<TODProgram> LoadTODPrograms(byte panelId, byte networkType)
        {
            return Load(PanelTables.Select("tblTODPrograms", panelId, networkType, "ProgID"), row => new TODProgram(row),
                        10, number => new TODProgram((byte)number), program => program.ProgId);
        }

        /// <summary>
        /// The panel's 8 tone and volume programs; those not stored have tone and volume 0.
        /// </summary>
        public ObservableCollection<TVProgram> LoadTVPrograms(byte panelId, byte networkType)
        {
            return Load(PanelTables.Select("tblToneVolume", panelId, networkType, "PrgID"), row => new TVProgram(row),
                        8, number => new TVProgram((byte)number), program => program.PrgID);
        }

        /// <summary>
        /// The panel's 4 soft keys; those not stored have no function.
        /// </summary>
        public ObservableCollection<SoftKey> LoadSoftKeys(byte panelId, byte networkType)
        {
            return Load(PanelTables.Select("tblSoftKeys", panelId, networkType, "KeyID"), row => new SoftKey(row),
                        4, number => new SoftKey((byte)number), key => key.Key);
        }

        public ObservableCollection<User> LoadUsers(byte panelId, byte networkType)
        {
            return new ObservableCollection<User>(
                PanelTables.Select("tblUsers", panelId, networkType, "UserID").Cast<DataRow>().Select(row => new User(row)));
        }

        /// <summary>
        /// The panel's 512 virtual outputs; those not stored are inactive.
        /// </summary>
        public ObservableCollection<VirtualOutput> LoadVops()
        {
            return Load(PanelTables.Select("tblVirtualOutputs", PanelID, NetworkType, "VopID"), row => new VirtualOutput(row),
                        512, number => new VirtualOutput(number), vop => vop.VopID);
        }

        /// <summary>
        /// The panel's 10 gas interface profiles; those not stored are all 0.
        /// </summary>
        public ObservableCollection<GasProfile> LoadGasProfiles()
        {
            return Load(PanelTables.Select("tblGasProfiles", PanelID, NetworkType, "ProfileNum"), row => new GasProfile(row),
                        10, number => new GasProfile((byte)number), profile => profile.ProfileNum);
        }

        /// <summary>
        /// Reads the pulse options from the panel's row of tblPanelOptions; without one they stay
        /// as they are.
        /// </summary>
        public void LoadPulseOptions()
        {
            DataRowCollection rows = PanelTables.Select("tblPanelOptions", PanelID, NetworkType, null);
            if (rows.Count > 0)
            {
                PanelTables.LoadFields(PulseOptions, PulseOptionFields, rows[0]);
            }
        }

        /// <summary>
        /// Builds NetworkZones from the network zones of the panel's devices, with their references.
        /// </summary>
        public void LoadNetworkZones()
        {
            Dictionary<int, byte> positions = PanelTables.Select("tblNtwZoneMap", PanelID, NetworkType, null).Cast<DataRow>()
                .ToDictionary(row => (int)(short)row["NetworkZone"], row => (byte)row["MapPosition"]);
            NetworkZones.Clear();
            foreach (DataRow row in GetZoneDevices("NetworkZoneNum <> 0"))
            {
                int zoneNumber = (short)row["NetworkZoneNum"];
                NetworkZone zone = NetworkZones.FirstOrDefault(item => item.NtwZone == zoneNumber);
                if (zone == null)
                {
                    byte position;
                    positions.TryGetValue(zoneNumber, out position);
                    zone = new NetworkZone(PanelID, zoneNumber, position);
                    NetworkZones.Add(zone);
                }
                AddReference(zone.NtwZoneReferences, row, zoneNumber);
            }
        }

        /// <summary>
        /// Builds PanelZones from the local zones of the panel's devices, with their references.
        /// </summary>
        public void LoadPanelZones()
        {
            PanelZones.Clear();
            foreach (DataRow row in GetZoneDevices("InternalZoneNum <> 0"))
            {
                byte zoneNumber = (byte)row["InternalZoneNum"];
                PanelZone zone = PanelZones.FirstOrDefault(item => item.ZoneNumber == zoneNumber);
                if (zone == null)
                {
                    zone = new PanelZone(PanelID, zoneNumber);
                    PanelZones.Add(zone);
                }
                AddReference(zone.ZoneRefs, row, zoneNumber);
            }
        }

        /// <summary>
        /// Builds ReservedZones from the network zones that devices of the other panels are in.
        /// </summary>
        public void LoadReservedZones()
        {
            ReservedZones.Clear();
            DataSet zones = DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT PanelID, NetworkZoneNum FROM tblDevices WHERE PanelID <> ? AND NetworkZoneNum <> 0", PanelID);
            foreach (DataRow row in zones.Tables["Table"].Rows)
            {
                int zoneNumber = (short)row["NetworkZoneNum"];
                if (ReservedZones.All(item => item.NtwZone != zoneNumber))
                {
                    ReservedZones.Add(new NetworkZone((byte)row["PanelID"], zoneNumber, 0));
                }
            }
        }

        public void LoadNtwZoneMap()
        {
            NtwZoneMap.Clear();
            foreach (DataRow row in PanelTables.Select("tblNtwZoneMap", PanelID, NetworkType, "MapPosition"))
            {
                NtwZoneMap.Add((byte)row["MapPosition"], (short)row["NetworkZone"]);
            }
            ZoneMapHasChanged = false;
        }

        #endregion Loading

        /// <summary>
        /// Puts a network zone into the map at the first free position, unless it is there already.
        /// False when the map's 255 positions are taken.
        /// </summary>
        public bool UpdateNtwZoneMap(int zoneId)
        {
            if (zoneId == 0 || NtwZoneMap.ContainsValue(zoneId))
            {
                return true;
            }
            if (NtwZoneMap.Count >= 255)
            {
                return false;
            }

            byte position = 1;
            while (NtwZoneMap.ContainsKey(position))
            {
                position++;
            }
            NtwZoneMap.Add(position, zoneId);
            ZoneMapHasChanged = true;
            HasChanged = true;
            return true;
        }

        /// <summary>
        /// True when a networked panel of the project uses German zone referencing: the network's
        /// market uses it.
        /// </summary>
        public static bool GetMarketPreference()
        {
            return IsUsedOnNetwork("UseGermanSettings");
        }

        /// <summary>
        /// True when a networked panel of the project uses network zones.
        /// </summary>
        public static bool GetZoneTypePreference()
        {
            return IsUsedOnNetwork("UseNetworkZones");
        }

        /// <summary>
        /// Writes the panel, its settings, programs and zone map to the database, in place of what
        /// it held for the panel. A new panel (PanelID 0) takes the next free PanelID. The name and
        /// the number of loops are those of PanelSettings, the network type follows IsNetworked.
        /// </summary>
        public bool Save()
        {
            DataAccessLayerBaseClass dal = DataAccessLayerFactory.GetDataAccessLayer();
            try
            {
                dal.BeginTransaction();
                if (PanelID == 0)
                {
                    object lastId = dal.ExecuteScalar("SELECT MAX(PanelID) FROM tblPanels");
                    PanelID = (byte)((lastId == null ? 0 : Convert.ToInt32(lastId)) + 1);

                    // The access keys, display filters and loop thresholds saved before the panel
                    // had its ID are under PanelID 0; they move to it.
                    foreach (string table in new[] { "tblPanelAccessKey", "tblDisplayFilter" })
                    {
                        dal.ExecuteQuery(string.Format("UPDATE {0} SET PanelID=? WHERE PanelID=?", table), PanelID, (byte)0);
                    }
                    dal.ExecuteQuery("UPDATE tblLoopResistanceThresholds SET PanelId=? WHERE PanelId=?", (int)PanelID, 0);
                }

                byte networkType = IsNetworked ? (NetworkType == 0 ? (byte)2 : NetworkType) : (byte)0;
                if (networkType != NetworkType)
                {
                    foreach (string table in DeviceTables)
                    {
                        dal.ExecuteQuery(string.Format("UPDATE {0} SET NetworkType=? WHERE PanelID=?", table), networkType, PanelID);
                    }
                    NetworkType = networkType;
                }

                if (PanelSettings != null)
                {
                    Description = PanelSettings.Description;
                    NumberOfLoops = PanelSettings.NumberOfLoops;
                    PanelSettings.IsNetworked = IsNetworked;
                }

                PanelTables.Delete(dal, "tblPanels", PanelID);
                dal.ExecuteQuery("INSERT INTO tblPanels (PanelName, PanelID, NetworkType, NumberOfZones, DeviceLEDBlinkOperation, NumberOfLoops, PanelType, PanelVer, PanelInfo) " +
                                 "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                                 Description ?? string.Empty, PanelID, NetworkType, NumberOfZones, DeviceLEDBlinkOP, NumberOfLoops, PanelType, PanelVer, PanelVerInfo ?? string.Empty);

                foreach (string table in SettingsTables)
                {
                    PanelTables.Delete(dal, table, PanelID);
                }
                if (PanelSettings != null)
                {
                    PanelSettings.Save(dal, PanelID, NetworkType);
                    dal.ExecuteQuery("UPDATE tblPanelOptions SET SynchronizeSounders=?, ON_Period=?, OFF_Period=? WHERE PanelID=?",
                                     PulseOptions.SynchronizeSounders, PulseOptions.ON_Period, PulseOptions.OFF_Period, PanelID);
                }
                if (CommsCardSetting != null)
                {
                    CommsCardSetting.Save(dal, PanelID, NetworkType);
                }
                if (VdSCardSettings != null)
                {
                    VdSCardSettings.Save(dal, PanelID, NetworkType);
                }
                foreach (TODProgram program in TODPrograms)
                {
                    program.Save(dal, PanelID, NetworkType);
                }
                foreach (TVProgram program in TVPrograms)
                {
                    program.Save(dal, PanelID, NetworkType);
                }
                foreach (SoftKey key in SoftKeys)
                {
                    key.Save(dal, PanelID, NetworkType);
                }
                foreach (User user in Users)
                {
                    user.Save(dal, PanelID, NetworkType);
                }
                foreach (VirtualOutput vop in Vops)
                {
                    vop.Save(dal, PanelID, NetworkType);
                }
                foreach (GasProfile profile in GasProfies)
                {
                    profile.Save(dal, PanelID, NetworkType);
                }
                foreach (KeyValuePair<byte, int> position in NtwZoneMap)
                {
                    PanelTables.Insert(dal, "tblNtwZoneMap", PanelID, NetworkType, "MapPosition, NetworkZone", position.Key, (short)position.Value);
                }

                dal.CommitTransaction();
            }
            catch (Exception ex)
            {
                dal.RollbackTransaction();
                ShowError(ex);
                return false;
            }

            HasChanged = false;
            ZoneMapHasChanged = false;
            return true;
        }

        /// <summary>
        /// Removes the panel and everything stored for it, its control matrix too; its network node
        /// stays, without a panel.
        /// </summary>
        public bool Delete()
        {
            DataAccessLayerBaseClass dal = DataAccessLayerFactory.GetDataAccessLayer();
            try
            {
                dal.BeginTransaction();
                foreach (string table in new[] { "tblPanels", "tblDisplayFilter", "tblPanelAccessKey", "tblCeRules" }.Concat(SettingsTables).Concat(DeviceTables))
                {
                    PanelTables.Delete(dal, table, PanelID);
                }
                dal.ExecuteQuery("DELETE FROM tblLoopResistanceThresholds WHERE PanelId=?", (int)PanelID);
                dal.ExecuteQuery("UPDATE tblNetworkSetting SET PanelID=0 WHERE PanelID=?", PanelID);
                dal.CommitTransaction();
            }
            catch (Exception ex)
            {
                dal.RollbackTransaction();
                ShowError(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The items of the stored rows, then new ones for the numbers 1 to count that have none, in
        /// number order.
        /// </summary>
        private static ObservableCollection<T> Load<T>(DataRowCollection rows, Func<DataRow, T> fromRow, int count, Func<int, T> create, Func<T, int> number)
        {
            List<T> items = rows.Cast<DataRow>().Select(fromRow).ToList();
            for (int i = 1; i <= count; i++)
            {
                if (items.All(item => number(item) != i))
                {
                    items.Add(create(i));
                }
            }
            return new ObservableCollection<T>(items.OrderBy(number));
        }

        /// <summary>
        /// The panel's rows of tblDevices that match the condition, with their zone references.
        /// </summary>
        private DataRowCollection GetZoneDevices(string condition)
        {
            return DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT LoopNumber, DeviceID, Channel, DeviceType, DeviceCategory, ZoneRefNum, InternalZoneNum, NetworkZoneNum FROM tblDevices " +
                "WHERE PanelID=? AND " + condition + " ORDER BY LoopNumber, DeviceCategory, DeviceID, Channel", PanelID).Tables["Table"].Rows;
        }

        /// <summary>
        /// Adds the device of a row under its reference; reference 0 and references already taken
        /// are left out.
        /// </summary>
        private void AddReference(Dictionary<byte, ZoneDevice> references, DataRow row, int zoneNumber)
        {
            byte reference = (byte)row["ZoneRefNum"];
            if (reference != 0 && !references.ContainsKey(reference))
            {
                references.Add(reference, new ZoneDevice
                {
                    PanelID = PanelID,
                    ZoneNumber = zoneNumber,
                    ZoneRef = reference,
                    LoopNum = (byte)row["LoopNumber"],
                    Address = (short)row["DeviceID"],
                    Channel = (byte)row["Channel"],
                    DevTypeCode = (byte)row["DeviceType"],
                    IsModule = (bool)row["DeviceCategory"]
                });
            }
        }

        /// <summary>
        /// Kept apart from Save and Delete, so that they run where there is no WPF.
        /// </summary>
        private static void ShowError(Exception ex)
        {
            Microsoft.Windows.Controls.MessageBox.Show(ex.Message);
        }

        private static bool IsUsedOnNetwork(string option)
        {
            object count = DataAccessLayerFactory.GetDataAccessLayer().ExecuteScalar(
                string.Format("SELECT COUNT(*) FROM tblPanelOptions WHERE NetworkType=2 AND {0} <> 0", option));
            return count != null && (int)count > 0;
        }
    }
}
