using System;
using System.Windows;
using Microsoft.Win32;

using System.Threading;
using System.Globalization;
using System.Configuration;

using System.Data;
using ControlMatrix.Model;
using ControlMatrix.ViewModels;
using DataAccessLayer;

namespace ControlMatrix
{
    /// <summary>
    /// Allows a client application to open the cause and effect editor, import and export rules
    /// of the cause and effect database and check their validity.
    /// </summary>
    public class ControlMatrixManager
    {

        #region Private DataMembers
        /// <summary>
        /// Backing fields, written directly by the constructor and otherwise only through the
        /// public properties, which do no validation.
        /// </summary>
        private string _Connection;
        private byte _PanelID;
        private byte _NetworkType;
        private bool _UseNtwZones;
        #endregion

        #region Public Members
        /// <summary>
        /// Panel database Connection string.
        /// </summary>
        public string Connection
        {
            get
            {
                return _Connection;
            }
            set
            {
                _Connection = value;
            }

        }

        /// <summary>
        /// The address of the panel in the network
        /// Byte Address of the panel whose database is to be used by the Control Matrix
        /// </summary>
        public byte PanelID
        {
            get
            {
                return _PanelID;
            }
            set
            {
                _PanelID = value;
            }
        }

        /// <summary>
        /// Type of the network
        /// </summary>
        public byte NetworkType
        {
            get
            {
                return _NetworkType;
            }
            set
            {
                _NetworkType = value;
            }
        }

        /// <summary>
        /// To enable System wide operation. Internal Use Only
        /// </summary>
        public bool UseNtwZones
        {
            get
            {
                return _UseNtwZones;
            }
            set
            {
                _UseNtwZones = value;
            }
        }
        #endregion

        /// <summary>
        /// Parameterised Constructor which sets the control matrix configuration to the selected panel.
        /// </summary>
        /// <param name="ConnectionString">Panel Database Connection String</param>
        /// <param name="PanelID">Address of the panel</param>
        /// <param name="Ntwtype">Type of the network</param>
        /// <param name="NtwZone">Use network zones</param>
        public ControlMatrixManager(string ConnectionString, byte PanelID, byte Ntwtype, bool NtwZone)
        {
            _NetworkType = Ntwtype;
            _PanelID = PanelID;
            _UseNtwZones = NtwZone;
            _Connection = ConnectionString;

            // The registry is used only for null. An empty string skips that fallback and also
            // skips panel setup below.
            if (_Connection == null)
            {
                _Connection = GetConnectionStringFromRegistry();
            }

            // With no connection string, app settings are left untouched and
            // FirePanel.CurrentPanel is not set here, so ExportRules and IsCompatibleWithPanel do
            // nothing unless something else sets the panel.
            if (!String.IsNullOrEmpty(_Connection))
            {
                // App settings must be updated before the panel query, because the data access
                // layer factory is called with no arguments and reads its connection from the
                // configuration.
                UpdateAppSettings(Connection);
                SetCurrentFirePanel(PanelID, NetworkType, UseNtwZones);
            }
        }

        #region Internal Use Only
        /// <summary>
        /// Internal use only
        /// </summary>
        private void SetCurrentFirePanel(byte _PanelID, byte _NetworkType, bool UseNtw)
        {
            // GetPanel returns null if the database has no tblDbVersion table, and the fallback
            // panel below is then used.
            DataSet ds = GetPanel();
            if (ds != null)
            {
                foreach (DataRow dr in ds.Tables["Table"].Rows)
                {
                    // Column positions follow the SELECT in GetPanel: 0 PanelName, 2 NetworkType,
                    // 3 NumberOfZones, 4 UseNetworkZones, 5 PanelType. Changing that column order
                    // breaks these casts.
                    string name = (string)dr[0];
                    byte zones = (byte)dr[3];
                    byte panelType = (byte)dr[5];

                    string PanelTypeName;

                    bool IsNetworked = false;
                    byte ntw = 0;
                    // A DBNull NetworkType turns into an empty string here, and that case is
                    // treated as not networked instead of failing the byte cast.
                    if (dr[2].ToString() != string.Empty)
                    {
                        if ((byte)dr[2] != 0)
                        {
                            IsNetworked = true;
                            ntw = (byte)dr[2];
                        }
                    }
                    switch (panelType)
                    {
                        case (byte)PanelTypes.ID3000:
                            PanelTypeName = "ID3000";
                            break;

                        case (byte)PanelTypes.ID2000:
                            PanelTypeName = "ID2000";
                            break;

                        case (byte)PanelTypes.Pearl:
                        // Unknown panel type values are labelled Pearl, but PanelType keeps the
                        // raw byte value from the row.
                        default:
                            PanelTypeName = "Pearl";
                            break;
                    }


                    // PanelID comes from the argument, not the row; the WHERE clause already
                    // filters on it. If several rows match, the last one becomes CurrentPanel.
                    FirePanel fp = new FirePanel()
                    {
                        Description = name,
                        PanelID = _PanelID,
                        NetworkType = ntw,
                        IsNetworked = IsNetworked,
                        PanelType = panelType,
                        PanelTypeName = PanelTypeName,
                        NumberOfZones = zones,
                        NumberOfLoops = 2,
                        NetworkZones = (bool)dr[4]
                    };

                    if (fp.IsNetworked)
                    {
                        fp.GetAddress();
                    }

                    FirePanel.CurrentPanel = fp;
                }
            }

            // Only reached when no row was loaded and CurrentPanel was never set. A panel set by
            // an earlier manager instance is kept and is not replaced.
            if (FirePanel.CurrentPanel == null)
            {
                bool IsNtwd = false;
                if (_NetworkType != 0)
                    IsNtwd = true;

                // Fallback panel built from the constructor arguments alone: no description, zero
                // zones, type Pearl, and networked whenever NetworkType is not zero.
                FirePanel fp = new FirePanel()
                {
                    PanelID = _PanelID,
                    NetworkType = _NetworkType,
                    IsNetworked = IsNtwd,
                    NetworkZones = UseNtwZones,
                    PanelType = (byte)PanelTypes.Pearl,
                    NumberOfLoops = 2
                };
                FirePanel.CurrentPanel = fp;
            }
        }

