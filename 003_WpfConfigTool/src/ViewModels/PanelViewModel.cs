/*
 * Keeps the fire panels and network nodes read from the database, lets the UI pick a current panel
 * through the static FirePanel.CurrentPanel, and saves, deletes or reloads that panel's settings.
 * It also turns the current panel's configuration into binary .cfg files and reads such files
 * back. Each file is a 29-byte header (two-letter code, checksum, description, version, record
 * size, record count, address) followed by fixed-size records. When reading, the code in the
 * header decides whether the panel, its network nodes or its pending ConfigData buffers are
 * updated. ReadCfgFromPanel ties reading to a live panel connection, and the AddRows helpers build
 * a two-column DataTable summary. Header building uses one shared byte array, so each writer fills
 * it, merges it with its records and clears it before the next writer runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using WpfConfigTool.Communications;
using WpfConfigTool.Model;
using WpfConfigTool.ZoneManager;
using DAL = DataAccessLayer.DataAccessLayerFactory;
using ControlMatrix;
using PearlCommsComponent;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace WpfConfigTool.ViewModels
{
    /// <summary>
    /// class that supports the "Panel" level of CBE configuration... intialised with the LoadFirePanels() function...
    /// </summary>
    internal class PanelViewModel : INotifyPropertyChanged
    {
        #region "Public Properties"
        /// <summary>
        /// Raised through OnPropertyChanged by the setters of PanelConfigurationDisplayFilters and
        /// ShowIntegratedHelp.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Replaced with a new PanelAccessKeyVM whenever panel options are written with a record of
        /// 93 bytes or more, or read from a file whose header minor version is 4 or above.
        /// </summary>
        public PanelAccessKeyVM PanelAccessKeySecurity { get; private set; }

        /// <summary>
        /// Created anew each time an "MI" file is read, and holds the four contact fields decoded
        /// from it.
        /// </summary>
        public ContactDetails PanelContactDetails { get; private set; }

        public List<DisplayFilter> PanelConfigurationDisplayFilters
        {
            get { return _panelConfigurationDisplayFilters; }
            // Only this class can assign the list, and every assignment through here raises
            // PropertyChanged so bound views refresh.
            private set
            {
                _panelConfigurationDisplayFilters = value;
                OnPropertyChanged("PanelConfigurationDisplayFilters");
            }
        }

        public Visibility ShowIntegratedHelp
        {
            get { return _integratedHelp; }
            // Starts as Collapsed through its backing field, and each assignment raises
            // PropertyChanged.
            set
            {
                _integratedHelp = value;
                OnPropertyChanged("ShowIntegratedHelp");
            }
        }

        /// <summary>
        /// boolean, used as a memory for after a "file->new" has been issued...
        /// </summary>
        public static bool ReadNewConfig
        {
            // Static, so the flag is shared by every PanelViewModel instance; AddNewFirePanel
            // clears it as soon as a new panel exists.
            get { return _readNewConfig; }
            set { _readNewConfig = value; }
        }

        public static bool ControlsLoaded
        {
            // Static like the other flags, so its value is common to all instances and survives
            // creating a new view model.
            get { return _controlsLoaded; }
            set { _controlsLoaded = value; }
        }

        public static bool PanelCfgExported
        {
            // Cleared whenever NeedsSaving is set to true, so an export counts as current only
            // until the next change.
            get { return _panelCfgExported; }
            set { _panelCfgExported = value; }
        }

        public static bool NeedsSaving
        {
            get { return _needsSaving; }
            // Static; SavePanelConfig clears it after a fully successful save, while
            // AddNewFirePanel and a successful ReadCfgFromPanel set it.
            set
            {
                _needsSaving = value;
                // Only a true value touches PanelCfgExported; setting false leaves the export flag
                // as it was.
                if (_needsSaving)
                {
                    PanelCfgExported = false;
                }
            }
        }
        #endregion

        #region Private Local Storage
        /// <summary>
        /// Length of every .cfg header: bytes 0-1 hold the file code, 2-5 the checksum (most
        /// significant first), 6-21 the description, 22 the major and 23 the minor version, 24 the
        /// record size, 25-26 the record count (big-endian), 27 the address, and 28 a byte written
        /// as 0 and read back as a loop number.
        /// </summary>
        private const byte HdrSize = 29;

        private static bool _needsSaving;

        /// <summary>
        /// Boolean flag to indicate if the current configuration has been exported as a folder of CFG files.
        /// </summary>
        private static bool _panelCfgExported;

        private static bool _controlsLoaded;

        private static bool _readNewConfig;

        /// <summary>
        /// Written by the logo worker and read by DoConvertLogo once the progress dialog has
        /// closed.
        /// </summary>
        private bool _logoConverted;

        /// <summary>
        /// Filled from the records of a "DF" file by SetPanelOptions_BreakOutDisplayFiltering.
        /// </summary>
        private List<DisplayFilter> _panelConfigurationDisplayFilters;

        private Visibility _integratedHelp = Visibility.Collapsed;

        /// <summary>
        /// Scratch header shared by every writer: GetCfHeaderInfo fills it,
        /// MergeDataBufferWidthHeaderInfo adds the checksum and copies it into the output, and each
        /// writer clears it afterwards so the next file starts from zeros.
        /// </summary>
        private readonly byte[] _configHeader = new byte[HdrSize];

        /// <summary>
        /// collection of network node address records across ALL networks know to the tool running instance
        /// </summary>
        private ObservableCollection<NetworkNode> m_NetworkSettings = new ObservableCollection<NetworkNode>();

        /// <summary>
        /// expose the network node records to the public
        /// </summary>
        public ObservableCollection<NetworkNode> NetworkSettings
        {
            get { return m_NetworkSettings; }
            set { m_NetworkSettings = value; }
        }

        /// <summary>
        /// SavePanelConfig deletes each node queued here from the database before the remaining
        /// nodes are saved.
        /// </summary>
        private ObservableCollection<NetworkNode> _ntwNodeToRemove = new ObservableCollection<NetworkNode>();

        internal ObservableCollection<NetworkNode> NtwNodeToRemove
        {
            get { return _ntwNodeToRemove; }
            set { _ntwNodeToRemove = value; }
        }
        /// <summary>
        /// a collection of FirePanel objects.
        /// the collection is exposed via the public read-only <see cref="FirePanels"/> property.
        /// </summary>
        private ObservableCollection<FirePanel> m_FirePanels = new ObservableCollection<FirePanel>();

        /// <summary>
        /// expose the private FirePanel collection (list)
        /// </summary>
        public ObservableCollection<FirePanel> FirePanels
        {
            // Read-only reference; panels are added and removed through the methods below, and the
            // ObservableCollection reports each change to bound views.
            get { return m_FirePanels; }
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// convert the DataSet of panels obtained from the database into individual objects.
        /// </summary>
        public void LoadFirePanels()
        {
            // Wait cursor for the database read; it is set back to Arrow at the end, also when
            // GetPanelList returns null.
            Mouse.OverrideCursor = Cursors.Wait;
            var panelList = GetPanelList();    // Get the list of panels from the database
            // Null means the database lacked tblDbVersion; the user has already been told, so no
            // panels are added.
            if (panelList != null)
            {
                // Column indexes follow the SELECT order in GetPanelList: 0 PanelName, 1 PanelID,
                // 2 NetworkType, 3 NumberOfZones, 4 DeviceLEDBlinkOperation, 5 NumberOfLoops, 6
                // PanelType. The byte casts need those columns to come back as bytes.
                foreach (DataRow row in panelList.Tables["Table"].Rows)
                {
                    byte deviceLedBlinkOption = 0;
                    var numberOfZones = (byte)row[3];
                    var numberOfLoops = (byte)row[5];
                    var panelType = (byte)row[6];
                    string panelName;
                    var isNetworked = false;
                    byte networkType = 0;

                    // An empty ToString means a database null in NetworkType, so both null and 0
                    // leave the panel standalone with network type 0. Example: a stored 2 gives
                    // IsNetworked true and NetworkType 2.
                    if (row[2].ToString() != String.Empty &&
                        ((byte)row[2]) != 0)
                    {
                        isNetworked = true;
                        networkType = (byte)row[2];
                    }
                    // Types 2 and 3 get their own names; every other value is treated as the Pearl
                    // type.
                    switch (panelType)
                    {
                        case 2:
                            panelName = "ID2000";
                            break;
                        case 3:
                            panelName = "ID3000";
                            break;
                        default:
                            panelName = "Pearl";
                            // Pearl panels are capped at two loops, so a stored 4 becomes 2. Only
                            // this branch reads the LED blink option; the other types keep 0.
                            if (numberOfLoops > 2)
                            {
                                numberOfLoops = 2;
                            }
                            deviceLedBlinkOption = (byte)row[4];
                            break;
                    }
                    var newPanel = new FirePanel
                    {
                        Description = (string)row[0],
                        PanelID = (byte)row[1],
                        NetworkType = networkType,
                        IsNetworked = isNetworked,
                        PanelType = panelType,
                        PanelTypeName = panelName,
                        NumberOfZones = numberOfZones,
                        NumberOfLoops = numberOfLoops,
                        DeviceLEDBlinkOP = deviceLedBlinkOption
                    };
                    // PanelInfo and PanelVer are read by column name rather than by index.
                    newPanel.PanelVerInfo = row["PanelInfo"].ToString();
                    var tmpVersion = 0.0;
                    // Parsed with the current culture; a value that does not parse leaves PanelVer
                    // and PanelVerDisplay as the new FirePanel set them. Example: 1.1 is stored as
                    // 1.1 and shown as "1.10".
                    if (Double.TryParse(row["PanelVer"].ToString(), out tmpVersion))
                    {
                        newPanel.PanelVer = tmpVersion;
                        newPanel.PanelVerDisplay = String.Format("{0:0.00}", tmpVersion);
                    }
                    // Only networked panels look up their node address.
                    if (newPanel.IsNetworked)
                    {
                        newPanel.GetAddress();
                    }
                    // Cleared after every assignment above, including GetAddress, so a panel
                    // straight from the database starts out unchanged.
                    newPanel.HasChanged = false;
                    //set the private member
                    m_FirePanels.Add(newPanel);
                }
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Get a DataSet of fire panels from the correct database table.
        /// </summary>
        /// <returns>DataSet  of fire panels or null.</returns>
        private DataSet GetPanelList()
        {
            var data = new DataSet();
            string query;
            // Three outcomes: with tblDbVersion the query runs; with tblPanelHeader but no
            // tblVersion the user gets the older-database message; anything else gets the
            // invalid-database message. Both failures return null, and each IsTablePresent call
            // fetches the table list again.
            if (!IsTablePresent("tblDbVersion"))
            {
                if (IsTablePresent("tblPanelHeader") && !IsTablePresent("tblVersion"))
                {
                    // This is a pre-3000 database
                    query = String.Empty;
                    Microsoft.Windows.Controls.MessageBox.Show(ConfigStrings.msgID3Kdb);
                    return null;
                }
                //This isn't even a v3000 database!
                query = String.Empty;
                Microsoft.Windows.Controls.MessageBox.Show(ConfigStrings.msgInvalidDb);

                return null;
            }

            // The column order here is the index order LoadFirePanels relies on; rows come back
            // sorted by PanelID.
            query = "SELECT PanelName, PanelID, NetworkType, NumberOfZones, " +
                    "DeviceLEDBlinkOperation, NumberOfLoops, PanelType, PanelVer,PanelInfo " +
                    "FROM tblPanels ORDER BY tblPanels.PanelID";

            return DAL.GetDataAccessLayer().ExecuteDataSet(query);
        }

        /// <summary>
        /// Load the network settings
        /// </summary>
        internal void LoadNetworkSettings()
        {
            // Clearing first makes this a full reload, so nodes already in memory, edited or not,
            // are replaced by the database rows.
            if (m_NetworkSettings.Count > 0)
                m_NetworkSettings.Clear();

            Mouse.OverrideCursor = Cursors.Wait;
            var ntwNodesDs = GetNtwNodes();

            if (ntwNodesDs != null)
            {

                foreach (DataRow row in ntwNodesDs.Tables["Table"].Rows)
                {
                    // NetworkNode takes Address (column 0), NodeType (column 2) and StationName
                    // (column 1) in that order; the remaining columns map by index to PanelID,
                    // Exist, OnLine as Monitored, NtwPingInterval as Ping and CommFaultDelay as
                    // FaultDelay.
                    var ntwNode = new NetworkNode((byte)row[0], (byte)row[2], (String)row[1])
                    {
                        PanelID = (byte)row[3],
                        Exists = (bool)row[4],
                        Monitored = (bool)row[5],
                        Ping = (byte)row[6],
                        FaultDelay = (byte)row[7]
                    };
                    m_NetworkSettings.Add(ntwNode);
                }
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Get a DataSet of network nodes
        /// </summary>
        /// <returns>DataSet  of network nodes.</returns>
        private DataSet GetNtwNodes()
        {
            var data = new DataSet();
            string query;
            // Reads every node row across all networks, with no filter on panel or network type,
            // in the column order LoadNetworkSettings indexes by.
            query = "SELECT Address, StationName, NodeType, PanelID, Exist, OnLine, NtwPingInterval, " +
                       "CommFaultDelay FROM tblNetworkSetting";
            return DAL.GetDataAccessLayer().ExecuteDataSet(query);
        }

        /// <summary>
        /// SetCurrentFirePanel based on index
        /// </summary>
        /// <param name="index">index of fire panel to set</param>
        public void SetCurrentFirePanel(int index)
        {
            // ElementAt throws ArgumentOutOfRangeException for an index outside the collection, so
            // callers must pass a valid list position.
            FirePanel.CurrentPanel = m_FirePanels.ElementAt(index);
        }

        /// <summary>
        /// Get fire panel based on index
        /// </summary>
        /// <param name="index">index of fire panel to retrieve</param>
        /// <returns>fire panel or null</returns>
        public FirePanel GetPanel(int index)
        {
            FirePanel panel = null;
            // Returns null for -1 or for an index at or past Count; other negative values still
            // reach ElementAt and throw.
            if (m_FirePanels.Count > index && index != -1)
            {
                panel = m_FirePanels.ElementAt(index);
            }

            return panel;
        }

        /// <summary>
        /// Get current fire panel
        /// </summary>
        /// <returns>current fire panel</returns>
        public FirePanel GetCurrentPanel()
        {
            // The current panel is static on FirePanel, so every PanelViewModel sees the same one.
            return FirePanel.CurrentPanel;
        }

        /// <summary>
        /// create a new <see cref="FirePanel"/> object based on the standard set of defaults.
        /// add this new object to the private collection. 
        /// </summary>
        public void AddNewFirePanel()
        {
            // PanelID 0 and NetworkType 0 are the values a fresh panel starts with; 255 zones and
            // 2 loops are the defaults for Pearl type 1.
            var newPanel = new FirePanel
            {
                Description = "New Pearl Panel",
                PanelID = 0,
                NetworkType = 0,
                IsNetworked = false,
                Address = 0,
                PanelType = 1, // Pearl Panel
                PanelTypeName = "Pearl",
                NumberOfZones = 255,
                NumberOfLoops = 2
            };

            m_FirePanels.Add(newPanel); // Add this newly created panel to the local FirePanel collection.
            FirePanel.CurrentPanel = newPanel; // Set the current firepanel to this new panel.
            // Clears the file-new memory flag as soon as a panel exists.
            ReadNewConfig = false;

            // Looks the panel up again by PanelID 0 and NetworkType 0, which returns the first
            // such panel in the collection.
            var panel = m_FirePanels.FirstOrDefault(i => i.PanelID == FirePanel.CurrentPanel.PanelID && i.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (panel != null)
            {
                // Each settings object is built from the id, network type and panel type, and the
                // Load calls below fill the per-panel lists that the .cfg writers later serialize.
                panel.PanelSettings = new PanelSettings(panel.PanelID, panel.NetworkType, panel.PanelType);
                panel.VdSCardSettings = new VdSCardSettings(panel.PanelID, panel.NetworkType, panel.PanelType);
                panel.CommsCardSetting = new CommsCardSettings(panel.PanelID, panel.NetworkType, panel.PanelType);

                panel.TVPrograms = panel.LoadTVPrograms(panel.PanelID, panel.NetworkType);

                panel.TODPrograms = panel.LoadTODPrograms(panel.PanelID, panel.NetworkType);

                panel.Users = panel.LoadUsers(panel.PanelID, panel.NetworkType);

                panel.SoftKeys = panel.LoadSoftKeys(panel.PanelID, panel.NetworkType);

                panel.Vops = panel.LoadVops();  // Load the Virtual Outputs.

                panel.GasProfies = panel.LoadGasProfiles();

                // create the initial config data for the current panel
                panel.ConfigData = new ConfigData();
                
                // Network zones load only when the freshly built PanelSettings asks for them;
                // reserved zones and the zone map always load.
                if (panel.PanelSettings.UseNetworkZones )
                {
                    panel.LoadNetworkZones();
                }
                panel.LoadReservedZones();
                panel.LoadNtwZoneMap();
            }
            // Setting NeedsSaving to true also clears PanelCfgExported through its setter.
            NeedsSaving = true;
        }

        /// <summary>
        /// This option is only available if there is a populated firePanel object. This populated object will first be saved.
        /// </summary>
        /// <returns>boolean to indicate operation sucess.</returns>
        internal bool SavePanelConfig()
        {
            // Without tblDbVersion the panel itself is not saved, but the queued node removals
            // below still run.
            var success = IsDatabaseCompatible();
            var panel = FirePanel.CurrentPanel;
            if (panel != null && success)
            {
                // First save the panel config data.
                success = panel.Save();

                //now check if the panel to be saved has any loop config data
                if (panel.ConfigData != null)
                {
                    // UseConfigData is set when DD or DT files were read, meaning imported loop
                    // data is waiting to replace the stored devices.
                    if (panel.ConfigData.UseConfigData)
                    {
                        var lpro = new LoopVM();
                        var writeLoopConfigData = true;

                        //check if it's ok to import config loop data
                        var loopDiffs = lpro.CheckDifferences();
                        // A non-empty difference report means the pending loop data would change
                        // stored devices; only a Yes keeps it, and any other answer drops it.
                        if (!string.IsNullOrEmpty(loopDiffs))
                        {
                            var message = string.Format("{0}\n{1}", ConfigStrings.msgConfirmOverride, loopDiffs);
                            // The normal cursor is shown while the user is asked.
                            Mouse.OverrideCursor = Cursors.Arrow;
                            if (MessageBox.Show(message,
                                                    ConfigStrings.msgConfChanges,
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Question) != MessageBoxResult.Yes)
                            {
                                // Declining clears UseConfigData, so later exports reload loops
                                // from the database instead of the pending data.
                                writeLoopConfigData = false;
                                panel.ConfigData.UseConfigData = false;
                            }
                        }

                        // do we write loop config data
                        if (writeLoopConfigData)
                        {
                            // The pending data is loaded before DeleteAllDevices and SaveLoops
                            // run, so the save writes the imported loops; the order of the three
                            // calls matters.
                            lpro.LoadConfigData();
                            lpro.DeleteAllDevices();
                            lpro.SaveLoops();

                            // Panel zones are reloaded after the loop save only for German zone
                            // referencing with network zones off.
                            if (!FirePanel.CurrentPanel.PanelSettings.UseNetworkZones &&
                                FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
                            {
                                FirePanel.CurrentPanel.LoadPanelZones();
                            }
                        }
                        else
                        {
                            // With the import declined, the loops are loaded from the database
                            // instead.
                            lpro.LoadLoops();
                        }
                    }

                    // now check if new zone config data has to be saved
                    if (panel.ConfigData.UseConfigData_Z)
                    {
                        // Pending zone data from DZ or LZ files is written once, and its flag is
                        // then cleared so a later save does not write it again.
                        var zpro = new ZoneViewModel();
                        zpro.LoadConfigData();
                        zpro.SaveZoneConfig();
                        panel.ConfigData.UseConfigData_Z = false;
                    }

                    // now check if Control Matric config data has to be saved
                    if (FirePanel.CurrentPanel.ConfigData.UseConfigData_Ce)
                    {
                        // The rule buffer, record size, record count and version captured from a
                        // CE file are handed to ControlMatrixManager, which is built from the
                        // ConnectionString application setting.
                        var panelId = FirePanel.CurrentPanel.PanelID;
                        var networkType = FirePanel.CurrentPanel.NetworkType;
                        var connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                        var cmmanager = new ControlMatrixManager(connectionString, panelId, networkType, FirePanel.CurrentPanel.PanelSettings.UseNetworkZones);
                        
                        cmmanager.TranslateRulesAndSave(FirePanel.CurrentPanel.ConfigData.CeDataBuffer,
                                                             FirePanel.CurrentPanel.ConfigData.CbeRecSize,
                                                             FirePanel.CurrentPanel.ConfigData.CbeNumOfRecs,
                                                             FirePanel.CurrentPanel.ConfigData.CbeMajor,
                                                             FirePanel.CurrentPanel.ConfigData.CbeMinor);

                        // Cleared after translation so the rules are not translated a second time.
                        panel.ConfigData.UseConfigData_Ce = false;
                    }
                }

                // For a networked panel, the network node with the same address takes the panel's
                // id and description.
                if (panel.IsNetworked)
                {
                    var ntwItem = NetworkSettings.FirstOrDefault(item => item.Address == panel.Address);

                    if (ntwItem != null)
                    {
                        ntwItem.PanelID = panel.PanelID;
                        ntwItem.Name = panel.Description;
                        // Removing and re-inserting at the same index makes the
                        // ObservableCollection raise remove and add events, so bound lists show
                        // the new name and id.
                        var oldIndex = NetworkSettings.IndexOf(ntwItem);
                        NetworkSettings.RemoveAt(oldIndex);
                        NetworkSettings.Insert(oldIndex, ntwItem);
                    }
                }
            }

            // Runs whether or not the panel save above happened.
            if (NtwNodeToRemove.Count > 0)
            {
                RemoveNetworkNodes();
            }

            // Network settings are written only when nodes exist and success is still true from
            // the steps above; with no nodes the earlier result is kept.
            if (NetworkSettings.Count != 0)
            {
                if (success)
                {
                    success = SaveNetworkSettings();
                }
            }

            if (success)
            {
                // Only a fully successful save clears NeedsSaving; a failure leaves the unsaved
                // marker in place.
                NeedsSaving = false;
            }
            return success;
        }


        private void RemoveNetworkNodes()
        {
            // Calls DeleteFromDb for each queued node; the queue itself is left as it is.
            foreach (var node in NtwNodeToRemove)
            {
                node.DeleteFromDb();
            }
        }

        /// <summary>
        /// check the database for the v3000 DbVersion table
        /// </summary>
        /// <returns></returns>
        private bool IsDatabaseCompatible()
        {
            try
            {
                // Scans the third column of each schema row for the exact, case-sensitive name
                // tblDbVersion; any exception is shown and counts as incompatible.
                var dataTable = DAL.GetDataAccessLayer().GetTables();
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    if (String.Equals("tblDbVersion", dataTable.Rows[i][2].ToString()))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Microsoft.Windows.Controls.MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// save the panel network setup to a messy collection of tables.
        /// </summary>
        /// <returns></returns>
        private bool SaveNetworkSettings()
        {
            var success = false;
            try
            {
                var dal = DAL.GetDataAccessLayer();
                // All node saves share one transaction, committed after the loop.
                dal.BeginTransaction();
                for (int i = 0; i < NetworkSettings.Count; i++)
                {
                    var nd = NetworkSettings.ElementAt(i);
                    if (nd != null)
                    {
                        // success is replaced on every node, so the returned value is that of the
                        // last non-null node.
                        success = nd.Save(nd.PanelID, dal);
                    }
                }
                dal.CommitTransaction();
                return success;
            }
            catch (Exception e)
            {
                // An exception from a save or the commit shows its message and returns success as
                // last assigned; an empty list returns false.
                Microsoft.Windows.Controls.MessageBox.Show(e.Message);
                return success;
            }
        }

        /// <summary>
        /// Checks whether or not a table is present in the connect 3000 database. 
        /// </summary>
        /// <param name="tableName">the table to be found</param>
        /// <returns>true if the table exists, otherwise returns false</returns>
        private bool IsTablePresent(string tableName)
        {
            try
            {
                // Same scan as IsDatabaseCompatible but for any name; the table list is fetched
                // again on every call.
                var dataTable = DAL.GetDataAccessLayer().GetTables();
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    if (String.Equals(tableName, dataTable.Rows[i][2].ToString()))
                    {
                        // Table found in database so return true
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // An error is shown and the table then counts as absent.
                Microsoft.Windows.Controls.MessageBox.Show(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Load the settings for the current panel based on the panel id and network id.
        /// </summary>
        internal void LoadPanelSettings()
        {
            // Needs FirePanel.CurrentPanel to be set first (see SetCurrentFirePanel); matching on
            // PanelID and NetworkType finds the collection's own instance of that panel.
            var panel = m_FirePanels.FirstOrDefault(i => i.PanelID == FirePanel.CurrentPanel.PanelID &&
                                                         i.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (panel != null)
            {
                // Same loading as AddNewFirePanel plus pulse options, so every list the .cfg
                // writers read is filled before an export.
                panel.PanelSettings = new PanelSettings(panel.PanelID, panel.NetworkType, panel.PanelType);
                panel.VdSCardSettings = new VdSCardSettings(panel.PanelID, panel.NetworkType, panel.PanelType);
                panel.CommsCardSetting = new CommsCardSettings(panel.PanelID, panel.NetworkType, panel.PanelType);
                panel.LoadPulseOptions();
                panel.Users = panel.LoadUsers(panel.PanelID, panel.NetworkType);
                panel.TODPrograms = panel.LoadTODPrograms(panel.PanelID, panel.NetworkType);
                panel.TVPrograms = panel.LoadTVPrograms(panel.PanelID, panel.NetworkType);
                panel.SoftKeys = panel.LoadSoftKeys(panel.PanelID, panel.NetworkType);
                panel.Vops = panel.LoadVops();  // Load the Virtual Outputs.
                panel.GasProfies = panel.LoadGasProfiles();

                // create the initial config data for the current panel
                panel.ConfigData = new ConfigData();

                // if the panel is part of a network, check for any network zones.
                if (panel.PanelSettings.UseNetworkZones)
                {
                    panel.LoadNetworkZones();
                }

                // else, check if German Panel Zone Referencing need be used.
                else if (panel.PanelSettings.UseGermanSettings)
                {
                    // German zone referencing loads panel zones only when network zones are off.
                    panel.LoadPanelZones();
                }

                // Reserved zones and the network zone map load in either case.
                panel.LoadReservedZones();
                panel.LoadNtwZoneMap();
                // Reset after all loads so the panel starts out unchanged.
                panel.HasChanged = false;

                // The zone data just loaded is then checked by NetworkZoneManager or
                // LocalZoneManager, following the same branch as above; the value IsDataValid
                // returns is not used here.
                if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                {
                    var zm = new NetworkZoneManager(FirePanel.CurrentPanel.PanelSettings.UseGermanSettings);
                    zm.IsDataValid();
                }
                else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
                {
                    var zm = new LocalZoneManager();
                    zm.IsDataValid();
                }
            }
        }


        /// <summary>
        /// Removes the panel from the collection only after its Delete call reports success; a null
        /// panel or a failed delete leaves the list unchanged.
        /// </summary>
        internal void DeletePanelConfig(FirePanel panelToDelete)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            var bDelete = false;

            if (panelToDelete != null)
            {
                bDelete = panelToDelete.Delete();
            }

            if (bDelete)
            {
                // Remove Panel from FirePanels collection.
                var index = m_FirePanels.IndexOf(panelToDelete);
                // A panel that is not in the collection gives -1 and is skipped.
                if (index != -1)
                {
                    m_FirePanels.RemoveAt(index);
                }
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Creates the configuration files for the controller card, it takes the configFolder and panelver one for new format
        /// when writing config files
        /// </summary>
        /// <param name="configFolder"></param>
        /// <param name="panelVer"></param>
        internal bool CreateConfigFiles(string configFolder, double panelVer)
        {
            // Files are written in the order below and each step replaces result, so the value
            // returned is the last one assigned, from the loop device step; the control matrix and
            // zone steps return nothing.
            var result = false;
            result = CreateConfigFiles_BreakOutNetworkInfo(configFolder);

            // text names only for networked systems.
            if (FirePanel.CurrentPanel.NetworkType != 0)
            {
                // Network text goes out only when the current panel has a network type.
                result = CreateConfigeFiles_BreakOutNetworkText(configFolder);
            }

            //create the display filtering file
            if (panelVer >= 1.11)
            {
                // Display filtering, like maintenance info further down, needs version 1.11 or
                // later. Example: a 1.10 panel gets neither file.
                result = CreateConfigFiles_BreakOutDisplayFiltering(configFolder);
            }

            // The current panel's entry in the collection supplies the per-panel settings; with no
            // match only the network files above are written.
            var panel = m_FirePanels.FirstOrDefault(i => i.PanelID == FirePanel.CurrentPanel.PanelID &&
                                                         i.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (panel == null)
                return result;
            
            result = CreateConfigFiles_BreakOutGenericPanelOptions(panel, configFolder, panelVer);

            result = CreateConfigFiles_BreakOutPanelText(panel, configFolder);

            result = CreateConfigFiles_BreakOutCommsOptions(panel, configFolder, panelVer);

            result = CreateConfigFiles_BreakOutRemoteFireOptions(panel, configFolder, panelVer);

            result = CreateConfigFiles_BreakOutToneVolumeOptions(panel, configFolder);

            result = CreateConfigFiles_BreakOutTimeOfDayOptions(panel, configFolder, panelVer);

            result = CreateConfigFiles_BreakOutSoftKeyOptions(panel, configFolder, panelVer);

            // Virtual outputs need 1.07 and gas profiles 1.09, so a 1.08 panel gets the virtual
            // output files but no GasInterfaceProfile.cfg.
            if (panelVer >= 1.07)
            {
                result = CreateConfigFiles_BreakOutVirtualOutputOptions(panel, configFolder, panelVer);

                result = CreateConfigFiles_BreakOutVirtualOutputText(panel, configFolder);
            }

            if (panelVer >= 1.09)
            {
                result = CreateConfigFiles_BreakOutGasProfileSettings(panel, configFolder, panelVer);
            }

            if (panelVer >= 1.11)
            {
                result = CreateConfigFiles_BreakOutMaintenanceInfo(configFolder);
            }

            // The control matrix and zone files are written by their own managers into the same
            // folder.
            CreateConfigFiles_BreakOutControlMatrixRules(configFolder, panelVer);

            result = CreateConfigFiles_BreakOutLoopDevicesAndDeviceText(configFolder, panelVer);

            CreateConfigFiles_BreakOutZones(configFolder, panelVer);

            return result;
        }

        private bool CreateConfigFiles_BreakOutNetworkInfo(string configFolder)
        {
            var result = false;
            // The header carries the current panel's address; an NC file is the one
            // ReadConfigFiles checks against the current address.
            var temp = FirePanel.CurrentPanel.Address;
            // 125 records of 16 bytes, major 1, minor 0.
            GetCfHeaderInfo("Network Info", "NC", 16, 125, temp, 1, 0);
            int offset = 0;
            string sName = String.Empty;
            // 16 bytes, 125 records
            var buffer = new byte[2000];
            // One record per address 1 to 125, in address order, so the record at zero-based
            // position k belongs to address k + 1.
            for (byte i = 1; i < 126; i++)
            {
                var thisNode = NetworkSettings.FirstOrDefault(nodeItem => nodeItem.Address == i);
                if (thisNode == null)
                {
                    // Addresses without a node still get a placeholder marked as not existing, so
                    // the file always has 125 records.
                    thisNode = new NetworkNode(i, NetworkNode.NodeTypes.Null, sName) {Exists = false};
                    // The placeholder for address 101 gets its own type name.
                    if (i == 101)
                    {
                        thisNode.TypeName = "NGU";
                    }
                }

                // Each node's buffer must hold at least 16 bytes; exactly 16 are copied.
                Buffer.BlockCopy(thisNode.GetDataBuffer(), 0, buffer, offset, 16);
                offset += 16;
            }
            // 2000 data bytes = 125 records × 16 bytes.
            var merge = MergeDataBufferWidthHeaderInfo(2000, buffer, 125);
            result = WriteConfigFile(merge, configFolder, "NetworkConfiguration.cfg", merge.Length);
            // Clearing the shared header leaves no stale description or version bytes for the next
            // writer.
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigeFiles_BreakOutNetworkText(string configFolder)
        {
            var result = false;
            var temp = FirePanel.CurrentPanel.Address;
            GetCfHeaderInfo("Network Text", "NT", 66, 125, temp, 1, 0);
            int offset = 0;
            // 8250 data bytes = 125 records × 66 bytes.
            var buffer = new byte[8250];
            for (byte i = 1; i < 126; i++)
            {
                var thisNode = NetworkSettings.FirstOrDefault(nodeItem => nodeItem.Address == i);
                if (thisNode != null)
                {
                    Buffer.BlockCopy(thisNode.GetTxtDataBuffer(), 0, buffer, offset, 66);                      
                }
                // The offset advances outside the if, so addresses without a node keep 66 zero
                // bytes and every record stays at the position of its address.
                offset += 66;
            }
            var merge = MergeDataBufferWidthHeaderInfo(8250, buffer, 125);

            result = WriteConfigFile(merge, configFolder, "NetworkText.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutGenericPanelOptions(FirePanel item, string configFolder, double panelVer)
        {
            // Record length and header minor version by firmware: up to 1.08 82 bytes minor 1;
            // 1.09 and 1.10 83 minor 2; 1.11 93 minor 4; 1.12 95 minor 6; 1.13 98 minor 8; 1.14 97
            // minor 7; 1.15 to 1.21 99 minor 9. All use major 1.
            var buufferLength = 82;
            // The exact-version cases below match through IsEqualTo with this 1e-05 epsilon rather
            // than with ==.
            var epsilon = new RealExtensions.Epsilon(1e-05);
            if (panelVer <= 1.08)
            {
                // No zone referencing, mimicry,
                buufferLength = 82;
                GetCfHeaderInfo("Panel Options", "GP", (byte)buufferLength, 1, 0, 1, 1);
            }

            if (panelVer.IsEqualTo(1.09, epsilon) || panelVer.IsEqualTo(1.10, epsilon))
            {
                buufferLength = 83;
                GetCfHeaderInfo("Panel Options", "GP", (byte)buufferLength, 1, 0, 1, 2);
            }

            if (panelVer.IsEqualTo(1.11, epsilon))
            {
                buufferLength = 93;
                GetCfHeaderInfo("Panel Options", "GP", (byte)buufferLength, 1, 0, 1, 4);
            }

            if (panelVer.IsEqualTo(1.12, epsilon))
            {
                buufferLength = 95;
                GetCfHeaderInfo("Panel Options", "GP", (byte)buufferLength, 1, 0, 1, 6);
            }

            if (panelVer.IsEqualTo(1.14, epsilon))
            {
                buufferLength = 97;
                GetCfHeaderInfo("Panel Options", "GP", (byte)buufferLength, 1, 0, 1, 7);
            }

            if (panelVer.IsEqualTo(1.13, epsilon))
            {
                buufferLength = 98;
                GetCfHeaderInfo("Panel Options", "GP", (byte)buufferLength, 1, 0, 1, 8);
            }

            if (panelVer.IsEqualTo(1.15, epsilon) ||
                panelVer.IsEqualTo(1.16, epsilon) ||
                panelVer.IsEqualTo(1.17, epsilon) ||
                panelVer.IsEqualTo(1.18, epsilon) ||
                panelVer.IsEqualTo(1.19, epsilon) ||
                panelVer.IsEqualTo(1.20, epsilon) ||
                panelVer.IsEqualTo(1.21, epsilon))
            {
                buufferLength = 99;
                GetCfHeaderInfo("Panel Options", "GP", (byte)buufferLength, 1, 0, 1, 9);
            }

            var length = buufferLength;
            // PanelSettings lays out the record for the current panel type at the chosen length.
            var buffer = item.PanelSettings.GetDataBuffer(FirePanel.CurrentPanel.PanelType, (byte)buufferLength);

            // From 93 bytes the access key is written into the same buffer, through a new
            // PanelAccessKeySecurity; the reader takes it back at minor version 4 and above.
            if (buufferLength >= 93)
            {
                PanelAccessKeySecurity = new PanelAccessKeyVM();
                buffer = PanelAccessKeySecurity.PanelAccessKey.GetDataBuffer(buffer);
            }

            // From 97 bytes (1.13 to 1.21) maintenance info is also written into the buffer; the
            // reader takes it at major 1, minor 7 and above.
            if (buufferLength >= 97)
            {
                var maintInfo = new MaintenanceInfoVm();
                buffer = maintInfo.GetDataBuffer(buffer);
            }

            // length is the record size chosen above, and the buffer returned must hold at least
            // that many bytes.
            var merge = MergeDataBufferWidthHeaderInfo(length, buffer, 1);
            var result = WriteConfigFile(merge, configFolder, "PanelSettings.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutPanelText(FirePanel item, string configFolder)
        {
            // One 66-byte record with the panel description, major 1, minor 0, address 0.
            GetCfHeaderInfo("Panel Text", "PT", 66, 1, 0, 1, 0);
            var buffer = item.PanelSettings.GetDescriptionBuffer(66);
            var merge = MergeDataBufferWidthHeaderInfo(66, buffer, 1);
            var result = WriteConfigFile(merge, configFolder, "LocalPanelText.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutCommsOptions(FirePanel item, string configFolder, double panelVer)
        {
            // The record size stays 69; only the minor version changes, 0 before 1.06 and 1 from
            // 1.06, and CommsCardSetting formats the record for panelVer.
            if (panelVer < 1.06)
            {
                GetCfHeaderInfo("Comms Options", "CO", 69, 1, 0, 2, 0);
            }                
            else
            {
                GetCfHeaderInfo("Comms Options", "CO", 69, 1, 0, 2, 1);
            }
            var buffer = item.CommsCardSetting.GetDataBuffer(69, panelVer);
            var merge = MergeDataBufferWidthHeaderInfo(69, buffer, 1);
            var result = WriteConfigFile(merge, configFolder, "CommsOptions.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutRemoteFireOptions(FirePanel item, string configFolder, double panelVer)
        {
            // The 21 set here is replaced by GetRecordSize before it is used.
            var length = (byte)21;
            var size = length; 

            // Header minor version: below 1.06 it is 1, 1.06 to 1.11 it is 2, above 1.11 and below
            // 1.17 it is 3, from 1.17 it is 4; major 2 throughout. Example: 1.17 gives a 23-byte
            // record with minor 4.
            length = GetRecordSize(panelVer);
            size = length;
            if (panelVer < 1.06)
            {
                GetCfHeaderInfo("Remote Fire", "RF", length, 1, 0, 2, 1);
            }
            else if (panelVer >= 1.06 && panelVer <= 1.11)
            {
                GetCfHeaderInfo("Remote Fire", "RF", length, 1, 0, 2, 2);
            }
            else if (panelVer > 1.11 && panelVer < 1.17)
            {
                GetCfHeaderInfo("Remote Fire", "RF", length, 1, 0, 2, 3);
            }
            else if (panelVer >= 1.17)
            {
                GetCfHeaderInfo("Remote Fire", "RF", length, 1, 0, 2, 4);
            }
            var buffer = item.VdSCardSettings.GetDataBuffer(length, panelVer);
            var merge = MergeDataBufferWidthHeaderInfo(size, buffer, 1);
            var result = WriteConfigFile(merge, configFolder, "RemoteFireOptions.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private byte GetRecordSize(double panelVersion)
        {
            // 22 bytes for every version below 1.17 and 23 from 1.17; the middle branch keeps 22.
            byte length = 22;
            if (panelVersion > 1.11 && panelVersion < 1.17)
            {
                length = 22; 
            }
            else if (panelVersion >= 1.17)
            {
                length = 23; 
            }
            return length;
        }

        private bool CreateConfigFiles_BreakOutAutomaticTestOptions(FirePanel item, string configFolder)
        {
            // One 7-byte record, major 0, minor 0.
            GetCfHeaderInfo("Automatic Test", "AT", 7, 1, 0, 0, 0);
            var buffer = item.AutoTestOptions.GetDataBuffer();
            var merge = MergeDataBufferWidthHeaderInfo(7, buffer, 1);
            var result = WriteConfigFile(merge, configFolder, "AutomaticTest.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutPulseOptions(FirePanel item, string configFolder)
        {
            // One 3-byte record, major 1, minor 0.
            GetCfHeaderInfo("Pulse Options", "PU", 3, 1, 0, 1, 0);
            var buffer = item.PulseOptions.GetDataBuffer();
            var merge = MergeDataBufferWidthHeaderInfo(3, buffer, 1);
            var result = WriteConfigFile(merge, configFolder, "PulseOptions.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutToneVolumeOptions(FirePanel item, string configFolder)
        {
            // Eight 4-byte programs, major 1, minor 1; the reader uses 4-byte records only for
            // minor 1.
            GetCfHeaderInfo("Tone/Volume", "TV", 4, 8, 0, 1, 1);
            var offset = 0;
            var buffer = new byte[8 * 4];
            // Each program fills the next 4 bytes; more than eight programs would run past the
            // 32-byte buffer and make BlockCopy throw.
            foreach (var tvProgram in item.TVPrograms)
            {
                var programBytes = tvProgram.GetDataBuffer(4);
                Buffer.BlockCopy(programBytes, 0, buffer, offset, 4);
                offset += 4;
            }
            var merge = MergeDataBufferWidthHeaderInfo((8 * 4), buffer, 8);
            var result = WriteConfigFile(merge, configFolder, "ToneVolumeProgram.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutTimeOfDayOptions(FirePanel item, string configFolder, double panelVer)
        {
            // From 1.11 the record grows from 20 to 23 bytes and the minor version from 0 to 1,
            // matching what the reader picks by minor version. Example: 1.11 gives 10 × 23 = 230
            // data bytes and a 259-byte file.
            var recordSize = panelVer >= 1.11 ? (byte)23 : (byte)20;
            var minorVersion = panelVer >= 1.11 ? (byte)1 : (byte)0;
            var size = 10*recordSize;
            GetCfHeaderInfo("Time of Day", "TD", recordSize, 10, 0, 1, minorVersion);
            var offset = 0;
            var buffer = new byte[size];
            foreach (var todProgram in item.TODPrograms)
            {
                var programBytes = todProgram.GetDataBuffer(recordSize);
                Buffer.BlockCopy(programBytes, 0, buffer, offset, recordSize);
                offset += recordSize;
            }
            var merge = MergeDataBufferWidthHeaderInfo(size, buffer, 10);
            var result = WriteConfigFile(merge, configFolder, "TimeOfDayProgram.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutSoftKeyOptions(FirePanel item, string configFolder, double panelVer)
        {
            // Four keys per file: 5-byte records below 1.07 (minor 0, or minor 1 when panelVer is
            // exactly 1.06), and 98-byte records with major 2 from 1.07.
            byte recordSize = 5;
            if (panelVer < 1.06)
            {
                GetCfHeaderInfo("Soft Key Options", "SK", recordSize, 4, 0, 1, 0);
            }
            // Equals is an exact double comparison, so only a value that is exactly 1.06 takes
            // this branch.
            if (panelVer.Equals(1.06))
            {
                GetCfHeaderInfo("Soft Key Options", "SK", recordSize, 4, 0, 1, 1);
            }
            if (panelVer >= 1.07)
            {
                recordSize = 98;
                GetCfHeaderInfo("Soft Key Options", "SK", recordSize, 4, 0, 2, 0);
            } 
            var offset = 0;
            // 4 × 5 = 20 or 4 × 98 = 392 data bytes.
            var size = 4 * recordSize;
            var buffer = new byte[size];
            foreach (var softKey in item.SoftKeys)
            {
                var programBytes = softKey.GetDataBuffer(recordSize, panelVer);
                Buffer.BlockCopy(programBytes, 0, buffer, offset, recordSize);
                offset += recordSize;        
            }
            var merge = MergeDataBufferWidthHeaderInfo(size, buffer, 4);
            var result = WriteConfigFile(merge, configFolder, "SoftKeyOptions.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutVirtualOutputOptions(FirePanel item, string configFolder, double panelVer)
        {
            // 512 records of 4 bytes, major 1, minor 0; each virtual output encodes itself using
            // the panel's network-zone setting.
            GetCfHeaderInfo("Virtual Output", "VO", 4, 512, 0, 1, 0);

            var offset = 0;
            var buffer = new byte[2048];
            // Records are written in collection order, not by VopID; more than 512 outputs would
            // run past the 2048-byte buffer.
            foreach (VirtualOutput vop in item.Vops)
            {
                var programBytes = vop.GetDataBuffer(4, panelVer, item.PanelSettings.UseNetworkZones);
                Buffer.BlockCopy(programBytes, 0, buffer, offset, 4);
                offset += 4;    // Increment by the record size
            }
            var merge = MergeDataBufferWidthHeaderInfo(2048, buffer, 512);
            var result = WriteConfigFile(merge, configFolder, "VirtualOutputConfig.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutVirtualOutputText(FirePanel item, string configFolder)
        {
            // 512 records of 66 bytes (33792 in all), placed by VopID: id n lands at offset (n -
            // 1) × 66, and ids without an output stay zero.
            GetCfHeaderInfo("Virtual O/P Text", "VT", 66, 512, 0, 1, 0);
            var offset = 0;
            var buffer = new byte[33792];

            for (int i = 1; i < 513; i++)
            {
                var virtualOutput = item.Vops.FirstOrDefault(vOutput => vOutput.VopID == i);
                if (virtualOutput != null)
                {
                    Buffer.BlockCopy(virtualOutput.GetTxtDataBuffer(), 0, buffer, offset, 66);
                }
                offset += 66;
            }

            var merge = MergeDataBufferWidthHeaderInfo(33792, buffer, 512);
            var result = WriteConfigFile(merge, configFolder, "VirtualOutputText.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutGasProfileSettings(FirePanel item, string configFolder, double panelVer)
        {
            // Ten 27-byte gas profiles, major 1, minor 0, 270 data bytes.
            var recordsize = 27;
            GetCfHeaderInfo("Gas I/F Program ", "GI", (byte)recordsize, 10, 0, 1, 0);
            var offset = 0;
            var buffer = new byte[10 * recordsize];
            foreach (var profile in item.GasProfies)
            {
                var programBytes = profile.GetDataBuffer(recordsize, panelVer);
                Buffer.BlockCopy(programBytes, 0, buffer, offset, recordsize);
                offset += recordsize;
            }

            var merge = MergeDataBufferWidthHeaderInfo((10 * recordsize), buffer, 10);
            var result = WriteConfigFile(merge, configFolder, "GasInterfaceProfile.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        private bool CreateConfigFiles_BreakOutDisplayFiltering(string configFolder)
        {
            // One 192-byte record split into three 64-byte areas: panel filters from offset 0,
            // zone filters from 64, control event filters from 128.
            GetCfHeaderInfo("Display Filter ", "DF", 192, 1, 0, 1, 0);
            var buffer = new byte[192];
            var displayFilters = new PanelFilteringVm();

            #region Panel Filtering

            var offset = 0;

            // Each filter takes 4 bytes, RangeFrom then RangeTo as big-endian 16-bit values, so 16
            // filters fit in an area. Example: a panel filter from 5 to 12 writes 00 05 00 0C at
            // offset 0.
            foreach (
                var item in displayFilters.FiltersList.Where(x => x.DisplayFilterType == DisplayFilterType.Panel))
            {
                var tempBufferRangeFrom = CastIntIntoByteArrayLengthTwoBytes(item.RangeFrom);
                Buffer.BlockCopy(tempBufferRangeFrom, 0, buffer, offset, 2);
                offset += 2;

                var tempBufferRangeTo = CastIntIntoByteArrayLengthTwoBytes(item.RangeTo);
                Buffer.BlockCopy(tempBufferRangeTo, 0, buffer, offset, 2);
                offset += 2;
            }

            #endregion

            #region Zone Filtering

            // The offset is reset per area, so an area with fewer filters keeps zero bytes, which
            // the reader skips because their RangeTo is 0.
            offset = 64;

            foreach (
                var item in displayFilters.FiltersList.Where(x => x.DisplayFilterType == DisplayFilterType.Zone))
            {
                var tempBufferRangeFrom = CastIntIntoByteArrayLengthTwoBytes(item.RangeFrom);
                Buffer.BlockCopy(tempBufferRangeFrom, 0, buffer, offset, 2);
                offset += 2;

                var tempBufferRangeTo = CastIntIntoByteArrayLengthTwoBytes(item.RangeTo);
                Buffer.BlockCopy(tempBufferRangeTo, 0, buffer, offset, 2);
                offset += 2;
            }

            #endregion

            #region Control Event Filtering

            // In this last area a 17th filter would copy past byte 191 and throw.
            offset = 128;

            foreach (
                DisplayFilter item in
                    displayFilters.FiltersList.Where(
                        x => x.DisplayFilterType == DisplayFilterType.ControlEvent))
            {
                var tempBufferRangeFrom = CastIntIntoByteArrayLengthTwoBytes(item.RangeFrom);
                Buffer.BlockCopy(tempBufferRangeFrom, 0, buffer, offset, 2);
                offset += 2;

                var tempBufferRangeTo = CastIntIntoByteArrayLengthTwoBytes(item.RangeTo);
                Buffer.BlockCopy(tempBufferRangeTo, 0, buffer, offset, 2);
                offset += 2;
            }

            #endregion

            var merge = MergeDataBufferWidthHeaderInfo(192, buffer, 1);
            var result = WriteConfigFile(merge, configFolder, "DisplayFiltering.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }

        /// <summary>
        /// Writes the control matrix rules through ControlMatrixManager for the current panel's id,
        /// network type and zone mode; it returns nothing, so it cannot change the result of
        /// CreateConfigFiles.
        /// </summary>
        private void CreateConfigFiles_BreakOutControlMatrixRules(string configFolder, double panelVer)
        {
            //get the connection string
            string connString = ConfigurationManager.AppSettings["ConnectionString"];
            //create manager and export the rules
            new ControlMatrixManager(connString, 
                                     FirePanel.CurrentPanel.PanelID, 
                                     FirePanel.CurrentPanel.NetworkType, 
                                     FirePanel.CurrentPanel.PanelSettings.UseNetworkZones).ExportRules(configFolder, panelVer);
        }

        /// <summary>
        /// Loop devices come from pending imported data when ConfigData.UseConfigData is set, and
        /// from the database otherwise, including when ConfigData is null.
        /// </summary>
        private bool CreateConfigFiles_BreakOutLoopDevicesAndDeviceText(string configFolder, double panelVer)
        {
            var loopVm = new LoopVM();

            if (FirePanel.CurrentPanel.ConfigData != null)
            {
                if (FirePanel.CurrentPanel.ConfigData.UseConfigData)
                {
                    loopVm.LoadConfigData();
                }
                else
                {
                    loopVm.LoadLoops();
                }
            }
            else
            {
                loopVm.LoadLoops();
            }

            // From 1.12 sensor references are checked with the normal cursor shown, and the wait
            // cursor is set again afterwards.
            if (panelVer >= 1.12)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                loopVm.CheckSensorReferences();
                Mouse.OverrideCursor = Cursors.Wait;
            }
            
            // Loop 1 is always written, the loop 2 files only when PanelSettings reports two
            // loops; each file needs the previous one to succeed, so the first failure stops the
            // rest.
            var result = loopVm.CreateConfigFile(1, Path.Combine(configFolder, "LoopDevices1.cfg"), panelVer);

            if (result && FirePanel.CurrentPanel.PanelSettings.NumberOfLoops == 2)
            {
                result = loopVm.CreateConfigFile(2, Path.Combine(configFolder, "LoopDevices2.cfg"), panelVer);
            }

            if (result)
            {
                result = loopVm.CreateDtConfigFile(1, Path.Combine(configFolder, "DevicesTextL1.cfg"));
            }

            if (result && FirePanel.CurrentPanel.PanelSettings.NumberOfLoops == 2)
            {
                result = loopVm.CreateDtConfigFile(2, Path.Combine(configFolder, "DevicesTextL2.cfg"));
            }
            return result;
        }

        /// <summary>
        /// Zones come from pending DZ/LZ data when UseConfigData_Z is set and from InitializeZones
        /// otherwise; ZoneViewModel then writes the zone files itself.
        /// </summary>
        private void CreateConfigFiles_BreakOutZones(string configFolder, double panelVer)
        {
            var zpro = new ZoneViewModel();
            if (FirePanel.CurrentPanel.ConfigData != null)
            {
                if (FirePanel.CurrentPanel.ConfigData.UseConfigData_Z)
                {
                    zpro.LoadConfigData();
                }
                else
                {
                    zpro.InitializeZones();
                }
            }
            else
            {
                zpro.InitializeZones();
            }
            zpro.CreateConfigFiles(configFolder, panelVer);
        }

        private bool CreateConfigFiles_BreakOutMaintenanceInfo(string configFolder)
        {
            // One 231-byte record, major 1, minor 0.
            GetCfHeaderInfo("Maintenance Info ", "MI", 231,
                            1, 0, 1, 0);
            var buffer = new byte[231];
            // UTF-16 big-endian, two bytes per character; the four slots start at 0, 58, 116 and
            // 174.
            var encoding = Encoding.BigEndianUnicode;

            var maintInfo = new MaintenanceInfoVm();

            // An empty field becomes "\0", written as two zero bytes, which the reader strips
            // again.
            var str = string.IsNullOrEmpty(maintInfo.CompanyName)
                          ? "\0"
                          : maintInfo.CompanyName;
            var tempBuf = encoding.GetBytes(str);
            // BlockCopy copies the whole encoded string, so each value must fit its slot: up to 29
            // characters for the first three, or it runs into the next field; the last slot holds
            // 57 bytes, and a longer value there throws.
            Buffer.BlockCopy(tempBuf, 0, buffer, 0,
                             tempBuf.Length);

            str = string.IsNullOrEmpty(maintInfo.CompanyTelephone)
                          ? "\0"
                          : maintInfo.CompanyTelephone;
            tempBuf = encoding.GetBytes(str);
            Buffer.BlockCopy(tempBuf, 0, buffer, 58,
                             tempBuf.Length);

            str = string.IsNullOrEmpty(maintInfo.CompanyEmail)
                          ? "\0"
                          : maintInfo.CompanyEmail;
            tempBuf = encoding.GetBytes(str);
            Buffer.BlockCopy(tempBuf, 0, buffer, 116,
                             tempBuf.Length);

            str = string.IsNullOrEmpty(maintInfo.CompanyReference)
                          ? "\0"
                          : maintInfo.CompanyReference;
            tempBuf = encoding.GetBytes(str);
            Buffer.BlockCopy(tempBuf, 0, buffer, 174,
                             tempBuf.Length);

            var merge = MergeDataBufferWidthHeaderInfo(231,
                                                       buffer, 1);
            var result = WriteConfigFile(merge, configFolder, "MaintenanceInfo.cfg", merge.Length);
            Array.Clear(_configHeader, 0, HdrSize);
            return result;
        }



        /// <summary>
        /// Builds header plus records and fills in the checksum. Header bytes 6-28 are copied first
        /// while bytes 0-5 stay zero, the sum is taken over that buffer, and then code and checksum
        /// go in, so the checksum covers description, versions, size, count, address and data but
        /// not the code or itself.
        /// </summary>
        private byte[] MergeDataBufferWidthHeaderInfo(int dataSize, byte[] databuffer, ushort numOfRecords)
        {
            var newBuffer = new byte[HdrSize + dataSize];
            Buffer.BlockCopy(_configHeader, 6, newBuffer, 6,
                             HdrSize - 6);


            // With zero records the data area stays zero.
            if (numOfRecords != 0)
            {
                // Copies dataSize bytes, so databuffer must be at least that long.
                Buffer.BlockCopy(databuffer, 0, newBuffer, HdrSize, dataSize);
            }

            // Example: header bytes summing to 500 plus data summing to 1000 give 1500, stored as
            // 00 00 05 DC.
            var chk = CalculateCheckSum(newBuffer);
            UpdateConfigHeader(chk);
            Buffer.BlockCopy(_configHeader, 0, newBuffer, 0, 6);
            return newBuffer;
        }

        private bool WriteConfigFile(byte[] transmitBuffer, string configFolder, string fileName, int expected)
        {
            var result = true;
            var configFile = Path.Combine(configFolder, fileName);
            // CreateNew throws when the file already exists, so an old file is deleted first; a
            // failing delete is not caught here.
            if (File.Exists(configFile))
            {
                File.Delete(configFile);
            }

            try
            {
                using (var fs = new FileStream(configFile, FileMode.CreateNew))
                using (var w = new BinaryWriter(fs))
                {
                    // Bytes are written one at a time; the using blocks close and flush the file
                    // before the size check below.
                    foreach (var b in transmitBuffer)
                    {
                        w.Write(b);
                    }
                }
            }
            catch (IOException e)
            {
                // An IOException shows the exception type and sets result false, but the finally
                // block decides the final value.
                Microsoft.Windows.Controls.MessageBox.Show(string.Format(ConfigStrings.errWriteFile, e.GetType().Name));
                result = false;
            }
            finally
            {
                // The return value is true whenever the file exists after the attempt, even after
                // an IOException, and false when it does not; other exception types pass on after
                // this block.
                if (File.Exists(configFile))
                {
                    result = true;

                    // Check record count.
                    var temp = new FileInfo(configFile);
                    // expected is the merged buffer's length; a different file size only shows a
                    // message and does not change result.
                    if (temp.Length != expected)
                    {
                        Microsoft.Windows.Controls.MessageBox.Show(string.Format(ConfigStrings.errInvalidRecsize, fileName));
                    }
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        private void GetCfHeaderInfo(string desc, string codeId, byte recSize, ushort numOfRecords, byte address,
                                     byte major, byte minor)
        {
            // The code's two characters are stored as single bytes, so codes must be ASCII.
            _configHeader[0] = (byte)codeId[0];
            _configHeader[1] = (byte)codeId[1];

            var j = 0;
            // The description starts at byte 6; characters past the sixteenth reach byte 22 and
            // beyond, which the assignments below overwrite.
            for (int i = 6; i < desc.Length + 6; i++)
            {
                _configHeader[i] = (byte)desc[j++];
            }

            _configHeader[22] = major;
            _configHeader[23] = minor;
            _configHeader[24] = recSize;
            // Record count is stored big-endian: 512 gives 02 00.
            _configHeader[25] = (byte)(numOfRecords >> 8);
            _configHeader[26] = (byte)(numOfRecords & 0xFF);
            _configHeader[27] = address;
            // Byte 28 is always 0 on write; ReadConfigFiles reads it back as a loop number.
            _configHeader[28] = 0;
        }

        private void UpdateConfigHeader(uint chkSum)
        {
            var str = String.Format("{0:X}", chkSum);
            // Checksum bytes 2-5 are stored most significant first.
            _configHeader[2] = (byte)(chkSum >> 24);
            _configHeader[3] = (byte)((chkSum >> 16) & 0xFFu);
            _configHeader[4] = (byte)((chkSum >> 8) & 0xFFu);
            _configHeader[5] = (byte)(chkSum & 0xFFu);
        }

        private uint CalculateCheckSum(byte[] data)
        {
            uint sum = 0;
            // Plain unsigned sum of every byte, including the code and checksum bytes that are
            // still zero at this point.
            sum = data.Aggregate(sum, (current, b) => (current + b));
            return sum;
        }

        /// <summary>
        /// Reads specified config file merging.
        /// </summary>
        /// <param name="fileName">The file to be read.</param>
        /// <param name="overwrite">boolean</param>
        /// <returns>true if successful; otherwise false.</returns>
        internal bool ReadConfigFiles(string fileName, bool overwrite)
        {
            // Reads one .cfg file into memory, parses its header and hands the records to
            // SetPanelOptions; overwrite suppresses the node address question for NC files.
            var result = true;
            MemoryStream ms = null;
            var configFile = new FileInfo(fileName);
            try
            {
                // A missing file returns false with no message; an IOException while reading shows
                // its message and returns false.
                if (configFile.Exists)
                {
                    ms = new MemoryStream((int)configFile.Length);
                    ms.Write(File.ReadAllBytes(configFile.FullName), 0, (int)configFile.Length);
                }
                else
                {
                    return false;
                }
            }
            catch (IOException exception)
            {
                Microsoft.Windows.Controls.MessageBox.Show(exception.Message);
                return false;
            }
            var binaryReader = new BinaryReader(ms);
            ms.Position = 0;


            try
            {
                var enc = new ASCIIEncoding();

                // The header parse mirrors GetCfHeaderInfo: 2-byte code, 4 checksum bytes that are
                // read but not checked, 16-byte description, major, minor, record size, two count
                // bytes, address.
                var b = binaryReader.ReadBytes(2);
                var fileCode = enc.GetString(b);

                b = binaryReader.ReadBytes(4);

                b = binaryReader.ReadBytes(16);

                var desc = enc.GetString(b);

                var majorVersion = binaryReader.ReadByte();
                var minorVersion = binaryReader.ReadByte();
                // recCount holds the record size from byte 24, not a count.
                var recCount = binaryReader.ReadByte();

                ushort numOfRecords = 0;

                // The count is big-endian: bytes 02 00 give 512.
                var msb = binaryReader.ReadByte();
                numOfRecords = binaryReader.ReadByte();
                numOfRecords += (ushort)(msb << 8);

                var address = binaryReader.ReadByte();

                if (IsValidFileCode(fileCode))
                {
                    // Only an NC file whose address differs from the current panel's, and only
                    // when overwrite is false, asks the user; No returns false and the file is not
                    // applied.
                    if ((address != FirePanel.CurrentPanel.Address) && (!overwrite) && (fileCode.Equals("NC")))
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                        var msg = String.Format(ConfigStrings.errNodeMismatch1, address) + Environment.NewLine;
                        msg += String.Format(ConfigStrings.errNodeMismatch2, FirePanel.CurrentPanel.Address);
                        msg += Environment.NewLine + ConfigStrings.msgProceed;
                        if (MessageBox.Show(msg, ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        {
                            result = false;
                            return result;
                        }
                        Mouse.OverrideCursor = Cursors.Wait;
                    }

                    // Byte 28 follows the address; for DT and DD files the file name decides the
                    // loop instead: a '1' gives loop 1 and a '2' gives loop 2, and a name with
                    // both ends up as 2.
                    var loopNum = binaryReader.ReadByte();
                    if (fileCode.Equals("DT") || fileCode.Equals("DD"))
                    {
                        if (configFile.Name.IndexOf('1') != -1)
                        {
                            loopNum = 1;
                        }
                        if (configFile.Name.IndexOf('2') != -1)
                        {
                            loopNum = 2;
                        }
                    }
                    var recSize = recCount;
                    // Data length is record size times count, e.g. 16 × 125 = 2000 for an NC file;
                    // ReadBytes returns fewer bytes if the file is shorter, without throwing.
                    var bufferLen = recCount * numOfRecords;
                    var databuffer = binaryReader.ReadBytes(bufferLen);
                    // The header's record size is passed on so the breakouts can step through
                    // records of the size the file declares.
                    SetPanelOptions(databuffer, numOfRecords, fileCode, majorVersion, minorVersion, loopNum, recSize);
                }
                else
                {
                    // An unknown code shows the corrupted-file message and leaves the cursor at
                    // Wait again afterwards.
                    Mouse.OverrideCursor = Cursors.Arrow;
                    Microsoft.Windows.Controls.MessageBox.Show(String.Format(ConfigStrings.errFileCorrupted1, configFile.Name) + Environment.NewLine +
                                      ConfigStrings.errFileCorrupted2);
                    Mouse.OverrideCursor = Cursors.Wait;
                }
            }
            catch (EndOfStreamException e)
            {
                // A header cut short makes ReadByte throw EndOfStreamException; the failure is
                // then reported on the console only and false is returned.
                Console.WriteLine("{0} caught and ignored. Using default values.", e.GetType().Name);
                binaryReader.Close();
                result = false;
            }
            finally
            {
                binaryReader.Close();
            }
            return result;
        }

        private bool IsValidFileCode(string fileCode)
        {
            var fileIsvalid = false;

            // Exactly the 19 codes SetPanelOptions handles; anything else is written to the
            // console and rejected.
            switch (fileCode)
            {
                case "CE":
                case "NC":
                case "NT":
                case "CO":
                case "RF":
                case "PT":
                case "GP":
                case "TV":
                case "TD":
                case "SK":
                case "VO":
                case "VT":
                case "GI":
                case "DF":
                case "MI":
                case "DZ":
                case "LZ":
                case "DD":
                case "DT":
                    fileIsvalid = true;
                    break;
                default:
                    System.Console.WriteLine(fileCode);
                    break;
            }

            return fileIsvalid;
        }

        private void SetPanelOptions(byte[] databuffer, ushort numOfRecords, string fileCode, byte majorVer,
                                     byte minorVer, byte loopNum, byte recSize)
        {
            FirePanel item;
            // Networked panels are matched by address and network type, standalone panels by
            // PanelID and network type.
            if (FirePanel.CurrentPanel.NetworkType != 0)
            {
                item = m_FirePanels.FirstOrDefault(i => i.Address == FirePanel.CurrentPanel.Address &&
                                                        i.NetworkType == FirePanel.CurrentPanel.NetworkType);
            }
            else
            {
                item = m_FirePanels.FirstOrDefault(i => i.PanelID == FirePanel.CurrentPanel.PanelID &&
                                                        i.NetworkType == FirePanel.CurrentPanel.NetworkType);
            }

            // With no matching panel nothing is applied, not even for the codes that do not use
            // item.
            if (item == null)
            {
                return;
            }

            // CE, DD, DT, DZ and LZ fill the current panel's ConfigData for a later save; DF and
            // MI update this view model; the other codes change the matched panel or the network
            // nodes directly.
            switch (fileCode)
            {
                case "CE":
                    SetPanelOptions_BreakoutControlMatrix(databuffer, numOfRecords, majorVer, minorVer, recSize);
                    break;
                case "DD":
                    SetPanelOptions_BreakoutDeviceData(databuffer, numOfRecords, majorVer, minorVer, loopNum);
                    break;
                case "DT":
                    SetPanelOptions_BreakoutDeviceText(databuffer, numOfRecords, majorVer, minorVer, loopNum);
                    break;
                case "DZ":
                    SetPanelOptions_BreakOutDetectionZoneText(databuffer, numOfRecords, recSize);
                    break;
                case "LZ":
                    SetPanelOptions_BreakOutLocalZoneDetails(databuffer, numOfRecords, recSize);
                    break;
                case "GP":
                    SetPanelOptions_BreakOutGenericPanelOptions(item, databuffer, majorVer, minorVer, recSize);
                    break;
                case "PT":
                    SetPanelOptions_BreakoutPanelText(item, databuffer);
                    break;
                case "GI":
                    SetPanelOptions_BreakoutGasInterfaceProfile(item, databuffer, numOfRecords, majorVer, minorVer, recSize);
                    break;
                case "CO":
                    SetPanelOptions_BreakoutCommsOptions(item, databuffer, majorVer, minorVer);
                    break;
                case "RF":
                    SetPanelOptions_BreakoutRemoteFireOptions(item, databuffer, majorVer, minorVer);
                    break;
                case "TV":
                    SetPanelOptions_BreakoutSounderPatternProgramSetup(item, databuffer, numOfRecords, majorVer, minorVer);
                    break;
                case "TD":
                    SetPanelOptions_BreakOutTimeOfDayConfiguration(item, databuffer, numOfRecords, majorVer, minorVer);
                    break;
                case "SK":
                    SetPanelOptions_BreakOutSoftKeyOptions(item, databuffer, numOfRecords, majorVer, minorVer, recSize);
                    break;
                case "VO":
                    SetPanelOptions_BreakOutVirtualOutputConfiguration(item, databuffer, numOfRecords, majorVer, minorVer, recSize);
                    break;
                case "VT":
                    SetPanelOptions_BreakOutVirtualOutputTextInformation(item, databuffer, numOfRecords);
                    break;
                case "NC":
                    SetPanelOptions_BreakOutNetworkConfiguration(item, databuffer, numOfRecords);
                    break;
                case "NT":
                    SetPanelOptions_BreakOutNetworkText(item, databuffer, numOfRecords);
                    break;
                case "DF":
                    SetPanelOptions_BreakOutDisplayFiltering(databuffer);
                    break;
                case "MI":
                    SetPanelOptions_BreakOutMaintenanceInfo(databuffer);
                    break;
            }
        }

        #region SetPanelOptions_Breakout

        private void SetPanelOptions_BreakoutControlMatrix(byte[] databuffer, ushort numOfRecords, byte majorVer, byte minorVer, byte recSize)
        {
            // Does nothing when the current panel has no ConfigData.
            if (FirePanel.CurrentPanel.ConfigData != null)
            {
                // delete control matrix data - release memory.

                // to get garbage collection to release the memory,
                // we overwrite the current data with the new data,
                // thereby dereferencing the old data.
                var len = databuffer.Length;
                // The old buffer is zeroed before Array.Resize, which makes a new array of the
                // incoming length and copies the zeroed contents over; BlockCopy then overwrites
                // all of it.
                if (FirePanel.CurrentPanel.ConfigData.CeDataBuffer != null)
                {
                    var oldLen = FirePanel.CurrentPanel.ConfigData.CeDataBuffer.Length;
                    Array.Clear(FirePanel.CurrentPanel.ConfigData.CeDataBuffer, 0, oldLen);
                }
                // Resize takes the buffer by ref, so CeDataBuffer is a field; a null buffer simply
                // gets a new array.
                Array.Resize<byte>(ref FirePanel.CurrentPanel.ConfigData.CeDataBuffer, len);
               
                // now copy the data from the textual config rules to the buffer
                Buffer.BlockCopy(databuffer, 0, FirePanel.CurrentPanel.ConfigData.CeDataBuffer, 0, len);

                // set control matrix config data version
                FirePanel.CurrentPanel.ConfigData.CbeMajor = majorVer;
                FirePanel.CurrentPanel.ConfigData.CbeMinor = minorVer;

                // set control matrix config data rule and record size.
                FirePanel.CurrentPanel.ConfigData.CbeRecSize = recSize;
                // SavePanelConfig and ReadCfgFromPanel use these values together with the buffer.
                FirePanel.CurrentPanel.ConfigData.CbeNumOfRecs = numOfRecords;

                // Marks the rules as pending, for validation in ReadCfgFromPanel and translation
                // in SavePanelConfig.
                FirePanel.CurrentPanel.ConfigData.UseConfigData_Ce = true;
            }
        }

        private void SetPanelOptions_BreakoutDeviceData(byte[] databuffer, ushort numOfRecords, byte majorVer, byte minorVer, byte loopNum)
        {
            if (FirePanel.CurrentPanel.ConfigData != null)
            {
                // loopNum 0, from a file whose byte 28 is 0 and whose name has no '1' or '2', is
                // ignored.
                if (loopNum > 0)
                {
                    FirePanel.CurrentPanel.ConfigData.ReadDataFile(databuffer, numOfRecords, majorVer, minorVer, loopNum);
                    // Flags pending loop data for SavePanelConfig and the loop device export.
                    FirePanel.CurrentPanel.ConfigData.UseConfigData = true;
                }
            }
        }

        private void SetPanelOptions_BreakoutDeviceText(byte[] databuffer, ushort numOfRecords, byte majorVer, byte minorVer, byte loopNum)
        {
            if (FirePanel.CurrentPanel.ConfigData != null)
            {
                if (loopNum > 0)
                {
                    FirePanel.CurrentPanel.ConfigData.ReadTextDataFile(databuffer, numOfRecords, majorVer, minorVer, loopNum);
                    // Text records set the same pending flag as device data.
                    FirePanel.CurrentPanel.ConfigData.UseConfigData = true;
                }
            }
        }

        private void SetPanelOptions_BreakOutDetectionZoneText(byte[] databuffer, ushort numOfRecords, byte recSize)
        {
            // Only a successful parse flags zone data as pending.
            if (FirePanel.CurrentPanel.ConfigData.ReadZoneTxtDataFile(databuffer, numOfRecords, recSize))
            {
                FirePanel.CurrentPanel.ConfigData.UseConfigData_Z = true;
            }
        }

        private void SetPanelOptions_BreakOutLocalZoneDetails(byte[] databuffer, ushort numOfRecords, byte recSize)
        {
            if (FirePanel.CurrentPanel.ConfigData != null)
            {
                // Same pending flag as zone text; the result of ReadZoneDataFile decides it.
                if (FirePanel.CurrentPanel.ConfigData.ReadZoneDataFile(databuffer, numOfRecords, recSize))
                {
                    FirePanel.CurrentPanel.ConfigData.UseConfigData_Z = true;
                }
            }
        }

        private FirePanel SetPanelOptions_BreakOutGenericPanelOptions(FirePanel item, byte[] databuffer, byte majorVer, byte minorVer, byte recSize)
        {
            // The header's record size tells UpdatePanelSettings which layout the file uses.
            item.PanelSettings.UpdatePanelSettings(databuffer, majorVer, minorVer, recSize);
            item.HasChanged = true;

            // Minor 4 and above carry the access key in the same record, as written from 93 bytes
            // up.
            if (minorVer >= 4)
            {
                PanelAccessKeySecurity = new PanelAccessKeyVM();
                PanelAccessKeySecurity.PanelAccessKey.LoadFromDataBuffer(databuffer);
            }

            // Major 1 with minor 7 and above carries maintenance info, which goes into ConfigData
            // and is flagged with UseConfigDataMaintInfo; item.ConfigData must exist.
            if ((majorVer == 1) && (minorVer >= 7))
            {
                item.ConfigData.LoadFromDataBuffer(databuffer);
                item.ConfigData.UseConfigDataMaintInfo = true;
            }
            return item;
        }
        private FirePanel SetPanelOptions_BreakoutPanelText(FirePanel item, byte[] databuffer)
        {
            item.PanelSettings.UpdatePanelText(databuffer);
            // The collection entry's Description is copied from the decoded panel text.
            item.Description = item.PanelSettings.Description;
            item.HasChanged = true;
            return item;
        }

        private FirePanel SetPanelOptions_BreakoutGasInterfaceProfile(FirePanel item, byte[] databuffer, ushort numOfRecords, byte majorVer, byte minorVer, byte recSize)
        {
            // Records go to profiles in collection order, recSize bytes each, until the data runs
            // out, and profiles beyond the data keep their values; a trailing partial record makes
            // BlockCopy throw.
            var counter = 0;
            int totalLength = databuffer.Length;
            foreach (var profile in item.GasProfies)
            {
                if (counter < totalLength)
                {
                    var buffer = new byte[recSize];
                    Buffer.BlockCopy(databuffer, counter, buffer, 0, recSize);
                    profile.UpdateGasProfileSettings(buffer, recSize, majorVer, minorVer);
                    counter += recSize;
                }
            }
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data breakout comms options
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="majorVer">majorVer to set with byte value</param>
        /// <param name="minorVer">minorVer to set with byte value</param>
        private FirePanel SetPanelOptions_BreakoutCommsOptions(FirePanel item, byte[] databuffer, byte majorVer, byte minorVer)
        {
            // CommsCardSetting decodes the layout by version, and HasChanged marks the panel for
            // saving.
            item.CommsCardSetting.UpdateCommsCardOptions(databuffer, majorVer, minorVer);
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data break out remote fire options
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="majorVer">majorVer to set with byte value</param>
        /// <param name="minorVer">minorVer to set with byte value</param>
        private FirePanel SetPanelOptions_BreakoutRemoteFireOptions(FirePanel item, byte[] databuffer, byte majorVer, byte minorVer)
        {
            // VdSCardSettings decodes the layout by version; the record size is not passed on.
            item.VdSCardSettings.UpdateVdSCardOptions(databuffer, majorVer, minorVer);
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data break out automatic test
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        private FirePanel SetPanelOptions_BreakoutAutomaticTest(FirePanel item, byte[] databuffer)
        {
            // A single record, decoded with no version check.
            item.AutoTestOptions.UpdateAutoTestOptions(databuffer);
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data break out pulse..
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="minorVer">minorVer to set with byte value</param>
        private FirePanel SetPanelOptions_BreakoutPulseOptions(FirePanel item, byte[] databuffer, byte minorVer)
        {
            // Only minor version 0 is decoded; other versions leave the pulse options and
            // HasChanged alone.
            if (minorVer == 0)
            {
                item.PulseOptions.UpdatePulseOptions(databuffer);
                item.HasChanged = true;
            }

            return item;
        }

        /// <summary>
        /// Sets the panel options data break out tone and volume programs.
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="numOfRecords">numOfRecords to set with byte value</param>
        /// <param name="majorVer">majorVer to set with byte value</param>
        /// <param name="minorVer">minorVer to set with byte value</param>
        private FirePanel SetPanelOptions_BreakoutSounderPatternProgramSetup(FirePanel item, byte[] databuffer, ushort numOfRecords, byte majorVer, byte minorVer)
        {
            // The record size follows the minor version, not the header: 4 bytes for minor 1, 2
            // bytes otherwise. Example: a minor 1 file of 32 bytes fills eight programs.
            var size = 2;
            if (minorVer == 1)
            {
                size = 4;
            }
            var counter = 0;
            int totalLength = databuffer.Length;
            foreach (var profile in item.TVPrograms)
            {
                if (counter < totalLength)
                {
                    var buffer = new byte[size];
                    Buffer.BlockCopy(databuffer, counter, buffer, 0, size);
                    profile.UpdateTvSettings(buffer, majorVer, minorVer);
                    counter += size;
                }
            }
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data break out time of day configuration
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="numOfRecords">numOfRecords to set with byte value</param>
        /// <param name="majorVer">majorVer to set with byte value</param>
        /// <param name="minorVer">minorVer to set with byte value</param>
        private FirePanel SetPanelOptions_BreakOutTimeOfDayConfiguration(FirePanel item, byte[] databuffer, ushort numOfRecords, byte majorVer, byte minorVer)
        {
            // Minor 0 means 20-byte records and any other minor 23 bytes; the header's record size
            // is not used here.
            var size = minorVer == 0 ? 20 : 23;
            var counter = 0;
            int totalLength = databuffer.Length;
            // Programs beyond the end of the data keep their current settings.
            foreach (TODProgram profile in item.TODPrograms)
            {
                if (counter < totalLength)
                {
                    var buffer = new byte[size];
                    Buffer.BlockCopy(databuffer, counter, buffer, 0, size);
                    profile.UpdateTODSettings(buffer);
                    counter += size;
                }
            }
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data break out soft key configuration.
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="numOfRecords">numOfRecords to set with byte value</param>
        /// <param name="majorVer">majorVer to set with byte value</param>
        /// <param name="minorVer">minorVer to set with byte value</param>
        private FirePanel SetPanelOptions_BreakOutSoftKeyOptions(FirePanel item, byte[] databuffer, ushort numOfRecords, byte majorVer, byte minorVer, byte recSize)
        {
            // Stepped by the header's record size, 5 bytes for older files and 98 from major 2,
            // with records going to keys in collection order.
            var counter = 0;
            int totalLength = databuffer.Length;
            foreach (var softKey in item.SoftKeys)
            {
                if (counter < totalLength)
                {
                    var buffer = new byte[recSize];
                    Buffer.BlockCopy(databuffer, counter, buffer, 0, recSize);
                    softKey.UpdateSofKeySettings(buffer, recSize, majorVer, minorVer);
                    counter += recSize;
                }
            }
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data break out virtual outputs
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="numOfRecords">numOfRecords to set with byte value</param>
        /// <param name="majorVer">majorVer to set with byte value</param>
        /// <param name="minorVer">minorVer to set with byte value</param>
        private FirePanel SetPanelOptions_BreakOutVirtualOutputConfiguration(FirePanel item, byte[] databuffer, ushort numOfRecords, byte majorVer, byte minorVer, byte recSize)
        {
            // Records go to outputs in collection order; decoding depends on the matched panel's
            // UseNetworkZones, which ReadCfgFromPanel sets first by reading PanelSettings.cfg.
            var counter = 0;
            int totalLength = databuffer.Length;
            foreach (var vop in item.Vops)
            {
                if (counter < totalLength)
                {
                    var buffer = new byte[recSize];
                    Buffer.BlockCopy(databuffer, counter, buffer, 0, recSize);
                    vop.UpdateVopSettings(buffer, recSize, item.PanelSettings.UseNetworkZones, majorVer, minorVer);
                    counter += recSize;
                }
            }
            item.HasChanged = true;
            return item;
        }
        
        /// <summary>
        /// Sets the panel options data break out virtual output text information
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="numOfRecords">numOfRecords to set with byte value</param>
        private FirePanel SetPanelOptions_BreakOutVirtualOutputTextInformation(FirePanel item, byte[] databuffer, ushort numOfRecords)
        {
            // Record n (counting from 1) goes to the output whose VopID is n; every id up to the
            // record count must exist, or tmp is null and the update throws.
            var totalLength = databuffer.Length;
            var counter = 0;
            var recCount = 1;
            // With an empty buffer the body does nothing and the loop ends after one pass.
            do
            {
                if (counter < totalLength)
                {
                    var buffer = new byte[66];
                    Buffer.BlockCopy(databuffer, counter, buffer, 0, 66);
                    var tmp = item.Vops.FirstOrDefault(vOutput => vOutput.VopID == recCount);
                    tmp.UpdateVopDescription(buffer);
                    counter += 66;
                    recCount++;
                }
            } while (counter < totalLength);
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data break out network configuration
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="numOfRecords">numOfRecords to set with byte value</param>
        private FirePanel SetPanelOptions_BreakOutNetworkConfiguration(FirePanel item, byte[] databuffer, ushort numOfRecords)
        {
            // Record position gives the address: the k-th 16-byte record, counting from 1, is
            // matched with the node at address k.
            var counter = 0;
            var totalLength = databuffer.Length;
            byte addr = 1;
            do
            {
                if (counter < totalLength)
                {
                    var buffer = new byte[16];
                    Buffer.BlockCopy(databuffer, counter, buffer, 0, 16);
                    // A record whose first byte is 0 is skipped, leaving any node at that address
                    // unchanged.
                    if (buffer[0] != 0)
                    {
                        if (this.NetworkSettings != null)
                        {
                            var item1 = this.NetworkSettings.FirstOrDefault(node => node.Address == addr);
                            if (item1 != null)
                            {
                                // An existing node is updated in place.
                                item1.UpdateNtwNode(buffer);
                            }
                            else
                            {
                                var name = string.Empty;
                                // A new node takes its constructor address from byte 0 and its
                                // node type from byte 3, and joins NetworkSettings only if the
                                // decoded record marks it existing or monitored.
                                var ntwNde1 = new NetworkNode(buffer[0], buffer[3], name);
                                ntwNde1.UpdateNtwNode(buffer);
                                if (ntwNde1.Exists || ntwNde1.Monitored)
                                {
                                    this.NetworkSettings.Add(ntwNde1);
                                }
                            }
                        }
                    }
                    counter += 16;
                }
                // addr advances on every pass together with counter, so positions stay aligned
                // across skipped records.
                addr += 1;
            } while (counter < totalLength);
            item.HasChanged = true;
            return item;
        }

        /// <summary>
        /// Sets the panel options data break out network text
        /// </summary>
        /// <param name="databuffer">databuffer to set with database buffer</param>
        /// <param name="numOfRecords">numOfRecords to set with byte value</param>
        private FirePanel SetPanelOptions_BreakOutNetworkText(FirePanel item, byte[] databuffer, ushort numOfRecords)
        {
            var counter = 0;
            var totalLength = databuffer.Length;
            // Names are matched to nodes by record position, address 1 for the first 66-byte
            // record.
            byte address = 1;
            do
            {
                if (counter < totalLength)
                {
                    var buffer = new byte[66];
                    Buffer.BlockCopy(databuffer, counter, buffer, 0, 66);
                    if (NetworkSettings != null)
                    {
                        var item1 = NetworkSettings.FirstOrDefault(node => node.Address == address);
                        if (item1 != null)
                        {
                            // UpdateNtwNodeName decodes the 66-byte text record.
                            item1.UpdateNtwNodeName(buffer);
                        }
                        else
                        {
                            var name = String.Empty;
                            var ntwNde = new NetworkNode(address, NetworkNode.NodeTypes.Null, name);
                            ntwNde.UpdateNtwNodeName(buffer);
                        }
                    }
                    counter += 66;
                }
                address++;
            } while (counter < totalLength);
            item.HasChanged = true;
            return item;
        }

        private void SetPanelOptions_BreakOutDisplayFiltering(byte[] databuffer)
        {
            //create new object to hold data and prevent clean up etc by garbage collector
            _panelConfigurationDisplayFilters = new List<DisplayFilter>();

            // Reused for both halves of each record; CastByteArrayLengthTwoBytesIntoInt reverses
            // it in place, so BlockCopy refills it before each conversion.
            var arrayFrom = new byte[2];

            //from 0-63 is panels, 64-127 is zones, 128-191 is control event
            for (int i = 0; i < 191; i = i + 4)
            {
                // i runs 0, 4, ..., 188, so all 48 four-byte records of the 192-byte area are
                // read.
                Buffer.BlockCopy(databuffer, i, arrayFrom, 0, 2);
                int rangeFrom = CastByteArrayLengthTwoBytesIntoInt(arrayFrom);

                Buffer.BlockCopy(databuffer, i + 2, arrayFrom, 0, 2);
                int rangeTo = CastByteArrayLengthTwoBytesIntoInt(arrayFrom);

                //check to see if this is filtered for this panel..
                if (rangeTo > 0)
                {
                    // Only records with a non-zero RangeTo become filters, so zero padding from
                    // the writer is skipped. Example: bytes 00 01 00 0A at offset 64 give a zone
                    // filter from 1 to 10.
                    var displayFilterType = DisplayFilterType.Panel;
                    //Zone - 64 - 127
                    if (i > 63 && i < 128)
                    {
                        displayFilterType = DisplayFilterType.Zone;
                    }
                    else if (i >= 128)
                    {
                        displayFilterType = DisplayFilterType.ControlEvent;
                    }

                    // Every filter built from a file gets Id 0.
                    var newFilter = new DisplayFilter
                    {
                        Id = 0, 
                        DisplayFilterType = displayFilterType, 
                        RangeFrom = rangeFrom, 
                        RangeTo = rangeTo
                    };

                    _panelConfigurationDisplayFilters.Add(newFilter);
                }
            }
        }

        private void SetPanelOptions_BreakOutMaintenanceInfo(byte[] databuffer)
        {
            // Fields are UTF-16 big-endian, 58 bytes (29 characters) each and 57 for the last, as
            // CreateConfigFiles_BreakOutMaintenanceInfo writes them. Zero bytes decode to U+0000,
            // and those characters are stripped. Unused space and the "\0" written for empty
            // fields therefore come back as empty strings. A buffer too short for a field makes
            // BlockCopy throw; the exception only goes to the console and the fields read so far
            // are kept.
            PanelContactDetails = new ContactDetails();
            var encoding = Encoding.BigEndianUnicode;

            try
            {
                var tempBuf = new byte[58];

                Buffer.BlockCopy(databuffer, 0, tempBuf, 0, 58);
                //remove trailing nulls
                PanelContactDetails.CompanyName = encoding.GetString(tempBuf).Replace("\0", string.Empty);

                tempBuf = new byte[58];
                Buffer.BlockCopy(databuffer, 58, tempBuf, 0, 58);
                PanelContactDetails.CompanyTelephone = encoding.GetString(tempBuf).Replace("\0", string.Empty);

                tempBuf = new byte[58];
                Buffer.BlockCopy(databuffer, 116, tempBuf, 0, 58);
                PanelContactDetails.CompanyEmail = encoding.GetString(tempBuf).Replace("\0", string.Empty);

                tempBuf = new byte[58];
                Buffer.BlockCopy(databuffer, 174, tempBuf, 0, 57);
                PanelContactDetails.CompanyReference = encoding.GetString(tempBuf).Replace("\0", string.Empty);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        #endregion

        internal bool IsValidConfigFilename(string fileName)
        {
            var fileIsvalid = false;

            // Exact, case-sensitive file names; ReadCfgFromPanel reads only these 21, and the
            // check looks at the name alone, not at the contents.
            switch (fileName)
            {
                case "PanelSettings.cfg":
                case "CommsOptions.cfg":
                case "LocalPanelText.cfg":
                case "RemoteFireOptions.cfg":
                case "ToneVolumeProgram.cfg":
                case "TimeOfDayProgram.cfg":
                case "SoftKeyOptions.cfg":
                case "NetworkConfiguration.cfg":
                case "NetworkText.cfg":
                case "LoopDevices1.cfg":
                case "LoopDevices2.cfg":
                case "DevicesTextL1.cfg":
                case "DevicesTextL2.cfg":
                case "LocalZone.cfg":
                case "ZoneText.cfg":
                case "ControlMatrixRules.cfg":
                case "VirtualOutputConfig.cfg":
                case "VirtualOutputText.cfg":
                case "GasInterfaceProfile.cfg":
                case "DisplayFiltering.cfg":
                case "MaintenanceInfo.cfg":
                    fileIsvalid = true;
                    break;
                default:
                    System.Console.WriteLine(fileName);
                    break;
            }

            return fileIsvalid;
        }

        /// <summary>
        /// when using the code from release 1.0, we need to cutdown on the number of params we pass to the comms framework.
        /// the bits we are left with are within the PanelCommsManager, so we expose the functionbality here....
        /// </summary>
        /// <returns></returns>
        public bool ReadCfgFromPanel()
        {
            
            bool overwrite;
            bool success = false;
            // Flow: connect and get the panel's identification string, parse its version and node
            // address, refuse a node the current configuration cannot take, empty the Receive
            // folder, fetch the .cfg files, apply PanelSettings.cfg first and the rest after, then
            // check any received control matrix rules.
            var commsManager = new PanelCommsManager();

            // First get the panel's version to ensure the config is compatible
            var panelInfo = String.Empty;
            var notResponding = ConfigStrings.msgNotResp;

            // Now find our connected panel
            CommunicationDialogResult result = commsManager.ConnectToPanel(ref panelInfo);

            //Check to see if we need to proceed, if not, exit out.
            if (result == CommunicationDialogResult.Yes)
            {
                // Check we have something to process
                if (!panelInfo.Equals(String.Empty))
                {
                    // the response should contain: "Fire 2000-v1.08-FB2L-Panel:0"
                    var index = panelInfo.IndexOf("v", StringComparison.Ordinal);
                    // Takes the four characters after the first 'v', which must lie inside the
                    // string; with no 'v' the index is -1 and the read starts at position 0.
                    var versionStr = panelInfo.Substring(index + 1, 4); // 1.08-
                    var version = 1.05;
                    // Parsed with the invariant culture; on failure TryParse sets version to 0,
                    // replacing the 1.05 above.
                    Double.TryParse(versionStr, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out version);
                    // The parsed version is stored on the current panel before any check, so it
                    // stays even if the read is then refused.
                    FirePanel.CurrentPanel.PanelVer = version;
                    FirePanel.CurrentPanel.PanelVerDisplay = String.Format("{0:0.00}", version);

                    // We found a panel
                    if (panelInfo.IndexOf("FB2L", StringComparison.Ordinal) != -1)
                    {
                        // notResponding now holds the connected message followed by the
                        // identification string.
                        notResponding = ConfigStrings.msgConnected;
                        notResponding += panelInfo;
                        var pos = -1;
                        pos = panelInfo.IndexOf("Panel", StringComparison.Ordinal);
                        byte nodeAddress = 0;
                        if (pos != -1)
                        {
                            // The address is read from just after "Panel:" up to one character
                            // before the end of panelInfo; Byte.Parse throws on text that is not a
                            // number from 0 to 255, and this method does not catch it.
                            var noListen = panelInfo.Length - pos - 7;
                            nodeAddress = Byte.Parse(panelInfo.Substring(pos + 6, noListen));

                            // Check to see if Fire3000 is looking at a Stand alone panel config and panel is networked.
                            if (FirePanel.CurrentPanel.Address != 0 && nodeAddress != FirePanel.CurrentPanel.Address)
                            {
                                // A networked configuration may only be read from the node with
                                // its own address; any other node, including a standalone panel
                                // with address 0, is refused with this message.
                                notResponding = Environment.NewLine + Environment.NewLine + ConfigStrings.msgPlsNote + Environment.NewLine;
                                notResponding += String.Format(ConfigStrings.msgNtwNode, FirePanel.CurrentPanel.Address) + Environment.NewLine;
                                
                                if (nodeAddress == 0)
                                {
                                    notResponding += ConfigStrings.txtConnectedToStandAlone;
                                }
                                else
                                {
                                    notResponding += String.Format(ConfigStrings.txtConnectedToNtwPanel, nodeAddress);
                                }
                                MessageBox.Show(notResponding, ConfigStrings.mnuComms, MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                                return false;

                            }
                        }

                        if (!notResponding.Equals(ConfigStrings.msgNotResp))
                        {
                            // Save the Panel detailed version to the Firepanel Object.
                            FirePanel.CurrentPanel.PanelVerInfo = commsManager.GetDetailedVersionInfo();

                            // Determine if this panel already exits. If it does, we may overwrite the panel details 
                            // only if the panel we get a response from matches the node address otherwise we cannot 
                            // overwrite.
                            overwrite = AllowOverwrite(nodeAddress);
                            // Example: a standalone configuration reading node 5 is allowed only
                            // when no panel record on network type 2 already uses address 5.
                            if (!overwrite)
                            {
                                //panel found but can't overwrite.
                                var tmp = new StringBuilder();
                                tmp.AppendFormat(ConfigStrings.txtPanelAlreadyExists1, nodeAddress);
                                tmp.AppendLine(Environment.NewLine);
                                tmp.AppendLine(ConfigStrings.txtPanelAlreadyExists2);
                                tmp.Append(ConfigStrings.txtPanelAlreadyExists3);
                                MessageBox.Show(tmp.ToString(), ConfigStrings.mnuComms, MessageBoxButton.OK, MessageBoxImage.Hand);
                                return false;
                            }

                            // Received files go to a Receive folder next to the executable;
                            // leftover .cfg files are deleted first, and a file that cannot be
                            // deleted is reported and left in place.
                            var recievePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Receive");
                            if (!Directory.Exists(recievePath))
                            {
                                Directory.CreateDirectory(recievePath);
                            }
                            else if (Directory.Exists(recievePath))
                            {
                                var cfgFiles = Directory.GetFiles(recievePath, "*.cfg");
                                foreach (var file in cfgFiles)
                                {
                                    try
                                    {
                                        File.Delete(file);
                                    }
                                    catch (IOException exc)
                                    {
                                        MessageBox.Show(exc.Message);
                                    }
                                }
                            }

                            FirePanel.CurrentPanel.ConfigData.InitializeData();

                            // Files are processed only when the transfer reports success;
                            // otherwise success stays false with no message from this method.
                            if (commsManager.DoReceivePanelConfig(recievePath, panelInfo))
                            {
                                try
                                {
                                    var cfgFiles = Directory.GetFiles(recievePath, "*.cfg");
                                    Mouse.OverrideCursor = Cursors.Wait;
                                    // PanelSettings.cfg is applied first because later files, such
                                    // as VirtualOutputConfig.cfg, decode using the panel's
                                    // UseNetworkZones; if it is absent, FirstOrDefault gives
                                    // false.
                                    var cfgProcessingSuccess = cfgFiles.Select(fileName => new
                                                                                            {
                                                                                                fileName, fName = Path.GetFileName(fileName)
                                                                                            })
                                                                       .Where(a => a.fName.Equals("PanelSettings.cfg"))
                                                                       .Select(
                                                                           a =>
                                                                           ReadConfigFiles(a.fileName, overwrite)).
                                                                       FirstOrDefault();

                                    // The remaining files follow the directory listing order;
                                    // names not on the valid list are ignored, and the first file
                                    // that fails stops the loop.
                                    foreach (var file in cfgFiles)
                                    {
                                        var fileName = Path.GetFileName(file);
                                        if (IsValidConfigFilename(fileName))
                                        {
                                            if (fileName.Equals("PanelSettings.cfg"))
                                            {
                                                // No need to process as it would have been done previously
                                                continue;
                                            }

                                            cfgProcessingSuccess = ReadConfigFiles(file, overwrite);
                                            if (!cfgProcessingSuccess)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    // cfgProcessingSuccess reflects the last file read; true marks
                                    // the configuration as needing a save and makes the method
                                    // return true.
                                    if (cfgProcessingSuccess)
                                    {
                                        NeedsSaving = true;
                                        success = true;
                                    }

                                    Mouse.OverrideCursor = Cursors.Arrow;
                                }
                                catch (Exception exc)
                                {
                                    // Any exception during processing is shown, and success stays
                                    // false.
                                    System.Windows.MessageBox.Show(exc.Message);
                                }

                                // Check a Control Matrix has been sent
                                if (FirePanel.CurrentPanel.ConfigData.UseConfigData_Ce)
                                {
                                    // pass the CE config data to the calculatingmanager to check if it's still compatible.
                                    //get the connection string
                                    var connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                                    //create manager
                                    var cmm = new ControlMatrixManager(connectionString,
                                                                       FirePanel.CurrentPanel.PanelID,
                                                                       FirePanel.CurrentPanel.NetworkType,
                                                                       FirePanel.CurrentPanel.PanelSettings.
                                                                           UseNetworkZones);

                                    // validate the incoming control matrix data from the panel
                                    if (!cmm.IsCeDataValid(FirePanel.CurrentPanel.ConfigData.CeDataBuffer,
                                                           FirePanel.CurrentPanel.ConfigData.CbeRecSize,
                                                           FirePanel.CurrentPanel.ConfigData.CbeNumOfRecs,
                                                           FirePanel.CurrentPanel.ConfigData.CbeMajor,
                                                           FirePanel.CurrentPanel.ConfigData.CbeMinor))
                                    // informm the user
                                    {
                                        // Invalid rules only produce a warning: success is not
                                        // changed, and the rules stay pending for SavePanelConfig.
                                        var infoMessage = string.Format("{0}\n{1}\n{2}\n\n{3}\n{4}\n\n{5}\n",
                                                                        ConfigStrings.msgInvalidCErules1,
                                                                        ConfigStrings.msgInvalidCErules2,
                                                                        ConfigStrings.msgInvalidCErules3,
                                                                        ConfigStrings.msgInvalidCErules4,
                                                                        ConfigStrings.msgInvalidCErules5,
                                                                        ConfigStrings.msgInvalidCErules6);
                                        MessageBox.Show(infoMessage, ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                }
                            }
                        }
                        else    // Not responding 
                        {
                            notResponding = ConfigStrings.msgNotResp;
                            MessageBox.Show(notResponding, ConfigStrings.mnuComms, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
                else
                {
                    // Reached when ConnectToPanel answers Yes but leaves the identification string
                    // empty.
                    MessageBox.Show(notResponding, ConfigStrings.mnuComms, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else if (result == CommunicationDialogResult.No)
            {
                // No from the connection dialog means no panel answered; any other result returns
                // false silently.
                MessageBox.Show(ConfigStrings.msgNotResp, ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return success;
        }

        internal DataTable CreateNtwSettingsTable()
        {
            // Create a new DataTable.
            var nameTable = new DataTable();

            // Create new DataColumn, set DataType, ColumnName and add to DataTable.
            AddColumn(nameTable, ConfigStrings.hdrAddress, typeof (string));

            // Create second column.
            AddColumn(nameTable, ConfigStrings.hdrDescription, typeof (string));

            // Create third column.
            AddColumn(nameTable, ConfigStrings.hdrNodeType, typeof (string));

            // Create fourth column.
            AddColumn(nameTable, ConfigStrings.hdrExists, typeof (bool));

            // Create fifth column.
            AddColumn(nameTable, ConfigStrings.hdrMon, typeof (bool));

            //create sixth column.
            AddColumn(nameTable, ConfigStrings.hdrPing, typeof (string));

            //create seventh column.
            AddColumn(nameTable, ConfigStrings.hdrFaultTime, typeof (string));

            // Create new DataRow objects and add to DataTable.
            foreach (NetworkNode item in NetworkSettings.OrderBy(ntwNode => ntwNode.Address))
            {
                // Rows are added in address order; AddNtwRow fills the cells by index, so it
                // relies on the column order above.
                AddNtwRow(nameTable, item);
            }
            
            return nameTable;
        }

        private void AddNtwRow(DataTable dataTable, NetworkNode ntwNode)
        {
            // The address is shown as text, matching the string column.
            var address = String.Format("{0}", ntwNode.Address);
            var name = ntwNode.Name;
            var type = ntwNode.TypeName;
            var exists = ntwNode.Exists;
            var monitored = ntwNode.Monitored;
            var ping = ntwNode.Ping;
            var delay = ntwNode.FaultDelay;

            // Create a new DataRow.
            var newRow = dataTable.NewRow();

            // Put in some data.
            newRow[0] = address;
            newRow[1] = name;
            newRow[2] = type;
            newRow[3] = exists;
            newRow[4] = monitored;
            newRow[5] = ping;
            newRow[6] = delay;

            // Add the new row to the DataTable.
            dataTable.Rows.Add(newRow);
        }

        /// <summary>
        /// Create the DataTable representing the current firepanelS options, settings &amp; configuration
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable CreatePanelDetailsTable()
        {
            //set up the table
            var nameTable = new DataTable();
            // Column 0 holds labels and column 1 values; AddRows appends every section row by row.
            nameTable = AddColumn(nameTable, ConfigStrings.txtConfigOps, typeof(string));
            nameTable = AddColumn(nameTable, ConfigStrings.txtCurrentSettings, typeof(string));

            //calling this method results in a full table containing all the fire panel data
            nameTable = AddRows(nameTable, FirePanel.CurrentPanel);

            return nameTable;
        }

        /// <summary>
        /// create a column object
        /// </summary>
        /// <param name="dataTable">DataTable, to contain the column</param>
        /// <param name="columnName">string to indicate the name of the column</param>
        /// <param name="type">the date type of the date contained within the column</param>
        /// <returns>the updated DataTable</returns>
        private DataTable AddColumn(DataTable dataTable, string columnName, Type type)
        {
            var column = new DataColumn(columnName, type);
            dataTable.Columns.Add(column);
            return dataTable;
        }

        /// <summary>
        /// create the rows of data and put them in the columns of the datatable.
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows(DataTable dataTable, FirePanel firePanel)
        {
            //group rows together...
            dataTable = AddRows_PanelSettings(dataTable, firePanel);
            // Sections appear in this order; each helper adds a padded heading row and then its
            // detail rows, and the last three build fresh view models instead of reading
            // firePanel.
            dataTable = AddRows_BreakOutBaseCardOptions(dataTable, firePanel);
            dataTable = AddRows_BreakOutCommCardAOptions(dataTable, firePanel);
            dataTable = AddRows_BreakOutCommCardBOptions(dataTable, firePanel);
            dataTable = AddRows_BreakOutRemoteFireOptions(dataTable, firePanel);
            dataTable = AddRows_BreakOutSoftKeyOptions(dataTable, firePanel);
            dataTable = AddRows_BreakOutToneAndVolumeSettings(dataTable, firePanel);
            dataTable = AddRows_BreakOutToDSettings(dataTable, firePanel);
            dataTable = AddRows_BreakOutDisplayFiltering(dataTable);
            dataTable = AddRows_BreakOutMaintenanceInfo(dataTable);
            dataTable = AddRows_BreakOutPanelKeySettings(dataTable);

            return dataTable;
        }

        /// <summary>
        /// create a table of panel settings
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_PanelSettings(DataTable dataTable, FirePanel firePanel)
        {
            // PadLeft(40) right-aligns the heading in a 40-character field, which sets section
            // rows apart from detail rows.
            var col1 = ConfigStrings.txtPanelSettings.PadLeft(40);
            var col2 = String.Empty;

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            // A version row appears only when PanelVer is non-zero.
            if (firePanel.PanelVer != 0)
            {
                col1 = ConfigStrings.txtPanelVersion;
                col2 = firePanel.PanelVerInfo;

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);
            }

            col1 = ConfigStrings.txtPanelName;
            col2 = firePanel.Description;

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = ConfigStrings.txtNumOfLoops;
            // The loop count comes from PanelSettings rather than from the FirePanel's own
            // NumberOfLoops.
            col2 = String.Format("{0}", firePanel.PanelSettings.NumberOfLoops);

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = ConfigStrings.txtUseNtwZones + ":";
            col2 = ConfigStrings.txtNo;
            if (firePanel.PanelSettings.UseNetworkZones)
            {
                col2 = ConfigStrings.txtYes;
            }

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = ConfigStrings.txtUseReferences + ":";
            col2 = firePanel.PanelSettings.UseGermanSettings ? ConfigStrings.txtYes : ConfigStrings.txtNo;

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = ConfigStrings.txtDevLEDOp;

            // Blink options 0 to 4 map to the five blink texts; the value loaded from the database
            // row is the one shown.
            switch (firePanel.DeviceLEDBlinkOP)
            {
                case 0:
                    col2 = ConfigStrings.txtBlinkGreen;
                    break;
                case 1:
                    col2 = ConfigStrings.txtBlinkRed;
                    break;
                case 2:
                    col2 = ConfigStrings.txtBlinkRG;
                    break;
                case 3:
                    col2 = ConfigStrings.txtBlinkGR;
                    break;
                case 4:
                    col2 = ConfigStrings.txtBlinkNot;
                    break;
            }

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = ConfigStrings.txtNtwPanel + ":";
            col2 = ConfigStrings.txtNo;
            // The networked row and the address row below both follow PanelSettings.IsNetworked.
            if (firePanel.PanelSettings.IsNetworked)
            {
                col2 = ConfigStrings.txtYes;
            }

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);


            if (firePanel.PanelSettings.IsNetworked)
            {
                col1 = ConfigStrings.txtPanelNtwAddr;
                col2 = String.Format("{0}", firePanel.Address);

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);
            }

            col1 = ConfigStrings.txtLCDPowerSave + ":";
            col2 = firePanel.PanelSettings.LCDPowerSafeMode ? ConfigStrings.txtYes : ConfigStrings.txtNo;

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);


            col1 = ConfigStrings.txtResoundAlarm;

            // Resound options 0 to 3 map to the always, new zone, same zone and never texts.
            switch (firePanel.PanelSettings.ResoundAction)
            {
                case 0:
                    col2 = ConfigStrings.txtAllways;
                    break;
                case 1:
                    col2 = ConfigStrings.txtNewZone;
                    break;
                case 2:
                    col2 = ConfigStrings.txtSameZone;
                    break;
                case 3:
                    col2 = ConfigStrings.txtNever;
                    break;
            }

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);


            col1 = ConfigStrings.txtExtraDelay;
            col2 = String.Format("{0}", firePanel.PanelSettings.DelayForMainsFailure);

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);


            col1 = ConfigStrings.txtInternalBuzzerM;
            // Buzzer mode 0 shows the new-device text; any other value shows the new-zone text.
            if (firePanel.PanelSettings.InternalBuzzerMode == 0)
            {
                col2 = ConfigStrings.txtNewDev;
            }
            else
            {
                col2 = ConfigStrings.txtNewZone;
            }

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);


            col1 = ConfigStrings.txtAutoEnableOps;
            col2 = firePanel.PanelSettings.AutoEnableOps ? ConfigStrings.txtEnabled : ConfigStrings.txtDisabled;

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = ConfigStrings.txtFireRelayOption;
            // Fire relay option 0 is shown as normal; any other value as following UE.
            col2 = firePanel.PanelSettings.FireRelayOption == 0 ? ConfigStrings.txtNormal : ConfigStrings.txtFollowUE;

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = ConfigStrings.txtNonLatchMainsFail;
            col2 = firePanel.PanelSettings.NonLatchMainsFail ? ConfigStrings.txtEnabled : ConfigStrings.txtDisabled;

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            return dataTable;
        }
        /// <summary>
        /// create a table of pulse options
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutPulseOptions(DataTable dataTable, FirePanel firePanel)
        {
            // Labels in this section are fixed English strings rather than ConfigStrings
            // resources.
            string col1 = "                      PULSE OPTIONS";
            string col2 = String.Empty;

            DataRow row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = "Synchronize Sounders across network using OPAL Protocol:";
            col2 = "No";

            if (firePanel.PulseOptions.SynchronizeSounders)
            {
                col2 = "Yes";
            }

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = "Slow Pulsing Mode OFF Period:";
            // Both periods are shown in seconds.
            col2 = String.Format("{0} sec.", firePanel.PulseOptions.OFF_Period);

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            col1 = "Slow Pulsing Mode ON Period:";
            col2 = String.Format("{0} sec.", firePanel.PulseOptions.ON_Period);

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            return dataTable;
        }
        /// <summary>
        /// create a table of base card options
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutBaseCardOptions(DataTable dataTable, FirePanel firePanel)
        {
            var col1 = ConfigStrings.txtCommsOptions.PadLeft(40);
            var col2 = String.Empty;

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            // For a networked panel the base card row reads disabled and no protocol details
            // follow; for a standalone panel its value stays empty and the RS485 details come
            // next.
            col1 = ConfigStrings.txtBaseCardops;

            // Comms card options can not be configured for a networked
            // pearl panel even if the panels forming the network do have
            // a comms card fitted.
            if (firePanel.PanelSettings.IsNetworked)
            {
                col2 = ConfigStrings.txtDisabled;
            }

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            if (!firePanel.PanelSettings.IsNetworked)
            {
                col1 = ConfigStrings.txtRS485Prot;
                // Protocol 1 shows repeater, 2 third party and 3 the FAT/FBF text; other values
                // keep the empty value.
                if (firePanel.CommsCardSetting.BaseCardProtocol == 1)
                {
                    col2 = ConfigStrings.txtRepeater;
                }
                else if (firePanel.CommsCardSetting.BaseCardProtocol == 2)
                {
                    col2 = ConfigStrings.txt3rdParty;
                }
                else if (firePanel.CommsCardSetting.BaseCardProtocol == 3)
                {
                    col2 = ConfigStrings.txtFATFBF;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                // Baud index 0 to 7 maps to 1200, 2400, 4800, 9600, 19200, 38400, 57600 and
                // 115200; example: 4 shows 19200.
                var tempBaud = firePanel.CommsCardSetting.BaudRateBC;
                switch (tempBaud)
                {
                    case 0:
                        col2 = "1200";
                        break;
                    case 1:
                        col2 = "2400";
                        break;
                    case 2:
                        col2 = "4800";
                        break;
                    case 3:
                        col2 = "9600";
                        break;
                    case 4:
                        col2 = "19200";
                        break;
                    case 5:
                        col2 = "38400";
                        break;
                    case 6:
                        col2 = "57600";
                        break;
                    case 7:
                        col2 = "115200";
                        break;
                }
                row = dataTable.NewRow();
                col1 = ConfigStrings.txtRS485BaudRate;
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                // The bus device count is shown for the repeater protocol only.
                if (firePanel.CommsCardSetting.BaseCardProtocol == 1)
                {
                    col1 = ConfigStrings.txtRS485BusDev;
                    col2 = firePanel.CommsCardSetting.CardA_BusDevices.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                // The third-party protocol adds duplex mode, suspend limit and panel control,
                // where a value of 1 means half duplex and disabled respectively.
                if (firePanel.CommsCardSetting.BaseCardProtocol == 2)
                {
                    col1 = ConfigStrings.txtRS485ComsMode;
                    col2 = ConfigStrings.txtFullDupl;
                    if (firePanel.CommsCardSetting.CommsModeBC == 1)
                    {
                        col2 = ConfigStrings.txtHalfDupl;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS485SuspLim;
                    col2 = firePanel.CommsCardSetting.SuspendLimitBC.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS485PanelCtrl;
                    col2 = ConfigStrings.txtEnabled;
                    if (firePanel.CommsCardSetting.PanelControlBC == 1)
                    {
                        col2 = ConfigStrings.txtDisabled;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                // Data link monitoring is listed for protocols 2 and 3, where 1 means disabled.
                if (firePanel.CommsCardSetting.BaseCardProtocol == 2 ||
                    firePanel.CommsCardSetting.BaseCardProtocol == 3)
                {
                    col1 = ConfigStrings.txtRS485DataLinkMon;
                    col2 = ConfigStrings.txtEnabled;
                    if (firePanel.CommsCardSetting.CardA_DLinkMon == 1)
                    {
                        col2 = ConfigStrings.txtDisabled;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }
            }
            return dataTable;
        }
        /// <summary>
        /// create a table for comms card A options
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutCommCardAOptions(DataTable dataTable, FirePanel firePanel)
        {
            // The heading shows whether card A is fitted; details follow only when it is.
            var col1 = ConfigStrings.txtCardA_Present.PadLeft(40).ToUpper();
            var col2 = ConfigStrings.txtNo;
            if (firePanel.CommsCardSetting.CardA_Present)
            {
                col2 = ConfigStrings.txtYes;
            }

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            if (firePanel.CommsCardSetting.CardA_Present)
            {
                col1 = ConfigStrings.txtCardA_Address;
                col2 = String.Format("{0}", firePanel.CommsCardSetting.CardA_address);

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtRS232Prot;
                col2 = ConfigStrings.txtDisabled;
                // RS232 protocol 0 shows disabled, 1 third party, 2 PC link and 3 FAT/FBF.
                if (firePanel.CommsCardSetting.CardA_Protocol == 1)
                {
                    col2 = ConfigStrings.txt3rdParty;
                }
                else if (firePanel.CommsCardSetting.CardA_Protocol == 2)
                {
                    col2 = ConfigStrings.txtPcLink;
                }
                else if (firePanel.CommsCardSetting.CardA_Protocol == 3)
                {
                    col2 = ConfigStrings.txtFATFBF;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtRS232BaudRate;

                var tempBaud = (byte)firePanel.CommsCardSetting.CardA_BaudRate;
                switch (tempBaud)
                {
                    case 0:
                        col2 = "1200";
                        break;
                    case 1:
                        col2 = "2400";
                        break;
                    case 2:
                        col2 = "4800";
                        break;
                    case 3:
                        col2 = "9600";
                        break;
                    case 4:
                        col2 = "19200";
                        break;
                    case 5:
                        col2 = "38400";
                        break;
                    case 6:
                        col2 = "57600";
                        break;
                    case 7:
                        col2 = "115200";
                        break;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                // Further RS232 rows are listed only when the protocol is enabled, that is above
                // 0.
                if (firePanel.CommsCardSetting.CardA_Protocol > 0)
                {
                    col1 = ConfigStrings.txtRS232BaudRate;

                    tempBaud = (byte)firePanel.CommsCardSetting.CardA_BaudRate;
                    switch (tempBaud)
                    {
                        case 0:
                            col2 = "1200";
                            break;
                        case 1:
                            col2 = "2400";
                            break;
                        case 2:
                            col2 = "4800";
                            break;
                        case 3:
                            col2 = "9600";
                            break;
                        case 4:
                            col2 = "19200";
                            break;
                        case 5:
                            col2 = "38400";
                            break;
                        case 6:
                            col2 = "57600";
                            break;
                        case 7:
                            col2 = "115200";
                            break;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS232ComsMode;
                    col2 = ConfigStrings.txtFullDupl;
                    if (firePanel.CommsCardSetting.CardA_CommsMode == 1)
                    {
                        col2 = ConfigStrings.txtHalfDupl;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS232DataLinkMon;
                    col2 = ConfigStrings.txtEnabled;
                    if (firePanel.CommsCardSetting.CardA_DLinkMon == 1)
                    {
                        col2 = ConfigStrings.txtDisabled;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS232SuspLimit;
                    col2 = String.Format("{0}", firePanel.CommsCardSetting.CardA_SuspendLimit);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS232PanelCtrl;
                    col2 = ConfigStrings.txtAllow;

                    // Panel control 1 shows prevent, anything else allow.
                    if (firePanel.CommsCardSetting.CardA_PanelControl == 1)
                    {
                        col2 = ConfigStrings.txtPrevent;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                col1 = ConfigStrings.txtRS485Prot;
                col2 = ConfigStrings.txtDisabled;

                // RS485 on card A uses the same protocol texts as the base card for values 1 to 3,
                // and disabled otherwise.
                if (firePanel.CommsCardSetting.CardA_RS485Prot == 1)
                {
                    col2 = ConfigStrings.txtRepeater;
                }
                else if (firePanel.CommsCardSetting.CardA_RS485Prot == 2)
                {
                    col2 = ConfigStrings.txt3rdParty;
                }
                else if (firePanel.CommsCardSetting.CardA_RS485Prot == 3)
                {
                    col2 = ConfigStrings.txtFATFBF;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                // The RS485 baud rate is printed as the stored number itself, without the index
                // mapping used for the RS232 rows.
                if (firePanel.CommsCardSetting.CardA_RS485Prot > 0)
                {
                    col1 = ConfigStrings.txtRS485BaudRate;
                    var temp = firePanel.CommsCardSetting.CardA_RS485BaudRate;
                    col2 = temp.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                // The repeater count appears for protocol 1 only.
                if (firePanel.CommsCardSetting.CardA_RS485Prot == 1)
                {
                    col1 = ConfigStrings.txtRS485BusDev;
                    var temp = firePanel.CommsCardSetting.CardA_RS485QtyRep;
                    col2 = temp.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                if (firePanel.CommsCardSetting.CardA_RS485Prot == 2)
                {
                    col1 = ConfigStrings.txtRS485ComsMode;
                    col2 = ConfigStrings.txtFullDupl;

                    if (firePanel.CommsCardSetting.CardA_RS485CommsMode == 1)
                    {
                        col2 = ConfigStrings.txtHalfDupl;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS485SuspLim;
                    col2 = firePanel.CommsCardSetting.CardA_RS485SuspendLimit.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS485PanelCtrl;
                    col2 = ConfigStrings.txtAllow;
                    if (firePanel.CommsCardSetting.CardA_RS485PanelControl == 1)
                    {
                        col2 = ConfigStrings.txtPrevent;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                if (firePanel.CommsCardSetting.CardA_RS485Prot == 2 ||
                    firePanel.CommsCardSetting.CardA_RS485Prot == 3)
                {
                    col1 = ConfigStrings.txtRS485DataLinkMon;
                    col2 = ConfigStrings.txtEnabled;
                    if (firePanel.CommsCardSetting.CardA_RS485DLinkMon == 1)
                    {
                        col2 = ConfigStrings.txtDisabled;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }
            }

            return dataTable;
        }
        /// <summary>
        /// create a table for comms card b options
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutCommCardBOptions(DataTable dataTable, FirePanel firePanel)
        {
            // Mirrors the card A section using card B's fields.
            var col1 = ConfigStrings.txtCardB_Present.PadLeft(40).ToUpper();
            var col2 = ConfigStrings.txtNo;
            if (firePanel.CommsCardSetting.CardB_Present)
            {
                col2 = ConfigStrings.txtYes;
            }

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            if (firePanel.CommsCardSetting.CardB_Present)
            {
                col1 = ConfigStrings.txtCardB_Address;
                col2 = String.Format("{0}", firePanel.CommsCardSetting.CardB_address);

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtRS232Prot;
                col2 = ConfigStrings.txtDisabled;

                if (firePanel.CommsCardSetting.CardB_Protocol == 1)
                {
                    col2 = ConfigStrings.txt3rdParty;
                }
                else if (firePanel.CommsCardSetting.CardB_Protocol == 2)
                {
                    col2 = ConfigStrings.txtPcLink;
                }
                else if (firePanel.CommsCardSetting.CardB_Protocol == 3)
                {
                    col2 = ConfigStrings.txtFATFBF;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtRS232BaudRate;
                var tempBaud = (byte)firePanel.CommsCardSetting.CardB_BaudRate;
                switch (tempBaud)
                {
                    case 0:
                        col2 = "1200";
                        break;
                    case 1:
                        col2 = "2400";
                        break;
                    case 2:
                        col2 = "4800";
                        break;
                    case 3:
                        col2 = "9600";
                        break;
                    case 4:
                        col2 = "19200";
                        break;
                    case 5:
                        col2 = "38400";
                        break;
                    case 6:
                        col2 = "57600";
                        break;
                    case 7:
                        col2 = "115200";
                        break;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                // Further RS232 rows for card B only when its protocol is enabled.
                if (firePanel.CommsCardSetting.CardB_Protocol > 0)
                {
                    col1 = ConfigStrings.txtRS232ComsMode;
                    col2 = ConfigStrings.txtFullDupl;
                    if (firePanel.CommsCardSetting.CardB_CommsMode == 1)
                    {
                        col2 = ConfigStrings.txtHalfDupl;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS232DataLinkMon;
                    col2 = ConfigStrings.txtEnabled;
                    if (firePanel.CommsCardSetting.CardB_DLinkMon == 1)
                    {
                        col2 = ConfigStrings.txtDisabled;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS232SuspLimit;
                    col2 = String.Format("{0}", firePanel.CommsCardSetting.CardB_SuspendLimit);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS232PanelCtrl;
                    col2 = ConfigStrings.txtAllow;
                    if (firePanel.CommsCardSetting.CardB_PanelControl == 1)
                    {
                        col2 = ConfigStrings.txtPrevent;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                col1 = ConfigStrings.txtRS485Prot;
                col2 = ConfigStrings.txtDisabled;

                if (firePanel.CommsCardSetting.CardB_RS485Prot == 1)
                {
                    col2 = ConfigStrings.txtRepeater;
                }
                else if (firePanel.CommsCardSetting.CardB_RS485Prot == 2)
                {
                    col2 = ConfigStrings.txt3rdParty;
                }
                else if (firePanel.CommsCardSetting.CardB_RS485Prot == 3)
                {
                    col2 = ConfigStrings.txtFATFBF;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                // Same raw-number baud display as for card A.
                if (firePanel.CommsCardSetting.CardB_RS485Prot > 0)
                {
                    col1 = ConfigStrings.txtRS485BaudRate;
                    var temp = firePanel.CommsCardSetting.CardB_RS485BaudRate;
                    col2 = temp.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                if (firePanel.CommsCardSetting.CardB_RS485Prot == 1)
                {
                    col1 = ConfigStrings.txtRS485BusDev;
                    var temp = firePanel.CommsCardSetting.CardB_RS485QtyRep;
                    col2 = temp.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                if (firePanel.CommsCardSetting.CardB_RS485Prot == 2)
                {
                    col1 = ConfigStrings.txtRS485ComsMode;
                    col2 = ConfigStrings.txtFullDupl;

                    if (firePanel.CommsCardSetting.CardB_RS485CommsMode == 1)
                    {
                        col2 = ConfigStrings.txtHalfDupl;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);


                    col1 = ConfigStrings.txtRS485SuspLim;
                    col2 = firePanel.CommsCardSetting.CardB_RS485SuspendLimit.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS485PanelCtrl;
                    col2 = ConfigStrings.txtAllow;

                    if (firePanel.CommsCardSetting.CardB_RS485PanelControl == 1)
                    {
                        col2 = ConfigStrings.txtPrevent;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                // Link monitoring for protocols 2 and 3, with 1 meaning disabled.
                if (firePanel.CommsCardSetting.CardB_RS485Prot == 2 ||
                    firePanel.CommsCardSetting.CardB_RS485Prot == 3)
                {
                    col1 = ConfigStrings.txtRS485DataLinkMon;
                    col2 = ConfigStrings.txtEnabled;

                    if (firePanel.CommsCardSetting.CardB_RS485DLinkMon == 1)
                    {
                        col2 = ConfigStrings.txtDisabled;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }
            }
            return dataTable;
        }
        /// <summary>
        /// create a table for remote fire options
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutRemoteFireOptions(DataTable dataTable, FirePanel firePanel)
        {
            var col1 = ConfigStrings.txtVdSCardOps.PadLeft(40);
            var col2 = String.Empty;

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            // Details appear only when the VdS card is fitted.
            col1 = ConfigStrings.txtVdSCardPresent;
            col2 = ConfigStrings.txtNo;
            if (firePanel.VdSCardSettings.CardPresent)
            {
                col2 = ConfigStrings.txtYes;
            }

            row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            if (firePanel.VdSCardSettings.CardPresent)
            {
                col1 = ConfigStrings.txtVdSCardAddr;
                col2 = String.Format("{0}", firePanel.VdSCardSettings.CardAddress);

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtRS485Prot;
                col2 = ConfigStrings.txtDisabled;

                // Values other than 1 to 3 leave the disabled text.
                if (firePanel.VdSCardSettings.Protocol == 1)
                {
                    col2 = ConfigStrings.txtRepeater;
                }

                if (firePanel.VdSCardSettings.Protocol == 2)
                {
                    col2 = ConfigStrings.txt3rdParty;
                }

                if (firePanel.VdSCardSettings.Protocol == 3)
                {
                    col2 = ConfigStrings.txtFATFBF;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtRS485BaudRate;

                // Same baud index mapping as the RS232 rows.
                var tempBaud = (byte)firePanel.VdSCardSettings.BaudRate;
                switch (tempBaud)
                {
                    case 0:
                        col2 = "1200";
                        break;
                    case 1:
                        col2 = "2400";
                        break;
                    case 2:
                        col2 = "4800";
                        break;
                    case 3:
                        col2 = "9600";
                        break;
                    case 4:
                        col2 = "19200";
                        break;
                    case 5:
                        col2 = "38400";
                        break;
                    case 6:
                        col2 = "57600";
                        break;
                    case 7:
                        col2 = "115200";
                        break;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                if (firePanel.VdSCardSettings.Protocol == 1)
                {
                    col1 = ConfigStrings.txtRS485BusDev;
                    var temp = firePanel.VdSCardSettings.BusDevices;
                    col2 = temp.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                if (firePanel.VdSCardSettings.Protocol == 2)
                {
                    col1 = ConfigStrings.txtRS485ComsMode;
                    col2 = ConfigStrings.txtFullDupl;

                    if (firePanel.VdSCardSettings.CommsMode == 1)
                    {
                        col2 = ConfigStrings.txtHalfDupl;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS485SuspLim;
                    col2 = firePanel.VdSCardSettings.SuspendLimit.ToString(CultureInfo.InvariantCulture);

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);

                    col1 = ConfigStrings.txtRS485PanelCtrl;
                    col2 = ConfigStrings.txtAllow;
                    if (firePanel.VdSCardSettings.Panelcontrol == 1)
                    {
                        col2 = ConfigStrings.txtPrevent;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                if (firePanel.VdSCardSettings.Protocol == 2 ||
                    firePanel.VdSCardSettings.Protocol == 3)
                {
                    col1 = ConfigStrings.txtRS485DataLinkMon;
                    col2 = ConfigStrings.txtEnabled;
                    if (firePanel.VdSCardSettings.DataLinkMon == 1)
                    {
                        col2 = ConfigStrings.txtDisabled;
                    }

                    row = dataTable.NewRow();
                    row[0] = col1;
                    row[1] = col2;
                    dataTable.Rows.Add(row);
                }

                // End-of-line value 1 shows resistor, anything else diode; Output2EOL below works
                // the same way.
                col1 = ConfigStrings.txtOut1EOL;
                col2 = ConfigStrings.txtDiode;
                if (firePanel.VdSCardSettings.Output1EOL == 1)
                {
                    col2 = ConfigStrings.txtResistor;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtOut2EOL;
                col2 = ConfigStrings.txtDiode;
                if (firePanel.VdSCardSettings.Output2EOL == 1)
                {
                    col2 = ConfigStrings.txtResistor;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);
                
                col1 = ConfigStrings.txtUEreturn;
                col2 = ConfigStrings.txtIgnored;
                if (firePanel.VdSCardSettings.UE_SignlaRequired)
                {
                    col2 = ConfigStrings.txtRequired;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtUEpulseLenActiv;
                // Pulse lengths go through the txtSecParam format string.
                col2 = String.Format(ConfigStrings.txtSecParam, firePanel.VdSCardSettings.UEPulseLength);

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtUEpulseLenTest;
                col2 = String.Format(ConfigStrings.txtSecParam, firePanel.VdSCardSettings.UEPulseInTest);

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);

                col1 = ConfigStrings.txtInhibitUEtest;
                col2 = ConfigStrings.txtNo;
                if (firePanel.VdSCardSettings.UEdisabledTestInhibit)
                {
                    col2 = ConfigStrings.txtYes;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);
            }

            return dataTable;
        }
        /// <summary>
        /// create a table for soft key options
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutSoftKeyOptions(DataTable dataTable, FirePanel firePanel)
        {
            var col1 = ConfigStrings.txtSoftKeyOps.PadLeft(40);
            var col2 = String.Empty;

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            // One row per key, labelled by its Key value.
            foreach (var softKey in firePanel.SoftKeys)
            {
                col1 = String.Format(ConfigStrings.txtSoftKeyParam, softKey.Key);
                col2 = String.Format("{0}", softKey.Name);

                // Password protected submenu.
                if (softKey.FunctionID == 3)
                {
                    // Function 3 adds the access level only.
                    col2 += " - ";
                    col2 += String.Format(ConfigStrings.txtAccessLevel, softKey.AccessLevel);
                }

                // Key Status output activation/deactivation
                if (softKey.FunctionID == 2 || softKey.FunctionID == 4)
                {
                    // Functions 2 and 4 add the access level and the active description.
                    col2 += " - ";
                    col2 += String.Format(ConfigStrings.txtAccessLevel, softKey.AccessLevel);
                    col2 += " - ";
                    col2 += softKey.KeyActiveDesc;
                }

                // Key Status output toggle function
                if (softKey.FunctionID == 1)
                {
                    // Function 1 adds the level and both descriptions as active/inactive; any
                    // other function shows the name alone.
                    col2 += " - ";
                    col2 += String.Format(ConfigStrings.txtAccessLevel, softKey.AccessLevel);
                    col2 += " - ";
                    col2 += softKey.KeyActiveDesc;
                    col2 = col2 + "/" + softKey.KeyInactiveDesc;
                }

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);
            }
            return dataTable;
        }

        /// <summary>
        /// create a table of tone and volume settings
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutToneAndVolumeSettings(DataTable dataTable, FirePanel firePanel)
        {
            var col1 = ConfigStrings.txtTVprogs.PadLeft(40);
            var col2 = String.Empty;

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            foreach (var tvProgram in firePanel.TVPrograms)
            {
                // One row per program with its id, tone and name.
                col1 = String.Format(ConfigStrings.txtPrgIdParam, tvProgram.PrgID);
                col2 = String.Format(ConfigStrings.txtToneIDParam, tvProgram.Tone, tvProgram.Name);
                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);
            }
            return dataTable;
        }
        /// <summary>
        /// create a table of time of day settings
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="firePanel"></param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutToDSettings(DataTable dataTable, FirePanel firePanel)
        {
            var col1 = ConfigStrings.txtToDprogs.PadLeft(40);
            var col2 = String.Empty;

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2;
            dataTable.Rows.Add(row);

            // Programs whose four start and four end times are all 00:00 are left out.
            foreach (var todProgram in firePanel.TODPrograms
                                                .Where(todPrg => (todPrg.Start1.Hour != 0) ||
                                                                 (todPrg.Start1.Minute != 0) ||
                                                                 (todPrg.Start2.Hour != 0) ||
                                                                 (todPrg.Start2.Minute != 0) ||
                                                                 (todPrg.Start3.Hour != 0) ||
                                                                 (todPrg.Start3.Minute != 0) ||
                                                                 (todPrg.Start4.Hour != 0) ||
                                                                 (todPrg.Start4.Minute != 0) ||
                                                                 (todPrg.End1.Hour != 0) || 
                                                                 (todPrg.End1.Minute != 0) || 
                                                                 (todPrg.End2.Hour != 0) ||
                                                                 (todPrg.End2.Minute != 0) || 
                                                                 (todPrg.End3.Hour != 0) ||
                                                                 (todPrg.End3.Minute != 0) ||
                                                                 (todPrg.End4.Hour != 0) ||
                                                                 (todPrg.End4.Minute != 0)))
            {
                col1 = String.Format(ConfigStrings.txtToDParam, todProgram.ProgId);
                // GetProgramDescription builds the value text.
                col2 = todProgram.GetProgramDescription();

                row = dataTable.NewRow();
                row[0] = col1;
                row[1] = col2;
                dataTable.Rows.Add(row);
            }
            return dataTable;
        }

        /// <summary>
        /// create a table of display filtering 
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutDisplayFiltering(DataTable dataTable)
        {
            var col1 = ConfigStrings.PanelConfigPage_DisplayFiltering.PadLeft(40).ToUpper();
            var col2 = new StringBuilder();
            // All filters go into a single value cell, one line each, grouped as panels, then
            // zones, then control events.
            var filter = new PanelFilteringVm();

            #region Filtering Detail

            #region Panel Filtering

            var panels = filter.FiltersList.Where(x => x.DisplayFilterType == DisplayFilterType.Panel);

            #endregion

            #region Zone Filtering

            var zones = filter.FiltersList.Where(x => x.DisplayFilterType == DisplayFilterType.Zone);

            #endregion

            #region Control Event Filtering

            var controls = filter.FiltersList.Where(x => x.DisplayFilterType == DisplayFilterType.ControlEvent);

            #endregion

            #endregion

            #region Panel processing

            foreach (var item in panels)
            {
                // RangeFrom is padded to 7 characters to line up the To column. Example: a zone
                // filter from 3 to 9 prints the type, "From=" with six spaces and 3, then "To= 9".
                col2.AppendLine(string.Format("{0}={1}\t{2}= {3}\t{4}= {5}",
                                              ConfigStrings.hdrType,
                                              ConfigStrings.DisplayFilterUC_Panel,
                                              ConfigStrings.DisplayFilterUC_From,
                                              item.RangeFrom.ToString().PadLeft(7),
                                              ConfigStrings.DisplayFilterUC_To,
                                              item.RangeTo));
            }

            #endregion

            #region Zone Processing

            foreach (var item in zones)
            {
                col2.AppendLine(string.Format("{0}={1}\t{2}= {3}\t{4}= {5}",
                                              ConfigStrings.hdrType,
                                              ConfigStrings.DisplayFilterUC_Zone,
                                              ConfigStrings.DisplayFilterUC_From,
                                              item.RangeFrom.ToString().PadLeft(7),
                                              ConfigStrings.DisplayFilterUC_To,
                                              item.RangeTo));
            }

            #endregion

            #region Control Event Processing


            foreach (var item in controls)
            {
                col2.AppendLine(string.Format("{0}={1}\t{2}= {3}\t{4}= {5}",
                                              ConfigStrings.hdrType,
                                              ConfigStrings.DisplayFilterUC_ControlEvent,
                                              ConfigStrings.DisplayFilterUC_From,
                                              item.RangeFrom.ToString().PadLeft(7),
                                              ConfigStrings.DisplayFilterUC_To,
                                              item.RangeTo));
            }

            #endregion

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2.ToString();
            dataTable.Rows.Add(row);
            return dataTable;
        }

        /// <summary>
        /// create a table of maintenance info
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutMaintenanceInfo(DataTable dataTable)
        {
            var col1 = ConfigStrings.PanelConfigPage_MaintenanceInfo.PadLeft(40).ToUpper();
            var col2 = new StringBuilder();
            var maintInfo = new MaintenanceInfoVm();

            // Labels are padded to 20 characters and followed by a tab; the four lines share one
            // value cell in the order name, email, telephone, reference.
            col2.AppendLine(String.Format("{0}\t{1}", ConfigStrings.MaintenanceInfoUC_CompanyName.PadRight(20),
                                          maintInfo.CompanyName));
            col2.AppendLine(String.Format("{0}\t{1}", ConfigStrings.MaintenanceInfoUC_CompanyEmail.PadRight(20),
                                          maintInfo.CompanyEmail));
            col2.AppendLine(String.Format("{0}\t{1}", ConfigStrings.MaintenanceInfoUC_CompanyTelephone.PadRight(20),
                                          maintInfo.CompanyTelephone));
            col2.AppendLine(String.Format("{0}\t{1}",
                                          ConfigStrings.MaintenanceInfoUC_CompanyReference.PadRight(20),
                                          maintInfo.CompanyReference));

            var row = dataTable.NewRow();
            row[0] = col1;
            row[1] = col2.ToString();
            dataTable.Rows.Add(row);
            return dataTable;
        }

        /// <summary>
        /// create a table of security panel Access key settings
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <returns></returns>
        private DataTable AddRows_BreakOutPanelKeySettings(DataTable dataTable)
        {
            var col1 = ConfigStrings.PanelConfigPage_SecurityAccessKeys.PadLeft(40).ToUpper();
            var panelAccessKey = new PanelAccessKeyVM();

            var row = dataTable.NewRow();
            row[0] = col1;
            // The value cell is the PrintDescription text of a new PanelAccessKeyVM.
            row[1] = panelAccessKey.PrintDescription();
            dataTable.Rows.Add(row);
            return dataTable;
        }

        /// <summary>
        /// The same address always allows overwriting; a networked configuration with another
        /// address never does; a standalone configuration (address 0) may take any address that no
        /// panel record on network type 2 already holds.
        /// </summary>
        internal bool AllowOverwrite(byte address)
        {
            var result = false;
            if (address == FirePanel.CurrentPanel.Address)
            {
                result = true;
            }
            else if (FirePanel.CurrentPanel.Address != 0)
            {
                result = false;
            }
            else
            {
                // The address is a byte, so the formatted query only ever holds a number.
                var query = String.Format("SELECT COUNT(*) FROM tblNetworkSetting " +
                    "WHERE NetworkType = 2 AND Address = {0} AND PanelID <> 0", address);

                var dal = DAL.GetDataAccessLayer();
                try
                {
                    // The cast needs COUNT(*) to come back as Int32; a null or another type throws
                    // and ends in the catch, which reports false.
                    int count = (Int32)dal.ExecuteScalar(query);
                    if (count == 0)
                    {
                        result = true;
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    return false;
                }
            }
            return result;
        }

        internal bool LoopCompatibleWithPanel(double panelVer)
        {
            // Firmware 1.13 and later accept any loop configuration. Older firmware is checked
            // against devices stored for the current PanelID: below 1.07 the Id2000Optical to
            // Id2000Multifunction range, and below 1.09 the Id2000Extinguish type and device types
            // 49 to 50. Every version below 1.13 also runs the tblModuleSpec query for
            // InputFunction 4 on modules other than the 20 mA types. A zero count keeps the
            // configuration compatible and a positive count makes the result false. A null scalar
            // leaves the result unchanged, and the (int) casts need COUNT(*) as Int32.
            var loopCompatible = false;
            if (panelVer >= 1.13)
            {
                loopCompatible = true;
            }
            else
            {
                // Without a current panel no query runs and the result stays false.
                if (FirePanel.CurrentPanel != null)
                {
                    var dal = DAL.GetDataAccessLayer();
                    string query;
                    if (panelVer < 1.07)
                    {
                        const int beginSensor = (int)DeviceTypes.Id2000Optical;
                        const int endSensor = (int)DeviceTypes.Id2000Multifunction;
                        // Determine if Enhanced Sensors are used or configured on any loops. If so, we can not downgrade.
                        query = String.Format("SELECT COUNT(*) FROM tblDevices WHERE PanelId = {0} " +
                                              "AND (DeviceType >= {1} AND DeviceType <= {2})",
                                              FirePanel.CurrentPanel.PanelID,
                                              beginSensor,
                                              endSensor);
                        try
                        {
                            var count = dal.ExecuteScalar(query);
                            if (count != null)
                            {
                                if ((int)count <= 0)
                                {
                                    loopCompatible = true;
                                }
                                else
                                {
                                    // A positive count ends the check at once, and the later
                                    // queries are not run.
                                    return false;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            System.Windows.Forms.MessageBox.Show(exc.Message);
                            return false;
                        }
                    }

                    if (panelVer < 1.09)
                    {
                        // ID3000 Extinguish device
                        query = String.Format("SELECT COUNT(*) FROM tblDevices WHERE PanelId = {0} " +
                                              "AND DeviceType = {1}",
                                              FirePanel.CurrentPanel.PanelID, 
                                              (int) DeviceTypes.Id2000Extinguish);
                        try
                        {
                            var count = dal.ExecuteScalar(query);
                            if (count != null)
                            {
                                if ((int)count <= 0)
                                {
                                    loopCompatible = true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            System.Windows.Forms.MessageBox.Show(exc.Message);
                            // An error in this or a later query shows its message and returns the
                            // result reached so far.
                            return loopCompatible;
                        }

                        // Gas sensors.
                        query = String.Format("SELECT COUNT(*) FROM tblDevices WHERE PanelId = {0} AND (DeviceType>=49 AND DeviceType<=50)",
                                              FirePanel.CurrentPanel.PanelID);
                        try
                        {
                            var count = dal.ExecuteScalar(query);
                            if (count != null)
                            {
                                // Here the count sets the result directly instead of returning
                                // early, so the tblModuleSpec query still runs.
                                loopCompatible = ((int)count <= 0);
                            }
                        }
                        catch (Exception exc)
                        {
                            System.Windows.Forms.MessageBox.Show(exc.Message);
                            return loopCompatible;
                        }               
                    }

                    query = String.Format("SELECT COUNT(*) FROM tblModuleSpec WHERE PanelId = {0} "+
                                          "AND ((DeviceType <>{1} AND DeviceType <>{2} AND DeviceType<>{3}) AND InputFunction=4)", 
                                          FirePanel.CurrentPanel.PanelID,
                                          (int) ModuleTypes.Curr20ma,
                                          (int) ModuleTypes.MonitorCurr20ma,
                                          (int) ModuleTypes.MonitorCurr4to20ma);
                    try
                    {
                        var count = dal.ExecuteScalar(query);
                        if (count != null)
                        {
                            if ((int)count <= 0)
                            {
                                loopCompatible = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        System.Windows.Forms.MessageBox.Show(exc.Message);
                        return loopCompatible;
                    }
                }
            }
            return loopCompatible;
        }

        internal bool IsRS232ProtocolCompatible(double panelVer)
        {
            var protocolIsCompatible = true;
            // From 1.09 any protocol is accepted; earlier firmware rejects protocol values above 4
            // on either card. Example: card B protocol 5 on 1.08 gives false.
            if (panelVer >= 1.09)
            {
                return true;
            }
            // With no current panel or no comms settings the result stays true.
            if (FirePanel.CurrentPanel != null)
            {
                if (FirePanel.CurrentPanel.CommsCardSetting != null)
                {
                    if (FirePanel.CurrentPanel.CommsCardSetting.CardA_Protocol > 4)
                    {
                        protocolIsCompatible = false;
                    }

                    if (FirePanel.CurrentPanel.CommsCardSetting.CardB_Protocol > 4)
                    {
                        protocolIsCompatible = false;
                    }
                }
            }
            return protocolIsCompatible;
        }

        /// <summary>
        /// Builds a confirmation text from panelInfo, then runs three checks: control matrix rules,
        /// RS232 protocols and loop devices. Each failure shows its own error and returns false; if
        /// all pass the user confirms, and No returns false.
        /// </summary>
        internal bool IsConfigCompatibleWithPanel(string panelInfo, double ver)
        {
            var result = true;
            var notResponding = ConfigStrings.msgNotResp;

            // Check we have something to process.
            if (!panelInfo.Equals(String.Empty))
            {
                // We found a panel.
                if (panelInfo.IndexOf("FB2L") != -1)
                {
                    // An identification string without FB2L skips every check and returns true.
                    var sb = new StringBuilder();
                    sb.Append(ConfigStrings.msgConnected);
                    sb.Append(panelInfo);
                    int pos = -1;
                    pos = panelInfo.IndexOf("Panel");

                    // No node part means a standalone panel; a networked configuration then gets a
                    // note with its own address.
                    if (pos == -1)
                    {
                        if (FirePanel.CurrentPanel.Address != 0)
                        {
                            sb.Append(Environment.NewLine);
                            sb.AppendLine(ConfigStrings.msgStandAlonePanel);
                            sb.AppendLine(Environment.NewLine);
                            sb.AppendLine(ConfigStrings.msgPlsNote);
                            sb.AppendFormat(ConfigStrings.msgNtwConfig, FirePanel.CurrentPanel.Address);
                        }
                    }
                    else
                    {
                        var noListen = panelInfo.Length - pos - 7;
                        // Same address parsing as ReadCfgFromPanel, from just after "Panel:" to
                        // one character before the end.
                        byte nodeAddress = byte.Parse(panelInfo.Substring(pos + 6, noListen));
                        // A mismatch only adds notes to the confirmation text; it does not stop
                        // the check here.
                        if (nodeAddress != FirePanel.CurrentPanel.Address)
                        {
                            sb.AppendLine(Environment.NewLine);
                            sb.AppendLine(ConfigStrings.msgPlsNote);
                            
                            // Check to see if Fire3000 is looking at a Stand alone panel config and panel is networked.
                            if (FirePanel.CurrentPanel.Address != 0 && nodeAddress == 0)
                            {                                     
                                sb.AppendFormat(ConfigStrings.msgNtwNode, FirePanel.CurrentPanel.Address);
                            }
                            else if (FirePanel.CurrentPanel.Address == 0 && nodeAddress != 0)
                            {
                                sb.AppendLine(ConfigStrings.msgStandAloneCfg);
                            }
                            sb.AppendLine(Environment.NewLine);
                        }
                    }

                    //create manager
                    var mgr = new ControlMatrixManager(ConfigurationManager.AppSettings["ConnectionString"], 
                                                       FirePanel.CurrentPanel.PanelID, 
                                                       FirePanel.CurrentPanel.NetworkType, 
                                                       FirePanel.CurrentPanel.PanelSettings.UseNetworkZones);
                    
                    // check if existing control matrix is compatible with panel version.
                    if (!mgr.IsCompatibleWithPanel(ver))
                    {
                        notResponding = String.Format(ConfigStrings.msgIncompatibleCe, ver);

                        if (ver < 1.06)
                        {
                            notResponding += Environment.NewLine + ConfigStrings.msgReviewCe;
                        }
                        if (ver < 1.08)
                        {
                            notResponding += Environment.NewLine + ConfigStrings.msgReviewCeDelays;
                        }
                        if (ver < 1.09)
                        {
                            notResponding += Environment.NewLine + ConfigStrings.msgReviewGasEvents;
                        }
                        if (ver < 1.11)
                        {
                            notResponding = String.Format(ConfigStrings.msgIncompatibleCe, ver);
                            notResponding += Environment.NewLine + ConfigStrings.msgReviewDayNight;
                        }
                        if (ver < 1.12)
                        {
                            notResponding = String.Format(ConfigStrings.msgIncompatibleCe, ver);
                            notResponding += Environment.NewLine + ConfigStrings.msgReviewBackupFire;
                        }
                        if (ver < 1.13)
                        {
                            notResponding = String.Format(ConfigStrings.msgIncompatibleCe, ver);
                            notResponding += Environment.NewLine + ConfigStrings.msgReviewFirstFire;
                        }

                        MessageBox.Show(notResponding, ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                    // check that we aren't jumping versions with regards base card RS232 protocol.
                    if (!IsRS232ProtocolCompatible(ver))
                    {
                        notResponding = String.Format(ConfigStrings.msgIncompatibleCardConfig, ver);
                        MessageBox.Show(notResponding, ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                    // check to see if the equipped loop is compatible. 
                    if (!LoopCompatibleWithPanel(ver))
                    {
                        // Loop notes accumulate: for 1.06 the notes for below 1.07, 1.08, 1.09 and
                        // 1.13 are all appended; for 1.10 only the 1.13 note.
                        notResponding = string.Format(ConfigStrings.msgIncompatibleLoopconfig, ver);
                        if (ver < 1.07)
                        {
                            notResponding += Environment.NewLine + Environment.NewLine + ConfigStrings.msgUnsupportedDeviceType;
                            notResponding += Environment.NewLine + ConfigStrings.msgUpgradeFirmware;
                        }
                        if (ver < 1.08)
                        {
                            notResponding += Environment.NewLine + Environment.NewLine + ConfigStrings.msgFAASTdeviceConfigured;
                            notResponding += Environment.NewLine + ConfigStrings.msgUpgradeFirmware;
                        }
                        if (ver < 1.09)
                        {
                            notResponding += Environment.NewLine + Environment.NewLine + ConfigStrings.msgGasIfConfigured;
                            notResponding += Environment.NewLine + ConfigStrings.msgUpgradeFirmware;
                        }
                        if (ver < 1.13)
                        {
                            notResponding += Environment.NewLine + Environment.NewLine + ConfigStrings.msgLocalSilenceConfigured;
                        }
                        MessageBox.Show(notResponding, ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                    sb.AppendLine(Environment.NewLine);
                    sb.AppendLine(ConfigStrings.msgProceed);
                    // The collected notes are shown for confirmation, and only an explicit No
                    // cancels.
                    if (MessageBox.Show(sb.ToString(), ConfigStrings.mnuComms, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        result = false;
                    }
                }
            }
            else
            {
                MessageBox.Show(notResponding, ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                result = false;
            }
            return result;
        }

        internal bool DoConvertLogo(string fileName)
        {
            // Reset before the dialog so the result of an earlier conversion does not count.
            _logoConverted = false;
            // The progress dialog runs ConvertImageWorkerThread with the file name, owned by the
            // main window, centred and shown modally.
            var host = new ProgressDialog(ConvertImageWorkerThread, ConfigStrings.txtConvertingImage, fileName,
                                          true, true, false)
                           {
                               Owner = Application.Current.MainWindow,
                               WindowStartupLocation = WindowStartupLocation.CenterScreen
                           };
            host.ShowDialog();

            // Success also needs UserLogo.bin to exist next to the executable once the worker has
            // finished.
            string outputFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                                "\\UserLogo.bin";
            if (_logoConverted)
            {
                _logoConverted = File.Exists(outputFile);
            }
            return _logoConverted;
        }

        public void ConvertImageWorkerThread(IProgressWorker updater)
        {
            // A null updater leaves _logoConverted false.
            if (updater != null)
            {
                var logo = new LogoHandler(updater.GetDialogInfo());
                // Conversion runs only when the image size is accepted; both steps write the
                // shared flag that DoConvertLogo reads.
                _logoConverted = logo.SizeAccepted();
                if (_logoConverted)
                {
                    _logoConverted = logo.ConvertBitmapToBinFile();
                }

                // The dialog is told the work is done before any message list is shown.
                updater.OnFinished();
                OnConvertImageCompleted(logo.errorList);
            }
        }

        private void OnConvertImageCompleted(List<string> list)
        {
            if (Dispatcher.CurrentDispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                                                         new SendOrPostCallback(a => OnConvertImageCompleted(list)),
                                                         null);
                return;
            }

            // Failure with messages shows them as an error, success with messages shows them as
            // information, and an empty list shows nothing either way.
            if (!_logoConverted)
            {
                if (list.Count > 0)
                {
                    var msg = ConfigStrings.msgImageConversionFailed + Environment.NewLine;
                    // Each message goes on its own line after the heading.
                    msg = list.Aggregate(msg,
                                         (current, errorMsg) => current + errorMsg + Environment.NewLine);

                    System.Windows.Forms.MessageBox.Show(msg, ConfigStrings.txtConvertingLogo,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            else
            {
                if (list.Count > 0)
                {
                    var msg = ConfigStrings.msgImageConversionWarning + Environment.NewLine;
                    msg = list.Aggregate(msg,
                                         (current, errorMsg) => current + errorMsg + Environment.NewLine);
                    System.Windows.Forms.MessageBox.Show(msg, ConfigStrings.txtConvertingLogo,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// convert an integer into an array of 2 bytes
        /// </summary>
        /// <param name="value">the integer to convrt to bytes</param>
        /// <returns>the newly created byte[]</returns>
        private static byte[] CastIntIntoByteArrayLengthTwoBytes(int value)
        {
            var buffer = new byte[2];
            // Takes the low 16 bits in big-endian order. Example: 300 is 2C 01 00 00
            // little-endian, reversed to 00 00 01 2C, and bytes 2-3 give 01 2C; higher bits are
            // dropped, so 70000 becomes 11 70.
            var bigTempBuffer = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bigTempBuffer);
            Buffer.BlockCopy(bigTempBuffer, 2, buffer, 0, 2);

            return buffer;
        }

        /// <summary>
        /// convert an byte array with a length of 2 byte into a integer and return the value
        /// </summary>
        /// <param name="value">the byte array to convert into an integer</param>
        /// <returns>the resulting integer</returns>
        public int CastByteArrayLengthTwoBytesIntoInt(byte[] value)
        {
            // Reverses the caller's array in place on little-endian machines, then resizes a copy
            // to four bytes; example: 01 2C becomes 2C 01 00 00 and reads as 300, so results range
            // from 0 to 65535.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(value);

            Array.Resize<byte>(ref value, 4);
            return BitConverter.ToInt32(value, 0);
        }

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // The handler is copied first so a subscriber removed between the null check and the
            // call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// True only when no network setting row with network type 2 and this address belongs to a
        /// panel (PanelID not 0); a query error shows its message and returns false. Example:
        /// address 7 already saved for panel 3 gives false.
        /// </summary>
        internal bool CanAddNewPanel(byte address)
        {
            var result = false;
            var query = String.Format("SELECT COUNT(*) FROM tblNetworkSetting " +
                "WHERE NetworkType = 2 AND Address = {0} AND PanelID <> 0", address);

            var dal = DAL.GetDataAccessLayer();
            try
            {
                int count = (Int32)dal.ExecuteScalar(query);
                if (count == 0)
                {
                    result = true;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                return false;
            }
            return result;
        }

        #endregion
    }
}
