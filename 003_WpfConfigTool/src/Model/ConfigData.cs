using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// Configuration received from a panel or read from .cfg files, held until the panel is saved.
    /// The Use* flags tell the save what to take from it: the loops (UseConfigData), the zones
    /// (UseConfigData_Z), the control matrix (UseConfigData_Ce) and the loop thresholds
    /// (UseConfigDataMaintInfo).
    /// </summary>
    internal class ConfigData
    {
        /// <summary>
        /// The control matrix records as received ("CE"). A field, so that Array.Resize can take it
        /// by reference.
        /// </summary>
        public byte[] CeDataBuffer;

        /// <summary>
        /// The device texts received ("DT"): sensors of loop 1 and of loop 2 (Address, Type, Text),
        /// then modules of loop 1 and of loop 2 (Address, SubAddress, Type, Text).
        /// </summary>
        public DataSet m_dsDeviceTexts;

        public ConfigData()
        {
            InitializeData();
        }

        #region Public Properties

        public bool UseConfigData { get; set; }

        public bool UseConfigData_Z { get; set; }

        public bool UseConfigData_Ce { get; set; }

        public bool UseConfigDataMaintInfo { get; set; }

        public byte CbeMajor { get; set; }

        public byte CbeMinor { get; set; }

        public int CbeRecSize { get; set; }

        public int CbeNumOfRecs { get; set; }

        /// <summary>
        /// Loops 1 and 2 with the devices received ("DD").
        /// </summary>
        public ObservableCollection<Loop> Loops { get; private set; }

        /// <summary>
        /// The loop thresholds received with the panel settings ("GP" from version 1.7).
        /// </summary>
        public List<MaintenanceInfo> LoopMaintenanceInfo { get; private set; }

        /// <summary>
        /// The local zone records ("LZ") as received, for the zone view model to read.
        /// </summary>
        public byte[] ZoneData { get; private set; }

        /// <summary>
        /// The zone text records ("DZ") as received, for the zone view model to read.
        /// </summary>
        public byte[] ZoneTextData { get; private set; }

        public DataTable SensorsTxt1
        {
            get { return m_dsDeviceTexts.Tables[0]; }
        }

        public DataTable SensorsTxt2
        {
            get { return m_dsDeviceTexts.Tables[1]; }
        }

        public DataTable ModulesTxt1
        {
            get { return m_dsDeviceTexts.Tables[2]; }
        }

        public DataTable ModulesTxt2
        {
            get { return m_dsDeviceTexts.Tables[3]; }
        }

        #endregion Public Properties

        /// <summary>
        /// Forgets everything received, before a new receive.
        /// </summary>
        public void InitializeData()
        {
            UseConfigData = false;
            UseConfigData_Z = false;
            UseConfigData_Ce = false;
            UseConfigDataMaintInfo = false;
            CeDataBuffer = null;
            ZoneData = null;
            ZoneTextData = null;
            Loops = new ObservableCollection<Loop> { new Loop(1), new Loop(2) };
            LoopMaintenanceInfo = new List<MaintenanceInfo>();

            m_dsDeviceTexts = new DataSet();
            foreach (string name in new[] { "SensorsTxt1", "SensorsTxt2", "ModulesTxt1", "ModulesTxt2" })
            {
                DataTable table = m_dsDeviceTexts.Tables.Add(name);
                table.Columns.Add("Address", typeof(byte));
                if (name.StartsWith("Modules"))
                {
                    table.Columns.Add("SubAddress", typeof(byte));
                }
                table.Columns.Add("Type", typeof(byte));
                table.Columns.Add("Text", typeof(string));
            }
        }

        /// <summary>
        /// Takes the loop thresholds of a "GP" record: one byte per loop of the current panel from
        /// offset 95, as MaintenanceInfoVm writes them.
        /// </summary>
        public void LoadFromDataBuffer(byte[] data)
        {
            LoopMaintenanceInfo = new List<MaintenanceInfo>();
            for (byte loop = 1; loop <= FirePanel.CurrentPanel.NumberOfLoops && 94 + loop < data.Length; loop++)
            {
                LoopMaintenanceInfo.Add(new MaintenanceInfo
                {
                    LoopNumber = loop,
                    PanelId = FirePanel.CurrentPanel.PanelID,
                    ResistanceThreshold = data[94 + loop]
                });
            }
        }

        #region Loop devices

        /// <summary>
        /// Takes the devices of a loop from its "DD" records, laid out as LoopVM.CreateConfigFile
        /// writes them: 23 bytes for minor version 0, 24 for 1 and 2, 25 for 3 and 26 for 4. From 25
        /// bytes a device option byte follows byte 10 and moves the later fields one on. A module's
        /// channel records (channel byte above 0) follow the module.
        /// </summary>
        public void ReadDataFile(byte[] data, ushort numOfRecords, byte major, byte minor, byte loopNum)
        {
            int recSize = (minor == 0) ? 23 : (minor <= 2) ? 24 : (minor == 3) ? 25 : 26;
            int o = (recSize >= 25) ? 1 : 0;
            Loop loop = Loops[loopNum - 1];
            ObservableCollection<Device> sensors = loop.DeviceCategories[0].Devices;
            ObservableCollection<Device> modules = loop.DeviceCategories[1].Devices;
            sensors.Clear();
            modules.Clear();
            XmlDocument sensorTypes = LoadDeviceTypes(false);
            XmlDocument moduleTypes = LoadDeviceTypes(true);

            for (int i = 0; i < numOfRecords && (i + 1) * recSize <= data.Length; i++)
            {
                byte[] r = new byte[recSize];
                Buffer.BlockCopy(data, i * recSize, r, 0, recSize);
                if (r[0] == 0)
                {
                    Device sensor = CreateDevice(r, loopNum, false);
                    SensorDetails s = new SensorDetails(r[4], 1);
                    s.TypeOption = (r[11 + o] == 1);
                    if (r[4] == (byte)DeviceTypes.Type_CLIP_GASIF)
                    {
                        s.GasProfileNumber = r[12 + o];
                        s.CalibRationValue = r[13 + o];
                    }
                    else
                    {
                        s.AlarmLev = r[12 + o];
                        s.PrealarmLev = r[13 + o];
                    }
                    s.AWACgroups = r[14 + o];
                    s.AlarmDelay = r[15 + o];
                    s.FaultDelay = r[16 + o];
                    s.NonSilenceable = (r[17 + o] == 1);
                    s.TOD = r[18 + o];
                    s.ThermalOnlyByZone = (r[19 + o] == 1);
                    // 0xFF marks an unused application number.
                    s.UseApplNum = (r[20 + o] != 0xFF);
                    s.ApplNum = s.UseApplNum ? r[20 + o] : (byte)0;
                    s.RemOutput = r[21 + o];
                    s.TODAlarmLev = r[22 + o];
                    if (recSize >= 24)
                    {
                        s.CoincidenceConfT = (byte)(r[23 + o] * 30);
                    }
                    if (recSize >= 26)
                    {
                        s.ThermalAlarmMode = r[25];
                    }
                    sensor.SensorParams = s;
                    SetType(sensor, sensorTypes);
                    sensors.Add(sensor);
                }
                else if (r[0] == 1 && r[2] == 0)
                {
                    Device module = CreateDevice(r, loopNum, true);
                    ModuleDetails m = new ModuleDetails(r[4], 1);
                    m.LoopPowered = (r[11 + o] == 1);
                    if (m.ShowInputFunction)
                    {
                        m.InputFunction = r[12 + o];
                    }
                    else
                    {
                        m.OutputFunction = r[12 + o];
                    }
                    m.ShortCC = (r[13 + o] == 1);
                    m.OpenCC = (r[14 + o] == 1);
                    m.AlarmDelay = r[15 + o];
                    m.FaultDelay = r[16 + o];
                    m.NonSilenceable = (r[17 + o] == 1);
                    m.Latched = (r[19 + o] == 1);
                    m.DisplayMode = (r[21 + o] == 1);
                    m.SensorRef1 = r[22 + o];
                    m.SensorRef2 = r[23 + o];
                    module.ModuleParams = m;
                    // A module with channels carries channel A in its base record.
                    if (m.NumOfInputCh > 0 || m.NumOfOutputCh > 0)
                    {
                        module.Channel = 1;
                        module.ChannelName = "A";
                    }
                    SetType(module, moduleTypes);
                    modules.Add(module);
                }
                else if (r[0] == 1)
                {
                    Device module = modules.LastOrDefault();
                    if (module != null && module.Address == r[1])
                    {
                        // The file keeps channels zero-based: 1 is channel B, sub address 2.
                        Channel channel = new Channel(r[4], 1, r[1], (byte)(r[2] + 1));
                        channel.ZoneRef = r[3];
                        channel.BlinkOption = r[5];
                        channel.ZoneNumber = (r[6] << 8) + r[7];
                        channel.CellNum = r[8];
                        if (channel.IsInput)
                        {
                            channel.InputFunction = r[12 + o];
                        }
                        else
                        {
                            channel.OutputFunction = r[12 + o];
                        }
                        channel.ShortCC = (r[13 + o] == 1);
                        channel.OpenCC = (r[14 + o] == 1);
                        channel.AlarmDelay = r[15 + o];
                        channel.FaultDelay = r[16 + o];
                        channel.NonSilenceable = (r[17 + o] == 1);
                        channel.Latched = (r[19 + o] == 1);
                        channel.DisplayMode = (r[21 + o] == 1);
                        channel.ViewSensorRef1 = r[22 + o];
                        module.Channels.Add(channel);
                    }
                }
            }
            loop.DeviceCategories[0].UpdateDevivceInventory();
            loop.DeviceCategories[1].UpdateDevivceInventory();
        }

        /// <summary>
        /// Takes the device texts of a loop from its "DT" records. Version 1: 160 sensor texts then
        /// 160 module texts of 66 bytes, each at the place of its address. Version 2: records of
        /// 69 bytes, the type (0 sensor, 1 module), the address, the sub address (0 the module, 1
        /// channel A, 2 on its channels) and the 66-byte text.
        /// </summary>
        public void ReadTextDataFile(byte[] data, ushort numOfRecords, byte major, byte minor, byte loopNum)
        {
            DataTable sensorTexts = m_dsDeviceTexts.Tables[loopNum - 1];
            DataTable moduleTexts = m_dsDeviceTexts.Tables[loopNum + 1];
            sensorTexts.Clear();
            moduleTexts.Clear();

            int recSize = (major == 1) ? 66 : 69;
            for (int i = 0; i < numOfRecords && (i + 1) * recSize <= data.Length; i++)
            {
                int offset = i * recSize;
                byte type = (major == 1) ? (byte)(i < 160 ? 0 : 1) : data[offset];
                byte address = (major == 1) ? (byte)(i % 160) : data[offset + 1];
                byte subAddress = (major == 1) ? (byte)0 : data[offset + 2];
                string text = PanelTables.GetText(data, offset + recSize - 66, 66);
                if (string.IsNullOrWhiteSpace(text))
                {
                    continue;
                }

                if (type == 0)
                {
                    sensorTexts.Rows.Add(address, type, text);
                }
                else
                {
                    moduleTexts.Rows.Add(address, subAddress, type, text);
                }
            }
        }

        #endregion Loop devices

        #region Zones

        /// <summary>
        /// Keeps the whole "LZ" records for the zone view model; false when there are none.
        /// </summary>
        public bool ReadZoneDataFile(byte[] data, ushort numOfRecords, byte recSize)
        {
            ZoneData = GetRecords(data, numOfRecords, recSize);
            return ZoneData != null;
        }

        /// <summary>
        /// Keeps the whole "DZ" records for the zone view model; false when there are none.
        /// </summary>
        public bool ReadZoneTxtDataFile(byte[] data, ushort numOfRecords, byte recSize)
        {
            ZoneTextData = GetRecords(data, numOfRecords, recSize);
            return ZoneTextData != null;
        }

        /// <summary>
        /// The whole records of the data, at most numOfRecords; null when there are none.
        /// </summary>
        private static byte[] GetRecords(byte[] data, ushort numOfRecords, byte recSize)
        {
            int records = (recSize == 0) ? 0 : Math.Min(numOfRecords, data.Length / recSize);
            if (records == 0)
            {
                return null;
            }

            byte[] wholeRecords = new byte[records * recSize];
            Buffer.BlockCopy(data, 0, wholeRecords, 0, wholeRecords.Length);
            return wholeRecords;
        }

        #endregion Zones

        /// <summary>
        /// The fields every device record starts with. A zone of 0 is read as zone 1.
        /// </summary>
        private static Device CreateDevice(byte[] r, byte loopNum, bool isModule)
        {
            int zone = (r[6] << 8) + r[7];
            return new Device
            {
                LoopNum = loopNum,
                IsModule = isModule,
                Address = r[1],
                ZoneRef = r[3],
                DevTypeCode = r[4],
                BlinkOption = r[5],
                ZoneNumber = (zone == 0) ? 1 : zone,
                CellNum = r[8],
                PriorityDevice = (r[9] == 1),
                IsAdvanced = (r[10] == 1)
            };
        }

        /// <summary>
        /// Sets the device's type name, first item code and tree text from its DevType entry.
        /// </summary>
        private static void SetType(Device device, XmlDocument types)
        {
            XmlElement type = types.SelectSingleNode(string.Format("//DevType[@Code='{0}']", device.DevTypeCode)) as XmlElement;
            XmlElement item = (type != null) ? type.SelectSingleNode("ItemCode") as XmlElement : null;
            device.TypeName = (type != null) ? type.GetAttribute("Desc") : "Unknown";
            device.ItemCode = (item != null) ? item.GetAttribute("Name") : string.Empty;
            device.Desc = device.Address + device.ChannelName + " - " + device.TypeName;
        }

        /// <summary>
        /// The sensor or module types beside the program, or those of the UI language's subfolder
        /// where it has them; empty when neither exists.
        /// </summary>
        private static XmlDocument LoadDeviceTypes(bool isModule)
        {
            string fileName = isModule ? "ModuleTypes.xml" : "SensorTypes.xml";
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string path = Path.Combine(Path.Combine(folder, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName), fileName);
            if (!File.Exists(path))
            {
                path = Path.Combine(folder, fileName);
            }

            XmlDocument types = new XmlDocument();
            if (File.Exists(path))
            {
                types.Load(path);
            }
            return types;
        }
    }
}
