/*
 * Exposes the security level of nine panel key actions of FirePanel.CurrentPanel for binding,
 * backed by one PanelAccessKey model. The constructor loads the panel's stored row, each key
 * setter writes through to the model and sets DataHasChanged, and Save inserts or updates the row
 * by PanelID and clears the flag. ToggleValidationSummary and PrintDescription both walk the keys
 * in the order GetKeys fixes. Database failures during load or save are printed to the console and
 * swallowed, so callers see no exception.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;

using WpfConfigTool.Model;
using DataAccessLayer;

namespace WpfConfigTool.ViewModels
{
    /// <summary>
    /// The security level of each panel key action of the current panel. The levels are read from
    /// and written to tblPanelAccessKey, one row per panel.
    /// </summary>
    public class PanelAccessKeyVM : INotifyPropertyChanged
    {
        #region Member Variables

        /// <summary>
        /// Every key property reads and writes this instance, so replacing it through the
        /// PanelAccessKey setter changes what all nine properties return.
        /// </summary>
        private PanelAccessKey _panelAccessKey;

        private bool _showValidationSummary;

        /// <summary>
        /// Starts empty so a bound summary shows nothing before ToggleValidationSummary first runs.
        /// </summary>
        private string _validationSummary = string.Empty;

        #endregion //Member Variables

        #region Properties

        /// <summary>
        /// Flag to indicate that the database needs to be updated
        /// </summary>
        public bool DataHasChanged { get; set; }

        /// <summary>
        /// The key levels. Replacing them, as a received configuration does, counts as a change.
        /// </summary>
        public PanelAccessKey PanelAccessKey
        {
            get { return _panelAccessKey; }
            set
            {
                _panelAccessKey = value;
                DataHasChanged = true;
                // A null property name tells WPF bindings that every property changed, so all key
                // bindings refresh from the new model.
                OnPropertyChanged(null);
            }
        }

        public PanelAccessSecurityLevel KeyMuteBuzzer
        {
            get { return _panelAccessKey.KeyMuteBuzzer; }
            // Each key setter follows this pattern: write to the model, then KeyChanged marks the
            // data dirty and notifies that one property.
            set { _panelAccessKey.KeyMuteBuzzer = value; KeyChanged("KeyMuteBuzzer"); }
        }

        public PanelAccessSecurityLevel KeyExtendDelay
        {
            get { return _panelAccessKey.KeyExtendDelay; }
            set { _panelAccessKey.KeyExtendDelay = value; KeyChanged("KeyExtendDelay"); }
        }

        public PanelAccessSecurityLevel KeyEndDelay
        {
            get { return _panelAccessKey.KeyEndDelay; }
            set { _panelAccessKey.KeyEndDelay = value; KeyChanged("KeyEndDelay"); }
        }

        public PanelAccessSecurityLevel KeySilenceAlarms
        {
            get { return _panelAccessKey.KeySilenceAlarms; }
            set { _panelAccessKey.KeySilenceAlarms = value; KeyChanged("KeySilenceAlarms"); }
        }

        public PanelAccessSecurityLevel KeySoundAlarms
        {
            get { return _panelAccessKey.KeySoundAlarms; }
            set { _panelAccessKey.KeySoundAlarms = value; KeyChanged("KeySoundAlarms"); }
        }

        public PanelAccessSecurityLevel KeyReset
        {
            get { return _panelAccessKey.KeyReset; }
            set { _panelAccessKey.KeyReset = value; KeyChanged("KeyReset"); }
        }

        public PanelAccessSecurityLevel KeyDisableFireOutput
        {
            get { return _panelAccessKey.KeyDisableFireOutput; }
            set { _panelAccessKey.KeyDisableFireOutput = value; KeyChanged("KeyDisableFireOutput"); }
        }

        public PanelAccessSecurityLevel KeyDisableFireProtection
        {
            get { return _panelAccessKey.KeyDisableFireProtection; }
            set { _panelAccessKey.KeyDisableFireProtection = value; KeyChanged("KeyDisableFireProtection"); }
        }

        public PanelAccessSecurityLevel KeyDisableAlarms
        {
            get { return _panelAccessKey.KeyDisableAlarms; }
            set { _panelAccessKey.KeyDisableAlarms = value; KeyChanged("KeyDisableAlarms"); }
        }

        /// <summary>
        /// True while a key holds a level the panel does not define.
        /// </summary>
        public bool ShowValidationSummary
        {
            get { return _showValidationSummary; }
            // Only ToggleValidationSummary sets this, together with ValidationSummary.
            private set
            {
                _showValidationSummary = value;
                OnPropertyChanged("ShowValidationSummary");
            }
        }

        /// <summary>
        /// One line for each key that holds an undefined level.
        /// </summary>
        public string ValidationSummary
        {
            get { return _validationSummary; }
            private set
            {
                _validationSummary = value;
                OnPropertyChanged("ValidationSummary");
            }
        }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Loads the key levels of the current panel; a panel without stored levels gets the
        /// defaults of PanelAccessKey.
        /// </summary>
        public PanelAccessKeyVM()
        {
            // PanelID is set before loading, so a panel with no stored row keeps the model's
            // default levels but still carries its ID; Id stays at its default until Save.
            _panelAccessKey = new PanelAccessKey { PanelID = FirePanel.CurrentPanel.PanelID };
            LoadPanelAccessKey();
            // Loading writes the model's fields directly rather than through the key setters, and
            // this makes sure the view model starts out clean either way.
            DataHasChanged = false;
        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Shared by all nine key setters.
        /// </summary>
        private void KeyChanged(string propertyName)
        {
            DataHasChanged = true;
            OnPropertyChanged(propertyName);
        }

        private void LoadPanelAccessKey()
        {
            try
            {
                DataAccessLayerBaseClass dbLayer = DataAccessLayerFactory.GetDataAccessLayer();
                // The ? placeholder takes the panel ID as a positional parameter.
                DataSet ds = dbLayer.ExecuteDataSet("SELECT * FROM tblPanelAccessKey WHERE PanelID = ?", FirePanel.CurrentPanel.PanelID);
                // With no row the model keeps the defaults it was created with.
                if ((ds == null) || (ds.Tables.Count == 0) || (ds.Tables[0].Rows.Count == 0))
                {
                    return;
                }

                // Only the first row is read; any further rows for the same panel are ignored.
                DataRow row = ds.Tables[0].Rows[0];
                // Going through ToString and int.Parse accepts whatever numeric type the provider
                // returns for the column.
                _panelAccessKey.Id = int.Parse(row["Id"].ToString());
                _panelAccessKey.KeyMuteBuzzer = ReadLevel(row, "KeyMuteBuzzer");
                _panelAccessKey.KeyExtendDelay = ReadLevel(row, "KeyExtendDelay");
                _panelAccessKey.KeyEndDelay = ReadLevel(row, "KeyEndDelay");
                _panelAccessKey.KeySilenceAlarms = ReadLevel(row, "KeySilenceAlarms");
                _panelAccessKey.KeySoundAlarms = ReadLevel(row, "KeySoundAlarms");
                _panelAccessKey.KeyReset = ReadLevel(row, "KeyReset");
                _panelAccessKey.KeyDisableFireOutput = ReadLevel(row, "KeyDisableFireOutput");
                _panelAccessKey.KeyDisableFireProtection = ReadLevel(row, "KeyDisableFireProtection");
                _panelAccessKey.KeyDisableAlarms = ReadLevel(row, "KeyDisableAlarms");
            }
            catch (Exception ex)
            {
                // A missing column or an unparsable value stops the load here: keys assigned
                // before the failure keep their stored values and the rest keep defaults.
                Console.WriteLine(ex.Message);
            }
        }

        private static PanelAccessSecurityLevel ReadLevel(DataRow row, string column)
        {
            // The cast does not check that the number is a defined level; for example a stored 9
            // becomes level value 9, which ToggleValidationSummary reports and GetLevelName prints
            // as "9".
            return (PanelAccessSecurityLevel)int.Parse(row[column].ToString());
        }

        /// <summary>
        /// Writes the levels to the panel's row, adding the row when the panel has none yet.
        /// </summary>
        public void Save()
        {
            try
            {
                DataAccessLayerBaseClass dbLayer = DataAccessLayerFactory.GetDataAccessLayer();
                byte panelId = FirePanel.CurrentPanel.PanelID;
                // A null result means the panel has no row yet and takes the insert branch.
                object id = dbLayer.ExecuteScalar("SELECT Id FROM tblPanelAccessKey WHERE PanelID = ?", panelId);
                // The nine levels come first and panelId last, matching the placeholder order of
                // both the INSERT column list and the UPDATE ending in WHERE PanelID = ?.
                object[] levels =
                {
                    (int)KeyMuteBuzzer, (int)KeyExtendDelay, (int)KeyEndDelay, (int)KeySilenceAlarms, (int)KeySoundAlarms,
                    (int)KeyReset, (int)KeyDisableFireOutput, (int)KeyDisableFireProtection, (int)KeyDisableAlarms, panelId
                };
                if (id == null)
                {
                    dbLayer.ExecuteQuery("INSERT INTO tblPanelAccessKey (KeyMuteBuzzer, KeyExtendDelay, KeyEndDelay, KeySilenceAlarms, KeySoundAlarms, " +
                                         "KeyReset, KeyDisableFireOutput, KeyDisableFireProtection, KeyDisableAlarms, PanelID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                                         levels);
                    // Reads back the Id the database assigned to the new row.
                    id = dbLayer.ExecuteScalar("SELECT Id FROM tblPanelAccessKey WHERE PanelID = ?", panelId);
                }
                else
                {
                    dbLayer.ExecuteQuery("UPDATE tblPanelAccessKey SET KeyMuteBuzzer = ?, KeyExtendDelay = ?, KeyEndDelay = ?, KeySilenceAlarms = ?, KeySoundAlarms = ?, " +
                                         "KeyReset = ?, KeyDisableFireOutput = ?, KeyDisableFireProtection = ?, KeyDisableAlarms = ? WHERE PanelID = ?",
                                         levels);
                }

                // An exception anywhere above skips this, so DataHasChanged stays true and the
                // levels still count as unsaved.
                _panelAccessKey.Id = int.Parse(id.ToString());
                _panelAccessKey.PanelID = panelId;
                DataHasChanged = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Text for the printed report: one line for each key and its level.
        /// </summary>
        public string PrintDescription()
        {
            var text = new StringBuilder();
            foreach (var key in GetKeys())
            {
                // PadRight(30) aligns the level names; a key name longer than 30 characters is not
                // cut, it just pushes its tab further right.
                text.AppendLine(String.Format("{0}\t{1}", key.Item1.PadRight(30), GetLevelName(key.Item2)));
            }
            return text.ToString();
        }

        /// <summary>
        /// Checks the levels again, as after new levels were received: the summary lists each key
        /// whose level the panel does not define, and shows only when there is one.
        /// </summary>
        public void ToggleValidationSummary()
        {
            var summary = new StringBuilder();
            foreach (var key in GetKeys())
            {
                // Checks the underlying number of the level, so any value outside the enum's
                // members, such as one read from the database, is listed.
                if (!Enum.IsDefined(typeof(PanelAccessSecurityLevel), key.Item2))
                {
                    summary.AppendLine(String.Format(ConfigStrings.PanelCommandKeyUC_InvalidLevel, key.Item1, (int)key.Item2));
                }
            }
            ValidationSummary = summary.ToString();
            // The summary is shown only when at least one key produced a line.
            ShowValidationSummary = summary.Length != 0;
            // Refreshes every binding, including the key values whose invalid state the summary
            // describes.
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Fixes the order and display names of the nine keys used by both the report and the
        /// validation; a new key needs an entry here as well as its property, load, save and SQL
        /// columns.
        /// </summary>
        private Tuple<string, PanelAccessSecurityLevel>[] GetKeys()
        {
            return new[]
            {
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_MuteBuzzer, KeyMuteBuzzer),
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_ExtendDelay, KeyExtendDelay),
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_EndDelay, KeyEndDelay),
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_SilenceAlarms, KeySilenceAlarms),
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_SoundAlarms, KeySoundAlarms),
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_Reset, KeyReset),
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_DisableFireOutput, KeyDisableFireOutput),
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_DisableFireProtection, KeyDisableFireProtection),
                Tuple.Create(ConfigStrings.PanelCommandKeyUC_DisableAlarms, KeyDisableAlarms)
            };
        }

        /// <summary>
        /// The name of a level, or its number when the panel does not define it.
        /// </summary>
        private static string GetLevelName(PanelAccessSecurityLevel level)
        {
            switch (level)
            {
                case PanelAccessSecurityLevel.Disabled:
                    return ConfigStrings.txtDisabled;
                case PanelAccessSecurityLevel.Level1:
                    return ConfigStrings.PanelCommandKeyUC_Level1;
                case PanelAccessSecurityLevel.Level1TickConfirmation:
                    return ConfigStrings.PanelCommandKeyUC_Level1TickConfirmation;
                case PanelAccessSecurityLevel.Level2:
                    return ConfigStrings.PanelCommandKeyUC_Level2;
                case PanelAccessSecurityLevel.Level2TickConfirmation:
                    return ConfigStrings.PanelCommandKeyUC_Level2TickConfirmation;
                case PanelAccessSecurityLevel.Level2CodeConfirmation:
                    return ConfigStrings.PanelCommandKeyUC_Level2CodeConfirmation;
                default:
                    // Undefined levels print as their bare number rather than throwing.
                    return ((int)level).ToString();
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
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //Events
    }
}
