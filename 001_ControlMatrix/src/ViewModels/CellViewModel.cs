using System.Collections.ObjectModel;
using System.Data;
using ControlMatrix.Model;
using DataAccessLayer;

namespace ControlMatrix.ViewModels
{
    /// <summary>
    /// The cells of the panel shown in the cell view (the current panel or another network node):
    /// those its loop devices are put in, tblDevices.CellNum.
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
                "SELECT DISTINCT CellNum FROM tblDevices WHERE PanelID = ? AND NetworkType = ? AND CellNum <> 0 ORDER BY CellNum",
                _ntwPanelID, FirePanel.CurrentPanel.NetworkType);
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                Cells.Add(new Cell
                {
                    CellNumber = (byte)row["CellNum"],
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
