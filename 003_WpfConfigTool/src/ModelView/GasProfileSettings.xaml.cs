/*
 * Builds the columns of the gas-profile DataGrid at run time. The grid shows the fire panel whose
 * ID and network type match the current panel, and each column is bound two-way to a property of
 * that panel's gas profile rows. On load the control takes the PanelViewModel from its DataContext
 * and creates the columns once. Edits that reach the source raise SourceUpdated, which flags the
 * panel and the view model as needing saving. Keyboard and commit handlers limit cell input to
 * digits and a few control keys, and they reject committed values above 30.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Drawing.Imaging;
using WpfConfigTool.Model;
using ViewModel = WpfConfigTool.ViewModels;

#endregion Using directives

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for GasProfileSettings.xaml
    /// </summary>
    public partial class GasProfileSettings : UserControl
    {        
        /// <summary>
        /// The list is filled before InitializeComponent, so it is ready before any Loaded event
        /// builds the combo box column. The Count check keeps later instances from adding the four
        /// names again.
        /// </summary>
        public GasProfileSettings()
        {
            if (_detectorTypeName.Count == 0)
            {
                _detectorTypeName.Add(ConfigStrings.txtSaturation);
                _detectorTypeName.Add(ConfigStrings.txtDepletion);
                _detectorTypeName.Add(ConfigStrings.txt2ppm);
                _detectorTypeName.Add(ConfigStrings.txt3ppm);
            }

            InitializeComponent();
        }

        /// <summary>
        /// Set from the DataContext on the first Loaded event. Both SetDataBindings and
        /// dtgGasProf_SourceUpdated look up the panel through it.
        /// </summary>
        private ViewModel.PanelViewModel m_PanelViewModel;
        /// <summary>
        /// Stays false until SetDataBindings finds a matching panel. This way the columns are added
        /// only once, and a load that finds no panel is tried again on the next Loaded event.
        /// </summary>
        private bool DataBindingSet = false;



        /// <summary>
        ///  Executed when control is loaded
        ///  Sets data bindings 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF, for example when the control is re-attached
            // to the visual tree. This flag keeps the columns from being added a second time.
            if (!DataBindingSet)
            {
                // This is a direct cast, so a DataContext of any other type throws
                // InvalidCastException here.
                m_PanelViewModel = (ViewModel.PanelViewModel)DataContext;
                DataBindingSet = SetDataBindings();
            }
        }

        /// <summary>
        /// Sets datacontext and binds the relevant datagrid column to the relevant source property
        /// </summary>
        /// <returns></returns>
        private bool SetDataBindings()
        {
            // Stays false when no panel matches, which leaves DataBindingSet false and the grid
            // with no columns.
            var returnValue = false;

            // Matching on both PanelID and NetworkType keeps two panels with the same ID on
            // different network types apart. FirstOrDefault takes the first match and yields null
            // when there is none.
            FirePanel oProfilePanel = m_PanelViewModel.FirePanels.FirstOrDefault(fp =>
                fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);
                       

            if (oProfilePanel != null)
            {
                // DataContext and ItemsSource both point at this panel. Each row is an item of
                // GasProfies, and every column path below is resolved against that row.
                dtgGasProf.DataContext = oProfilePanel;
                dtgGasProf.ItemsSource = oProfilePanel.GasProfies;

                //Profile Number (read only)
                var column2 = new DataGridTextColumn();
                var binding2 = new Binding("ProfileNum");
                binding2.Mode = BindingMode.TwoWay;
                column2.Binding = binding2;
                column2.Header = ConfigStrings.txtProfile;
                // This column is read-only and its binding lacks NotifyOnSourceUpdated, so it
                // never raises SourceUpdated.
                column2.IsReadOnly = true;
                dtgGasProf.Columns.Add(column2);

                //Latch Alarm1
                var column3 = new DataGridCheckBoxColumn();
                var binding3 = new Binding("LatchAlarm1");
                binding3.Mode = BindingMode.TwoWay;
                // NotifyOnSourceUpdated makes each write-back to the row raise SourceUpdated,
                // which dtgGasProf_SourceUpdated uses to mark the panel as changed. Every editable
                // column below sets the same flag.
                binding3.NotifyOnSourceUpdated = true;
                column3.Binding = binding3;
                column3.Header = ConfigStrings.txtLatchAlarm1;
                dtgGasProf.Columns.Add(column3);

                //Latch Alarm2
                var column4 = new DataGridCheckBoxColumn();
                var binding4 = new Binding("LatchAlarm2");
                binding4.Mode = BindingMode.TwoWay;
                binding4.NotifyOnSourceUpdated = true;
                column4.Binding = binding4;
                column4.Header = ConfigStrings.txtLatchalarm2;
                dtgGasProf.Columns.Add(column4);

                // A single style object is shared by every numeric column's editing TextBox and
                // caps typed input at 5 characters. For example, 12.34 (five characters) fits,
                // while 12.345 cannot be typed in full.
                var style = new Style();
                style.TargetType = typeof(TextBox);
                var setters = new Setter();
                setters.Value = 5;
                setters.Property = TextBox.MaxLengthProperty;
                style.Setters.Add(setters);

                //Min Fault Threshold
                var column5 = new DataGridTextColumn();
                var binding5 = new Binding("MinFaultThreshold");
                // Conversion uses the UI culture, which is also the culture
                // dtgGasProf_PreviewCanExecute parses with. A decimal separator is therefore read
                // the same way on both paths.
                binding5.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding5.Mode = BindingMode.TwoWay;
                binding5.NotifyOnSourceUpdated = true;
                column5.Binding = binding5;
                column5.Header = ConfigStrings.txtMinFault;
                column5.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column5);

                //Max Fault Threshold
                var column6 = new DataGridTextColumn();
                var binding6 = new Binding("MaxFaultThreshold");
                binding6.Mode = BindingMode.TwoWay;
                binding6.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding6.NotifyOnSourceUpdated = true;
                column6.Binding = binding6;
                column6.Header = ConfigStrings.txtMaxFault;
                column6.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column6);

                // Detector type
                var column7 = new DataGridComboBoxColumn();
                // The choices come from the static list filled in the constructor.
                // SelectedItemBinding writes the chosen string itself into DetectorTypeName, not
                // its index.
                column7.ItemsSource = _detectorTypeName;
                column7.Header = ConfigStrings.txtDetectorType;
                var binding7 = new Binding("DetectorTypeName");
                binding7.Mode = BindingMode.TwoWay;
                binding7.NotifyOnSourceUpdated = true;
                column7.SelectedItemBinding = binding7;
                dtgGasProf.Columns.Add(column7);

                //Gas Level 0ppm
                var column8 = new DataGridTextColumn();
                var binding8 = new Binding("AnalogueLev_0ppm");
                binding8.Mode = BindingMode.TwoWay;
                binding8.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding8.NotifyOnSourceUpdated = true;
                column8.Binding = binding8;
                column8.Header = ConfigStrings.txtLev0;
                column8.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column8);

                //Gas Level 100ppm
                var column9 = new DataGridTextColumn();
                var binding9 = new Binding("AnalogueLev_100ppm");
                binding9.Mode = BindingMode.TwoWay;
                binding9.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding9.NotifyOnSourceUpdated = true;
                column9.Binding = binding9;
                column9.Header = ConfigStrings.txtLev100;
                column9.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column9);

                //Act1 Entry                
                var column10 = new DataGridTextColumn();
                var binding10 = new Binding("Action1_Entry");
                binding10.Mode = BindingMode.TwoWay;
                binding10.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding10.NotifyOnSourceUpdated = true;
                column10.Binding = binding10;
                column10.Header = ConfigStrings.txtAct1Entry;
                column10.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column10);

                //Act1 Exit
                var column11 = new DataGridTextColumn();
                var binding11 = new Binding("Action1_Exit");
                binding11.Mode = BindingMode.TwoWay;
                binding11.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding11.NotifyOnSourceUpdated = true;
                column11.Binding = binding11;
                column11.Header = ConfigStrings.txtAct1Exit;
                column11.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column11);

                //Act2 Exit
                var column12 = new DataGridTextColumn();
                var binding12 = new Binding("Action2_Exit");
                binding12.Mode = BindingMode.TwoWay;
                binding12.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding12.NotifyOnSourceUpdated = true;
                column12.Binding = binding12;
                column12.Header = ConfigStrings.txtAct2Exit;
                column12.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column12);

                //Act2 Entry
                var column13 = new DataGridTextColumn();
                var binding13 = new Binding("Action2_Entry");
                binding13.Mode = BindingMode.TwoWay;
                binding13.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding13.NotifyOnSourceUpdated = true;
                column13.Binding = binding13;
                column13.Header = ConfigStrings.txtAct2Entry;
                column13.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column13);

                //Alarm1 Exit                
                var column14 = new DataGridTextColumn();
                var binding14 = new Binding("Alarm1_Exit");
                binding14.Mode = BindingMode.TwoWay;
                binding14.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding14.NotifyOnSourceUpdated = true;
                column14.Binding = binding14;
                column14.Header = ConfigStrings.txtAlarm1Exit;
                column14.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column14);

                //Alarm1 Entry
                var column15 = new DataGridTextColumn();
                var binding15 = new Binding("Alarm1_Entry");
                binding15.Mode = BindingMode.TwoWay;
                binding15.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding15.NotifyOnSourceUpdated = true;
                column15.Binding = binding15;
                column15.Header = ConfigStrings.txtAlarm1Entry;
                column15.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column15);

                //Alarm2 Exit                
                var column16 = new DataGridTextColumn();
                var binding16 = new Binding("Alarm2_Exit");
                binding16.Mode = BindingMode.TwoWay;
                binding16.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding16.NotifyOnSourceUpdated = true;
                column16.Binding = binding16;
                column16.Header = ConfigStrings.txtAlarm2Exit;
                column16.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column16);

                //Alarm2 Entry
                var column17 = new DataGridTextColumn();
                var binding17 = new Binding("Alarm2_Entry");
                binding17.Mode = BindingMode.TwoWay;
                binding17.ConverterCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                binding17.NotifyOnSourceUpdated = true;
                column17.Binding = binding17;
                column17.Header = ConfigStrings.txtAlarm2Entry;
                column17.EditingElementStyle = style;
                dtgGasProf.Columns.Add(column17);

                // Reached only when a panel matched, and it tells UserControl_Loaded that the
                // columns are in place.
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Shared by all instances of the control. Its entries are the only values the detector
        /// type column offers, and the selected one is what gets written back to DetectorTypeName.
        /// </summary>
        private static List<string> _detectorTypeName=new List<string>();

        /// <summary>
        /// Data has been altered. Sets boolean flag to indicate data has changed. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void dtgGasProf_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Repeats the PanelID and NetworkType match from SetDataBindings, so the flag lands on
            // the panel whose rows are shown as long as CurrentPanel has not changed since then.
            FirePanel CurrentFirePanel = m_PanelViewModel.FirePanels.FirstOrDefault(fp =>
                fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (CurrentFirePanel != null)
            {
                // Nothing is flagged while ControlsLoaded is false. Once it is true, both the
                // panel's HasChanged and the static NeedsSaving on PanelViewModel are set.
                if (ViewModel.PanelViewModel.ControlsLoaded)
                {
                    CurrentFirePanel.HasChanged = true;
                    ViewModel.PanelViewModel.NeedsSaving = true;
                }
            }
        }
        /// <summary>
        /// Restricts the input into the cell for min and max field to be 5 numbers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtgGasProf_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the commit command is inspected; every other command passes through untouched.
            if (e.Command == DataGrid.CommitEditCommand)
            {
                var DataGrid = (DataGrid)sender;
                var editingCell = e.OriginalSource as DataGridCell;
                // The check applies to any cell whose content is a TextBox, which covers every
                // editable text column, not only the thresholds. Combo box and check box cells
                // give null here and are skipped.
                var textEntry = editingCell.Content as TextBox;
                var maxLength = 5;
                // The same upper limit of 30 applies to every text column, and the lower bound
                // shown in the message is 0.
                decimal maxFaultThreshold = 30;
                if (textEntry != null)
                {
                    textEntry.MaxLength = maxLength;
                    var currentValue = textEntry.Text;
                    if (!string.IsNullOrEmpty(currentValue))
                    {
                        double tx;

                        NumberStyles style;
                        CultureInfo culture;
                        // AllowDecimalPoint alone rejects signs and surrounding whitespace. Text
                        // such as "-1" fails to parse, so no branch below runs and the commit is
                        // left to proceed normally.
                        style = NumberStyles.AllowDecimalPoint;
                        culture = Thread.CurrentThread.CurrentUICulture;

                        if (double.TryParse(currentValue, style, culture, out tx))
                        {
                            var l1 = 0D;
                            var l2 = Convert.ToDouble(maxFaultThreshold);

                            // Example, with a culture that uses a point: "30" parses to 30 and is
                            // accepted, while "30.5" gives 30.5, which is greater than 30, so it
                            // is rejected and the message reports the range 0 to 30.
                            if (tx > l2)
                            {
                                editingCell.Focus();
                                editingCell.Content = string.Empty;
                                // Handling the event while CanExecute stays at its default of
                                // false stops the commit command from executing for this request.
                                e.Handled = true;
                                Microsoft.Windows.Controls.MessageBox.Show(
                                    ConfigStrings.errInvalidValue + Environment.NewLine
                                   + string.Format(ConfigStrings.txtSelectRange, l1, l2), ConfigStrings.txtError,
                                    MessageBoxButton.OK, MessageBoxImage.Hand);

                                DataGrid.CommitEdit();
                                DataGrid.CancelEdit();
                            }
                            else
                            {
                                // A value within range lets the command proceed.
                                e.Handled = false;
                            }
                        }
                    }
                    else
                    {
                        // Empty text is never committed. The command is blocked, and the edit is
                        // ended with the same CommitEdit and CancelEdit pair used for an
                        // out-of-range value.
                        e.Handled = true;
                        DataGrid.CommitEdit();
                        DataGrid.CancelEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Edit of cell finished
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtgGasProf_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Restict keyboard entry to numerical and ctrl characters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtgGasProf_KeyDown(object sender, KeyEventArgs e)
        {
            // Only these keys get through: digit keys without Shift, number-pad digits and the
            // listed editing and separator keys. Every other key is marked handled.
            var DataGrid = (DataGrid)sender;
            bool isShiftDown = ((Keyboard.Modifiers & ModifierKeys.Shift) != 0);

            // Decimal, OemComma and OemPeriod are all allowed, so either separator can be typed.
            // The parse in dtgGasProf_PreviewCanExecute then reads the text with the UI culture's
            // separator.
            var allowedSpecialCharacters = new List<Key>() { Key.Capital, Key.LeftCtrl, Key.RightCtrl, Key.Return, Key.Tab, Key.Escape, Key.LeftShift, Key.RightShift, Key.Back, Key.Delete, Key.Decimal, Key.OemComma, Key.OemPeriod };

            // Shift is checked because Shift with a top-row digit produces a symbol on common
            // layouts. Number-pad digits need no such check.
            if ((e.Key >= Key.D0) && (e.Key <= Key.D9) && (!isShiftDown))
            {
                e.Handled = false;
            }
            else if ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
            {
                e.Handled = false;
            }
            else if (allowedSpecialCharacters.Contains(e.Key))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
