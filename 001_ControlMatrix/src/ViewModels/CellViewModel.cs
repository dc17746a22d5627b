using System.Collections.ObjectModel;
using System.Data;
using ControlMatrix.Model;
using DataAccessLayer;

namespace ControlMatrix.ViewModels
{
    /// <summary>
    /// The cells of the panel shown in the cell view: the current panel or another network node.
    /// </summary>
    public class CellViewModel
    {
        private byte _ntwPanelID;

        public CellViewModel()
        {
            Cells = new ObservableCollection<Cell>();
        }

        public ObservableCollection<Cell> Cells { get; private set; }

        /// <summary>
        /// Node address of the panel whose cells are loaded.
        /// </summary>
        public byte PanelAddress { get; set; }

        public void SetNtwPanelID(byte panelID)
        {
            _ntwPanelID = panelID;
        }

        public void LoadCells()
        {
            DataSet ds = DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT CellID, Description FROM tblCells WHERE PanelID = ? AND NetworkType = ? ORDER BY CellID",
                _ntwPanelID, FirePanel.CurrentPanel.NetworkType);
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                Cells.Add(new Cell
                {
                    CellNumber = (byte)row["CellID"],
                    Description = row["Description"].ToString(),
                    PanelAddress = PanelAddress
                });
            }
        }

        public void ClearCells()
        {
            Cells.Clear();
        }
    }
}
