using System.Collections.ObjectModel;
using System.Data;
using ControlMatrix.Model;
using DataAccessLayer;

namespace ControlMatrix.ViewModels
{
    /// <summary>
    /// The nodes of the panel network, for the network node picker.
    /// </summary>
    public class PanelViewModel
    {
        public PanelViewModel()
        {
            NetworkNodes = new ObservableCollection<NetworkNode>();
        }

        public ObservableCollection<NetworkNode> NetworkNodes { get; private set; }

        /// <summary>
        /// Fills NetworkNodes with the nodes of the current panel's network, in address order.
        /// </summary>
        public void LoadNetworkSettings()
        {
            NetworkNodes.Clear();
            FirePanel panel = FirePanel.CurrentPanel;
            DataSet ds = DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT Address, StationName, NodeType, PanelID FROM tblNetworkSetting WHERE NetworkType = ? ORDER BY Address",
                panel.NetworkType);
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                NetworkNodes.Add(new NetworkNode
                {
                    Address = (byte)row["Address"],
                    Description = row["StationName"].ToString().Trim(),
                    NodeType = (byte)row["NodeType"],
                    PanelID = (byte)row["PanelID"],
                    Local = (byte)row["Address"] == panel.Address
                });
            }
        }
    }
}
