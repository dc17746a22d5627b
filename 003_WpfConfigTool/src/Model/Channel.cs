/*
 * Holds one extra channel of a multi-channel loop module. The constructor derives its name,
 * description and which fields it shows from the device type, protocol and sub address. Load fills
 * its zone, text and settings from database rows, and SaveChannel writes the same data back under
 * the module's loop and address. Both use the same TableFields list.
 */
using System.Data;
using System.Linq;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// A channel of a module beyond channel A, which its base device carries: sub addresses 2 on
    /// (channel B on), inputs before outputs.
    /// </summary>
    public class Channel
    {
        /// <summary>
        /// The settings kept in tblModuleSpec, under columns of the same names.
        /// </summary>
        private static readonly string[] TableFields =
        {
            "InputFunction", "OutputFunction", "ShortCC", "OpenCC", "AlarmDelay", "FaultDelay", "NonSilenceable", "Latched", "DisplayMode"
        };

        /// <summary>
        /// The protocol is used only by ModuleDetails, to count the module's input channels.
        /// </summary>
        public Channel(uint devTypeCode, int protocol, int address, byte subAddress)
        {
            DevTypeCode = devTypeCode;
            Address = address;
            SubAddress = subAddress;
            // Sub address 1 gives "A" and 2 gives "B": the letter is offset from 'A' by subAddress
            // - 1.
            ChannelName = ((char)('A' + subAddress - 1)).ToString();
            TypeName = ConfigStrings.txtChannel + " " + ChannelName;
            // For address 12 and sub address 2 this reads "12B - ", then the channel text and "
            // B".
            Desc = Address + ChannelName + " - " + TypeName;
            // Input channels take the sub addresses right after channel A. With two input
            // channels, sub addresses 2 and 3 (B, C) are inputs, and 4 onwards are outputs.
            IsInput = (subAddress <= 1 + new ModuleDetails(devTypeCode, protocol).NumOfInputCh);
            ShowInputFunction = IsInput;
            ShowDisplayMode = IsInput;
            ShowCcIndication = true;
            // The T-device's channel B names its second view sensor.
            ShowViewSensorRef1 = (devTypeCode == (uint)DeviceTypes.Type_S200_ASD22 && subAddress == 2);
        }

        #region Public Properties

        public uint DevTypeCode { get; set; }

        public int Address { get; set; }

        public byte SubAddress { get; set; }

        public string ChannelName { get; set; }

        public string TypeName { get; set; }

        public string Desc { get; set; }

        public string DeviceText { get; set; }

        public bool IsInput { get; private set; }

        public bool ShowInputFunction { get; private set; }

        public bool ShowDisplayMode { get; private set; }

        public bool ShowCcIndication { get; private set; }

        public bool ShowViewSensorRef1 { get; private set; }

        public int ZoneNumber { get; set; }

        public uint ZoneRef { get; set; }

        public byte BlinkOption { get; set; }

        public byte CellNum { get; set; }

        public byte InputFunction { get; set; }

        public byte OutputFunction { get; set; }

        public bool ShortCC { get; set; }

        public bool OpenCC { get; set; }

        public byte AlarmDelay { get; set; }

        public byte FaultDelay { get; set; }

        public bool NonSilenceable { get; set; }

        public bool Latched { get; set; }

        public bool DisplayMode { get; set; }

        public byte ViewSensorRef1 { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Sets the channel from its rows of tblDevices and tblModuleSpec (if any), as SaveChannel
        /// writes them.
        /// </summary>
        internal void Load(DataRow row, DataRow spec, bool useNetworkZones)
        {
            ZoneRef = (byte)row["ZoneRefNum"];
            // The flag picks the network zone column, read as a short, or the internal zone
            // column, read as a byte.
            ZoneNumber = useNetworkZones ? (short)row["NetworkZoneNum"] : (byte)row["InternalZoneNum"];
            DeviceText = row["Description"].ToString();
            CellNum = (byte)row["CellNum"];
            BlinkOption = (byte)row["BlinkOption"];
            // Without a tblModuleSpec row, the channel settings keep the values they already held.
            if (spec != null)
            {
                PanelTables.LoadFields(this, TableFields, spec);
                // SensorRef1 is not in TableFields, so it is read and written on its own.
                ViewSensorRef1 = (byte)spec["SensorRef1"];
            }
        }

        /// <summary>
        /// Writes the channel's rows of tblDevices and tblModuleSpec for its module.
        /// </summary>
        internal void SaveChannel(DataAccessLayerBaseClass dataAccess, Device module, bool useNetworkZones)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            Device.InsertDeviceRow(dataAccess, module, SubAddress, ZoneRef, ZoneNumber, DeviceText, CellNum, BlinkOption, false, string.Empty, useNetworkZones);
            // The column list and the value array line up: first the five key columns, then
            // TableFields in order with their values from GetValues. A setting added to
            // TableFields therefore gets both its column and its value.
            PanelTables.Insert(dataAccess, "tblModuleSpec", panel.PanelID, panel.NetworkType,
                               "LoopNumber, DeviceID, Channel, DeviceType, SensorRef1, " + string.Join(", ", TableFields),
                               new object[] { (byte)module.LoopNum, (short)module.Address, SubAddress, (byte)DevTypeCode, ViewSensorRef1 }
                                   .Concat(PanelTables.GetValues(this, TableFields)).ToArray());
        }

        internal Channel Copy()
        {
            // Every property is a value type or a string, so this shallow copy shares nothing
            // mutable with the original.
            return (Channel)MemberwiseClone();
        }
    }
}
