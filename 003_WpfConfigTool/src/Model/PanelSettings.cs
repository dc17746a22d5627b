using System.Data;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// The panel's general options (tblPanelOptions), its name and number of loops: the "GP"
    /// record of PanelSettings.cfg and the "PT" record of LocalPanelText.cfg.
    /// </summary>
    internal class PanelSettings
    {
        /// <summary>
        /// The options at the start of every "GP" record, in record order.
        /// </summary>
        private static readonly string[] RecordFields =
        {
            "NumberOfLoops", "IsNetworked", "UseNetworkZones", "ResoundAction", "LCDPowerSafeMode", "DelayForMainsFailure",
            "InternalBuzzerMode", "AutoEnableOps", "FireRelayOption", "NonLatchMainsFail", "OperationMode"
        };

        /// <summary>
        /// The columns of tblPanelOptions after PanelID and NetworkType.
        /// </summary>
        private static readonly string[] TableFields =
        {
            "UseNetworkZones", "UseGermanSettings", "ResoundAction", "LCDPowerSafeMode", "DelayForMainsFailure", "InternalBuzzerMode",
            "AutoEnableOps", "FireRelayOption", "NonLatchMainsFail", "OperationMode", "LocalDisableTimeout", "PreventLocalSilence",
            "MaxBroadcastRetry"
        };

        /// <summary>
        /// Loads the options of the panel; one without a row keeps the defaults (all off, 0). The
        /// name and the number of loops are those of the current panel, read with it from tblPanels.
        /// </summary>
        public PanelSettings(byte panelId, byte networkType, byte panelType)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            Description = (panel != null) ? panel.Description : string.Empty;
            NumberOfLoops = (panel != null) ? panel.NumberOfLoops : (byte)2;
            IsNetworked = (networkType != 0);

            DataRowCollection rows = PanelTables.Select("tblPanelOptions", panelId, networkType, null);
            if (rows.Count > 0)
            {
                PanelTables.LoadFields(this, TableFields, rows[0]);
            }
        }

        #region Public Properties

        public string Description { get; set; }

        public byte NumberOfLoops { get; set; }

        public bool IsNetworked { get; set; }

        public bool UseNetworkZones { get; set; }

        /// <summary>
        /// German zone referencing: devices are referenced within their zone.
        /// </summary>
        public bool UseGermanSettings { get; set; }

        /// <summary>
        /// 0 always, 1 on a new zone, 2 in the same zone, 3 never.
        /// </summary>
        public byte ResoundAction { get; set; }

        public bool LCDPowerSafeMode { get; set; }

        public byte DelayForMainsFailure { get; set; }

        /// <summary>
        /// 0 on a new device, 1 on a new zone.
        /// </summary>
        public byte InternalBuzzerMode { get; set; }

        public bool AutoEnableOps { get; set; }

        /// <summary>
        /// 0 normal, 1 follows the UE output.
        /// </summary>
        public byte FireRelayOption { get; set; }

        public bool NonLatchMainsFail { get; set; }

        public byte OperationMode { get; set; }

        /// <summary>
        /// Minutes; 0 is off, otherwise 5 or more.
        /// </summary>
        public byte LocalDisableTimeout { get; set; }

        public bool PreventLocalSilence { get; set; }

        public byte MaxBroadcastRetry { get; set; }

        #endregion Public Properties

        /// <summary>
        /// The "GP" record of recordLength bytes (82 to 99, by firmware version): the options of
        /// RecordFields from byte 0, then zone referencing at 82 (from 83 bytes), the local disable
        /// timeout at 83 (from 93 bytes; the access keys follow at 84 to 92), preventing local silence
        /// and the broadcast retries at 93 and 94 (from 95 bytes; the loop thresholds follow at 95).
        /// The callers lay the access keys and the thresholds over the record.
        /// </summary>
        public byte[] GetDataBuffer(byte panelType, byte recordLength)
        {
            byte[] dataBuffer = new byte[recordLength];
            PanelTables.WriteFields(this, RecordFields, dataBuffer, 0);
            if (recordLength >= 83)
            {
                dataBuffer[82] = (byte)(UseGermanSettings ? 1 : 0);
            }
            if (recordLength >= 93)
            {
                dataBuffer[83] = LocalDisableTimeout;
            }
            if (recordLength >= 95)
            {
                dataBuffer[93] = (byte)(PreventLocalSilence ? 1 : 0);
                dataBuffer[94] = MaxBroadcastRetry;
            }
            return dataBuffer;
        }

        public void UpdatePanelSettings(byte[] data, byte major, byte minor, byte recSize)
        {
            PanelTables.ReadFields(this, RecordFields, data, 0);
            if (recSize >= 83)
            {
                UseGermanSettings = (data[82] == 1);
            }
            if (recSize >= 93)
            {
                LocalDisableTimeout = data[83];
            }
            if (recSize >= 95)
            {
                PreventLocalSilence = (data[93] == 1);
                MaxBroadcastRetry = data[94];
            }
        }

        /// <summary>
        /// The "PT" record: the panel name as big-endian UTF-16 text.
        /// </summary>
        public byte[] GetDescriptionBuffer(int length)
        {
            return PanelTables.GetTextBuffer(Description, length);
        }

        public void UpdatePanelText(byte[] data)
        {
            Description = PanelTables.GetText(data, 0, data.Length);
        }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            PanelTables.InsertFields(dataAccess, "tblPanelOptions", panelId, networkType, this, TableFields);
        }
    }
}
