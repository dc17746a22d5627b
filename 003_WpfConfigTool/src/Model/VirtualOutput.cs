using System;
using System.Data;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// One of the panel's 512 virtual outputs: its type, the zone it acts on and its text.
    /// </summary>
    internal class VirtualOutput
    {
        /// <summary>
        /// Length of the "VT" text record: 32 big-endian UTF-16 characters and their null.
        /// </summary>
        private const int TextSize = 66;

        public VirtualOutput(int vopId)
        {
            VopID = vopId;
            Description = string.Empty;
        }

        internal VirtualOutput(DataRow row)
            : this((short)row["VopID"])
        {
            VopType = (byte)row["VopType"];
            Silenceable = (bool)row["Silenceable"];
            Description = (string)row["Description"];
            ZoneID = (short)row["ZoneID"];
            PanelAddress = (byte)row["PanelAddress"];
        }

        public int VopID { get; set; }

        /// <summary>
        /// 0 inactive, 1 sounder, 2 control: the order of TypeName's list.
        /// </summary>
        public byte VopType { get; set; }

        /// <summary>
        /// The type as the grid shows it, from the same texts in the same order as the grid's list.
        /// </summary>
        public string TypeName
        {
            get { return TypeNames[VopType < TypeNames.Length ? VopType : 0]; }
            set { VopType = (byte)Math.Max(Array.IndexOf(TypeNames, value), 0); }
        }

        public bool Silenceable { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// A local zone (1 to 255), or a network zone (1 to 8192) when network zones are in use.
        /// </summary>
        public int ZoneID { get; set; }

        /// <summary>
        /// The address of the panel whose local zone ZoneID is, on a network without network zones.
        /// </summary>
        public byte PanelAddress { get; set; }

        private static string[] TypeNames
        {
            get { return new[] { ConfigStrings.txtInactive, ConfigStrings.txtSounder, ConfigStrings.txtControl }; }
        }

        /// <summary>
        /// The 4-byte "VO" record: type, silenceable, then the network zone (high byte first) or the
        /// panel address and local zone.
        /// </summary>
        public byte[] GetDataBuffer(int recordSize, double panelVer, bool useNetworkZones)
        {
            byte[] dataBuffer = new byte[recordSize];
            dataBuffer[0] = VopType;
            dataBuffer[1] = (byte)(Silenceable ? 1 : 0);
            dataBuffer[2] = useNetworkZones ? (byte)(ZoneID >> 8) : PanelAddress;
            dataBuffer[3] = (byte)(ZoneID & 0xFF);
            return dataBuffer;
        }

        public void UpdateVopSettings(byte[] data, byte recSize, bool useNetworkZones, byte major, byte minor)
        {
            VopType = data[0];
            Silenceable = (data[1] == 1);
            if (useNetworkZones)
            {
                ZoneID = (data[2] << 8) + data[3];
            }
            else
            {
                PanelAddress = data[2];
                ZoneID = data[3];
            }
        }

        /// <summary>
        /// The "VT" record of the description.
        /// </summary>
        public byte[] GetTxtDataBuffer()
        {
            return PanelTables.GetTextBuffer(Description, TextSize);
        }

        public void UpdateVopDescription(byte[] data)
        {
            Description = PanelTables.GetText(data, 0, TextSize);
        }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            PanelTables.Insert(dataAccess, "tblVirtualOutputs", panelId, networkType, "VopID, VopType, Silenceable, Description, ZoneID, PanelAddress",
                               VopID, VopType, Silenceable, Description ?? string.Empty, ZoneID, PanelAddress);
        }
    }
}
