using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

using DataAccessLayer;
using LinqToExcel;
using OfficeOpenXml;
using WpfConfigTool.Model;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace WpfConfigTool.ViewModels
{
    /// <summary>
    /// The zones of the current panel, one for each local zone index from 1 to NumberOfZones. With
    /// network zones an index holds the network zone the panel's map puts there, or none (0).
    /// Zone settings and texts are stored in tblZoneReference, by panel and local index, or by
    /// network zone when network zones are used.
    /// </summary>
    internal class ZoneViewModel : INotifyPropertyChanged
    {
        #region Field Declarations

        /// <summary>
        /// Header length of the zone files, as for every .cfg file.
        /// </summary>
        private const byte HdrSize = 29;

        /// <summary>
        /// LocalZone.cfg record, one for each local zone index: network zone (2 bytes, high byte
        /// first, 0 without network zones), alarm status coincidence count, auto reset from first
        /// alarm (0 or 1), alarm status timeout, thermal alarm status coincidence count.
        /// </summary>
        private const byte ZoneRecSize = 6;

        /// <summary>
        /// ZoneText.cfg record, one for each local zone index: the zone text as big-endian UTF-16,
        /// closed by a null character.
        /// </summary>
        private const byte ZoneTxtRecSize = 66;

        /// <summary>
        /// Longest zone text the database holds.
        /// </summary>
        private const int MaxTextLength = 32;

        private readonly byte[] _configHeader = new byte[HdrSize];
        private readonly ObservableCollection<Zone> _zones = new ObservableCollection<Zone>();
        private readonly ObservableCollection<ZoneDevice> _zoneDevices = new ObservableCollection<ZoneDevice>();

        /// <summary>
        /// Network zones taken off the map by RemoveNetworkZone; FreeUpNtwZones releases them after
        /// the zones are saved.
        /// </summary>
        private readonly List<int> _ntwZonesToFree = new List<int>();

        private DataView _allNetworkZones;
        private Zone _currentZone;
        private bool _integratedHelp;
        private static bool _zonesHaveChanged;

        #endregion

        #region properties

        public Visibility ShowIntegratedHelp
        {
            get { return _integratedHelp ? Visibility.Visible : Visibility.Collapsed; }
            set
            {
                _integratedHelp = value == Visibility.Visible;
                OnPropertyChanged("ShowIntegratedHelp");
            }
        }

        public static bool ZonesExported { get; set; }

        /// <summary>
        /// Setting true clears ZonesExported. Both flags are static and shared by all instances.
        /// </summary>
        public static bool ZonesHaveChanged
        {
            get { return _zonesHaveChanged; }
            set
            {
                _zonesHaveChanged = value;
                if (_zonesHaveChanged)
                {
                    ZonesExported = false;
                }
            }
        }

        /// <summary>
        /// The zones, in local index order.
        /// </summary>
        public ObservableCollection<Zone> Zones
        {
            get { return _zones; }
        }

        /// <summary>
        /// The zone selected in the view; LoadZoneDevices lists its devices.
        /// </summary>
        public Zone CurrentZone
        {
            get { return _currentZone; }
            set
            {
                _currentZone = value;
                OnPropertyChanged("CurrentZone");
            }
        }

        /// <summary>
        /// The devices found by LoadZoneDevices or LoadNetworkZoneDevices.
        /// </summary>
        public ObservableCollection<ZoneDevice> ZoneDevices
        {
            get { return _zoneDevices; }
        }

        /// <summary>
        /// Every network zone of the site, with columns PanelAddress, LocalIndex, NetworkZone and
        /// ZoneText, as LoadAllNetworkZones reads them.
        /// </summary>
        public DataView AllNetworkZones
        {
            get { return _allNetworkZones; }
            private set
            {
                _allNetworkZones = value;
                OnPropertyChanged("AllNetworkZones");
            }
        }

        #endregion

        #region Load and save operations

        /// <summary>
        /// Fills the zones from the database: one zone for each local index of the panel, with the
        /// network zone of the panel's map when network zones are used.
        /// </summary>
        public void InitializeZones()
        {
            FirePanel panel = FirePanel.CurrentPanel;
            bool useNtwZones = UseNetworkZones();
            _zones.Clear();

            DataRowCollection rows = GetStoredZones(useNtwZones);
            for (int index = 1; index <= panel.NumberOfZones; index++)
            {
                Zone zone = NewZone((byte)index);
                DataRow row = null;
                if (useNtwZones)
                {
                    int ntwZone;
                    if (panel.NtwZoneMap.TryGetValue((byte)index, out ntwZone))
                    {
                        zone.NetworkZone = ntwZone;
                        // A network zone is shared by the panels of the site; its row is found by
                        // the network zone alone.
                        row = rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToInt32(r["NetworkZoneID"]) == ntwZone);
                    }
                }
                else
                {
                    row = rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToInt32(r["LocalZoneID"]) == index);
                }

                if (row != null)
                {
                    zone.ZoneDescription = row["Description"].ToString();
                    zone.AlarmStatusCoincCnt = Convert.ToByte(row["AlarmStatusCoincCnt"]);
                    zone.AutoResetFrom1stAlarm = Convert.ToBoolean(row["AutoResetFrom1stAlarm"]);
                    zone.AlarmStatusTimeout = Convert.ToByte(row["AlarmStatusTimeout"]);
                    zone.ThAlarmStatusCoincCnt = Convert.ToByte(row["ThAlarmStatusCoincCnt"]);
                }
                _zones.Add(zone);
            }
        }

        /// <summary>
        /// The stored zones: those of the current panel, or with network zones every network zone
        /// of the site.
        /// </summary>
        private DataRowCollection GetStoredZones(bool useNtwZones)
        {
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            DataSet ds = useNtwZones
                ? dataAccess.ExecuteDataSet("SELECT * FROM tblZoneReference WHERE NetworkZoneID <> 0")
                : dataAccess.ExecuteDataSet("SELECT * FROM tblZoneReference WHERE PanelID = ?", FirePanel.CurrentPanel.PanelID);
            return ds.Tables["Table"].Rows;
        }

        /// <summary>
        /// Fills the zones with the zone data received from the panel or imported from files,
        /// which ConfigData holds until it is saved.
        /// </summary>
        public void LoadConfigData()
        {
            InitializeZones();
            ConfigData configData = FirePanel.CurrentPanel.ConfigData;
            if (configData.ZoneData != null)
            {
                SetZoneDetails(configData.ZoneData, (ushort)(configData.ZoneData.Length / ZoneRecSize), ZoneRecSize);
            }
            if (configData.ZoneTextData != null)
            {
                SetZoneTexts(configData.ZoneTextData, (ushort)(configData.ZoneTextData.Length / ZoneTxtRecSize), ZoneTxtRecSize);
            }
            RefreshZones();
        }

        /// <summary>
        /// Stores every zone in tblZoneReference, and a changed network zone map in tblNtwZoneMap,
        /// in one transaction; network zones typed into the zone grid go onto the map first.
        /// Returns false when a zone could not be stored.
        /// </summary>
        public bool SaveZoneConfig()
        {
            bool result = true;
            FirePanel panel = FirePanel.CurrentPanel;
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            try
            {
                dataAccess.BeginTransaction();
                foreach (Zone zone in _zones)
                {
                    if (!SetTypedNetworkZone(zone) || !zone.SaveZone(dataAccess))
                    {
                        result = false;
                    }
                }
                if (panel.ZoneMapHasChanged)
                {
                    PanelTables.Delete(dataAccess, "tblNtwZoneMap", panel.PanelID);
                    foreach (KeyValuePair<byte, int> position in panel.NtwZoneMap)
                    {
                        PanelTables.Insert(dataAccess, "tblNtwZoneMap", panel.PanelID, panel.NetworkType, "MapPosition, NetworkZone",
                                           position.Key, (short)position.Value);
                    }
                }
                dataAccess.CommitTransaction();
            }
            catch (Exception exc)
            {
                dataAccess.RollbackTransaction();
                ShowMessage(exc.Message, ConfigStrings.txtError);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Releases the network zones that RemoveNetworkZone took off the map: a zone that no
        /// device and no panel's map of the site uses any more loses its stored settings and text.
        /// </summary>
        public void FreeUpNtwZones()
        {
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            foreach (int ntwZone in _ntwZonesToFree)
            {
                object devices = dataAccess.ExecuteScalar("SELECT COUNT(*) FROM tblDevices WHERE NetworkZoneNum = ?", ntwZone);
                object positions = dataAccess.ExecuteScalar("SELECT COUNT(*) FROM tblNtwZoneMap WHERE NetworkZone = ?", ntwZone);
                if ((int)devices == 0 && (int)positions == 0)
                {
                    dataAccess.ExecuteQuery("DELETE FROM tblZoneReference WHERE NetworkZoneID = ?", ntwZone);
                }
            }
            _ntwZonesToFree.Clear();
        }

        #endregion

        #region Network zone map

        /// <summary>
        /// Takes the zone's network zone off the panel's map, leaving its local index free. A
        /// network zone that still holds devices of the panel is kept.
        /// </summary>
        public void RemoveNetworkZone(Zone zone)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            int ntwZone = zone.NetworkZone;
            NetworkZone networkZone = panel.NetworkZones.FirstOrDefault(item => item.NtwZone == ntwZone);
            object devices = DataAccessLayerFactory.GetDataAccessLayer().ExecuteScalar(
                "SELECT COUNT(*) FROM tblDevices WHERE PanelID = ? AND NetworkZoneNum = ?", panel.PanelID, ntwZone);
            if ((int)devices != 0)
            {
                ShowMessage(string.Format(ConfigStrings.msgNtwZoneInUse, ntwZone), ConfigStrings.txtWarning);
                return;
            }

            panel.NtwZoneMap.Remove(zone.ZoneNumber);
            if (networkZone != null)
            {
                panel.NetworkZones.Remove(networkZone);
            }
            _ntwZonesToFree.Add(ntwZone);

            // The index now holds no network zone, so it starts again from the defaults.
            Zone freeZone = NewZone(zone.ZoneNumber);
            _zones[_zones.IndexOf(zone)] = freeZone;
            if (_currentZone == zone)
            {
                CurrentZone = freeZone;
            }

            panel.ZoneMapHasChanged = true;
            panel.HasChanged = true;
            ZonesHaveChanged = true;
        }

        /// <summary>
        /// Moves the network zone at local index zoneNumber to newIndex. A network zone already at
        /// newIndex takes the old index, so the two swap places.
        /// </summary>
        public void ChangeLocalIndex(byte zoneNumber, byte newIndex)
        {
            Zone from = _zones.FirstOrDefault(item => item.ZoneNumber == zoneNumber);
            if (from == null || zoneNumber == newIndex)
            {
                return;
            }
            Zone to = _zones.FirstOrDefault(item => item.ZoneNumber == newIndex);

            FirePanel panel = FirePanel.CurrentPanel;
            panel.NtwZoneMap.Remove(zoneNumber);
            panel.NtwZoneMap.Remove(newIndex);
            SetMapPosition(from.NetworkZone, newIndex);
            if (to != null)
            {
                SetMapPosition(to.NetworkZone, zoneNumber);
            }

            // The zones keep their settings and texts and only change places in the list.
            int fromPos = _zones.IndexOf(from);
            from.ZoneNumber = newIndex;
            if (to != null)
            {
                int toPos = _zones.IndexOf(to);
                to.ZoneNumber = zoneNumber;
                _zones[fromPos] = to;
                _zones[toPos] = from;
            }
            else
            {
                _zones[fromPos] = from;
            }

            panel.ZoneMapHasChanged = true;
            panel.HasChanged = true;
            ZonesHaveChanged = true;
        }

        /// <summary>
        /// Carries a network zone typed into the zone grid onto the panel's map at the zone's
        /// index; 0 takes the index off the map. A number mapped at another index is refused.
        /// </summary>
        private bool SetTypedNetworkZone(Zone zone)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            int ntwZone;
            panel.NtwZoneMap.TryGetValue(zone.ZoneNumber, out ntwZone);
            if (!zone.IsNetwork || zone.NetworkZone == ntwZone)
            {
                return true;
            }
            if (panel.NtwZoneMap.ContainsValue(zone.NetworkZone))
            {
                ShowMessage(string.Format(ConfigStrings.msgAlreadyConfigured, zone.NetworkZone), ConfigStrings.txtWarning);
                return false;
            }

            panel.NtwZoneMap.Remove(zone.ZoneNumber);
            SetMapPosition(zone.NetworkZone, zone.ZoneNumber);
            panel.ZoneMapHasChanged = true;
            return true;
        }

        private void SetMapPosition(int ntwZone, byte position)
        {
            if (ntwZone == 0)
            {
                return;
            }
            FirePanel.CurrentPanel.NtwZoneMap[position] = ntwZone;
            NetworkZone networkZone = FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == ntwZone);
            if (networkZone != null)
            {
                networkZone.MapPosition = position;
            }
        }

        #endregion

        #region Devices in zones

        /// <summary>
        /// Lists the stored devices of the current zone.
        /// </summary>
        public void LoadZoneDevices()
        {
            if (_currentZone == null)
            {
                return;
            }
            if (_currentZone.IsNetwork)
            {
                LoadNetworkZoneDevices(_currentZone.NetworkZone);
                return;
            }

            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            DataSet ds = dataAccess.ExecuteDataSet(
                "SELECT * FROM tblDevices WHERE PanelID = ? AND InternalZoneNum = ? ORDER BY LoopNumber, DeviceID, Channel",
                FirePanel.CurrentPanel.PanelID, _currentZone.ZoneNumber);
            FillZoneDevices(ds.Tables["Table"].Rows, _currentZone.ZoneNumber, new Dictionary<byte, byte>());
        }

        /// <summary>
        /// Lists the stored devices of every panel in the network zone; the devices of other panels
        /// show their node address.
        /// </summary>
        public void LoadNetworkZoneDevices(int ntwZone)
        {
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            DataSet ds = dataAccess.ExecuteDataSet(
                "SELECT * FROM tblDevices WHERE NetworkZoneNum = ? ORDER BY PanelID, LoopNumber, DeviceID, Channel", ntwZone);
            FillZoneDevices(ds.Tables["Table"].Rows, ntwZone, GetNodeAddresses(dataAccess));
        }

        private void FillZoneDevices(DataRowCollection rows, int zoneNumber, Dictionary<byte, byte> nodeAddresses)
        {
            _zoneDevices.Clear();
            LoopVM loopVm = new LoopVM();
            foreach (DataRow row in rows)
            {
                var zoneDevice = new ZoneDevice
                {
                    ZoneNumber = zoneNumber,
                    ZoneRef = Convert.ToUInt32(row["ZoneRefNum"]),
                    PanelID = Convert.ToByte(row["PanelID"]),
                    LoopNum = Convert.ToByte(row["LoopNumber"]),
                    Address = Convert.ToInt16(row["DeviceID"]),
                    Channel = Convert.ToByte(row["Channel"]),
                    CellNum = Convert.ToByte(row["CellNum"]),
                    DevTypeCode = Convert.ToByte(row["DeviceType"]),
                    IsModule = Convert.ToBoolean(row["DeviceCategory"]),
                    DeviceText = row["Description"].ToString()
                };
                zoneDevice.TypeName = loopVm.GetDevTypeDescription(zoneDevice.DevTypeCode, zoneDevice.IsModule);
                byte nodeAddress;
                if (zoneDevice.PanelID != FirePanel.CurrentPanel.PanelID && nodeAddresses.TryGetValue((byte)zoneDevice.PanelID, out nodeAddress))
                {
                    zoneDevice.Node = nodeAddress.ToString();
                }
                _zoneDevices.Add(zoneDevice);
            }
        }

        /// <summary>
        /// Node address of each networked panel, by PanelID.
        /// </summary>
        private Dictionary<byte, byte> GetNodeAddresses(DataAccessLayerBaseClass dataAccess)
        {
            var nodeAddresses = new Dictionary<byte, byte>();
            DataSet ds = dataAccess.ExecuteDataSet("SELECT PanelID, Address FROM tblNetworkSetting WHERE NetworkType = 2 AND PanelID <> 0");
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                nodeAddresses[Convert.ToByte(row["PanelID"])] = Convert.ToByte(row["Address"]);
            }
            return nodeAddresses;
        }

        /// <summary>
        /// Reads every stored network zone of the site into AllNetworkZones.
        /// </summary>
        public void LoadAllNetworkZones()
        {
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            Dictionary<byte, byte> nodeAddresses = GetNodeAddresses(dataAccess);
            DataSet ds = dataAccess.ExecuteDataSet("SELECT * FROM tblZoneReference WHERE NetworkZoneID <> 0 ORDER BY NetworkZoneID");

            var table = new DataTable();
            AddColumn(table, "PanelAddress", typeof(int));
            AddColumn(table, "LocalIndex", typeof(int));
            AddColumn(table, "NetworkZone", typeof(int));
            AddColumn(table, "ZoneText", typeof(string));
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                byte nodeAddress;
                nodeAddresses.TryGetValue(Convert.ToByte(row["PanelID"]), out nodeAddress);
                table.Rows.Add(nodeAddress, Convert.ToInt32(row["LocalZoneID"]), Convert.ToInt32(row["NetworkZoneID"]),
                               row["Description"].ToString());
            }
            AllNetworkZones = table.DefaultView;
        }

        #endregion

        #region Print

        /// <summary>
        /// Table of the zones for the printed list: zone, text and the alarm settings. With network
        /// zones the zone is the network zone, and indexes without one are left out.
        /// </summary>
        public DataTable CreateZoneDetailsTable()
        {
            var table = new DataTable();
            AddColumn(table, ConfigStrings.hdrZone, typeof(string));
            AddColumn(table, ConfigStrings.txtZoneLoc, typeof(string));
            AddColumn(table, ConfigStrings.txtSetAutoReset, typeof(string));
            AddColumn(table, ConfigStrings.txtAlarmStatToutConf, typeof(string));
            AddColumn(table, ConfigStrings.txtAlarmCoincCnt, typeof(string));
            AddColumn(table, ConfigStrings.txtThAlarmCoincCnt, typeof(string));

            foreach (Zone zone in _zones)
            {
                if (zone.IsNetwork && zone.NetworkZone == 0)
                {
                    continue;
                }
                DataRow row = table.NewRow();
                row[0] = zone.IsNetwork ? zone.NetworkZone.ToString() : zone.ZoneNumber.ToString();
                row[1] = zone.ZoneDescription;
                row[2] = zone.AutoResetFrom1stAlarm ? ConfigStrings.txtYes : ConfigStrings.txtNo;
                row[3] = zone.AlarmStatusTimeout.ToString();
                row[4] = zone.AlarmStatusCoincCnt.ToString();
                row[5] = zone.ThAlarmStatusCoincCnt.ToString();
                table.Rows.Add(row);
            }
            return table;
        }

        private void AddColumn(DataTable dataTable, string columnName, Type type)
        {
            var column = new DataColumn(columnName, type);
            dataTable.Columns.Add(column);
        }

        #endregion

        #region Excel

        /// <summary>
        /// Writes the zone texts to the "Zones" sheet of a workbook: local index, network zone and
        /// text, one row for each zone (each mapped zone with network zones). Only the text column
        /// can be edited.
        /// </summary>
        public bool CreateXlsFile(string filepath)
        {
            try
            {
                using (var excelPackage = new ExcelPackage(new FileInfo(filepath)))
                {
                    ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("Zones");
                    worksheet.Cells[1, 1].Value = ConfigStrings.hdrIndex;
                    worksheet.Cells[1, 2].Value = ConfigStrings.hdrNtwZone;
                    worksheet.Cells[1, 3].Value = ConfigStrings.txtZoneLoc;
                    using (ExcelRange headrange = worksheet.Cells[1, 1, 1, 3])
                    {
                        headrange.Style.Font.Bold = true;
                        headrange.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        headrange.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.CornflowerBlue);
                        headrange.Style.Font.Color.SetColor(System.Drawing.Color.White);
                    }
                    worksheet.Cells.AutoFitColumns(0);

                    int currentRow = 2;
                    foreach (Zone zone in _zones)
                    {
                        if (zone.IsNetwork && zone.NetworkZone == 0)
                        {
                            continue;
                        }
                        worksheet.Cells[currentRow, 3].Style.Locked = false;
                        worksheet.Cells[currentRow, 1].Value = zone.ZoneNumber;
                        worksheet.Cells[currentRow, 2].Value = zone.NetworkZone;
                        worksheet.Cells[currentRow, 3].Value = zone.ZoneDescription;
                        currentRow++;
                    }
                    worksheet.Protection.IsProtected = true;
                    excelPackage.Save();
                }
            }
            catch (Exception exc)
            {
                ShowMessage(exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the zone texts back from the "Zones" sheet that CreateXlsFile writes; each row's
        /// text goes to the zone of its local index. Texts over 32 characters are cut.
        /// </summary>
        public void ReadXlsfile(string excelFile)
        {
            var workbook = new ExcelQueryFactory(excelFile);
            if (!workbook.GetWorksheetNames().Contains("Zones"))
            {
                ShowMessage(ConfigStrings.errInvalidFileFormat);
                return;
            }

            try
            {
                var rows = from sheet in workbook.Worksheet("Zones") select sheet;
                foreach (Row row in rows)
                {
                    byte index;
                    if (!byte.TryParse(row[0].ToString(), out index))
                    {
                        continue;
                    }
                    Zone zone = _zones.FirstOrDefault(item => item.ZoneNumber == index);
                    if (zone == null)
                    {
                        continue;
                    }
                    zone.ZoneDescription = CutText(row[2].ToString(), index);
                }
            }
            catch (Exception exc)
            {
                ShowMessage(exc.Message, ConfigStrings.errInvalidFileFormat);
            }
            RefreshZones();
        }

        /// <summary>
        /// A text over 32 characters is reported and cut to 32.
        /// </summary>
        private string CutText(string text, byte index)
        {
            if (text.Length > MaxTextLength)
            {
                ShowMessage(string.Format(ConfigStrings.txtLenghtOfTxt, text, index) + Environment.NewLine +
                            ConfigStrings.errExceedsLimit32 + Environment.NewLine + ConfigStrings.txtTruncating);
                text = text.Remove(MaxTextLength);
            }
            return text;
        }

        #endregion

        #region cf files

        internal bool IsValidConfigFilename(string fileName)
        {
            return fileName.Equals("LocalZone.cfg") || fileName.Equals("ZoneText.cfg");
        }

        /// <summary>
        /// Writes LocalZone.cfg ("LZ") and ZoneText.cfg ("DZ") into configFolder, one record for
        /// each local zone index.
        /// </summary>
        public bool CreateConfigFiles(string configFolder, double panelVer)
        {
            ushort numOfRecords = (ushort)_zones.Count;

            var buffer = new byte[numOfRecords * ZoneRecSize];
            var textBuffer = new byte[numOfRecords * ZoneTxtRecSize];
            for (int i = 0; i < numOfRecords; i++)
            {
                Zone zone = _zones[i];
                int offset = i * ZoneRecSize;
                buffer[offset] = (byte)(zone.NetworkZone >> 8);
                buffer[offset + 1] = (byte)(zone.NetworkZone & 0xFF);
                buffer[offset + 2] = zone.AlarmStatusCoincCnt;
                buffer[offset + 3] = (byte)(zone.AutoResetFrom1stAlarm ? 1 : 0);
                buffer[offset + 4] = zone.AlarmStatusTimeout;
                buffer[offset + 5] = zone.ThAlarmStatusCoincCnt;

                byte[] text = PanelTables.GetTextBuffer(zone.ZoneDescription, ZoneTxtRecSize);
                Buffer.BlockCopy(text, 0, textBuffer, i * ZoneTxtRecSize, ZoneTxtRecSize);
            }

            GetCfHeaderInfo("Local Zones", "LZ", ZoneRecSize, numOfRecords, 1, 0);
            bool result = WriteConfigFile(MergeDataBufferWithHeaderInfo(buffer), Path.Combine(configFolder, "LocalZone.cfg"));
            Array.Clear(_configHeader, 0, HdrSize);

            if (result)
            {
                GetCfHeaderInfo("Zone Text", "DZ", ZoneTxtRecSize, numOfRecords, 1, 0);
                result = WriteConfigFile(MergeDataBufferWithHeaderInfo(textBuffer), Path.Combine(configFolder, "ZoneText.cfg"));
                Array.Clear(_configHeader, 0, HdrSize);
            }
            return result;
        }

        /// <summary>
        /// Reads LocalZone.cfg or ZoneText.cfg into the zones. Returns false when the file is not a
        /// zone file, has other records or another node address.
        /// </summary>
        public bool ReadConfigFiles(string fileName)
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(fileName);
            }
            catch (IOException exc)
            {
                ShowMessage(exc.Message);
                return false;
            }

            if (data.Length < HdrSize)
            {
                ShowMessage(ConfigStrings.errInvalidFileFormat);
                return false;
            }

            string fileCode = Encoding.ASCII.GetString(data, 0, 2);
            byte major = data[22];
            byte minor = data[23];
            byte recSize = data[24];
            var numOfRecords = (ushort)((data[25] << 8) + data[26]);
            byte nodeAddress = data[27];

            byte expectedSize = fileCode.Equals("LZ") ? ZoneRecSize : ZoneTxtRecSize;
            if (!fileCode.Equals("LZ") && !fileCode.Equals("DZ"))
            {
                ShowMessage(string.Format(ConfigStrings.errFileCorrupted1, Path.GetFileName(fileName)) + Environment.NewLine +
                                ConfigStrings.errFileCorrupted2);
                return false;
            }

            if (recSize != expectedSize)
            {
                ShowMessage(string.Format(ConfigStrings.txtCurrentRecSize, recSize) + Environment.NewLine +
                                string.Format(ConfigStrings.txtExpectedRecSize, expectedSize) + Environment.NewLine +
                                string.Format(ConfigStrings.txtDataFormatVer, major, minor));
                return false;
            }

            if (nodeAddress != GetNodeAddress())
            {
                ShowMessage(string.Format(ConfigStrings.errNodeMismatch1, nodeAddress) + Environment.NewLine +
                                string.Format(ConfigStrings.errNodeMismatch2, FirePanel.CurrentPanel.Address));
                return false;
            }

            // Records the file holds fewer of than the header promises are left out.
            var records = (ushort)Math.Min(numOfRecords, (data.Length - HdrSize) / recSize);
            var databuffer = new byte[records * recSize];
            Buffer.BlockCopy(data, HdrSize, databuffer, 0, databuffer.Length);
            if (fileCode.Equals("LZ"))
            {
                SetZoneDetails(databuffer, records, recSize);
            }
            else
            {
                SetZoneTexts(databuffer, records, recSize);
            }
            RefreshZones();
            return records != 0;
        }

        /// <summary>
        /// Applies LocalZone.cfg records to the zones, record n to local index n + 1. With network
        /// zones the record's network zone also goes onto the panel's map.
        /// </summary>
        private void SetZoneDetails(byte[] databuffer, ushort numOfRecords, byte recSize)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            for (int i = 0; i < numOfRecords; i++)
            {
                Zone zone = _zones.FirstOrDefault(item => item.ZoneNumber == i + 1);
                if (zone == null)
                {
                    continue;
                }
                int offset = i * recSize;
                if (zone.IsNetwork)
                {
                    int ntwZone = (databuffer[offset] << 8) + databuffer[offset + 1];
                    if (ntwZone != zone.NetworkZone)
                    {
                        zone.NetworkZone = ntwZone;
                        panel.NtwZoneMap.Remove(zone.ZoneNumber);
                        if (ntwZone != 0)
                        {
                            panel.NtwZoneMap.Add(zone.ZoneNumber, ntwZone);
                        }
                        panel.ZoneMapHasChanged = true;
                    }
                }
                zone.AlarmStatusCoincCnt = databuffer[offset + 2];
                zone.AutoResetFrom1stAlarm = databuffer[offset + 3] != 0;
                zone.AlarmStatusTimeout = databuffer[offset + 4];
                zone.ThAlarmStatusCoincCnt = databuffer[offset + 5];
            }
        }

        /// <summary>
        /// Applies ZoneText.cfg records to the zones, record n to local index n + 1.
        /// </summary>
        private void SetZoneTexts(byte[] databuffer, ushort numOfRecords, byte recSize)
        {
            for (int i = 0; i < numOfRecords; i++)
            {
                Zone zone = _zones.FirstOrDefault(item => item.ZoneNumber == i + 1);
                if (zone != null)
                {
                    zone.ZoneDescription = PanelTables.GetText(databuffer, i * recSize, recSize);
                }
            }
        }

        /// <summary>
        /// Byte 27 of the header: the panel's node address on a network (NetworkType 2), otherwise
        /// 0.
        /// </summary>
        private byte GetNodeAddress()
        {
            return FirePanel.CurrentPanel.NetworkType == 2 ? FirePanel.CurrentPanel.Address : (byte)0;
        }

        /// <summary>
        /// Fills the header for the next MergeDataBufferWithHeaderInfo call, laid out as for every
        /// .cfg file: code, checksum, description, major, minor, record size, record count (high
        /// byte first), node address and loop (0).
        /// </summary>
        private void GetCfHeaderInfo(string desc, string codeId, byte recSize, ushort numOfRecords, byte major, byte minor)
        {
            _configHeader[0] = (byte)codeId[0];
            _configHeader[1] = (byte)codeId[1];
            for (int i = 0; i < desc.Length; i++)
            {
                _configHeader[6 + i] = (byte)desc[i];
            }
            _configHeader[22] = major;
            _configHeader[23] = minor;
            _configHeader[24] = recSize;
            _configHeader[25] = (byte)(numOfRecords >> 8);
            _configHeader[26] = (byte)(numOfRecords & 0xFF);
            _configHeader[27] = GetNodeAddress();
            _configHeader[28] = 0;
        }

        /// <summary>
        /// The file image: header and records. The checksum is the byte sum of the image taken
        /// while bytes 0-5 are still zero; it is stored in bytes 2-5, high byte first.
        /// </summary>
        private byte[] MergeDataBufferWithHeaderInfo(byte[] databuffer)
        {
            var image = new byte[HdrSize + databuffer.Length];
            Buffer.BlockCopy(_configHeader, 6, image, 6, HdrSize - 6);
            Buffer.BlockCopy(databuffer, 0, image, HdrSize, databuffer.Length);

            uint chkSum = image.Aggregate<byte, uint>(0, (current, value) => current + value);
            _configHeader[2] = (byte)(chkSum >> 24);
            _configHeader[3] = (byte)(chkSum >> 16);
            _configHeader[4] = (byte)(chkSum >> 8);
            _configHeader[5] = (byte)(chkSum & 0xFF);
            Buffer.BlockCopy(_configHeader, 0, image, 0, 6);
            return image;
        }

        /// <summary>
        /// Writes the image, replacing an existing file. True when the file exists afterwards.
        /// </summary>
        private bool WriteConfigFile(byte[] image, string path)
        {
            try
            {
                File.WriteAllBytes(path, image);
            }
            catch (IOException exc)
            {
                ShowMessage(string.Format(ConfigStrings.errFileLocked, exc.GetType().Name));
            }
            return File.Exists(path);
        }

        #endregion

        /// <summary>
        /// A zone of the current panel at the local index, with the defaults of Zone.
        /// </summary>
        private Zone NewZone(byte index)
        {
            return new Zone
            {
                IsNetwork = UseNetworkZones(),
                ZoneNumber = index,
                PanelID = FirePanel.CurrentPanel.PanelID
            };
        }

        /// <summary>
        /// Every message of the zone jobs is shown from here, with the normal cursor while it is
        /// up, so that the jobs themselves name no screen type.
        /// </summary>
        private static void ShowMessage(string message)
        {
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Arrow;
            MessageBox.Show(message);
            Mouse.OverrideCursor = cursor;
        }

        private static void ShowMessage(string message, string caption)
        {
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Arrow;
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
            Mouse.OverrideCursor = cursor;
        }

        private static bool UseNetworkZones()
        {
            return FirePanel.CurrentPanel.PanelSettings != null && FirePanel.CurrentPanel.PanelSettings.UseNetworkZones;
        }

        /// <summary>
        /// Zone raises no change notification, so each zone is put back into the list to have the
        /// view read its values again.
        /// </summary>
        private void RefreshZones()
        {
            for (int i = 0; i < _zones.Count; i++)
            {
                _zones[i] = _zones[i];
            }
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
