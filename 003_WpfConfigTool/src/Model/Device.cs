using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// A device on a loop: a sensor, or a module with its channels. Channel is 0 for a device
    /// without channels and 1 for a module whose base carries channel A.
    /// </summary>
    public class Device
    {
        public Device()
        {
            Channels = new ObservableCollection<Channel>();
            ChannelName = string.Empty;
            CanChangeAddress = true;
            CanChangeZone = true;
        }

        #region Public Properties

        public int LoopNum { get; set; }

        public int Address { get; set; }

        public byte Channel { get; set; }

        public string ChannelName { get; set; }

        public ObservableCollection<Channel> Channels { get; set; }

        public bool IsModule { get; set; }

        public uint DevTypeCode { get; set; }

        public string TypeName { get; set; }

        public string ItemCode { get; set; }

        /// <summary>
        /// The tree's text: "12 - Type", or "12A - Type" for a module with channels.
        /// </summary>
        public string Desc { get; set; }

        public string DeviceText { get; set; }

        /// <summary>
        /// The text of channel A, which the base device carries.
        /// </summary>
        public string ChannelAText { get; set; }

        public int ZoneNumber { get; set; }

        /// <summary>
        /// The device's reference within its zone.
        /// </summary>
        public uint ZoneRef { get; set; }

        public byte CellNum { get; set; }

        public byte BlinkOption { get; set; }

        public bool PriorityDevice { get; set; }

        /// <summary>
        /// Works with the advanced protocol rather than the CLIP protocol.
        /// </summary>
        public bool IsAdvanced { get; set; }

        public ModuleDetails ModuleParams { get; set; }

        public SensorDetails SensorParams { get; set; }

        // Cleared by the loop view while an edit of the address or the zone is refused.
        public bool CanChangeAddress { get; set; }

        public bool CanChangeZone { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Sets the protocol from the type: the CLIP types (codes below the S200 range) work only with
        /// the CLIP protocol, the later ones with the advanced protocol.
        /// </summary>
        public void SetProtocolType(uint devTypeCode)
        {
            IsAdvanced = (devTypeCode >= (uint)DeviceTypes.Type_S200_ION);
        }

        /// <summary>
        /// A copy with its own settings and channels.
        /// </summary>
        public Device Copy()
        {
            Device copy = (Device)MemberwiseClone();
            copy.ModuleParams = (ModuleParams != null) ? ModuleParams.Copy() : null;
            copy.SensorParams = (SensorParams != null) ? SensorParams.Copy() : null;
            copy.Channels = new ObservableCollection<Channel>(Channels.Select(channel => channel.Copy()));
            return copy;
        }

        /// <summary>
        /// A copy placed at another loop and address; its channels move with it.
        /// </summary>
        public Device Clone(byte loopNum, int address)
        {
            Device clone = Copy();
            clone.LoopNum = loopNum;
            clone.Address = address;
            clone.Desc = address + ChannelName + " - " + TypeName;
            foreach (Channel channel in clone.Channels)
            {
                channel.Address = address;
                channel.Desc = address + channel.ChannelName + " - " + channel.TypeName;
            }
            return clone;
        }

        /// <summary>
        /// Removes the device and its channels from the current panel's tables.
        /// </summary>
        public void DeleteDevice()
        {
            DeleteRows(DataAccessLayerFactory.GetDataAccessLayer());
        }

        /// <summary>
        /// Writes the device, its settings and its channels to the current panel's tables, in place
        /// of what they held for this address.
        /// </summary>
        public void SaveDevice(DataAccessLayerBaseClass dal)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            bool useNetworkZones = (panel.PanelSettings != null) && panel.PanelSettings.UseNetworkZones;

            DeleteRows(dal);
            InsertDeviceRow(dal, this, Channel, ZoneRef, ZoneNumber, DeviceText, CellNum, BlinkOption, PriorityDevice, ChannelAText, useNetworkZones);

            string keyColumns = "LoopNumber, DeviceID, ";
            object[] keys = { (byte)LoopNum, (short)Address };
            if (IsModule)
            {
                PanelTables.Insert(dal, "tblModuleSpec", panel.PanelID, panel.NetworkType,
                                   keyColumns + "Channel, DeviceType, " + string.Join(", ", ModuleDetails.TableFields),
                                   keys.Concat(new object[] { Channel, (byte)DevTypeCode }).Concat(PanelTables.GetValues(ModuleParams, ModuleDetails.TableFields)).ToArray());
                foreach (Channel channel in Channels)
                {
                    channel.SaveChannel(dal, this, useNetworkZones);
                }
            }
            else
            {
                PanelTables.Insert(dal, "tblSensorSpec", panel.PanelID, panel.NetworkType,
                                   keyColumns + string.Join(", ", SensorDetails.TableFields),
                                   keys.Concat(PanelTables.GetValues(SensorParams, SensorDetails.TableFields)).ToArray());
            }
        }

        /// <summary>
        /// Sets the device from its rows of tblDevices and of its settings table (if any), as
        /// SaveDevice writes them.
        /// </summary>
        internal void Load(DataRow row, DataRow spec, bool useNetworkZones)
        {
            LoopNum = (byte)row["LoopNumber"];
            Address = (short)row["DeviceID"];
            Channel = (byte)row["Channel"];
            ChannelName = (Channel == 1) ? "A" : string.Empty;
            IsModule = (bool)row["DeviceCategory"];
            DevTypeCode = (byte)row["DeviceType"];
            ZoneRef = (byte)row["ZoneRefNum"];
            ZoneNumber = useNetworkZones ? (short)row["NetworkZoneNum"] : (byte)row["InternalZoneNum"];
            DeviceText = row["Description"].ToString();
            ChannelAText = row["ChannelAText"].ToString();
            ItemCode = row["ItemCode"].ToString();
            CellNum = (byte)row["CellNum"];
            BlinkOption = (byte)row["BlinkOption"];
            PriorityDevice = (bool)row["PriorityDevice"];
            IsAdvanced = (bool)row["IsAdvanced"];
            if (IsModule)
            {
                ModuleParams = new ModuleDetails(DevTypeCode, 1);
                if (spec != null)
                {
                    PanelTables.LoadFields(ModuleParams, ModuleDetails.TableFields, spec);
                }
            }
            else
            {
                SensorParams = new SensorDetails((byte)DevTypeCode, 1);
                if (spec != null)
                {
                    PanelTables.LoadFields(SensorParams, SensorDetails.TableFields, spec);
                }
            }
        }

        /// <summary>
        /// Adds a row of tblDevices for the device (channel 0 or 1) or one of its channels (2 on).
        /// The zone goes to NetworkZoneNum when network zones are in use, else to InternalZoneNum.
        /// </summary>
        internal static void InsertDeviceRow(DataAccessLayerBaseClass dal, Device device, byte channel, uint zoneRef, int zoneNumber, string text,
                                             byte cellNum, byte blinkOption, bool priority, string channelAText, bool useNetworkZones)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            PanelTables.Insert(dal, "tblDevices", panel.PanelID, panel.NetworkType,
                               "LoopNumber, DeviceID, Channel, DeviceType, DeviceCategory, ZoneRefNum, InternalZoneNum, NetworkZoneNum, Description, " +
                               "ChannelAText, ItemCode, CellNum, BlinkOption, PriorityDevice, IsAdvanced",
                               (byte)device.LoopNum, (short)device.Address, channel, (byte)device.DevTypeCode, device.IsModule, (byte)zoneRef,
                               (byte)(useNetworkZones ? 0 : zoneNumber), (short)(useNetworkZones ? zoneNumber : 0), text ?? string.Empty,
                               channelAText ?? string.Empty, device.ItemCode ?? string.Empty, cellNum, blinkOption, priority, device.IsAdvanced);
        }

        private void DeleteRows(DataAccessLayerBaseClass dal)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            string filter = " WHERE PanelID=? AND LoopNumber=? AND DeviceID=?";
            dal.ExecuteQuery("DELETE FROM tblDevices" + filter + " AND DeviceCategory=?", panel.PanelID, (byte)LoopNum, (short)Address, IsModule);
            dal.ExecuteQuery((IsModule ? "DELETE FROM tblModuleSpec" : "DELETE FROM tblSensorSpec") + filter, panel.PanelID, (byte)LoopNum, (short)Address);
        }
    }
}
