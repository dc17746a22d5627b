using System.Collections.Generic;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// A network zone (1 to 8192) used by the panel, its position in the panel's network zone map,
    /// and its devices by reference number.
    /// </summary>
    internal class NetworkZone
    {
        public NetworkZone(byte panelId, int ntwZone, byte mapPosition)
        {
            PanelID = panelId;
            NtwZone = ntwZone;
            MapPosition = mapPosition;
            NtwZoneType = ZoneType.Not_Defined;
            NtwZoneReferences = new Dictionary<byte, ZoneDevice>();
        }

        public byte PanelID { get; set; }

        public int NtwZone { get; set; }

        public byte MapPosition { get; set; }

        public ZoneType NtwZoneType { get; set; }

        public Dictionary<byte, ZoneDevice> NtwZoneReferences { get; private set; }
    }
}