        /// <summary>
        /// Internal use only
        /// </summary>
        private DataSet GetPanel()
        {
            DataSet ds = new DataSet();
            string SQLcommand;
            string TableName = "tblDbVersion";
            // tblDbVersion serves as the marker that this is a panel configuration database; if it
            // is absent, no query is run.
            bool table = IsTablePresent(TableName);
            if (!table)
            {
                System.Windows.Forms.MessageBox.Show("The selected databse is not a valid panel configuration database!");
                ds = null;
                return ds;
            }
            else
            {
                string Where;
                DataAccessLayerBaseClass dataAccess;

                // PanelID and NetworkType are bytes formatted as numbers, so the WHERE text holds
                // only digits. The joined options row must match on both keys, or the panel is not
                // returned.
                Where = String.Format(" WHERE (((tblPanels.PanelID)={0}) AND ((tblPanels.NetworkType)={1}))", PanelID, NetworkType);
                SQLcommand = "SELECT tblPanels.PanelName, tblPanels.PanelID, tblPanels.NetworkType, tblPanels.NumberOfZones, tblPanelOptions.UseNetworkZones, tblPanels.PanelType FROM tblPanels INNER JOIN tblPanelOptions ON (tblPanels.NetworkType = tblPanelOptions.NetworkType) AND (tblPanels.PanelID = tblPanelOptions.PanelID)";
                SQLcommand = SQLcommand + Where;
                dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
                ds = dataAccess.ExecuteDataSet(SQLcommand);
                return ds;
            }
        }
        #endregion

        /// <summary>
        /// Internal Use only
        /// </summary>
        private bool IsTablePresent(string tableName)
        {
            bool IsPresent = false;
            try
            {
                DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
                DataTable table = dataAccess.GetTables();
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // Column index 2 is taken to hold the table name in the schema table returned
                    // by GetTables. The comparison is case-sensitive.
                    if (String.Equals(tableName, table.Rows[i][2].ToString()))
                    {
                        return true;
                    }
                }
                return IsPresent;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
                return IsPresent;
            }
        }

        /// <summary>
        /// Call this method to start the cause and effect editor
        /// </summary>
        /// <param name="langID"></param>
        public void DisplayControlMatrix( string langID)
        {
            // This sets the UI culture on the calling thread before the window is built, so
            // resources load in that language. The change stays on the thread after the dialog
            // closes. An unknown culture name throws.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(langID);
            CauseAndEffectEditor causeAndEffect = new CauseAndEffectEditor();
            // Application.Current must exist with a MainWindow, so this call requires a hosting
            // WPF application.
            causeAndEffect.Owner = Application.Current.MainWindow;
           causeAndEffect.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            causeAndEffect.ShowDialog();
        }

        /// <summary>
        /// Exports the rule set to the specified path.
        /// </summary>
        /// <param name="ExportPath">Folder in which the exported rules are to be saved</param>
        /// <param name="panelVer">Firmware Version of the panel. Determines the Format/protocol of the file generated</param>
        public void ExportRules(string ExportPath,double panelVer)
        {
            // Nothing is exported when no current panel is set; no error is raised and no files
            // are created.
            if (FirePanel.CurrentPanel != null)
            {
                RuleViewModel ruleViewModel = new RuleViewModel();
                ruleViewModel.LoadRules();
                ruleViewModel.CreateConfigFiles(ExportPath, panelVer);
            }
        }

