using System.Collections.Generic;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// A local zone of the panel under German zone referencing: its devices by reference number
    /// (1 to 32, or 1 to 10 in an MCP zone).
    /// </summary>
    internal class PanelZone
    {
        public PanelZone(byte panelId, byte zoneNumber)
        {
            PanelID = panelId;
            ZoneNumber = zoneNumber;
            PanelZoneType = ZoneType.Not_Defined;
            ZoneRefs = new Dictionary<byte, ZoneDevice>();
        }

        public byte PanelID { get; set; }

        public byte ZoneNumber { get; set; }

        public ZoneType PanelZoneType { get; set; }

        public Dictionary<byte, ZoneDevice> ZoneRefs { get; private set; }
    }
}
