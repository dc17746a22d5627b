using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;

using WpfConfigTool.Model;
using DataAccessLayer;

namespace WpfConfigTool.ViewModels
{
    /// <summary>
    /// The display filters of the current panel: ranges of panels, zones and control events that
    /// the panel display shows. They are read from and written to tblDisplayFilter.
    /// </summary>
    public class PanelFilteringVm : INotifyPropertyChanged
    {
        #region Member Variables

        /// <summary>
        /// Highest node address of a panel on the network.
        /// </summary>
        private const int MaxNodeAddress = 64;

        private ObservableCollection<DisplayFilter> _filtersList = new ObservableCollection<DisplayFilter>();

        /// <summary>
        /// Ids of stored filters that SaveAllFilters deletes.
        /// </summary>
        private ObservableCollection<int> _listToDelete = new ObservableCollection<int>();

        private int _fromValue;
        private int _toValue;
        private bool _useNetworkZones;

        #endregion //Member Variables

        #region Properties

        /// <summary>
        /// Flag to indicate that the database needs to be updated
        /// </summary>
        public bool DataHasChanged { get; set; }

        /// <summary>
        /// The filters of the panel. Adding or removing one counts as a change.
        /// </summary>
        public ObservableCollection<DisplayFilter> FiltersList
        {
            get { return _filtersList; }
            set
            {
                _filtersList.CollectionChanged -= FiltersList_CollectionChanged;
                _filtersList = value;
                _filtersList.CollectionChanged += FiltersList_CollectionChanged;
                DataHasChanged = true;
                OnPropertyChanged("FiltersList");
            }
        }

        public ObservableCollection<int> ListToDelete
        {
            get { return _listToDelete; }
            set { _listToDelete = value; }
        }

        /// <summary>
        /// Start of the range being entered.
        /// </summary>
        public int FromValue
        {
            get { return _fromValue; }
            set
            {
                _fromValue = value;
                OnPropertyChanged("FromValue");
            }
        }

        /// <summary>
        /// End of the range being entered.
        /// </summary>
        public int ToValue
        {
            get { return _toValue; }
            set
            {
                _toValue = value;
                OnPropertyChanged("ToValue");
            }
        }

        /// <summary>
        /// Upper limit of a panel range: the highest node address.
        /// </summary>
        public int MaxPanelNumber
        {
            get { return MaxNodeAddress; }
        }

        /// <summary>
        /// Mirrors the panel's network zone option while the filters are edited.
        /// </summary>
        public bool UseNetworkZones
        {
            get { return _useNetworkZones; }
            set
            {
                _useNetworkZones = value;
                OnPropertyChanged("UseNetworkZones");
            }
        }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Loads the stored filters of the current panel.
        /// </summary>
        public PanelFilteringVm()
        {
            if (FirePanel.CurrentPanel.PanelSettings != null)
            {
                _useNetworkZones = FirePanel.CurrentPanel.PanelSettings.UseNetworkZones;
            }
            LoadFilters();
            _filtersList.CollectionChanged += FiltersList_CollectionChanged;
            // Values just read from the database match what is stored.
            DataHasChanged = false;
        }

        #endregion //Constructors

        #region Methods

        private void FiltersList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DataHasChanged = true;
        }

        /// <summary>
        /// Reads the filters of the current panel, panels first, then zones, then control events.
        /// </summary>
        private void LoadFilters()
        {
            _filtersList.Clear();
            try
            {
                DataAccessLayerBaseClass dbLayer = DataAccessLayerFactory.GetDataAccessLayer();
                DataSet ds = dbLayer.ExecuteDataSet(
                    "SELECT Id, FilterType, RangeFrom, RangeTo FROM tblDisplayFilter WHERE PanelID = ? ORDER BY FilterType, Id",
                    FirePanel.CurrentPanel.PanelID);
                if ((ds == null) || (ds.Tables.Count == 0))
                {
                    return;
                }

                foreach (DataRow row in ds.Tables["Table"].Rows)
                {
                    _filtersList.Add(new DisplayFilter
                    {
                        Id = int.Parse(row["Id"].ToString()),
                        DisplayFilterType = (DisplayFilterType)int.Parse(row["FilterType"].ToString()),
                        RangeFrom = int.Parse(row["RangeFrom"].ToString()),
                        RangeTo = int.Parse(row["RangeTo"].ToString())
                    });
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the filters listed in ListToDelete, stores the new ones (Id 0) and updates the
        /// others, then reads them back so every filter carries its stored Id.
        /// </summary>
        public void SaveAllFilters()
        {
            try
            {
                DataAccessLayerBaseClass dbLayer = DataAccessLayerFactory.GetDataAccessLayer();
                foreach (int id in _listToDelete)
                {
                    dbLayer.ExecuteQuery("DELETE FROM tblDisplayFilter WHERE Id = ?", id);
                }

                foreach (DisplayFilter filter in _filtersList)
                {
                    if (filter.Id == 0)
                    {
                        dbLayer.ExecuteQuery("INSERT INTO tblDisplayFilter (PanelID, FilterType, RangeFrom, RangeTo) VALUES (?, ?, ?, ?)",
                                             FirePanel.CurrentPanel.PanelID, (int)filter.DisplayFilterType, filter.RangeFrom, filter.RangeTo);
                    }
                    else
                    {
                        dbLayer.ExecuteQuery("UPDATE tblDisplayFilter SET FilterType = ?, RangeFrom = ?, RangeTo = ? WHERE Id = ?",
                                             (int)filter.DisplayFilterType, filter.RangeFrom, filter.RangeTo, filter.Id);
                    }
                }

                _listToDelete.Clear();
                LoadFilters();
                DataHasChanged = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #endregion //Methods

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //Events
    }
}
