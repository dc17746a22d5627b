using System.Collections.ObjectModel;
using System.Data;
using ControlMatrix.Model;
using DataAccessLayer;

namespace ControlMatrix.ViewModels
{
    /// <summary>
    /// The zones of the panel shown in the zone view: the current panel or another network node.
    /// </summary>
    public class ZoneViewModel
    {
        private byte _ntwPanelID;

        public ZoneViewModel()
        {
            Zones = new ObservableCollection<Zone>();
        }

        public ObservableCollection<Zone> Zones { get; private set; }

        /// <summary>
        /// Node address of the panel whose zones are loaded.
        /// </summary>
        public byte PanelAddress { get; set; }

        public void SetNtwPanelID(byte panelID)
        {
            _ntwPanelID = panelID;
        }

        public void LoadZones()
        {
            DataSet ds = DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT LocalZoneID, NetworkZoneID, Description FROM tblZoneReference WHERE PanelID = ? AND NetworkType = ? ORDER BY LocalZoneID",
                _ntwPanelID, FirePanel.CurrentPanel.NetworkType);
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                Zones.Add(new Zone
                {
                    ZoneNumber = (byte)row["LocalZoneID"],
                    NetworkZone = (short)row["NetworkZoneID"],
                    Description = row["Description"].ToString(),
                    PanelAddress = PanelAddress
                });
            }
        }

        public void ClearZones()
        {
            Zones.Clear();
        }
    }
}
