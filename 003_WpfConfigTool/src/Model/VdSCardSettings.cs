using System.Data;
using System.Linq;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// The remote fire (VdS) card and its UE output: tblRemoteFireOptions and the "RF" record of
    /// RemoteFireOptions.cfg.
    /// </summary>
    internal class VdSCardSettings
    {
        /// <summary>
        /// The options of every "RF" record, in record order (bytes 0 to 19).
        /// </summary>
        private static readonly string[] RecordFields =
        {
            "CardPresent", "CardAddress", "Protocol", "BaudRate", "CommsMode", "DataLinkMon", "SuspendLimit", "Panelcontrol",
            "BusDevices", "Output1EOL", "Output2EOL", "UE_SignlaRequired", "UEPulseLength", "UEPulseInTest",
            "UEdisabledTestInhibit", "UEFunctionEnabled", "Sounder2OutMode", "UsedInRedundantDisp", "UEDisableMode", "UEResistance"
        };

        /// <summary>
        /// Loads the card's options; a panel without a row keeps the defaults (no card, all 0).
        /// </summary>
        public VdSCardSettings(byte panelId, byte networkType, byte panelType)
        {
            DataRowCollection rows = PanelTables.Select("tblRemoteFireOptions", panelId, networkType, null);
            if (rows.Count > 0)
            {
                PanelTables.LoadFields(this, TableFields, rows[0]);
            }
        }

        #region Public Properties

        public bool CardPresent { get; set; }

        public byte CardAddress { get; set; }

        /// <summary>
        /// 0 disabled, 1 third party, 2 FAT/FBF, 3 HFAT/FBF, 4 third party.
        /// </summary>
        public byte Protocol { get; set; }

        /// <summary>
        /// 0 to 7 for 1200 to 115200 baud.
        /// </summary>
        public byte BaudRate { get; set; }

        public byte CommsMode { get; set; }

        public byte DataLinkMon { get; set; }

        public byte SuspendLimit { get; set; }

        public byte Panelcontrol { get; set; }

        public byte BusDevices { get; set; }

        public byte Output1EOL { get; set; }

        public byte Output2EOL { get; set; }

        public bool UE_SignlaRequired { get; set; }

        public byte UEPulseLength { get; set; }

        public byte UEPulseInTest { get; set; }

        public bool UEdisabledTestInhibit { get; set; }

        public bool UEFunctionEnabled { get; set; }

        public byte Sounder2OutMode { get; set; }

        public bool UsedInRedundantDisp { get; set; }

        public byte UEDisableMode { get; set; }

        public byte UEResistance { get; set; }

        /// <summary>
        /// From firmware 1.17 (23-byte records).
        /// </summary>
        public byte UseDigitalInput { get; set; }

        // Which settings the protocol uses: the third party protocols (1, 4) the link settings,
        // FAT/FBF (2, 3) the bus devices, every protocol the data link monitoring.
        public bool EnableCommsM
        {
            get { return Protocol == 1 || Protocol == 4; }
        }

        public bool EnableMon
        {
            get { return Protocol != 0; }
        }

        public bool EnableSuspendL
        {
            get { return Protocol == 1 || Protocol == 4; }
        }

        public bool EnablePanelCtrl
        {
            get { return Protocol == 1 || Protocol == 4; }
        }

        public bool EnableDevs
        {
            get { return Protocol == 2 || Protocol == 3; }
        }

        private static string[] TableFields
        {
            get { return RecordFields.Concat(new[] { "UseDigitalInput" }).ToArray(); }
        }

        #endregion Public Properties

        /// <summary>
        /// The "RF" record: 22 bytes, RecordFields then two spare bytes; from firmware 1.17 23 bytes,
        /// with the digital input use in byte 22.
        /// </summary>
        public byte[] GetDataBuffer(byte recordLength, double panelVer)
        {
            byte[] dataBuffer = new byte[recordLength];
            PanelTables.WriteFields(this, RecordFields, dataBuffer, 0);
            if (recordLength >= 23)
            {
                dataBuffer[22] = UseDigitalInput;
            }
            return dataBuffer;
        }

        public void UpdateVdSCardOptions(byte[] data, byte major, byte minor)
        {
            PanelTables.ReadFields(this, RecordFields, data, 0);
            if (data.Length >= 23)
            {
                UseDigitalInput = data[22];
            }
        }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            PanelTables.InsertFields(dataAccess, "tblRemoteFireOptions", panelId, networkType, this, TableFields);
        }
    }
}
