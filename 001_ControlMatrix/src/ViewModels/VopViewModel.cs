/*
 * Loads the configured virtual outputs (type not 0) of one panel from tblVirtualOutputs into an
 * observable collection for binding. SetNtwPanelID must be called before LoadVops, because the
 * query filters on that stored ID together with the current panel's network type.
 */
using System.Collections.ObjectModel;
using System.Data;
using ControlMatrix.Model;
using DataAccessLayer;

namespace ControlMatrix.ViewModels
{
    /// <summary>
    /// The configured (not inactive) virtual outputs of the current panel.
    /// </summary>
    public class VopViewModel
    {
        private byte _ntwPanelID;

        public VopViewModel()
        {
            Vops = new ObservableCollection<Vop>();
        }

        public ObservableCollection<Vop> Vops { get; private set; }

        public void SetNtwPanelID(byte panelID)
        {
            _ntwPanelID = panelID;
        }

        public void LoadVops()
        {
            // Clearing first makes each load replace the list instead of appending to it.
            Vops.Clear();
            DataSet ds = DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT VopID, VopType, Silenceable, ZoneID, PanelAddress, Description FROM tblVirtualOutputs " +
                "WHERE PanelID = ? AND NetworkType = ? AND VopType <> 0 ORDER BY VopID",
                _ntwPanelID, FirePanel.CurrentPanel.NetworkType);
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                // The casts expect exactly these column types; a column of another type, or a
                // DBNull value, throws on the cast.
                Vops.Add(new Vop
                {
                    VopID = (short)row["VopID"],
                    VopType = (byte)row["VopType"],
                    Silenceable = (bool)row["Silenceable"],
                    ZoneID = (short)row["ZoneID"],
                    PanelAddress = (byte)row["PanelAddress"],
                    Description = row["Description"].ToString()
                });
            }
        }
    }
}