        /// <summary>
        /// Checks if the supplied rule set is valid.
        /// </summary>
        /// <param name="DataBuffer">Buffer containing rules</param>
        /// <param name="RecSize"> Size of each rule</param>
        /// <param name="NumOfRecords"> Number of rules</param>
        /// <param name="Major"> Firmware Version of the panel (a.b.c)</param>
        /// <param name="Minor">Firmware Version of the panel (a.b.c)</param>
        public bool IsCeDataValid(byte[] DataBuffer,int RecSize,int NumOfRecords,byte Major,byte Minor)
        {
            // Model data has to be initialized before Translate decodes the buffer. RecSize times
            // NumOfRecords gives the number of bytes read, for example 40 records of 16 bytes is
            // 640 bytes.
            RuleViewModel rvm = new RuleViewModel();
            rvm.InitializeModelData();
            rvm.Translate(DataBuffer,RecSize ,NumOfRecords,Major, Minor);
            return rvm.IsImportedDataValid();
        }

        /// <summary>
        /// Determines if the panel firmware version is compatible with the rule set.
        /// </summary>
        /// <param name="panelVer">Firmware Version of the panel (a.b.c)</param>
        /// <returns>True if valid; False otherwise</returns>
        public bool IsCompatibleWithPanel(double panelVer)
        {
            // This returns false, rather than throwing, when no current panel is loaded.
            bool IsValid = false;

            if (FirePanel.CurrentPanel != null)
            {
                RuleViewModel ruleViewModel = new RuleViewModel();
                ruleViewModel.LoadRules();
                IsValid = ruleViewModel.IsCompatible(panelVer);
            }
            return IsValid;
        }

        /// <summary>
        /// Internal Use only
        /// </summary>
        public void TranslateRulesAndSave(byte[] DataBuffer, int RecSize, int NumOfRecords, byte Major, byte Minor)
        {
            // Same decoding steps as IsCeDataValid, except the result is saved without checking
            // IsImportedDataValid first.
            RuleViewModel rvm = new RuleViewModel();
            rvm.InitializeModelData();
            rvm.Translate(DataBuffer, RecSize, NumOfRecords, Major, Minor);
            rvm.SaveRules();
        }

        #region Internal Use Only
        /// <summary>
        /// Internal Use only
        /// </summary>
        public string GetConnectionStringFromRegistry()
        {
            RegistryKey rk = Registry.CurrentUser;
            string sSubKey = rk.Name;
            string retVal = String.Empty;
            // rk.Name is "HKEY_CURRENT_USER", which gives Registry.GetValue a full key path. The
            // method returns null if the key or the value does not exist.
            sSubKey += "\\SOFTWARE\\Notifier\\Pearl Tools\\Database";
            retVal = (string)Registry.GetValue(sSubKey, "ConnectionString", null);
            return retVal;
        }

        /// <summary>
        /// Internal Use only
        /// </summary>
        public void SetConnectionStringinRegistry(string DbConnnection)
        {
            RegistryKey rk = Registry.CurrentUser;
            string sSubKey = rk.Name;
            sSubKey += "\\SOFTWARE\\Notifier\\Pearl Tools\\Database";
            // Registry.SetValue creates the subkey if it is missing and overwrites any existing
            // value.
            Registry.SetValue(sSubKey, "ConnectionString",DbConnnection, RegistryValueKind.String);
        }

        /// <summary>
        /// Internal use only
        /// </summary>
        /// <param name="strNewConn"></param>
        private void UpdateAppSettings(string strNewConn)
        {
            System.Configuration.Configuration configuration =
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string sectionName = "appSettings";
            KeyValueConfigurationCollection keyValCol = configuration.AppSettings.Settings;

            // An existing ConnectionString entry is changed here; a missing one is added below.
            foreach (KeyValueConfigurationElement k in keyValCol)
            {
                if (k.Key == "ConnectionString")
                {
                    k.Value = strNewConn;
                }
            }

            // ConfigurationManager.AppSettings is read-only, so a file without the ConnectionString
            // key gets it here, and the setting takes effect through the save below.
            if (keyValCol["ConnectionString"] == null)
                keyValCol.Add("ConnectionString", strNewConn);
            // Saving writes the exe configuration file, so this needs write access to the
            // application folder. RefreshSection then rereads it for later ConfigurationManager
            // reads.
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(sectionName);
        }
        #endregion
    }
}
