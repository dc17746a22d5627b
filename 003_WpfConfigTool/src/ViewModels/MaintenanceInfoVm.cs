/*
 * Keeps the current fire panel's maintenance contact details and its per-loop resistance
 * thresholds as bindable properties that raise change notifications. The constructor reads contact
 * details from the database first. It then takes the loop thresholds either from the panel's
 * loaded configuration data or from the database, and falls back to one zero-threshold row per
 * loop when none are found. The string and list setters and CanChangeValue set DataHasChanged.
 * Save writes the contact details and then the thresholds, choosing INSERT or UPDATE for each by
 * first querying for an existing key. GetDataBuffer copies the thresholds into a configuration
 * byte buffer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;

using WpfConfigTool.Model;
using DataAccessLayer;

namespace WpfConfigTool.ViewModels
{
    /// <summary>
    /// Both fields are replaced as whole objects by the load methods and setters, so code holding
    /// an old reference to either may see stale data.
    /// </summary>
    public class MaintenanceInfoVm : INotifyPropertyChanged
    {

        #region Member Variables


        /// <summary>
        /// Loop maintenance information 
        /// </summary>
        //
        // This data gets read from / written to tblLoopResistanceThresholds
        //
        // Value ranges from 0 to 120
        private List<MaintenanceInfo> _loopMaintenanceInfo = new List<MaintenanceInfo>();

        /// <summary>
        /// Contact (service provider) details 
        /// </summary>
        //
        // These values get read from / written to tblMaintenanceInfo
        private ContactDetails _model;

        #endregion //Member Variables

        #region Properties

        /// <summary>
        /// Flag to indicate that the database needs to be updated 
        /// </summary>
        public bool DataHasChanged { get; set; }

        /// <summary>
        /// Database primary key 
        /// </summary>
        /// 
        public int Id
        {
            // _model must be non-null here; it is set in the constructor before anything else, but
            // the Model setter accepts any value.
            get
            {
                // -----------------
                // Do not rename this, doing so will break the UI.
                // -----------------
                int id = _model.Id;
                return id;
            }

            // Unlike the string setters, this does not set DataHasChanged; SaveContactDetails uses
            // it internally to mark that row 1 exists.
            set
            {
                _model.Id = value; OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or sets the company name.
        /// </summary>
        /// <value>
        /// The name of the company.
        /// </value>
        public string CompanyName
        {
            get
            {
                // -----------------
                // Do not rename this, doing so will break the UI.
                // -----------------
                return _model.CompanyName;
            }

            set
            {
                _model.CompanyName = value;
                // The flag is set before notifying, so a PropertyChanged handler already sees the
                // pending change.
                DataHasChanged = true;
                OnPropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// Gets or sets the telephone number
        /// </summary>
        /// <value>
        /// The telephone number.
        /// </value>
        public string CompanyTelephone
        {
            get
            {
                // -----------------
                // Do not rename this, doing so will break the UI.
                // -----------------
                return _model.CompanyTelephone;
            }

            set
            {
                _model.CompanyTelephone = value;
                DataHasChanged = true;
                OnPropertyChanged("CompanyTelephone");
            }
        }

        /// <summary>
        /// Gets or sets the email address 
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string CompanyEmail
        {
            get
            {
                // -----------------
                // Do not rename this, doing so will break the UI.
                // -----------------
                return _model.CompanyEmail;
            }

            set
            {
                _model.CompanyEmail = value;
                DataHasChanged = true;
                OnPropertyChanged("CompanyEmail");
            }
        }

        /// <summary>
        /// Gets or sets the company reference.
        /// </summary>
        /// <value>
        /// The company reference.
        /// </value>
        public string CompanyReference
        {
            get
            {
                // -----------------
                // Do not rename this, doing so will break the UI.
                // -----------------
                return _model.CompanyReference;
            }

            set
            {
                _model.CompanyReference = value;
                DataHasChanged = true;
                OnPropertyChanged("CompanyReference");
            }
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public ContactDetails Model
        {
            get
            {
                return _model;
            }
            set
            {
                // No change flag is set and no "Id" notification is raised; LoopMaintenanceInfo is
                // notified although the list is not part of the model.
                _model = value;
                OnPropertyChanged("CompanyName");
                OnPropertyChanged("CompanyTelephone");
                OnPropertyChanged("CompanyEmail");
                OnPropertyChanged("CompanyReference");
                OnPropertyChanged("LoopMaintenanceInfo");
            }
        }

        /// <summary>
        /// List of MaintenanceInfo rows. One row for each loop.
        /// </summary>
        public List<MaintenanceInfo> LoopMaintenanceInfo
        {
            get
            {
                // -----------------
                // Do not rename this, doing so will break the UI.
                // -----------------
                return _loopMaintenanceInfo;
            }

            set
            {
                // Only replacing the whole list sets the flag here; edits to individual rows go
                // through CanChangeValue, which sets it itself.
                _loopMaintenanceInfo = value;
                DataHasChanged = true;
                OnPropertyChanged("LoopMaintenanceInfo");
            }
        }


        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceInfoVm"/> class.
        /// </summary>
        public MaintenanceInfoVm()
        {
            // A blank model is created first so the bound getters work when LoadContactDetails
            // finds no row and leaves _model untouched.
            _model = new ContactDetails();
            LoadContactDetails();
            //// From file load Maintenance Info if Configured 
            if (FirePanel.CurrentPanel.ConfigData != null)
            {
                //// Loading Maintenance Info from DB 
                if (!FirePanel.CurrentPanel.ConfigData.UseConfigDataMaintInfo)
                {
                    LoadMaintenaceInfo();
                    // Values just read from the database count as unsaved-free, so the flag is
                    // cleared after loading.
                    DataHasChanged = false;
                }
                else
                {
                    // The old list is emptied and then replaced by the configuration's own list
                    // instance, so threshold edits made here also change the rows held by
                    // ConfigData.
                    _loopMaintenanceInfo.Clear();
                    _loopMaintenanceInfo = FirePanel.CurrentPanel.ConfigData.LoopMaintenanceInfo;
                    // Values taken from the configuration are not yet in the database, so the flag
                    // is set and a later Save writes them.
                    DataHasChanged = true;
                }
            }
            else
            {
                LoadMaintenaceInfo();
                DataHasChanged = false;
            }
            // Initializing maintenance info rows if Info is not present 
            if (_loopMaintenanceInfo.Count == 0)
            {
                // If nothing was loaded, default rows are created; on the database path
                // DataHasChanged stays false even then.
                InitializeWithDefaultValues();
            }
        }

        #endregion //Constructors

        #region Methods



        /// <summary>
        /// Initializes the with default values.
        /// </summary>
        private void InitializeWithDefaultValues()
        {
            // The byte counter runs from 1 to NumberOfLoops inclusive, e.g. 4 loops give rows for
            // LoopNumber 1, 2, 3 and 4, each with threshold 0.
            for (byte i = 1; i < FirePanel.CurrentPanel.NumberOfLoops + 1; i++)
            {
                MaintenanceInfo info = new MaintenanceInfo
                {
                    LoopNumber = i,
                    PanelId = FirePanel.CurrentPanel.PanelID,
                    ResistanceThreshold = 0
                };
                _loopMaintenanceInfo.Add(info);
            }
        }

        /// <summary>
        /// Loads the maintenace information for all loops 
        /// </summary>
        private void LoadMaintenaceInfo()
        {

            // Only this panel's thresholds are selected, keyed by the current PanelID.
            string sql = String.Format("SELECT Id, LoopNumber, ResistanceThreshold FROM tblLoopResistanceThresholds WHERE PanelId={0}", FirePanel.CurrentPanel.PanelID);
            DataAccessLayerBaseClass dbLayer = DataAccessLayerFactory.GetDataAccessLayer();
            try
            {
                DataSet ds = dbLayer.ExecuteDataSet(sql);
                if (ds == null)
                {
                    // Each empty result is thrown as ArgumentNullException only to reach the one
                    // catch below, which leaves the list empty so the constructor adds default
                    // rows.
                    throw new ArgumentNullException();
                }

                if (ds.Tables.Count == 0)
                {
                    throw new ArgumentNullException();
                }

                if (ds.Tables[0].Rows.Count == 0)
                {
                    throw new ArgumentNullException();
                }

                // Rows are read from the table named "Table", which must be the same table checked
                // through Tables[0] above.
                foreach (DataRow row in ds.Tables["Table"].Rows)
                {
                    // byte.Parse throws for stored values outside 0-255 or non-numeric text; that
                    // exception is not caught here and leaves the constructor.
                    MaintenanceInfo info = new MaintenanceInfo
                    {
                        Id = int.Parse(row["Id"].ToString()),
                        PanelId = FirePanel.CurrentPanel.PanelID,
                        LoopNumber = byte.Parse(row["LoopNumber"].ToString()),
                        ResistanceThreshold = byte.Parse(row["ResistanceThreshold"].ToString())
                    };
                    _loopMaintenanceInfo.Add(info);
                }
            }
            catch (ArgumentNullException)
            {
                Console.WriteLine("No Maintenance info Found");
            }
        }

        /// <summary>
        /// Loads the contact details 
        /// </summary>
        private void LoadContactDetails()
        {
            try
            {
                DataAccessLayerBaseClass _dbLayer = DataAccessLayerFactory.GetDataAccessLayer();
                // Only the row with ID 1 is read, so the table is treated as holding a single
                // contact record.
                DataSet dsContact = _dbLayer.ExecuteDataSet("SELECT ID, CompanyName, CompanyReference, CompanyTelephone, CompanyEmail FROM tblMaintenanceInfo WHERE ID=1");
                if (dsContact == null)
                {
                    throw new ArgumentNullException();
                }

                if (dsContact.Tables.Count == 0)
                {
                    throw new ArgumentNullException();
                }
 
                if (dsContact.Tables[0].Rows.Count == 0)
                {
                    throw new ArgumentNullException();
                }
                DataRow item = dsContact.Tables[0].Rows[0];

                // A new object replaces _model without raising PropertyChanged; when no row is
                // found the existing _model stays as it was.
                _model = new ContactDetails
                {
                    Id = int.Parse(item["ID"].ToString()),
                    CompanyName = item["CompanyName"].ToString(),
                    CompanyTelephone = item["CompanyTelephone"].ToString(),
                    CompanyEmail = item["CompanyEmail"].ToString(),
                    CompanyReference = item["CompanyReference"].ToString()
                };
            }
            catch (ArgumentNullException)
            {
                Console.WriteLine("No Contact Details Found");
            }
        }

        #region Save DataBase Methods

        public void Save()
        {
            // Contact details are written before the loop thresholds; each method catches its own
            // exceptions, so a failure in the first does not stop the second.
            SaveContactDetails();
            SaveLoopResistanceThresholds();
        }

        /// <summary>
        /// Saves the loop resistance thresholds.
        /// </summary>
        private void SaveLoopResistanceThresholds()
        {
            if (LoopMaintenanceInfo == null)
            {
                return;
            }
            foreach (MaintenanceInfo row in LoopMaintenanceInfo)
            {
                // A key of 0 means no existing row for this panel and loop, which selects an
                // INSERT below.
                int primaryKey = 0;

                try
                {
                    DataAccessLayerBaseClass _dbLayer = DataAccessLayerFactory.GetDataAccessLayer();
                    // The existing row is located by PanelId and LoopNumber, not by the row's own
                    // Id property.
                    DataSet dsResistanceThreshold = _dbLayer.ExecuteDataSet(
                        string.Format("SELECT Id FROM tblLoopResistanceThresholds WHERE PanelId = {0} AND LoopNumber = {1}",
                        row.PanelId,
                        row.LoopNumber)
                    );
                    if (dsResistanceThreshold != null)
                    {
                        if ((dsResistanceThreshold.Tables.Count > 0) && (dsResistanceThreshold.Tables[0].Rows.Count > 0))
                        {
                            primaryKey = int.Parse(dsResistanceThreshold.Tables[0].Rows[0]["Id"].ToString());
                        }
                    }
                    string SQLStatement;
                    if (primaryKey == 0)
                    {
                        SQLStatement = string.Format("INSERT INTO tblLoopResistanceThresholds (PanelId, LoopNumber, ResistanceThreshold) Values (\"{0}\",\"{1}\",\"{2}\")",
                            row.PanelId,
                            row.LoopNumber,
                            row.ResistanceThreshold
                        );

                    }
                    else
                    {
                        SQLStatement = string.Format("UPDATE tblLoopResistanceThresholds SET ResistanceThreshold=\"{0}\" WHERE Id ={1}",
                        row.ResistanceThreshold,
                        primaryKey);
                    }

                    // ExecuteScalar is used to run the INSERT or UPDATE; its result is not read.
                    _dbLayer.ExecuteScalar(SQLStatement);
                    LoadContactDetails();
                    // The flag is cleared after each successful row, so it can read false even if
                    // a later row then fails.
                    DataHasChanged = false;
                }
                catch (Exception ex)
                {
                    // A failing row is only logged and the loop carries on with the next loop's
                    // row.
                    Console.WriteLine(ex.Message);
                }
            }
        }

        //Save Maintinace Contact details to DB 
        public void SaveContactDetails()
        {
            // With no model, nothing is written and the method returns quietly.
            if (_model != null)
            {
                try
                {
                    DataAccessLayerBaseClass _dbLayer = DataAccessLayerFactory.GetDataAccessLayer();

                    DataSet dsContact = _dbLayer.ExecuteDataSet("SELECT ID, CompanyName, CompanyReference, CompanyTelephone, CompanyEmail FROM tblMaintenanceInfo WHERE ID=1");
                    if ((dsContact != null) && (dsContact.Tables.Count > 0) && (dsContact.Tables[0].Rows.Count > 0))
                    {
                        // Setting Id through the property raises an "Id" notification; if row 1 is
                        // absent, Id keeps its current value and INSERT is chosen only when that
                        // value is 0.
                        Id = 1;
                    }
                    string SQLStatement;
                    if (Id == 0)
                    {

                        // Text values are wrapped in double quotes, so each one is escaped first
                        // to keep embedded quotes inside its literal.
                        SQLStatement = string.Format("INSERT INTO tblMaintenanceInfo (CompanyName, CompanyTelephone, CompanyEmail, CompanyReference) Values (\"{0}\",\"{1}\",\"{2}\",\"{3}\")",
                            EscapeSqlText(CompanyName),
                            EscapeSqlText(CompanyTelephone),
                            EscapeSqlText(CompanyEmail),
                            EscapeSqlText(CompanyReference)
                        );

                    }
                    else
                    {
                        SQLStatement = string.Format("UPDATE tblMaintenanceInfo SET CompanyName=\"{0}\", CompanyTelephone=\"{1}\", CompanyEmail=\"{2}\", CompanyReference=\"{3}\" WHERE ID ={4}",
                        EscapeSqlText(CompanyName),
                        EscapeSqlText(CompanyTelephone),
                        EscapeSqlText(CompanyEmail),
                        EscapeSqlText(CompanyReference),
                        Id);
                    }

                    _dbLayer.ExecuteScalar(SQLStatement);
                    // Re-reading replaces _model with the stored values; after an INSERT the
                    // reload only finds the new row if it was given ID 1.
                    LoadContactDetails();
                    DataHasChanged = false;

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                return;
            }
            return;
        }

        /// <summary>
        /// Doubles the quote characters of a text value so it stays inside its quoted SQL literal.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // For example Acme "North" becomes Acme ""North""; null passes through, and
            // string.Format then renders it as an empty literal.
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        #endregion //Save DataBase Methods

        /// <summary>
        /// Determines whether this text box can accept the key that has been pressed 
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        /// <returns>
        ///   <c>true</c> if this text box can accept the key that has been pressed; otherwise, <c>false</c>.
        /// </returns>
        public bool CanAcceptKey(KeyEventArgs e)
        {
            // Top-row digits are accepted only without Shift, because Shift with a digit key types
            // a symbol rather than a number.
            bool shiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            List<Key> AdditionalKeys = new List<Key>() 
                { Key.Capital, 
                  Key.LeftCtrl, 
                  Key.RightCtrl, 
                  Key.Return, Key.Tab, 
                  Key.Escape, 
                  Key.LeftShift, 
                  Key.RightShift, 
                  Key.Back, 
                  Key.Delete };

            // For example Shift+D5 falls through to the final branch and is blocked, while plain
            // D5 or NumPad5 is accepted.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) && (!shiftDown))
            {
                // Handled false lets the key reach the text box; the method returns e.Handled, so
                // it returns true when the key is blocked and false when it is accepted.
                e.Handled = false;
            }
            else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                e.Handled = false;
            }
            else if (AdditionalKeys.Contains(e.Key))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }

            return e.Handled;
        }
        #endregion //Methods

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // The delegate is copied to a local so an unsubscription between the null check and
            // the call cannot leave a null handler.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns true when the text is rejected; index is zero-based, so index 0 edits the row
        /// for LoopNumber 1.
        /// </summary>
        internal bool CanChangeValue(string text, int index, ref string message)
        {
            bool IsError = false;
            if (!String.IsNullOrEmpty(text))
            {
                byte value;
                // byte.TryParse rejects negatives, fractions and values above 255, e.g. "300"
                // fails here, while "121" parses but fails the range check below; both get the
                // same message.
                if (byte.TryParse(text, out value))
                {
                    if (value > 120)
                    {
                        // The accepted range is 0 to 120 inclusive, the same 0x00 and 0x78 shown
                        // in the message.
                        IsError = true;
                        message = ConfigStrings.errInvalidValue + Environment.NewLine +
                                        string.Format(ConfigStrings.txtSelectRange, 0x00, 0x78);
                    }
                    else
                    {
                        DataHasChanged = true;
                        // A row for that loop number must exist in the list; Find returns null
                        // otherwise and the assignment throws.
                        this.LoopMaintenanceInfo.Find(x => x.LoopNumber == index + 1).ResistanceThreshold = value;
                    }
                }
                else
                {
                    IsError = true;
                    message = ConfigStrings.errInvalidValue + Environment.NewLine +
                                        string.Format(ConfigStrings.txtSelectRange, 0x00, 0x78);
                }
            }
            else
            {
                // Empty text counts as an error, but message is left unchanged, so the caller sees
                // whatever it passed in.
                IsError = true;
            }
            return IsError;
        }

        #endregion //Events

        #region Configuration Writing

        internal byte[] GetDataBuffer(byte[] databuffer)
        {
            // Thresholds are written one byte per row starting at index 95 of the buffer.
            int offset = 95;
            // This check only guarantees room for two entries; with 4 rows, indexes 95 to 98 are
            // written, so the buffer needs a length of at least 99.
            if (databuffer.Length >= (offset + 2))
            {
                foreach (MaintenanceInfo row in LoopMaintenanceInfo)
                {
                    // Bytes follow the list order, which for database-loaded rows is the order the
                    // query returned them.
                    databuffer[offset++] = row.ResistanceThreshold;
                }
            }
            // The same array passed in is returned, modified in place.
            return databuffer;
        }

        #endregion //Configuration Writing


    }
}
