namespace ControlMatrix.Model
{
    /// <summary>
    /// A node of the panel network (tblNetworkSetting), as the network node picker lists it.
    /// </summary>
    public class NetworkNode
    {
        public byte Address { get; set; }
        public byte PanelID { get; set; }
        public string Description { get; set; }
        public byte NodeType { get; set; }
        /// <summary>
        /// True for the node of the panel being edited.
        /// </summary>
        public bool Local { get; set; }
    }

    /// <summary>
    /// A zone of a panel (tblZoneReference).
    /// </summary>
    public class Zone
    {
        public byte ZoneNumber { get; set; }
        public int NetworkZone { get; set; }
        public byte PanelAddress { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A cell of a panel: a CellNum of its devices (tblDevices).
    /// </summary>
    public class Cell
    {
        public byte CellNumber { get; set; }
        public byte PanelAddress { get; set; }
    }

    /// <summary>
    /// A virtual output of a panel (tblVirtualOutputs).
    /// </summary>
    public class Vop
    {
        public int VopID { get; set; }
        /// <summary>
        /// 0 inactive, 1 sounder, 2 control.
        /// </summary>
        public byte VopType { get; set; }
        public string TypeName
        {
            get { return VopType == 1 ? CeStrings.txtSounders : VopType == 2 ? CeStrings.txtControlMods : string.Empty; }
        }
        public bool Silenceable { get; set; }
        public int ZoneID { get; set; }
        public byte PanelAddress { get; set; }
        public string Description { get; set; }
    }
}
