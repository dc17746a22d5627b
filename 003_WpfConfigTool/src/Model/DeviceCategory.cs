using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// The sensors or the modules of one loop, as the loop tree shows them.
    /// </summary>
    public class DeviceCategory : INotifyPropertyChanged
    {
        private string _desc;

        public DeviceCategory(bool isModule, byte loopNum)
        {
            IsModule = isModule;
            LoopNum = loopNum;
            Devices = new ObservableCollection<Device>();
            UpdateDevivceInventory();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsModule { get; set; }

        public byte LoopNum { get; set; }

        public ObservableCollection<Device> Devices { get; set; }

        /// <summary>
        /// Set by LoadDevices when a stored device had to be corrected.
        /// </summary>
        public bool NeedsSaving { get; set; }

        /// <summary>
        /// The tree's text: "Sensors (12)" or "Modules (3)".
        /// </summary>
        public string Desc
        {
            get { return _desc; }
            set
            {
                _desc = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Desc"));
                }
            }
        }

        /// <summary>
        /// Brings the tree's text up to the number of devices.
        /// </summary>
        public void UpdateDevivceInventory()
        {
            Desc = string.Format("{0} ({1})", IsModule ? ConfigStrings.txtModules : ConfigStrings.txtSensors, Devices.Count);
        }

        /// <summary>
        /// Reads the category's devices of the current panel, with their settings and channels, in
        /// address order. A device stored without a zone is put in zone 1, as the panel's files put
        /// it, and the category then needs saving.
        /// </summary>
        public void LoadDevices(DataAccessLayerBaseClass dal)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            bool useNetworkZones = (panel.PanelSettings != null) && panel.PanelSettings.UseNetworkZones;
            string filter = " WHERE PanelID=? AND LoopNumber=?";

            DataRowCollection rows = dal.ExecuteDataSet("SELECT * FROM tblDevices" + filter + " AND DeviceCategory=? ORDER BY DeviceID, Channel",
                                                        panel.PanelID, LoopNum, IsModule).Tables["Table"].Rows;
            Dictionary<string, DataRow> specs = new Dictionary<string, DataRow>();
            foreach (DataRow spec in dal.ExecuteDataSet("SELECT * FROM " + (IsModule ? "tblModuleSpec" : "tblSensorSpec") + filter,
                                                        panel.PanelID, LoopNum).Tables["Table"].Rows)
            {
                specs[GetKey(spec, IsModule)] = spec;
            }

            Devices.Clear();
            NeedsSaving = false;
            foreach (DataRow row in rows)
            {
                DataRow spec;
                specs.TryGetValue(GetKey(row, IsModule), out spec);
                byte channelNum = (byte)row["Channel"];
                Device module = Devices.LastOrDefault();
                if (channelNum >= 2 && module != null && module.Address == (short)row["DeviceID"])
                {
                    Channel channel = new Channel(module.DevTypeCode, 1, module.Address, channelNum);
                    channel.Load(row, spec, useNetworkZones);
                    module.Channels.Add(channel);
                }
                else if (channelNum < 2)
                {
                    Device device = new Device();
                    device.Load(row, spec, useNetworkZones);
                    if (device.ZoneNumber == 0)
                    {
                        device.ZoneNumber = 1;
                        NeedsSaving = true;
                    }
                    Devices.Add(device);
                }
            }
            UpdateDevivceInventory();
        }

        /// <summary>
        /// The key joining a row of tblDevices to its settings: address, and channel for modules.
        /// </summary>
        private static string GetKey(DataRow row, bool isModule)
        {
            return isModule ? row["DeviceID"] + "/" + row["Channel"] : row["DeviceID"].ToString();
        }
    }
}
