using System.Data;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// The base card's comms port and the add-on comms cards A and B: tblCommsOptions and the "CO"
    /// record of CommsOptions.cfg. Baud rate codes 0 to 7 stand for 1200 to 115200 baud; the RS485
    /// baud rates of the cards are kept in baud.
    /// </summary>
    internal class CommsCardSettings
    {
        /// <summary>
        /// The options in record order: the base card, then card A and card B.
        /// </summary>
        private static readonly string[] Fields =
        {
            "BaseCardProtocol", "BaudRateBC", "CommsModeBC", "PanelControlBC", "SuspendLimitBC",
            "CardA_Present", "CardA_address", "CardA_Protocol", "CardA_BaudRate", "CardA_CommsMode", "CardA_DLinkMon",
            "CardA_SuspendLimit", "CardA_PanelControl", "CardA_BusDevices", "CardA_RS485Prot", "CardA_RS485BaudRate",
            "CardA_RS485CommsMode", "CardA_RS485DLinkMon", "CardA_RS485PanelControl", "CardA_RS485QtyRep", "CardA_RS485SuspendLimit",
            "CardB_Present", "CardB_address", "CardB_Protocol", "CardB_BaudRate", "CardB_CommsMode", "CardB_DLinkMon",
            "CardB_SuspendLimit", "CardB_PanelControl", "CardB_RS485Prot", "CardB_RS485BaudRate",
            "CardB_RS485CommsMode", "CardB_RS485DLinkMon", "CardB_RS485PanelControl", "CardB_RS485QtyRep", "CardB_RS485SuspendLimit"
        };

        /// <summary>
        /// Loads the options; a panel without a row keeps the defaults (no cards, all 0).
        /// </summary>
        public CommsCardSettings(byte panelId, byte networkType, byte panelType)
        {
            DataRowCollection rows = PanelTables.Select("tblCommsOptions", panelId, networkType, null);
            if (rows.Count > 0)
            {
                PanelTables.LoadFields(this, Fields, rows[0]);
            }
        }

        #region Base card

        /// <summary>
        /// RS485: 1 repeater, 2 third party, 3 FAT/FBF.
        /// </summary>
        public byte BaseCardProtocol { get; set; }

        public byte BaudRateBC { get; set; }

        public byte CommsModeBC { get; set; }

        public byte PanelControlBC { get; set; }

        public byte SuspendLimitBC { get; set; }

        #endregion

        #region Card A

        public bool CardA_Present { get; set; }

        public byte CardA_address { get; set; }

        /// <summary>
        /// RS232: 1 third party, 2 PC-Link, 3 FAT/FBF.
        /// </summary>
        public byte CardA_Protocol { get; set; }

        public byte CardA_BaudRate { get; set; }

        public byte CardA_CommsMode { get; set; }

        public byte CardA_DLinkMon { get; set; }

        public byte CardA_SuspendLimit { get; set; }

        public byte CardA_PanelControl { get; set; }

        public byte CardA_BusDevices { get; set; }

        public byte CardA_RS485Prot { get; set; }

        public int CardA_RS485BaudRate { get; set; }

        public byte CardA_RS485CommsMode { get; set; }

        public byte CardA_RS485DLinkMon { get; set; }

        public byte CardA_RS485PanelControl { get; set; }

        public byte CardA_RS485QtyRep { get; set; }

        public byte CardA_RS485SuspendLimit { get; set; }

        #endregion

        #region Card B

        public bool CardB_Present { get; set; }

        public byte CardB_address { get; set; }

        public byte CardB_Protocol { get; set; }

        public byte CardB_BaudRate { get; set; }

        public byte CardB_CommsMode { get; set; }

        public byte CardB_DLinkMon { get; set; }

        public byte CardB_SuspendLimit { get; set; }

        public byte CardB_PanelControl { get; set; }

        public byte CardB_RS485Prot { get; set; }

        public int CardB_RS485BaudRate { get; set; }

        public byte CardB_RS485CommsMode { get; set; }

        public byte CardB_RS485DLinkMon { get; set; }

        public byte CardB_RS485PanelControl { get; set; }

        public byte CardB_RS485QtyRep { get; set; }

        public byte CardB_RS485SuspendLimit { get; set; }

        #endregion

        /// <summary>
        /// The 69-byte "CO" record: the options of Fields from byte 0 (42 bytes, each RS485 baud
        /// rate in four), the rest spare. Versions 2.0 and 2.1 share the layout.
        /// </summary>
        public byte[] GetDataBuffer(int recordLength, double panelVer)
        {
            byte[] dataBuffer = new byte[recordLength];
            PanelTables.WriteFields(this, Fields, dataBuffer, 0);
            return dataBuffer;
        }

        public void UpdateCommsCardOptions(byte[] data, byte major, byte minor)
        {
            PanelTables.ReadFields(this, Fields, data, 0);
        }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            PanelTables.InsertFields(dataAccess, "tblCommsOptions", panelId, networkType, this, Fields);
        }
    }
}
