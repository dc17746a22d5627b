/*
 * Edits the devices on a fire panel's loops through a WPF page. A tree of loops, device categories
 * (sensors at index 0 and modules at index 1 of each loop's DeviceCategories), devices and module
 * channels drives a DataGrid and a set of detail expanders. Tree and grid selection handlers set
 * static flags that the routed-command CanExecute handlers read, and they rebind the detail
 * controls in code to the selected Device, its SensorParams or ModuleParams, or a Channel. Grid
 * edits are checked in PreviewCanExecute against LoopVM rules, and a rejected edit restores the
 * previous cell value. The shared LoopVM.LoopHasChanged flag records unsaved edits, is cleared
 * only after a successful SaveLoops, and triggers a save prompt when the page unloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ControlMatrix;
using Microsoft.Win32;
using WpfConfigTool.Help;
using WpfConfigTool.Model;
using WpfConfigTool.ModelView;
using WpfConfigTool.ViewModels;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = Microsoft.Windows.Controls.MessageBox;
using Point = System.Windows.Point;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Size = System.Windows.Size;
using TextBox = System.Windows.Controls.TextBox;
// ReSharper disable RedundantExtendsListEntry

namespace WpfConfigTool
{
    using NumericBox = global::NumericBox.NumericBox;

    /// <summary>
    /// Interaction logic for LoopView.xaml
    /// </summary>
    public partial class LoopView
    {
        #region Commands
        /// <summary>
        /// Static routed commands that markup can refer to. A RoutedCommand holds no logic of its
        /// own, so whether each one is enabled and what it does comes from the command bindings
        /// that handle it, such as the CommandBinding_CanExecute_/CommandBinding_Executed_ pairs in
        /// this class.
        /// </summary>
        public static RoutedCommand NewNodeCommand = new RoutedCommand();
        public static RoutedCommand DeleteDeviceCommand = new RoutedCommand();
        public static RoutedCommand MoveToZoneCommand = new RoutedCommand();
        public static RoutedCommand RemoveRefNumCommand = new RoutedCommand();
        public static RoutedCommand ImportDataCommand = new RoutedCommand();
        public static RoutedCommand ExportDataCommand = new RoutedCommand();
        public static RoutedCommand SaveDevicesCommand = new RoutedCommand();
        public static RoutedCommand ExportToExcelCommand = new RoutedCommand();
        public static RoutedCommand ImportFromExcelCommand = new RoutedCommand();
        public static RoutedCommand ChangeDeviceTypeCommand = new RoutedCommand();
        public static RoutedCommand PrintDevicesCommand = new RoutedCommand();
        public static RoutedCommand CalcCalibrationCommand = new RoutedCommand();
        public static RoutedCommand LaunchExternalHelp = new RoutedCommand();
        public static RoutedCommand Get1sSensorRefCommand = new RoutedCommand();
        public static RoutedCommand Get2ndSensorRefCommand = new RoutedCommand();
        public static RoutedCommand GetChnViewSensorRefCommand = new RoutedCommand();

        #endregion
        /// <summary>
        /// Set by treeView1_Selected when the tree selection is a DeviceCategory, and read by the
        /// add-device and spreadsheet commands. Being static, the value is shared by every LoopView
        /// instance and survives until the next tree selection.
        /// </summary>
        private static bool _categorySelected;
        /// <summary>
        /// True while a Device is selected in the tree or the grid; delete, calibration,
        /// change-type, copy and add-new commands are enabled from this flag alone.
        /// </summary>
        private static bool _deviceSelected;
        /// <summary>
        /// Set to true only when the selected device has DevTypeCode 8; DisplayDetails reads it to
        /// hide the advanced sensor expander, and the calibration command accepts only that same
        /// type code.
        /// </summary>
        public bool GasIfSelected { get; set; }
        /// <summary>
        /// True only while a Loop node that exists on this panel is selected; selecting loop 2 on a
        /// one-loop panel leaves it false, which keeps the spreadsheet commands disabled.
        /// </summary>
        private static bool _loopSelected;
        private static bool _isModule;
        /// <summary>
        /// Static module/sensor switch shared by FilterOnDetails, DisplayDetails,
        /// SetBindingsForScrollViewer and the channel zone check, so callers must set it from the
        /// current selection before calling any of them.
        /// </summary>
        public static bool IsModule
        {
            get { return _isModule; }
            set { _isModule = value; }
        }
        /// <summary>
        /// Gate for the value-changed and lost-focus handlers. It is cleared at the start of each
        /// tree selection and on unload, and set again only after the detail bindings are in place,
        /// because rebinding a control raises ValueChanged with the new item's data and that must
        /// not be treated as a user edit.
        /// </summary>
        private static bool _allowParamChange;
        /// <summary>
        /// Taken from DataContext on the first Loaded event and kept afterwards, so later Loaded
        /// events can put the same view model back as DataContext instead of reloading loop data.
        /// </summary>
        private LoopVM _loopViewModel;
        #region EventHandlers

        public EventHandler<System.Windows.Data.DataTransferEventArgs> PropertiesTxt_SourceUpdated { get; set; }
        #endregion

        /// <summary>
        /// Starts with the category expander, the sensor/module buttons and the device count
        /// hidden; treeView1_Selected and DisplayDetails show them once a category is chosen.
        /// </summary>
        public LoopView()
        {
            GasIfSelected = false;
            InitializeComponent();
            expCategory.Visibility = Visibility.Collapsed;
            ModuleBtn.Visibility = Visibility.Collapsed;
            SensorBtn.Visibility = Visibility.Collapsed;
            lblDevCount.Visibility = Visibility.Hidden;
            DevicesCount.Visibility = Visibility.Hidden;
            // PanelSettings may be null here, in which case the reference column and the
            // remove-reference menu entry keep their markup visibility.
            if (FirePanel.CurrentPanel.PanelSettings != null)
            {
                // The zone reference column and the menu entry that clears references appear only
                // when German settings or network zones are on, the two modes in which devices
                // carry a ZoneRef that zone managers allocate.
                if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings ||
                    FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                {
                    colRef.Visibility = Visibility.Visible;
                    mnuRemoveRefNum.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Loaded can be raised again when the page is shown again, so the loop data is loaded only
        /// on the first call, when _loopViewModel is still null; later calls just restore the
        /// DataContext.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (_loopViewModel == null)
            {
                _loopViewModel = (LoopVM)DataContext;
                if (FirePanel.CurrentPanel.ConfigData != null)
                {
                    // UseConfigData is a one-shot request: the view model loads from the panel's
                    // config data, the flag is cleared so a second Loaded does not reload it, and
                    // the loop is marked changed so saving or leaving the page offers to store it.
                    if (FirePanel.CurrentPanel.ConfigData.UseConfigData)
                    {
                        _loopViewModel.LoadConfigData();
                        FirePanel.CurrentPanel.ConfigData.UseConfigData = false;
                        LoopVM.LoopHasChanged = true;
                        UpdateLayout();
                        // After importing config data, the zone manager for the active mode checks
                        // the imported zone data; network zones take precedence when both network
                        // zones and German settings are on.
                        if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                            _loopViewModel._ntwZoneManager.IsDataValid();
                        else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
                            _loopViewModel._localZoneManager.IsDataValid();
                    }
                    else
                    {
                        _loopViewModel.LoadLoops();
                    }
                }
                else
                {
                    _loopViewModel.LoadLoops();
                }
            }
            else DataContext = _loopViewModel;

            // Only when the tree has items does it take focus and search for the "Loop 1" sensors
            // node, so an empty tree is left alone.
            if (treeView1.Items.Count > 0)
            {
                treeView1.Focus();
                FindTreeViewItem(treeView1);
                scvTree.ScrollToTop();
            }
            // The SensorTypes.xml source is assigned in code only when the resources hold an
            // XmlDataProvider under the key "dataProvider"; the relative URI is resolved by WPF
            // against the application's base location.
            if (Resources["dataProvider"] is XmlDataProvider xdp)
                xdp.Source = new Uri("SensorTypes.xml", UriKind.Relative);

            // The toolbar template's overflow area is looked up by name and hidden; if the
            // template has no element named "OverflowGrid", nothing changes.
            if (loopTB.Template.FindName("OverflowGrid", loopTB) is FrameworkElement overflowGrid)
                overflowGrid.Visibility = Visibility.Collapsed;
            LoadStringsToComboItems();
        }

        /// <summary>
        /// Each combo is filled only when empty, so a repeated Loaded does not add duplicates.
        /// Entry order is significant because the detail bindings target SelectedIndex: for example
        /// BlinkOption 1 selects txtBlinkGreen and OutputFunction 3 selects txtStrobe.
        /// </summary>
        private void LoadStringsToComboItems()
        {
            if (cmbBlinkOps.Items.Count == 0)
            {
                cmbBlinkOps.Items.Add(ConfigStrings.ProductSpecTab);
                cmbBlinkOps.Items.Add(ConfigStrings.txtBlinkGreen);
                cmbBlinkOps.Items.Add(ConfigStrings.txtBlinkRed);
                cmbBlinkOps.Items.Add(ConfigStrings.txtBlinkNot);
            }

            if (cmbBlinkOptions.Items.Count == 0)
            {
                cmbBlinkOptions.Items.Add(ConfigStrings.ProductSpecTab);
                cmbBlinkOptions.Items.Add(ConfigStrings.txtBlinkGreen);
                cmbBlinkOptions.Items.Add(ConfigStrings.txtBlinkRed);
                cmbBlinkOptions.Items.Add(ConfigStrings.txtBlinkNot);
            }

            if (cmbOutputFunction.Items.Count == 0)
            {
                // cmbOutputFunction_SelectionChanged relies on this order: indexes 1 (txtSounder)
                // and 3 (txtStrobe) clear the non-silenceable box, while indexes 0, 2 and 4 set
                // it.
                cmbOutputFunction.Items.Add(ConfigStrings.txtControl);
                cmbOutputFunction.Items.Add(ConfigStrings.txtSounder);
                cmbOutputFunction.Items.Add(ConfigStrings.txtFireProtection);
                cmbOutputFunction.Items.Add(ConfigStrings.txtStrobe);
                cmbOutputFunction.Items.Add(ConfigStrings.txtFireRouting);
            }

            // With no device, the default six-entry input function list is built, so the combo has
            // items before any device is selected.
            ConstructInputFunctionsComboBoxItems(null);

            // RemoteOP_SelectionChanged treats index 0, the first entry added here, as the state
            // in which the non-silenceable option is hidden.
            if (RemoteOP.Items.Count == 0)
            {
                RemoteOP.Items.Add(ConfigStrings.txtNotUsed);
                RemoteOP.Items.Add(ConfigStrings.txtFollow);
                RemoteOP.Items.Add(ConfigStrings.txtCBE);
            }

            if (cmbGasProfNum.Items.Count == 0)
            {
                // Profile numbers 0 to 9 are added in order, so the SelectedIndex bound to
                // GasProfileNumber equals the displayed number.
                for (byte i = 0; i < 10; i++)
                {
                    cmbGasProfNum.Items.Add(i.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// The list is cleared first, so every Contains test below is false and every Remove finds
        /// nothing; the final list depends only on the branch. Type codes 35, 13 and 48 get three
        /// entries (alarm, MCP, non-latched fire); any other device or null gets six (alarm, fault,
        /// aux, technical alarm, local silence, non-latched fire). Because InputFunction is bound
        /// to SelectedIndex, index 1 means fault input in one list and MCP in the other.
        /// </summary>
        private void ConstructInputFunctionsComboBoxItems(Device selectedDevice)
        {
            int deviceTypeIdx = 0;
            cmbInputFunction.Items.Clear();
            if (selectedDevice == null)
            {
                deviceTypeIdx = 0;
            }
            else if (selectedDevice.DevTypeCode == 35 || selectedDevice.DevTypeCode == 13 || selectedDevice.DevTypeCode == 48)
            {
                deviceTypeIdx = 1;
            }
            // deviceTypeIdx is 0 for a null device and for every type code other than 35, 13 and
            // 48.
            if (deviceTypeIdx == 0)
            {
                if (!cmbInputFunction.Items.Contains(ConfigStrings.txtAlarmInput))
                    cmbInputFunction.Items.Add(ConfigStrings.txtAlarmInput);
                if (!cmbInputFunction.Items.Contains(ConfigStrings.txtFaultInput))
                    cmbInputFunction.Items.Add(ConfigStrings.txtFaultInput);
                if (!cmbInputFunction.Items.Contains(ConfigStrings.txtAuxInput))
                    cmbInputFunction.Items.Add(ConfigStrings.txtAuxInput);
                if (!cmbInputFunction.Items.Contains(ConfigStrings.txtTechnicalAlarm))
                    cmbInputFunction.Items.Add(ConfigStrings.txtTechnicalAlarm);
                if (cmbInputFunction.Items.Contains(ConfigStrings.LoopView_ComboBox_ListEntry_MCP))
                    cmbInputFunction.Items.Remove(ConfigStrings.LoopView_ComboBox_ListEntry_MCP);
                if (!cmbInputFunction.Items.Contains(ConfigStrings.txtLocalSilence))
                    cmbInputFunction.Items.Add(ConfigStrings.txtLocalSilence);
                if (!cmbInputFunction.Items.Contains(ConfigStrings.txtNonLatchedFire))
                    cmbInputFunction.Items.Add(ConfigStrings.txtNonLatchedFire);
            }
            else
            {
                if (!cmbInputFunction.Items.Contains(ConfigStrings.txtAlarmInput))
                    cmbInputFunction.Items.Add(ConfigStrings.txtAlarmInput);
                if (cmbInputFunction.Items.Contains(ConfigStrings.txtFaultInput))
                    cmbInputFunction.Items.Remove(ConfigStrings.txtFaultInput);
                if (cmbInputFunction.Items.Contains(ConfigStrings.txtAuxInput))
                    cmbInputFunction.Items.Remove(ConfigStrings.txtAuxInput);
                if (cmbInputFunction.Items.Contains(ConfigStrings.txtTechnicalAlarm))
                    cmbInputFunction.Items.Remove(ConfigStrings.txtTechnicalAlarm);
                if (!cmbInputFunction.Items.Contains(ConfigStrings.LoopView_ComboBox_ListEntry_MCP))
                    cmbInputFunction.Items.Add(ConfigStrings.LoopView_ComboBox_ListEntry_MCP);
                if (cmbInputFunction.Items.Contains(ConfigStrings.txtLocalSilence))
                    cmbInputFunction.Items.Remove(ConfigStrings.txtLocalSilence);
                if (!cmbInputFunction.Items.Contains(ConfigStrings.txtNonLatchedFire))
                    cmbInputFunction.Items.Add(ConfigStrings.txtNonLatchedFire);
            }
            // Refresh makes the combo re-read its items after the rebuild, before
            // SetBindingsForScrollViewer rebinds SelectedIndex.
            cmbInputFunction.Items.Refresh();
        }

        /// <summary>
        /// _allowParamChange is cleared first so controls updated during teardown do not run zone
        /// or parameter logic. A Yes answer saves with a wait cursor and clears the dirty flag only
        /// if SaveLoops reports success; No or a failed save leaves LoopHasChanged set, so the
        /// question comes up again the next time the page unloads.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _allowParamChange = false;
            if (LoopVM.LoopHasChanged)
            {
                if (MessageBox.Show(ConfigStrings.msgConfChanges, ConfigStrings.txtLoopCfgData, MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    var successfulSave = _loopViewModel.SaveLoops();
                    Mouse.OverrideCursor = Cursors.Arrow;
                    if (successfulSave)
                        LoopVM.LoopHasChanged = false;
                }
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs before the DataGrid executes Delete or CommitEdit; setting e.Handled to true stops
        /// the grid from running the command. The confirmation text names the device when exactly
        /// one row is selected and uses the general multi-delete text otherwise.
        /// </summary>
        private void DeviceDescriptionGrid_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var grid = (DataGrid)sender;
               
            string message;
            message = ConfigStrings.msgConfDeleteNodes;

            bool handle = false, useless = false;
            if (DeviceDescriptionGrid.SelectedItems.Count == 1)
            {
                var item = DeviceDescriptionGrid.SelectedItem as Device;
                message = string.Format(ConfigStrings.msgConfDeleteAddress, item.Desc);
            }

           

            // Each selected row is checked in turn, and each check overwrites e.Handled while
            // receiving the current value as its default, so the outcome of the last check that
            // assigns it decides the command.
            foreach (var item in DeviceDescriptionGrid.SelectedItems)
            {
                var dev = item as Device;
                if (e.Command == DataGrid.DeleteCommand)
                {
                    // handle and useless are passed by ref and persist across iterations, which
                    // lets CanHandleDelete carry state from one selected device to the next, for
                    // instance so one confirmation can cover several rows.
                    e.Handled = _loopViewModel.CanHandleDelete(ref handle, ref useless, dev, message, e.Handled);
                }

                if (e.Command == DataGrid.CommitEditCommand)
                {
                    // The loop is marked changed as soon as a commit is attempted, before the
                    // per-column check decides whether to accept it.
                    LoopVM.LoopHasChanged = true;
                    var cell = e.OriginalSource as DataGridCell;
                    if (cell != null)
                    {
                        // Columns are identified by their localized header text, so a header in
                        // markup must equal the matching ConfigStrings value for its check to run;
                        // a column with any other header commits without checking.
                        if (cell.Column.Header.ToString() == ConfigStrings.hdrAddress)
                        {
                            e.Handled = CanHandleAddress(grid, cell, dev, e.Handled);
                        }
                        if (cell.Column.Header.ToString() == ConfigStrings.hdrZone)
                        {
                            e.Handled = CanHandleZone(grid, cell, dev, e.Handled);
                        }
                        if (cell.Column.Header.ToString() == ConfigStrings.hdrRef)
                        {
                            e.Handled = CanHandleZoneRefs(grid, cell, dev, e.Handled);
                        }
                        if (cell.Column.Header.ToString() == ConfigStrings.lblCellNum)
                        {
                            e.Handled = CanHandleCell(grid, cell, dev, e.Handled);
                        }
                        if (cell.Column.Header.ToString() == ConfigStrings.lblAlarmLev)
                        {
                            e.Handled = CanHandleAlarmLevel(grid, cell, dev, e.Handled);
                        }
                        if (cell.Column.Header.ToString() == ConfigStrings.lblPreALev)
                        {
                            e.Handled = CanHandlePreAlarmLevel(grid, cell, dev, e.Handled);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pre-alarm level edit check: an empty cell returns true and blocks the commit. Text that
        /// does not parse as a byte (for example "300", "-1" or "abc") shows a warning and restores
        /// the previous level; a byte that CanChangePreAlarmLev refuses is restored the same way.
        /// Only an accepted value returns false and lets the grid commit it.
        /// </summary>
        private bool CanHandlePreAlarmLevel(DataGrid grid, DataGridCell cell, Device dev, bool handled)
        {
            var contentCell = cell.Content as TextBox;
            if (contentCell != null)
            {
                var enteredValue = contentCell.Text;
                if (!string.IsNullOrEmpty(enteredValue))
                {
                    byte value;
                    byte prevValue = dev.SensorParams.PrealarmLev;
                    if (byte.TryParse(enteredValue, out value))
                    {
                        if (!_loopViewModel.CanChangePreAlarmLev(dev, value))
                        {
                            // The restore sequence sets the cell Content to the old value text,
                            // replacing the editing TextBox, then ends edit mode with CommitEdit
                            // followed by CancelEdit.
                            cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                            cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                            handled = true;
                            grid.CommitEdit();
                            grid.CancelEdit();
                        }
                        else
                        {
                            handled = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(ConfigStrings.txtOutOfRangeValue, enteredValue),
                            ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                        cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                        handled = true;
                        grid.CommitEdit();
                        grid.CancelEdit();
                    }
                }
                else
                {
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Alarm level follows the same rules as the pre-alarm level, with CanChangeAlarmLev
        /// deciding whether a byte value is allowed. For example, typing "256" cannot parse as a
        /// byte, so the warning shows and the cell goes back to SensorParams.AlarmLev.
        /// </summary>
        private bool CanHandleAlarmLevel(DataGrid grid, DataGridCell cell, Device dev, bool handled)
        {
            var contentCell = cell.Content as TextBox;
            if (contentCell != null)
            {
                var enteredValue = contentCell.Text;
                if (!string.IsNullOrEmpty(enteredValue))
                {
                    byte value;
                    byte prevValue = dev.SensorParams.AlarmLev;
                    if (byte.TryParse(enteredValue, out value))
                    {
                        if (!_loopViewModel.CanChangeAlarmLev(dev, value))
                        {
                            cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                            cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                            handled = true;
                            grid.CommitEdit();
                            grid.CancelEdit();
                        }
                        else
                        {
                            handled = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(ConfigStrings.txtOutOfRangeValue, enteredValue),
                            ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                        cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                        handled = true;
                        grid.CommitEdit();
                        grid.CancelEdit();
                    }
                }
                else
                {
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Cell number edits parse as a byte and go through CanChangeCell; empty, unparsable and
        /// refused values are handled as for the alarm levels, and the displayed text is rebuilt
        /// from dev.CellNum with the invariant culture.
        /// </summary>
        private bool CanHandleCell(DataGrid grid, DataGridCell cell, Device dev, bool handled)
        {
            var contentCell = cell.Content as TextBox;
            if (contentCell != null)
            {
                var enteredValue = contentCell.Text;
                if (!string.IsNullOrEmpty(enteredValue))
                {
                    byte value;
                    byte prevValue = dev.CellNum;
                    if (byte.TryParse(enteredValue, out value))
                    {
                        if (!_loopViewModel.CanChangeCell(dev, value))
                        {
                            cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                            cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                            handled = true;
                            grid.CommitEdit();
                            grid.CancelEdit();
                        }
                        else
                        {
                            handled = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(ConfigStrings.txtOutOfRangeValue, enteredValue),
                            ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                        cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                        handled = true;
                        grid.CommitEdit();
                        grid.CancelEdit();
                    }
                }
                else
                {
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Address edits parse as int. Unlike the level checks, text that is not a number shows no
        /// message and returns handled unchanged; the 1 to 159 range is enforced later in
        /// DeviceDescriptionGrid_CellEditEnding, and CanChangeAddress decides conflicts with other
        /// devices.
        /// </summary>
        private bool CanHandleAddress(DataGrid grid, DataGridCell cell, Device dev, bool handled)
        {
            var contentCell = cell.Content as TextBox;
            if (contentCell != null)
            {
                var enteredValue = contentCell.Text;
                if (!string.IsNullOrEmpty(enteredValue))
                {
                    int value;
                    if (int.TryParse(enteredValue, out value))
                    {
                        int prevValue = dev.Address;
                        if (!_loopViewModel.CanChangeAddress(dev, value))
                        {
                            cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                            cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                            handled = true;
                            grid.CommitEdit();
                            grid.CancelEdit();
                        }
                        else
                        {
                            handled = false;
                        }
                    }
                }
                else
                {
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Zone reference edits parse as uint, and the previous reference is passed to the view
        /// model narrowed to a byte. On refusal the cell, the reference and CanChangeZone = false
        /// are all restored; that flag then makes DeviceDescriptionGrid_RowEditEnding cancel the
        /// row commit.
        /// </summary>
        private bool CanHandleZoneRefs(DataGrid grid, DataGridCell cell, Device dev, bool handled)
        {
            var contentCell = cell.Content as TextBox;
            if (contentCell != null)
            {
                var enteredValue = contentCell.Text;
                if (!string.IsNullOrEmpty(enteredValue))
                {
                    uint value;
                    if (uint.TryParse(enteredValue, out value))
                    {
                        uint prevValue = dev.ZoneRef;
                        if (!_loopViewModel.CanHandleZoneRefs(value, dev, (byte)prevValue))
                        {
                            cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                            cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                            handled = true;
                            grid.CommitEdit();
                            grid.CancelEdit();
                            // Clearing CanChangeZone marks the rejection for the edit-ending
                            // handlers, which cancel the commit and set the flag back to true.
                            if (dev != null)
                            {
                                dev.CanChangeZone = false;
                                dev.ZoneRef = prevValue;
                            }
                        }
                        else
                        {
                            handled = false;
                            // An accepted reference marks the loop changed again, independently of
                            // the flag set in PreviewCanExecute.
                            LoopVM.LoopHasChanged = true;
                        }
                    }
                }
                else
                {
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Zone edits limit the editor to 2 digits, or 4 when network zones are on. CanHandleZones
        /// gets the value by ref and may adjust it, so an accepted value is written back into the
        /// TextBox. Because a zone move can also assign a new zone reference, the reference cell in
        /// the same row is refreshed from dev.ZoneRef.
        /// </summary>
        private bool CanHandleZone(DataGrid grid, DataGridCell cell, Device dev, bool handled)
        {
            var contentCell = cell.Content as TextBox;
            if (contentCell != null)
            {
                contentCell.MaxLength = 2;
                if (FirePanel.CurrentPanel.PanelSettings != null)
                    if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                    {
                        contentCell.MaxLength = 4;
                    }
                var enteredValue = contentCell.Text;
                if (!string.IsNullOrEmpty(enteredValue))
                {
                    int value;
                    if (int.TryParse(enteredValue, out value))
                    {
                        int prevValue = dev.ZoneNumber;
                        // On refusal, CanChangeZone = false makes
                        // DeviceDescriptionGrid_CellEditEnding cancel the zone cell commit and
                        // reset the flag.
                        if (!_loopViewModel.CanHandleZones(ref value, dev, prevValue))
                        {
                            cell.Focus(); // trick to invoke lost focus event, to update other cells, which have some connection to this cell
                            cell.Content = prevValue.ToString(CultureInfo.InvariantCulture);
                            handled = true;
                            grid.CommitEdit();
                            grid.CancelEdit();
                            if (dev != null)
                            {
                                dev.CanChangeZone = false;
                                dev.ZoneNumber = prevValue;
                            }
                        }
                        else
                        {
                            contentCell.Text = value.ToString();
                            // The row is found from the grid's SelectedIndex, and column 2 is read
                            // as the reference column; the refresh is skipped if the row container
                            // is not generated or that cell is not a TextBlock.
                            var currentCell = grid.ItemContainerGenerator.ContainerFromItem(grid.Items[grid.SelectedIndex]) as DataGridRow;
                            if (currentCell != null)
                            {
                                var txtB = grid.Columns[2].GetCellContent(currentCell) as TextBlock;
                                if (txtB != null)
                                {
                                    txtB.Text = dev.ZoneRef.ToString();
                                }
                            }
                            handled = false;
                            LoopVM.LoopHasChanged = true;
                        }
                    }
                    else
                    {
                        // Non-numeric zone text returns true, which blocks the commit without a
                        // message.
                        handled = true;
                    }
                }
                else
                {
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Applies the open-circuit checkbox to the device selected in the grid through SetOpenCC;
        /// the loop is marked changed whenever a device is selected, even if the sender is not a
        /// CheckBox.
        /// </summary>
        private void ckbOC_Click(object sender, RoutedEventArgs e)
        {
            var currentDevice = DeviceDescriptionGrid.SelectedItem as Device;
            if (currentDevice != null)
            {
                var chbox = sender as CheckBox;
                if (chbox != null) _loopViewModel.SetOpenCC(currentDevice, (bool)chbox.IsChecked);
                LoopVM.LoopHasChanged = true;
            }
        }

        /// <summary>
        /// Same as ckbOC_Click, but for the short-circuit setting through SetShortCC.
        /// </summary>
        private void ckbSC_Click(object sender, RoutedEventArgs e)
        {
            var currentDevice = DeviceDescriptionGrid.SelectedItem as Device;
            if (currentDevice != null)
            {
                var chbox = sender as CheckBox;
                if (chbox != null) _loopViewModel.SetShortCC(currentDevice, (bool)chbox.IsChecked);
                LoopVM.LoopHasChanged = true;
            }
        }

        /// <summary>
        /// Second check on commit, after DeviceDescriptionGrid_PreviewCanExecute. An address
        /// outside 1 to 159, or one flagged with CanChangeAddress == false, cancels the edit.
        /// </summary>
        private void DeviceDescriptionGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var currentDevice = DeviceDescriptionGrid.SelectedItem as Device;
            var grid = (DataGrid)sender;

            if (e.Column.Header.ToString() == ConfigStrings.hdrAddress)
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    if (currentDevice.Address < 1 || currentDevice.Address > 159 || currentDevice.CanChangeAddress == false)
                    {
                        e.Cancel = true;
                        grid.CancelEdit();
                    }
                }
            }

            // A zone commit is cancelled when a refused zone or reference edit left CanChangeZone
            // false; the flag is reset here so the next edit starts clean, and the return skips
            // the detail refresh.
            if (e.Column.Header.ToString() == ConfigStrings.hdrZone)
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    if (currentDevice.CanChangeZone == false)
                    {
                        e.Cancel = true;
                        grid.CancelEdit();
                        currentDevice.CanChangeZone = true;
                        return;
                    }
                    // After an accepted zone edit, the detail panel is rebound only when the tree
                    // selection is exactly a Device; the GetType comparison rejects any subclass.
                    var dev = treeView1.SelectedItem as Device;
                    if (dev != null && treeView1.SelectedItem.GetType() == typeof(Device))
                    {
                        IsModule = dev.IsModule;
                        SetBindingsForScrollViewer(dev);
                    }
                }
            }
        }
      
        /// <summary>
        /// At row level, either flag left false cancels the whole row commit; both flags are
        /// checked and reset to true independently, so one row commit clears both refusals.
        /// </summary>
        private void DeviceDescriptionGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            var currentDevice = DeviceDescriptionGrid.SelectedItem as Device;
            var grid = (DataGrid)sender;
            if (e.EditAction == DataGridEditAction.Commit)
            {
                if (currentDevice.CanChangeAddress == false)
                {
                    e.Cancel = true;
                    currentDevice.CanChangeAddress = true;
                }
                if (currentDevice.CanChangeZone == false)
                {
                    e.Cancel = true;
                    currentDevice.CanChangeZone = true;
                }
            }
        }
       
        /// <summary>
        /// For the numeric columns (address, zone, cell, alarm level, pre-alarm level), keys are
        /// filtered before the editor sees them. Main-row digits pass only without Shift, numpad
        /// digits always pass, and the listed control keys pass. Every other key, including
        /// letters, minus and the arrow keys, is marked handled and dropped. Headers are compared
        /// with Equals, so only string headers can match.
        /// </summary>
        private void DeviceDescriptionGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var grid = (DataGrid)sender;
            if (grid.CurrentCell.Column == null)
                return;
            if (grid.CurrentCell.Column.Header.Equals(ConfigStrings.hdrAddress) ||
                grid.CurrentCell.Column.Header.Equals(ConfigStrings.hdrZone) ||
                grid.CurrentCell.Column.Header.Equals(ConfigStrings.lblCellNum) ||
                grid.CurrentCell.Column.Header.Equals(ConfigStrings.lblAlarmLev) ||
                grid.CurrentCell.Column.Header.Equals(ConfigStrings.lblPreALev))
            {
                var shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
                var controlkeysList = new List<Key>();
                controlkeysList.Add(Key.Capital);
                controlkeysList.Add(Key.LeftCtrl);
                controlkeysList.Add(Key.RightCtrl);
                controlkeysList.Add(Key.Return);
                controlkeysList.Add(Key.Tab);
                controlkeysList.Add(Key.Escape);
                controlkeysList.Add(Key.LeftShift);
                controlkeysList.Add(Key.RightShift);
                controlkeysList.Add(Key.Back);
                controlkeysList.Add(Key.Delete);
                if (e.Key >= Key.D0 && e.Key <= Key.D9 && !shift)
                {
                    e.Handled = false;
                }
                else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                {
                    e.Handled = false;
                }
                else if (controlkeysList.Contains(e.Key))
                {
                    e.Handled = false;
                }
                else e.Handled = true;
            }
        }

        // DELETE COMMAND event handlers
        private void CommandBinding_CanExecute_DeleteDevice(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deletion uses the tree selection, so it is available only while a Device is selected
            // in the tree or the grid.
            e.CanExecute = _deviceSelected;
        }

        private void CommandBinding_Executed_DeleteDevice(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletes only the device selected in the tree; a multiple selection in the grid is
            // not used here.
            var deviceToRemove = treeView1.SelectedItem as Device;
            if (deviceToRemove != null)
                _loopViewModel.DeleleteSingleDevice(deviceToRemove);
        }

        // MOVE command handler
        private void CommandBinding_CanExecute_MoveToZone(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only ever sets CanExecute to true; with no grid selection it stays at the default
            // false.
            if (DeviceDescriptionGrid.SelectedItems.Count > 0)
                e.CanExecute = true;
        }

        /// <summary>
        /// Copies the grid selection into a collection for the view model; entries that are not a
        /// Device are added as null. On German panels, moving more than one module first requires
        /// DeviceTypeMatches to accept the whole set.
        /// </summary>
        private void CommandBinding_Executed_MoveToZone(object sender, ExecutedRoutedEventArgs e)
        {
            int count = DeviceDescriptionGrid.SelectedItems.Count;
            var firstDevice = DeviceDescriptionGrid.SelectedItems[0] as Device;
            if (firstDevice == null)
                return;
            var allowDeviceChange = false;
            bool typeCheck = true;
            var devList = new ObservableCollection<Device>();
            foreach (var dev in DeviceDescriptionGrid.SelectedItems)
            {
                devList.Add(dev as Device);
            }
            if (count > 1 && FirePanel.CurrentPanel.PanelSettings.UseGermanSettings && firstDevice.IsModule)
            {
                typeCheck = _loopViewModel.DeviceTypeMatches(devList);
            }

            if (typeCheck && devList != null)
            {
                allowDeviceChange = _loopViewModel.MoveDevicesToZone(devList);
            }
            // After a successful move, the grid is pointed back at the loop's category collection:
            // LoopNum is 1-based, so a module on loop 2 shows
            // Loops[1].DeviceCategories[1].Devices.
            if (allowDeviceChange)
            {
                int index = firstDevice.IsModule ? 1 : 0;
                DeviceDescriptionGrid.ItemsSource = _loopViewModel.Loops[firstDevice.LoopNum - 1].DeviceCategories[index].Devices;
                DeviceDescriptionGrid.UpdateLayout();
            }
        }

        /// <summary>
        /// Clearing references is offered only when the first selected device has a reference;
        /// ZoneRef 0 means it has none, and the other selected rows are not checked.
        /// </summary>
        private void CommandBinding_CanExecute_RemoveRefNum(object sender, CanExecuteRoutedEventArgs e)
        {
            if (DeviceDescriptionGrid.SelectedItems.Count > 0)
            {
                var firstDevice = DeviceDescriptionGrid.SelectedItems[0] as Device;
                if (firstDevice != null)
                    e.CanExecute = firstDevice.ZoneRef != 0;
            }
        }

        /// <summary>
        /// Passes every selected row to RemoveReferenceNumbers and, on success, rebinds the grid to
        /// the first device's loop and category, as the move command does.
        /// </summary>
        private void CommandBinding_Executed_RemoveRefNum(object sender, ExecutedRoutedEventArgs e)
        {
            var firstDevice = DeviceDescriptionGrid.SelectedItems[0] as Device;
            if (firstDevice == null)
                return;
            var allowDeviceChange = false;
            var devList = new ObservableCollection<Device>();
            foreach (var dev in DeviceDescriptionGrid.SelectedItems)
            {
                devList.Add(dev as Device);
            }
            if (devList != null)
            {
                allowDeviceChange = _loopViewModel.RemoveReferenceNumbers(devList);
            }
            if (allowDeviceChange)
            {
                int index = firstDevice.IsModule ? 1 : 0;
                DeviceDescriptionGrid.ItemsSource = _loopViewModel.Loops[firstDevice.LoopNum - 1].DeviceCategories[index].Devices;
                DeviceDescriptionGrid.UpdateLayout();
            }
        }

        //// LAUNCH EXTERNAL HELP command handler
        private void CommandBinding_CanExecute_LaunchExternalHelp(object sender, CanExecuteRoutedEventArgs e)
        {
            // The help PDF path is Help\Configurer Help.pdf under the folder of the executing
            // assembly, or relative to the working directory if that folder cannot be determined;
            // the command is enabled only while the file exists.
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", @"Help\Configurer Help.pdf");
            e.CanExecute = File.Exists(path);
        }

        private void CommandBinding_Executed_LaunchExternalHelp(object sender, ExecutedRoutedEventArgs e)
        {
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", @"Help\Configurer Help.pdf");
            // The document path itself is given as the process to start, so it opens in whatever
            // the system associates with PDF files.
            var info = new ProcessStartInfo(path);
            var process = new Process
            {
                StartInfo = info
            };
            process.Start();
        }

        //// HELP command handler
        private void CommandBinding_CanExecute_Help(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Toggles ShowIntegratedHelp between Visible and Collapsed; any other value, such as
        /// Hidden, becomes Visible. ToggleIntegratedHelp then applies the new value to the help
        /// viewer.
        /// </summary>
        private void CommandBinding_Executed_Help(object sender, ExecutedRoutedEventArgs e)
        {
            if (_loopViewModel == null)
                return;
            _loopViewModel.ShowIntegratedHelp = _loopViewModel.ShowIntegratedHelp == Visibility.Visible ?
                Visibility.Collapsed : Visibility.Visible;
            ToggleIntegratedHelp();
        }

        //// CALCULATE CALIBRATION command handler
        private void CommandBinding_CanExecute_CalculateCalibration(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _deviceSelected;
        }

        /// <summary>
        /// The device comes from the tree, or from the grid if the tree selection is not a device.
        /// Only type code 8 with SensorParams opens the calculator, seeded with Pw4, CurrentValue
        /// and CalibRationValue. On OK the three dialog text fields go to SetCalibrationValue; only
        /// when that succeeds is the loop marked changed and the new value pushed into nbCalcValue.
        /// </summary>
        private void CommandBinding_Executed_CalculateCalibration(object sender, ExecutedRoutedEventArgs e)
        {
            var device = treeView1.SelectedItem as Device;
            if (device == null)
                device = DeviceDescriptionGrid.SelectedItem as Device;
            if (device != null && device.DevTypeCode == 8)
            {
                var parameters = device.SensorParams;
                if (parameters != null)
                {
                    var dialog = new CalibrationCalculator(parameters.Pw4, parameters.CurrentValue, parameters.CalibRationValue)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    dialog.ShowDialog();
                    if (dialog.DialogResult == true)
                    {
                        if (_loopViewModel.SetCalibrationValue(device, dialog.txb_mA.Text, dialog.txbPw4.Text,
                            dialog.txbCalcValue.Text))
                        {
                            LoopVM.LoopHasChanged = true;
                            nbCalcValue.Value = device.SensorParams.CalibRationValue;
                            nbCalcValue.Focus();
                            UpdateLayout();
                        }
                    }
                }
            }
        }

        //////CHANGE DEVICE TYPE command handler
        private void CommandBinding_CanExecute_ChangeDevType(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _deviceSelected;
        }

        private void CommandBinding_Executed_ChangeDevType(object sender, ExecutedRoutedEventArgs e)
        {
            var device = treeView1.SelectedItem as Device;

            if (device != null)
            {
                // The dialog starts from the device's current type name, module flag and address,
                // and after OK its _TypeName, _TypeCode, _Itemcode and _IsAdvanced fields describe
                // the chosen type.
                var dialog = new ChangeDeviceType(device.TypeName, device.IsModule, device.Address)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                dialog.ShowDialog();
                var loopNum = (byte)device.LoopNum;
                if (dialog.DialogResult == true)
                {
                    // Both checks are tied to IsClipLoop: an advanced type is refused on a loop
                    // for which IsClipLoop is true, and a non-advanced type on any other loop
                    // needs CanAddClipDevs to allow one more device. Either refusal shows a
                    // message and returns before anything changes.
                    if (dialog._IsAdvanced)
                    {
                        if (_loopViewModel.IsClipLoop(loopNum))
                        {
                            MessageBox.Show(ConfigStrings.msgCLIPloop +
                                            Environment.NewLine +
                                            ConfigStrings.msgFurtherDetails1 +
                                            Environment.NewLine +
                                            ConfigStrings.msgFurtherDetails2,
                                ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }
                    else
                    {
                        if (!_loopViewModel.IsClipLoop(loopNum) && !_loopViewModel.CanAddClipDevs(loopNum, 1))
                        {
                            MessageBox.Show(ConfigStrings.msgMax40Limit, ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }

                    // With German settings, the zone manager for the active mode must accept the
                    // new type in the device's current zone before the type recorded for its
                    // reference is changed; network zones use _ntwZoneManager, otherwise
                    // _localZoneManager. A refusal returns with the device unchanged.
                    if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
                    {
                        if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                        {
                            var currentDevZone = device.ZoneNumber;
                            var currentZoneRef = (byte)device.ZoneRef;
                            var isModule = device.IsModule;
                            var dev2 = dialog._TypeCode;
                            if (!_loopViewModel._ntwZoneManager.DeviceTypeMatches(currentDevZone, isModule, dev2))
                            {
                                MessageBox.Show(string.Format(ConfigStrings.msgDevTypeMismatchRisk, currentDevZone), ConfigStrings.txtWarning,
                                    MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }

                            _loopViewModel._ntwZoneManager.ChangeDeviceTypeInNetworkZone(currentDevZone, currentZoneRef, dev2);
                        }
                        else
                        {
                            var currentDevZone = device.ZoneNumber;
                            var currentZoneRef = (byte)device.ZoneRef;
                            var isModule = device.IsModule;
                            var dev2 = dialog._TypeCode;
                            if (!_loopViewModel._localZoneManager.IsDeviceTypeCompatible(currentDevZone, isModule, dev2))
                            {
                                MessageBox.Show(string.Format(ConfigStrings.msgZoneReservedForDevType, currentDevZone),
                                    ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }

                            _loopViewModel._localZoneManager.ChangeDeviceTypeOfReference((byte)currentDevZone, currentZoneRef, dev2);
                        }
                    }
                    // The device type changes only after all checks pass. The item code is then
                    // reset to the first one for the new type, and FilterOnDetails reapplies
                    // control visibility using the current IsModule value.
                    _loopViewModel.ChangeDeviceType(device, dialog._TypeName, dialog._TypeCode, dialog._Itemcode, dialog._IsAdvanced);
                    device.ItemCode = _loopViewModel.GetDetFirstItemCode(dialog._TypeCode, device.IsModule);
                    FilterOnDetails(device);
                    LoopVM.LoopHasChanged = true;
                    UpdateLayout();
                }
                else
                {
                    // A cancelled dialog marks the command handled without changing anything.
                    e.Handled = true;
                }
            }
        }

        // ADDNEWDEVICE command event handlers
        private void CommandBinding_CanExecute_AddNewDevice(object sender, CanExecuteRoutedEventArgs e)
        {
            // With a category selected, adding is allowed while it holds fewer than 159 devices
            // (158 allows one more, 159 does not); with a device selected, it is always allowed
            // and no count is checked here.
            if (_categorySelected)
            {
                var cat = treeView1.SelectedItem as DeviceCategory;
                if (cat != null && cat.Devices.Count < 159)
                    e.CanExecute = true;
            }

            if (_deviceSelected)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// The target category is either the selected category or, when a device is selected, the
        /// category that holds it; with neither, AddNewDevices receives null.
        /// </summary>
        private void CommandBinding_Executed_AddNewDevice(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceCategory cat = null;
            if (_categorySelected)
            {
                cat = treeView1.SelectedItem as DeviceCategory;
            }

            if (_deviceSelected)
            {
                var device = treeView1.SelectedItem as Device;
                if (device != null) 
                    cat = GetParentCategory(device);
            }

            _loopViewModel.AddNewDevices(cat);
        }

        // COPY device command handler
        private void CommandBinding_CanExecute_Copy(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is offered only for a Device selected in the tree; CopyDevice keeps the copy in
            // the view model for a later paste.
            if (treeView1.SelectedItem is Device)
            {
                e.CanExecute = _deviceSelected;
            }
        }

        private void CommandBinding_Executed_Copy(object sender, ExecutedRoutedEventArgs e)
        {
            var device = treeView1.SelectedItem as Device;
            if (device != null)
                _loopViewModel.CopyDevice(device);
        }

        // PASTE device command handler
        private void CommandBinding_CanExecute_Paste(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste needs a category selected in the tree, and CanPasteDevice decides whether the
            // held copy fits it.
            var category = treeView1.SelectedItem as DeviceCategory;
            if (category != null)
                e.CanExecute = _loopViewModel.CanPasteDevice(category);
        }

        private void CommandBinding_Executed_Paste(object sender, ExecutedRoutedEventArgs e)
        {
            var category = treeView1.SelectedItem as DeviceCategory;
            if (category != null)
            {
                var device = _loopViewModel.PasteDevice(category);
                if (device != null)
                {
                    // UpdateLayout runs first so the pasted device's tree node has a container
                    // before FindDeviceItem walks the visual tree to highlight it; the new device
                    // is then selected in the grid and scrolled into view.
                    treeView1.UpdateLayout();
                    FindDeviceItem(treeView1, device.Desc, device.LoopNum);
                    DeviceDescriptionGrid.CurrentItem = device;
                    DeviceDescriptionGrid.SelectedItem = DeviceDescriptionGrid.CurrentItem;
                    DeviceDescriptionGrid.ScrollIntoView(device);
                }
            }
        }
        // IMPORT command handler
        private void CommandBinding_CanExecute_ImportData(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_ImportData(object sender, ExecutedRoutedEventArgs e)
        {
            // Layout is refreshed only when ImportLoopData reports success.
            var opSuccess = _loopViewModel.ImportLoopData();
            if (opSuccess) UpdateLayout();
        }

        // EXPORT command handler
        private void CommandBinding_CanExecute_ExportData(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_ExportData(object sender, ExecutedRoutedEventArgs e)
        {
            // Configure folder browser dialog box

            #region folder select dialog

            var dialog = new FolderBrowserDialog
            {
                Description = ConfigStrings.txtSelectFolder
            };
            // The dialog starts in the folder stored under the AppDomain key "DataDirectory", or,
            // when that is empty, in the parent of the executable's folder.
            string mainFolder = (string)AppDomain.CurrentDomain.GetData("DataDirectory");
            if (String.IsNullOrEmpty(mainFolder))
            {
                var parentInfo = Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                dialog.SelectedPath = parentInfo.FullName;
            }
            else
            {
                dialog.SelectedPath = mainFolder;
            }

            #endregion

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Save selected directory
                string folder = dialog.SelectedPath;
                // The chosen folder is stored back under "DataDirectory", so the next export and
                // the app-domain data directory use it.
                AppDomain.CurrentDomain.SetData("DataDirectory", folder);
                // The backup folder name appends the day, month and year without zero padding; day
                // 3 of month 7 gives "Backup37" followed by the four-digit year.
                var folderN = folder + "\\Backup" + DateTime.Today.Day + DateTime.Today.Month + DateTime.Today.Year;

                #region backup presious

                try
                {
                    // Any .cfg file in the folder causes the backup folder to be created, but only
                    // the four loop files that this export writes are copied there and then
                    // deleted from the export folder; other .cfg files stay in place.
                    string[] cfgFiles = Directory.GetFiles(folder, "*.cfg");
                    foreach (var file in cfgFiles)
                    {
                        string name = Path.GetFileName(file);
                        try
                        {
                            // Create the subfolder
                            if (!Directory.Exists(folderN))
                            {
                                Directory.CreateDirectory(folderN);
                            }
                            // Copy the files and overwrite destination files if they already exist.
                            if (String.Equals(name, "LoopDevices1.cfg") || String.Equals(name, "LoopDevices2.cfg") ||
                                String.Equals(name, "DevicesTextL1.cfg") || String.Equals(name, "DevicesTextL2.cfg"))
                            {
                                // Overwrite is true, so exporting twice on the same day replaces
                                // the earlier backup copies.
                                File.Copy(Path.Combine(folder, name), Path.Combine(folderN, name), true);
                                File.Delete(Path.Combine(folder, name));
                            }
                        }
                        catch (IOException x)
                        {
                            MessageBox.Show(x.Message);
                        }
                    }
                    // The backup notice appears when the backup folder exists and the folder held
                    // any .cfg file at all, even if none of them was moved.
                    if (Directory.Exists(folderN) && cfgFiles.Length != 0)
                    {
                        var strBuilder = new StringBuilder();
                        strBuilder.Append(ConfigStrings.msgConfigFilesExist);
                        strBuilder.Append(Environment.NewLine);
                        strBuilder.Append(string.Format(ConfigStrings.msgMovedToFolder, folderN));
                        var caption = ConfigStrings.txtExportCfgFiles;
                        MessageBox.Show(strBuilder.ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Information);
                        UpdateLayout();
                    }
                }
                catch (DirectoryNotFoundException ex)
                {
                    MessageBox.Show(ex.Message);
                }

                #endregion

                Mouse.OverrideCursor = Cursors.Wait;
                // The files are written in a chain: loop 1 devices, loop 2 devices only when the
                // panel has exactly two loops, then the matching device text files. Each step runs
                // only if the previous one succeeded, and 1.07 is passed to CreateConfigFile for
                // both device files.
                var success = _loopViewModel.CreateConfigFile(1, Path.Combine(folder, @"LoopDevices1.cfg"), 1.07);
                if (success)
                {
                    if (FirePanel.CurrentPanel.PanelSettings.NumberOfLoops == 2)
                        success = _loopViewModel.CreateConfigFile(2, Path.Combine(folder, @"LoopDevices2.cfg"), 1.07);
                }
                if (success)
                {
                    success = _loopViewModel.CreateDtConfigFile(1, Path.Combine(folder, @"DevicesTextL1.cfg"));
                }
                if (success)
                {
                    if (FirePanel.CurrentPanel.PanelSettings.NumberOfLoops == 2)
                        success = _loopViewModel.CreateDtConfigFile(2, Path.Combine(folder, @"DevicesTextL2.cfg"));
                }
                // The cursor is reset before any message so the dialog does not show a wait
                // cursor.
                Mouse.OverrideCursor = Cursors.Arrow;
                if (success)
                {
                    var strBuilder = new StringBuilder();
                    strBuilder.Append(ConfigStrings.msgFilesCreatedOk);
                    strBuilder.Append(Environment.NewLine);
                    strBuilder.Append(string.Format(ConfigStrings.msgFolderParam, folder));
                    var caption = ConfigStrings.txtExportCfgFiles;
                    MessageBox.Show(strBuilder.ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Information);
                    UpdateLayout();
                    // LoopsExported is set only after every file was written.
                    LoopVM.LoopsExported = true;
                }
            }
        }

        // SAVE command handler
        private void CommandBinding_CanExecute_SaveDevices(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving needs a panel with a PanelID other than zero.
            if (FirePanel.CurrentPanel.PanelID != 0)
                e.CanExecute = true;
        }

        private void CommandBinding_Executed_SaveDevices(object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // Moving focus to the tree makes any focused editor lose focus first, which pushes
            // pending LostFocus-bound edits into the model before SaveLoops reads it.
            treeView1.Focus();
            var successfulSave = _loopViewModel.SaveLoops();
            Mouse.OverrideCursor = Cursors.Arrow;
            if (successfulSave)
            {
                LoopVM.LoopHasChanged = false;
                MessageBox.Show(ConfigStrings.msgLoopCfgSavedOk);
                UpdateLayout();
            }
        }

        // EXPORT TO EXCEL command handler
        private void CommandBinding_CanExecute_ExportToExcel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_loopSelected || _categorySelected || _deviceSelected)
                e.CanExecute = true;
        }

        /// <summary>
        /// The loop number defaults to 1 and is taken from the selected loop, category or device;
        /// the default file name follows it, LoopDevices1 for loop 1 and LoopDevices2 for any other
        /// number.
        /// </summary>
        private void CommandBinding_Executed_ExportToExcel(object sender, ExecutedRoutedEventArgs e)
        {
            byte loopNum = 1;
            if (_loopSelected)
                loopNum = ((Loop)treeView1.SelectedItem).Number;
            if (_categorySelected)
                loopNum = ((DeviceCategory)treeView1.SelectedItem).LoopNum;
            if (_deviceSelected)
            {
                var item = treeView1.SelectedItem as Device;
                if (item != null)
                    loopNum = (byte)item.LoopNum;
            }

            // Configure save file dialog box
            var dlg = new SaveFileDialog
            {
                FileName = loopNum == 1 ? "LoopDevices1" : "LoopDevices2",
                Filter =
                    "Excel Workbook(.xlsx)|*.xlsx|Excel 97-2003 Workbook(.xls)|*.xls"
            };

            // Show save file dialog box
            var result = dlg.ShowDialog();

            // Open document
            if (result == true)
            {
                bool success;
                // Save document
                var filename = dlg.FileName;

                // An existing file is checked with IsFileLocked and aborts the export if another
                // program has it open; otherwise it is deleted so the workbook is created from
                // scratch.
                if (File.Exists(filename))
                {
                    var fi = new FileInfo(filename);
                    if (IsFileLocked(fi))
                    {
                        MessageBox.Show(ConfigStrings.errFileInUse);
                        return;
                    }
                    File.Delete(@filename);
                }

                Mouse.OverrideCursor = Cursors.Wait;
                // CreateXlsFile runs twice on the same file, first with 0 and then with 1; the
                // second call runs only if the first succeeded. The cursor is reset after the
                // first call.
                success = _loopViewModel.CreateXlsFile(loopNum, filename, 0);
                Mouse.OverrideCursor = Cursors.Arrow;
                if (success)
                {
                    success = _loopViewModel.CreateXlsFile(loopNum, filename, 1);
                }
                if (success)
                {
                    MessageBox.Show(string.Format(ConfigStrings.msgLoopDevTextParam, filename, loopNum));
                    UpdateLayout();
                }
            }
        }

        // IMPORT from EXCEL command handler
        private void CommandBinding_CanExecute_ImportFromExcel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_loopSelected || _categorySelected || _deviceSelected)
                e.CanExecute = true;
        }

        /// <summary>
        /// The loop number is found as for the export. Every exception raised while choosing or
        /// reading the file, including one from IsFileLocked, is caught and shown as a message.
        /// </summary>
        private void CommandBinding_Executed_ImportFromExcel(object sender, ExecutedRoutedEventArgs e)
        {
            byte loopNum = 1;
            if (_loopSelected)
                loopNum = ((Loop)treeView1.SelectedItem).Number;
            if (_categorySelected)
                loopNum = ((DeviceCategory)treeView1.SelectedItem).LoopNum;
            if (_deviceSelected)
            {
                var item = treeView1.SelectedItem as Device;
                if (item != null)
                    loopNum = (byte)item.LoopNum;
            }
            string filename; // file name read from dialog
            try
            {
                var dlg = new OpenFileDialog
                {
                    // Default file extension
                    DefaultExt = ".xls",
                    // Filter files by extension
                    Filter = "Excel 97-2003 Workbook|*.xls|Excel WorkSheet|*.xlsx"
                };
                // Show open file dialog box
                var result = dlg.ShowDialog();

                // Open document
                if (result == true)
                {
                    filename = dlg.FileName;
                    var fi = new FileInfo(filename);
                    // A locked file is reported and not read; otherwise ReadXlsfile loads its rows
                    // into the chosen loop.
                    if (IsFileLocked(fi))
                    {
                        MessageBox.Show(ConfigStrings.errFileInUse);
                        UpdateLayout();
                    }
                    else
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        _loopViewModel.ReadXlsfile(loopNum, filename);
                        Mouse.OverrideCursor = Cursors.Arrow;
                        UpdateLayout();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Tries to open the file for read and write with no sharing. Any IOException counts as
        /// locked, including FileNotFoundException, which derives from it; other exceptions such as
        /// UnauthorizedAccessException are not caught here. A successful open is closed at once in
        /// finally.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }

        // PRINT command handler
        private void CommandBinding_CanExecute_Print(object sender, CanExecuteRoutedEventArgs e)
        {
            // Printing is enabled once the page is loaded and loop 1 has at least one sensor or
            // module, or, when a second loop exists, loop 2 has any.
            if (IsLoaded && (_loopViewModel != null))
            {
                if (_loopViewModel.Loops[0].DeviceCategories[0].Devices.Count > 0 || _loopViewModel.Loops[0].DeviceCategories[1].Devices.Count > 0)
                    e.CanExecute = true;
                if (_loopViewModel.Loops.Count > 1)
                    if (_loopViewModel.Loops[1].DeviceCategories[0].Devices.Count > 0 || _loopViewModel.Loops[1].DeviceCategories[1].Devices.Count > 0)
                        e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_Print(object sender, ExecutedRoutedEventArgs e)
        {
            var devicesDataTble = _loopViewModel.CreateDevicesDataTable();
            // Six print column widths by default; with network zones an extra 40-unit column is
            // inserted at index 4, giving seven.
            List<double> columnWidths = new List<double> { 80, 150, 300, 40, 60, 260 };
            if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                columnWidths.Insert(4, 40);
            // The header is passed as a XAML string produced by XamlWriter.Save from a new
            // HeaderTemplate.
            string headerTemplate = System.Windows.Markup.XamlWriter.Save(new HeaderTemplate());

            // Create footer string with some meaning full info to compliment the Document name
            const string connString = "Data Source=";
            // The server part of the footer is the ConnectionString setting from "Data Source=" up
            // to the first ';', prefix included; "Data Source=SRV1;Initial Catalog=X" gives "Data
            // Source=SRV1". The setting must contain that text, since an IndexOf of -1 would make
            // Substring throw.
            var srvPos = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].IndexOf(connString, StringComparison.Ordinal);
            var serverName = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].Substring(srvPos);
            var separatorPos = serverName.IndexOf(';');
            if (separatorPos >= 0)
                serverName = serverName.Substring(0, separatorPos);
            var footerStr = string.Format(ConfigStrings.txtFooter, serverName, FirePanel.CurrentPanel.Description);
            // Networked panels add the panel address to the footer.
            if (FirePanel.CurrentPanel.IsNetworked)
            {
                footerStr = footerStr + string.Format(ConfigStrings.txtFooterNtw, FirePanel.CurrentPanel.Address);
            }

            // The print preview receives the data table, column widths, header XAML, footer, title
            // and the current UI culture name.
            var printPreviewControl = ItsPrintEngine.Utils.PrintControlFactory.Create(devicesDataTble, columnWidths,
                                                                                      headerTemplate, footerStr,
                                                                                      ConfigStrings.txtListOfDevs, Thread.CurrentThread.CurrentUICulture.Name);
            printPreviewControl.ShowPrintPreview();
        }


        /// <summary>
        /// One availability check serves the three sensor-reference lookups: each needs a Device
        /// selected in the grid.
        /// </summary>
        private void CommandBinding_CanExecute_GetSensorRef(object sender, CanExecuteRoutedEventArgs e)
        {
            if (DeviceDescriptionGrid.SelectedItem is Device)
                e.CanExecute = true;
        }

        private void CommandBinding_Executed_Get1stSensorRef(object sender, ExecutedRoutedEventArgs e)
        {
            var device = DeviceDescriptionGrid.SelectedItem as Device;

            if (device != null)
            {
                // GetRefSensorAddress returns 0 when it finds no reference sensor, in which case
                // the box keeps its value; the cast to int covers the return type.
                var sensorAddress = _loopViewModel.GetRefSensorAddress(device);
                if ((int)sensorAddress != 0)
                    nbViewSensorAddr1.Value = sensorAddress;

            }
        }

        private void CommandBinding_Executed_Get2ndSensorRef(object sender, ExecutedRoutedEventArgs e)
        {
            var device = DeviceDescriptionGrid.SelectedItem as Device;

            if (device != null)
            {
                var sensorAddress = _loopViewModel.GetRefSensorAddress(device);
                if ((int)sensorAddress != 0)
                    nbViewSensorAddr2.Value = sensorAddress;
            }
        }

        private void CommandBinding_Executed_GetChnViewSensorRef(object sender, ExecutedRoutedEventArgs e)
        {
            var device = DeviceDescriptionGrid.SelectedItem as Device;

            if (device != null)
            {
                var sensorAddress = _loopViewModel.GetRefSensorAddress(device);
                if ((int)sensorAddress != 0)
                    nbViewSensorAddrforCh.Value = sensorAddress;
            }
        }

        /// <summary>
        /// Any value written back from a detail control marks the loop changed.
        /// </summary>
        private void DeviceData_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            LoopVM.LoopHasChanged = true;
        }


        /// <summary>
        /// The latched option is hidden first and shown again only for index 2, the aux input in
        /// the six-entry list. It stays hidden for an empty list, as during
        /// ConstructInputFunctionsComboBoxItems' Clear, and for type codes 35, 13 and 48, whose
        /// three-entry list has non-latched fire at index 2.
        /// </summary>
        private void cmbInputFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null)
            {
                chkbLatched.Visibility = Visibility.Collapsed;
                lblLatched.Visibility = Visibility.Collapsed;
                if (combo.Items.Count <= 0)
                    return;
                var currentSelectedDevice = treeView1.SelectedItem as Device;
                if (currentSelectedDevice != null)
                {
                    if (currentSelectedDevice.DevTypeCode == 35 || currentSelectedDevice.DevTypeCode == 13 || currentSelectedDevice.DevTypeCode == 48)
                    {
                        return;
                    }
                }
                if (combo.SelectedIndex == 2)
                {
                    chkbLatched.Visibility = Visibility.Visible;
                    lblLatched.Visibility = Visibility.Visible;
                }
            }
        }

        private void RemoteOP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null && combo.Items.Count > 0)
            {
                // Index 0 is the not-used entry, so the non-silenceable option is hidden only
                // while no remote output is chosen.
                if (combo.SelectedIndex == 0)
                {
                    ckbNonSilenceable.Visibility = Visibility.Collapsed;
                    lblbNonSilenceable.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ckbNonSilenceable.Visibility = Visibility.Visible;
                    lblbNonSilenceable.Visibility = Visibility.Visible;
                }
            }
        }

        private void cmbOutputFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null && combo.Items.Count > 0)
            {
                var remCount = e.RemovedItems.Count;
                var addCount = e.AddedItems.Count;
                // The non-silenceable default follows the output function only for user changes;
                // during rebinding _allowParamChange is false and the stored flag is left
                // untouched.
                if (_allowParamChange)
                {
                    if (combo.SelectedIndex == 1 || combo.SelectedIndex == 3)
                    {
                        chkbNonSilenceable.IsChecked = false;
                    }
                    else
                    {
                        chkbNonSilenceable.IsChecked = true;
                    }
                }
            }
        }

        private void nbZoneNumber_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Checks a channel's zone change in network-zone mode. CanChangeNtwZone returns the zone
        /// to use, or 0 to refuse; the type must match the zone and the zone must have room. A new
        /// reference is requested in the new zone, and only after it is granted are the zone number
        /// set and the old reference freed. Writing nbZoneNumber.Value inside this handler raises
        /// ValueChanged again with that value.
        /// </summary>
        private void nbZoneNumber_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            int newZone = e.NewValue;
            if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones && _allowParamChange)
            {
                newZone = _loopViewModel._ntwZoneManager.CanChangeNtwZone(newZone);
                if (newZone == 0)
                {
                    e.Handled = true;
                }
                else
                {
                    var currentChn = treeView1.SelectedItem as Channel;
                    if (currentChn != null)
                    {
                        int oldZone = currentChn.ZoneNumber;
                        // The module flag passed here is the static IsModule, which
                        // treeView1_Selected sets to true for a channel.
                        if (!_loopViewModel._ntwZoneManager.DeviceTypeMatches(newZone, IsModule, (byte)currentChn.DevTypeCode))
                        {
                            MessageBox.Show(string.Format("An attempt to create device type mismatch in network zone {0} has been verified!", newZone),
                                ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
                            nbZoneNumber.Value = e.OldValue;
                            e.Handled = true;
                        }
                        else if (_loopViewModel._ntwZoneManager.DevicesInZoneWithinLimits(newZone, 1, (byte)currentChn.DevTypeCode, true) == 0)
                        {
                            MessageBox.Show(string.Format("Network zone {0} is already populated with the maximum number of devices.", newZone),
                                ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
                            nbZoneNumber.Value = e.OldValue;
                            e.Handled = true;
                        }
                        else
                        {
                            var parentDevice = GetParentDevice(currentChn);
                            if (parentDevice != null)
                            {
                                var oldRef = (byte)currentChn.ZoneRef;
                                currentChn.ZoneRef = _loopViewModel._ntwZoneManager.GetZoneReference(newZone, parentDevice, currentChn.SubAddress);
                                // The old reference is released only after a non-zero reference
                                // was granted in the new zone, so a failed request leaves the
                                // channel's existing reference reserved.
                                if (currentChn.ZoneRef != 0)
                                {
                                    currentChn.ZoneNumber = newZone;
                                    nbChannelZoneRef.Value = (int)currentChn.ZoneRef;
                                    _loopViewModel._ntwZoneManager.FreeOldReferenceFromNtwZone(oldZone, oldRef);
                                }
                                else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
                                {
                                    nbZoneNumber.Value = currentChn.ZoneNumber;
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }

            // The local-zone check runs only without network zones and with German settings. An
            // incompatible type reverts the box. If the channel's current reference is already
            // taken in the new zone, a new one is requested; once granted, the old one is freed in
            // the old zone and the return skips the revert. A zone whose reference is still free
            // gets no bookkeeping here.
            if (!FirePanel.CurrentPanel.PanelSettings.UseNetworkZones && FirePanel.CurrentPanel.PanelSettings.UseGermanSettings && _allowParamChange)
            {
                var currentChn = treeView1.SelectedItem as Channel;
                if (currentChn != null)
                {
                    var parentDevice = GetParentDevice(currentChn);
                    if (parentDevice != null)
                    {
                        if (!_loopViewModel._localZoneManager.IsDeviceTypeCompatible(newZone, parentDevice.IsModule, currentChn.DevTypeCode))
                        {
                            nbZoneNumber.Value = e.OldValue;
                            e.Handled = true;
                            return;
                        }
                        uint oldRef = currentChn.ZoneRef;
                        // The ZoneDevice describes the channel (loop, address, channel number,
                        // zone, reference and type) so IsReferenceFree can tell which device is
                        // asking for the reference.
                        var zoneDevice = new ZoneDevice
                        {
                            Address = currentChn.Address,
                            LoopNum = parentDevice.LoopNum,
                            Channel = currentChn.SubAddress,
                            IsModule = true,
                            ZoneNumber = newZone,
                            ZoneRef = currentChn.ZoneRef,
                            DevTypeCode = currentChn.DevTypeCode
                        };
                        if (!_loopViewModel._localZoneManager.IsReferenceFree((byte)newZone, (byte)currentChn.ZoneRef, zoneDevice))
                        {
                            currentChn.ZoneRef = _loopViewModel._localZoneManager.GetZoneReference((byte)newZone, parentDevice, currentChn.SubAddress);
                            if (currentChn.ZoneRef != 0)
                            {
                                _loopViewModel._localZoneManager.FreeOldReference((byte)e.OldValue, (byte)oldRef);
                                nbChannelZoneRef.Value = (int)currentChn.ZoneRef;
                                return;
                            }
                            nbZoneNumber.Value = e.OldValue;
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The candidate is narrowed to a byte before any check, so 300 becomes 44. Changes made
        /// while _allowParamChange is false, such as those from rebinding, return at once. The
        /// ZoneDevice stays null when no channel with a parent module is selected.
        /// </summary>
        private void nbChannelZoneRef_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            var candidate = (byte)e.NewValue;
            if (!_allowParamChange)
                return;

            var currentChn = treeView1.SelectedItem as Channel;
            Device parentDevice = null;
            ZoneDevice zoneDevice = null;
            if (currentChn != null)
            {
                parentDevice = GetParentDevice(currentChn);
                if (parentDevice != null)
                {
                    zoneDevice = new ZoneDevice
                    {
                        LoopNum = parentDevice.LoopNum,
                        Address = currentChn.Address,
                        Channel = currentChn.SubAddress,
                        ZoneNumber = currentChn.ZoneNumber,
                        ZoneRef = currentChn.ZoneRef,
                        IsModule = true,
                        DevTypeCode = currentChn.DevTypeCode
                    };
                }
            }

            if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
            {
                // In network mode, a taken reference is refused with a message; the box goes back
                // to the old value if that is still free, and to 0 otherwise.
                if (!_loopViewModel._ntwZoneManager.IsReferenceFree(nbZoneNumber.Value, candidate, zoneDevice))
                {
                    MessageBox.Show(string.Format(ConfigStrings.msgRefNumInUse, candidate), ConfigStrings.txtWarning,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    if (_loopViewModel._ntwZoneManager.IsReferenceFree(nbZoneNumber.Value, (byte)e.OldValue, zoneDevice))
                        nbChannelZoneRef.Value = e.OldValue;
                    else
                        nbChannelZoneRef.Value = 0;
                    e.Handled = true;
                    return;
                }
                // The old reference is freed and the new one set only for a non-zero candidate
                // with a known channel and parent module.
                if (currentChn != null && parentDevice != null && candidate != 0)
                {
                    _loopViewModel._ntwZoneManager.FreeOldReferenceFromNtwZone(nbZoneNumber.Value, (byte)e.OldValue);
                    _loopViewModel._ntwZoneManager.SetReference(nbZoneNumber.Value, candidate, parentDevice, currentChn.SubAddress);
                }
            }
            else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
            {
                // With German settings, 0 is accepted with no zone-manager call, and the previous
                // reference is not freed.
                if (candidate == 0)
                {
                    e.Handled = false;
                    return;
                }
                if (!_loopViewModel._localZoneManager.IsReferenceFree((byte)nbZoneNumber.Value, candidate, zoneDevice))
                {
                    MessageBox.Show(string.Format(ConfigStrings.msgRefNumInUse, candidate), ConfigStrings.txtWarning,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    if (_loopViewModel._localZoneManager.IsReferenceFree((byte)nbZoneNumber.Value, (byte)e.OldValue, zoneDevice))
                        nbChannelZoneRef.Value = e.OldValue;
                    else
                        nbChannelZoneRef.Value = 0;
                    e.Handled = true;
                    return;
                }
                if (currentChn != null && parentDevice != null && candidate != 0)
                {
                    _loopViewModel._localZoneManager.FreeOldReference((byte)nbZoneNumber.Value, (byte)e.OldValue);
                    _loopViewModel._localZoneManager.SetReference((byte)nbZoneNumber.Value, candidate, parentDevice, currentChn.SubAddress);
                }
            }
        }

        private void nbChannelZoneRef_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// The view model validates the entered reference sensor; handling PreviewLostKeyboardFocus
        /// cancels the focus change, so a refused value keeps the focus in the box. The check runs
        /// only for user edits with a device selected in the grid.
        /// </summary>
        private void nbViewSensorAddr1_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var currentDevice = DeviceDescriptionGrid.SelectedItem as Device;
            var nbox = sender as NumericBox;
            if (currentDevice != null && _allowParamChange)
            {
                if (nbox != null)
                    e.Handled = _loopViewModel.CanchangeSensorRef(currentDevice, nbox);
            }
        }

        /// <summary>
        /// Second reference sensor box; same rules as nbViewSensorAddr1_PreviewLostKeyboardFocus.
        /// </summary>
        private void NbViewSensorAddr2_OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var currentDevice = DeviceDescriptionGrid.SelectedItem as Device;
            var nbox = sender as NumericBox;
            if (currentDevice != null && _allowParamChange)
            {
                if (nbox != null)
                    e.Handled = _loopViewModel.CanchangeSensorRef(currentDevice, nbox);
            }
        }

        /// <summary>
        /// Channel reference sensor box; the device passed is still the grid's selected module, not
        /// the channel.
        /// </summary>
        private void nbViewSensorAddrforCh_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var currentDevice = DeviceDescriptionGrid.SelectedItem as Device;
            var nbox = sender as NumericBox;
            if (currentDevice != null && _allowParamChange)
            {
                if (nbox != null)
                    e.Handled = _loopViewModel.CanchangeSensorRef(currentDevice, nbox);
            }
        }

        /// <summary>
        /// Snaps the coincidence time to a multiple of 30 between 0 and 240. A value from 1 to 29
        /// becomes 0 if the old value was 30 (stepping down) and 30 otherwise; anything over 240
        /// becomes 240; other values round to the nearest 30, with remainder 15 rounding up. So 44
        /// gives 30, 45 gives 60 and 239 gives 240. Each correction raises ValueChanged again with
        /// an aligned value, which then passes unchanged.
        /// </summary>
        private void nbConfTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            if (_allowParamChange)
            {
                int newValue = e.NewValue;
                int remainder = newValue % 30;
                if (newValue < 30 && (newValue != 0))
                {
                    nbConfTime.Value = (e.OldValue == 30) ? 0 : 30;
                    e.Handled = true;
                }
                else if (newValue > 240)
                {
                    nbConfTime.Value = 240;
                    e.Handled = true;
                }
                else if (remainder != 0)
                {
                    if (remainder < 15)
                    {
                        nbConfTime.Value = newValue - remainder;
                        e.Handled = true;
                    }
                    else if (remainder >= 15)
                    {
                        nbConfTime.Value = newValue + (30 - remainder);
                        e.Handled = true;
                    }
                }
            }
        }


        #region Toolbar Region Btns
        private void btnToggleView_Click(object sender, RoutedEventArgs e)
        {
            // When the details column is wider than its MinWidth it shrinks to 50 pixels,
            // otherwise it widens to 400. SetCurrentValue keeps any binding or style on the width.
            colDefDetails.SetCurrentValue(ColumnDefinition.WidthProperty, (colDefDetails.ActualWidth > colDefDetails.MinWidth) ?
                                                                          new GridLength(50, GridUnitType.Pixel) : new GridLength(400, GridUnitType.Pixel));
        }

        private void CE_Editor_Click(object sender, RoutedEventArgs e)
        {
            // Focusing the button first pushes any pending LostFocus edits into the model before
            // the dirty check.
            this.btnCEeditor.Focus();
            if (LoopVM.LoopHasChanged)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var successfulSave = _loopViewModel.SaveLoops();
                Mouse.OverrideCursor = Cursors.Arrow;
                if (successfulSave)
                    LoopVM.LoopHasChanged = false;
            }

            // The control matrix opens only when nothing is left unsaved, so a failed save stops
            // here.
            if (!LoopVM.LoopHasChanged)
            {
                var cxm = new ControlMatrixManager(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"],
                                                FirePanel.CurrentPanel.PanelID, FirePanel.CurrentPanel.NetworkType,
                                                FirePanel.CurrentPanel.PanelSettings.UseNetworkZones);
                
                // Control-matrix data that came with imported config data is translated and saved
                // once, then UseConfigData_Ce is cleared so it is not applied a second time.
                if (FirePanel.CurrentPanel.ConfigData != null && FirePanel.CurrentPanel.ConfigData.UseConfigData_Ce)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    cxm.TranslateRulesAndSave(FirePanel.CurrentPanel.ConfigData.CeDataBuffer,
                                              FirePanel.CurrentPanel.ConfigData.CbeRecSize,
                                              FirePanel.CurrentPanel.ConfigData.CbeNumOfRecs,
                                              FirePanel.CurrentPanel.ConfigData.CbeMajor,
                                              FirePanel.CurrentPanel.ConfigData.CbeMinor);
                    FirePanel.CurrentPanel.ConfigData.UseConfigData_Ce = false;
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
                cxm.DisplayControlMatrix(Thread.CurrentThread.CurrentUICulture.Name);
                // The panel's TOD programs are reloaded after the matrix has been displayed.
                FirePanel.CurrentPanel.TODPrograms = FirePanel.CurrentPanel.LoadTODPrograms(FirePanel.CurrentPanel.PanelID,
                                                                                            FirePanel.CurrentPanel.NetworkType);
            }
        }

        #endregion

        #region Region: Applyment Number

        private void hplApplnum_Click(object sender, RoutedEventArgs e)
        {
            // Only the culture name exactly "nl" gets the Dutch help page; "nl-NL" or any other
            // name gets the default page.
            if (Thread.CurrentThread.CurrentUICulture.Name != "nl")
            {
                NavigationService.Navigate(new Uri("Help/HelpApplicationNumber.xaml", UriKind.Relative));
            }
            else
            {
                NavigationService.Navigate(new Uri("Help/HelpApplicationNumber.nl.xaml", UriKind.Relative));
            }
           
        }

        /// <summary>
        /// A right click focuses the TreeViewItem under the pointer; focusing a TreeViewItem
        /// selects it, so the context menu commands act on the clicked node. Marking the event
        /// handled stops the default right-button processing.
        /// </summary>
        void treeView1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Walks up visual parents until it reaches a TreeViewItem. It returns null at the root, or
        /// as soon as an element is not a Visual, such as a text Run inside a header.
        /// </summary>
        private TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                if (source is Visual visual)
                    source = VisualTreeHelper.GetParent(visual);
                else
                    return null;
            return source as TreeViewItem;
        }
        #endregion

        #region EventHandlers for Underline hyperlink add/removal
        /// <summary>
        /// Each hover handler sets an application-wide cursor override; the leave handlers set
        /// Arrow instead of clearing it, so the override stays in force after leaving.
        /// </summary>
        private void Hyperlink_MouseEnter(object sender, MouseEventArgs e)
        {
            hplPanelView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Hyperlink_MouseLeave(object sender, MouseEventArgs e)
        {
            hplPanelView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void hplZoneView_MouseEnter(object sender, MouseEventArgs e)
        {
            hplZoneView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void hplZoneView_MouseLeave(object sender, MouseEventArgs e)
        {
            hplZoneView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void hplLoopView_MouseEnter(object sender, MouseEventArgs e)
        {
            hplLoopView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void hplLoopView_MouseLeave(object sender, MouseEventArgs e)
        {
            hplLoopView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void grdSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.SizeWE;
        }

        private void grdSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void hplApplnum_MouseEnter(object sender, MouseEventArgs e)
        {
            hplApplnum.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }
        private void hplApplnum_MouseLeave(object sender, MouseEventArgs e)
        {
            hplApplnum.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void hplProjectView_MouseEnter(object sender, MouseEventArgs e)
        {
            hplProjectView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void hplProjectView_MouseLeave(object sender, MouseEventArgs e)
        {
            hplProjectView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        #endregion
        #region EventHandlers for TreeView

        /// <summary>
        /// Keeps the grid and the column set in step with the tree; treeView1_Selected fills in the
        /// detail panel for the same selection.
        /// </summary>
        private void treeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tv = sender as TreeView;
            if (tv != null && tv.SelectedItem != null)
            {
                var selectedItem = tv.SelectedItem.ToString();
                if (tv.SelectedItem.GetType() == typeof(DeviceCategory))
                {
                    var currentDevice = tv.SelectedItem as DeviceCategory;
                    if (currentDevice == null)
                    {
                        return;
                    }
                    // The category's Devices is replaced with the loop's own collection (index 1
                    // for modules, 0 for sensors), so the grid and the inventory label work on the
                    // same list as the tree.
                    currentDevice.Devices = currentDevice.IsModule ? _loopViewModel.Loops[currentDevice.LoopNum - 1].DeviceCategories[1].Devices :
                                                                 _loopViewModel.Loops[currentDevice.LoopNum - 1].DeviceCategories[0].Devices;
                    DeviceDescriptionGrid.ItemsSource = currentDevice.Devices;
                    currentDevice.UpdateDevivceInventory();
                    InventoryLabel.DataContext = currentDevice;
                    // Open/short-circuit columns are shown only for modules, and the alarm level
                    // columns only for sensors.
                    colOC.Visibility = currentDevice.IsModule ? Visibility.Visible : Visibility.Collapsed;
                    colSC.Visibility = currentDevice.IsModule ? Visibility.Visible : Visibility.Collapsed;
                    colAlarmLev.Visibility = currentDevice.IsModule ? Visibility.Collapsed : Visibility.Visible;
                    colPreAlarmLev.Visibility = currentDevice.IsModule ? Visibility.Collapsed : Visibility.Visible;

                }
                if (tv.SelectedItem.GetType() == typeof(Device))
                {
                    var currentDevice = tv.SelectedItem as Device;
                    if (currentDevice != null)
                    {
                        colOC.Visibility = (currentDevice.IsModule) ? Visibility.Visible : Visibility.Collapsed;
                        colSC.Visibility = (currentDevice.IsModule) ? Visibility.Visible : Visibility.Collapsed;
                        colAlarmLev.Visibility = (currentDevice.IsModule) ? Visibility.Collapsed : Visibility.Visible;
                        colPreAlarmLev.Visibility = (currentDevice.IsModule) ? Visibility.Collapsed : Visibility.Visible;
                        // A selected device switches the grid to its category and selects it
                        // there; DeviceDescriptionGrid_SelectionChanged then runs as well.
                        DeviceDescriptionGrid.ItemsSource = (currentDevice.IsModule) ? _loopViewModel.Loops[currentDevice.LoopNum - 1].DeviceCategories[1].Devices :
                                                                                     _loopViewModel.Loops[currentDevice.LoopNum - 1].DeviceCategories[0].Devices;
                        DeviceDescriptionGrid.CurrentItem = currentDevice;
                        DeviceDescriptionGrid.SelectedItem = DeviceDescriptionGrid.CurrentItem;
                        DeviceDescriptionGrid.ScrollIntoView(currentDevice);
                    }
                }
                // A channel has no grid row, so its parent module is selected in the modules grid
                // instead; if no parent is found, only the alarm columns are hidden.
                if (tv.SelectedItem.GetType() == typeof(Channel))
                {
                    var currentChn = tv.SelectedItem as Channel;
                    Device dev = null;
                    dev = GetParentDevice(currentChn);
                    colAlarmLev.Visibility = Visibility.Collapsed;
                    colPreAlarmLev.Visibility = Visibility.Collapsed;
                    if (dev != null)
                    {
                        colOC.Visibility = Visibility.Visible;
                        colSC.Visibility = Visibility.Visible;

                        DeviceDescriptionGrid.ItemsSource = _loopViewModel.Loops[dev.LoopNum - 1].DeviceCategories[1].Devices;
                        DeviceDescriptionGrid.CurrentItem = dev;
                        DeviceDescriptionGrid.SelectedItem = DeviceDescriptionGrid.CurrentItem;
                        DeviceDescriptionGrid.ScrollIntoView(dev);
                    }
                }
            }
        }

        /// <summary>
        /// Searches the modules category of every loop for the first device whose Channels contains
        /// this channel, and returns null if none does; sensors are never searched.
        /// </summary>
        private Device GetParentDevice(Channel currentChannel)
        {
            Device dev = null;
            foreach (var loop in _loopViewModel.Loops)
            {
                foreach (var device in loop.DeviceCategories[1].Devices.Where(d => d.Channels.Contains(currentChannel)))
                {
                    dev = device as Device;
                    return dev;
                }
            }
            return dev;
        }

        /// <summary>
        /// Index 1 is the modules category and 0 the sensors category; LoopNum is 1-based.
        /// </summary>
        private DeviceCategory GetParentCategory(Device dev)
        {
            var ind = dev.IsModule ? 1 : 0;
            return _loopViewModel.Loops[dev.LoopNum - 1].DeviceCategories[ind];
        }

        // Focuses the first loop node and selects its sensors category in the tree.
        public void FindTreeViewItem(DependencyObject obj)
        {
            // The loop node's header is matched against the localized loop word followed by " 1".
            var strBuilder = new StringBuilder();
            strBuilder.Append(ConfigStrings.txtLoop);
            strBuilder.Append(" 1");
            // Recurses through the visual tree. An item is examined inside the loop over its
            // visual children, and the first node whose header equals the localized sensors text
            // is selected, expanded and brought into view, after which return ends that branch.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var node = obj as TreeViewItem;
                if (node != null)
                {
                    if (node.Header.ToString().Equals(strBuilder.ToString()))
                    {
                        node.Focus();
                    }
                    if (node.Header.ToString().Equals(ConfigStrings.txtSensors))
                    {
                        node.IsSelected = true;
                        node.IsExpanded = true;
                        node.BringIntoView();
                        node.UpdateLayout();
                        return;
                    }
                }
                FindTreeViewItem(VisualTreeHelper.GetChild(obj, i));
            }
        }


        /// <summary>
        /// Handles the Selected event that bubbles up from a TreeViewItem. _allowParamChange is
        /// cleared first, so bindings and visibility can change without triggering the
        /// value-changed logic, and each branch sets it back to true only after its bindings are in
        /// place.
        /// </summary>
        private void treeView1_Selected(object sender, RoutedEventArgs e)
        {
            var tv = sender as TreeView;
            if (tv != null)
            {
                _allowParamChange = false;
                if (tv.SelectedItem.GetType() == typeof(Loop))
                {
                    var currentLoop = tv.SelectedItem as Loop;
                    PropertiesTxt.Text = currentLoop.Name;
                    // On a one-loop panel, selecting loop 2 warns and leaves _loopSelected false
                    // so the loop commands stay disabled.
                    if (FirePanel.CurrentPanel.PanelSettings.NumberOfLoops == 1)
                    {
                        if (currentLoop.Number == 2)
                        {
                            MessageBox.Show(ConfigStrings.msgNoLoop2 + Environment.NewLine
                                            + ConfigStrings.msg1LoopPanel);
                            _loopSelected = false;
                        }
                        else
                            _loopSelected = true;
                    }
                    else
                        _loopSelected = true;
                    HideControls();
                }
                else
                    _loopSelected = false;

                if (tv.SelectedItem.GetType() == typeof(Device))
                {
                    _deviceSelected = true;
                    var dev = tv.SelectedItem as Device;
                    txtItemCode.DataContext = dev;
                    if (dev != null)
                    {
                        IsModule = dev.IsModule;
                        // Type code 8 is set before DisplayDetails, which reads GasIfSelected to
                        // hide the advanced sensor expander.
                        GasIfSelected = (dev.DevTypeCode == 8);
                        DisplayDetails(true);
                        nbCellNumber.Visibility = Visibility.Collapsed;
                        lblCell.Visibility = Visibility.Collapsed;
                        // For a module with channels, the channel expander is shown but its zone
                        // and reference boxes are hidden; those appear only when a channel itself
                        // is selected.
                        if (IsModule)
                        {
                            if (dev.Channels.Count != 0)
                            {
                                expChannel.Visibility = Visibility.Visible;
                                expChannel.IsEnabled = true;
                                nbZoneNumber.Visibility = Visibility.Collapsed;
                                lblZoneNum.Visibility = Visibility.Collapsed;
                                lblZoneRefNumCh.Visibility = Visibility.Collapsed;
                                nbChannelZoneRef.Visibility = Visibility.Collapsed;
                            }
                        }
                        // The order matters: visibility first, then the input function list for
                        // this device type, then the bindings, so SelectedIndex binds against the
                        // right combo entries.
                        FilterOnDetails(dev);
                        ConstructInputFunctionsComboBoxItems(dev);
                        SetBindingsForScrollViewer(dev);
                    }
                    _allowParamChange = true;
                }
                else
                    _deviceSelected = false;

                if (tv.SelectedItem.GetType() == typeof(Channel))
                {
                    var curChn = tv.SelectedItem as Channel;
                    if (curChn != null)
                    {
                        SetBindingsForChannelDetails(curChn);
                        PropertiesTxt.Text = curChn.Desc;
                    }
                    IsModule = true;
                    GasIfSelected = false;
                    DisplayDetails(true);
                    expChannel.Visibility = Visibility.Visible;
                    expChannel.IsEnabled = true;
                    nbZoneNumber.Visibility = Visibility.Visible;
                    lblZoneNum.Visibility = Visibility.Visible;
                    nbCellNumber.Visibility = Visibility.Visible;
                    lblCell.Visibility = Visibility.Visible;
                    // Channel zone references are shown in network-zone and German modes; in
                    // German mode the reference box is capped at 32.
                    if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones || FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
                    {
                        lblZoneRefNumCh.Visibility = Visibility.Visible;
                        nbChannelZoneRef.Visibility = Visibility.Visible;
                        if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
                        {
                            nbChannelZoneRef.Maximum = 32;
                        }
                    }
                    if (curChn != null)
                    {
                        // When the channel shows its own reference sensor, the channel box and
                        // button replace the module's first reference sensor box.
                        if (curChn.ShowViewSensorRef1)
                        {
                            lblViewSensorAddrforCh.Visibility = Visibility.Visible;
                            nbViewSensorAddrforCh.Visibility = Visibility.Visible;
                            btnGet1stChAddress.Visibility = Visibility.Visible;
                            lblViewSensorAddr1.Visibility = Visibility.Collapsed;
                            nbViewSensorAddr1.Visibility = Visibility.Collapsed;
                            btnGet1stAddress.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            lblViewSensorAddrforCh.Visibility = Visibility.Collapsed;
                            nbViewSensorAddrforCh.Visibility = Visibility.Collapsed;
                            btnGet1stChAddress.Visibility = Visibility.Collapsed;
                        }
                        FilterOnIOFunctions(curChn);
                    }
                    _allowParamChange = true;
                }

                if (tv.SelectedItem.GetType() == typeof(DeviceCategory))
                {
                    _categorySelected = true;
                    var currentCategory = tv.SelectedItem as DeviceCategory;
                    if (currentCategory == null)
                    {
                        return;
                    }
                    // Loop 2 categories on a one-loop panel are refused with a warning, and the
                    // category flag is cleared.
                    if (FirePanel.CurrentPanel.PanelSettings.NumberOfLoops == 1 && currentCategory.LoopNum == 2)
                    {
                        MessageBox.Show(ConfigStrings.msgNoLoop2 + Environment.NewLine +
                                        ConfigStrings.msg1LoopPanel);
                        _categorySelected = false;
                        return;
                    }

                    // The device count binds to the category's collection, and the module flag is
                    // set when the category's description equals the localized modules text.
                    DevicesCount.DataContext = currentCategory.Devices;
                    IsModule = currentCategory.Desc == ConfigStrings.txtModules;
                    PropertiesTxt.Text = currentCategory.Desc;
                    InventoryLabel.DataContext = currentCategory;
                    DisplayDetails(false);
                }
                else
                    _categorySelected = false;
            }
        }

        #endregion
        #region Hide/Show controls

        /// <summary>
        /// Hides every I/O control, then shows those that apply to the channel. Input channels use
        /// ShowInputFunction, ShowDisplayMode and ShowCcIndication, with latched shown only for
        /// InputFunction 2. Output channels always show the function and non-silenceable controls,
        /// and show open/short-circuit only for type code 62 with ShowCcIndication. Priority and
        /// loop-powered stay hidden for channels.
        /// </summary>
        private void FilterOnIOFunctions(Channel currentChN)
        {
            chkbPriority.Visibility = Visibility.Collapsed;
            lblPriority.Visibility = Visibility.Collapsed;
            lblFunction.Visibility = Visibility.Collapsed;
            cmbOutputFunction.Visibility = Visibility.Collapsed;
            chkbNonSilenceable.Visibility = Visibility.Collapsed;
            lblNonSilenceable.Visibility = Visibility.Collapsed;
            chkbLoopPowered.Visibility = Visibility.Collapsed;
            lblLoopPowered.Visibility = Visibility.Collapsed;
            cmbInputFunction.Visibility = Visibility.Collapsed;
            lblInputFunction.Visibility = Visibility.Collapsed;
            chkbLatched.Visibility = Visibility.Collapsed;
            lblLatched.Visibility = Visibility.Collapsed;

            chkbSuppressAuxDisp.Visibility = Visibility.Collapsed;
            lblSuppressAuxDisp.Visibility = Visibility.Collapsed;
            if (currentChN.IsInput)
            {
                if (currentChN.ShowInputFunction == true)
                {
                    lblInputFunction.Visibility = Visibility.Visible;
                    cmbInputFunction.Visibility = Visibility.Visible;
                    if (currentChN.InputFunction == 2)
                    {
                        chkbLatched.Visibility = Visibility.Visible;
                        lblLatched.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        chkbLatched.Visibility = Visibility.Collapsed;
                        lblLatched.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    lblInputFunction.Visibility = Visibility.Collapsed;
                    cmbInputFunction.Visibility = Visibility.Collapsed;
                }
                if (currentChN.ShowDisplayMode == true)
                {
                    chkbSuppressAuxDisp.Visibility = Visibility.Visible;
                    lblSuppressAuxDisp.Visibility = Visibility.Visible;
                }
                else
                {
                    chkbSuppressAuxDisp.Visibility = Visibility.Collapsed;
                    lblSuppressAuxDisp.Visibility = Visibility.Collapsed;
                }

                if (currentChN.ShowCcIndication == true)
                {
                    chkbOC.Visibility = Visibility.Visible;
                    chkbSC.Visibility = Visibility.Visible;
                    lblOC.Visibility = Visibility.Visible;
                    lblSC.Visibility = Visibility.Visible;
                }
                else
                {
                    chkbOC.Visibility = Visibility.Collapsed;
                    chkbSC.Visibility = Visibility.Collapsed;
                    lblOC.Visibility = Visibility.Collapsed;
                    lblSC.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                lblFunction.Visibility = Visibility.Visible;
                cmbOutputFunction.Visibility = Visibility.Visible;
                chkbNonSilenceable.Visibility = Visibility.Visible;
                lblNonSilenceable.Visibility = Visibility.Visible;
                if (currentChN.ShowCcIndication == true && currentChN.DevTypeCode == 62)
                {
                    chkbOC.Visibility = Visibility.Visible;
                    chkbSC.Visibility = Visibility.Visible;
                    lblOC.Visibility = Visibility.Visible;
                    lblSC.Visibility = Visibility.Visible;
                }
                else
                {
                    chkbOC.Visibility = Visibility.Collapsed;
                    chkbSC.Visibility = Visibility.Collapsed;
                    lblOC.Visibility = Visibility.Collapsed;
                    lblSC.Visibility = Visibility.Collapsed;
                }
            }
        }
        // This method does what an attached property should do so it is unavoidable
        private void SetBindingsForChannelDetails(Channel currentChN)
        {
            // Network zones allow up to 4 characters and zone 8192 in a wider box; otherwise 3
            // characters and 255.
            if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
            {
                nbZoneNumber.Width = 55;
                nbZoneNumber.MaxCharLenght = 4;
                nbZoneNumber.Maximum = 8192;
            }
            else
            {
                nbZoneNumber.MaxCharLenght = 3;
                nbZoneNumber.Maximum = 255;
                nbZoneNumber.Width = 50;

            }
            // Each call replaces the control's existing binding, so controls shared with the
            // device details move to the channel as their source.
            SetBinding("ZoneNumber", currentChN, nbZoneNumber, NumericBox.ValueProperty);
            SetBinding("ZoneRef", currentChN, nbChannelZoneRef, NumericBox.ValueProperty);
            SetBinding("BlinkOption", currentChN, cmbBlinkOptions, Selector.SelectedIndexProperty);
            SetBinding("CellNum", currentChN, nbCellNumber, NumericBox.ValueProperty);
            SetBinding("ShortCC", currentChN, chkbSC, ToggleButton.IsCheckedProperty);
            SetBinding("OpenCC", currentChN, chkbOC, ToggleButton.IsCheckedProperty);
            SetBinding("AlarmDelay", currentChN, nbAlarmDelay, NumericBox.ValueProperty);
            SetBinding("FaultDelay", currentChN, nbPreAlarmDelay, NumericBox.ValueProperty);
            // Input channels bind the input function, latched and display mode; output channels
            // bind output function and non-silenceable instead, so the other set keeps its
            // previous binding.
            if (currentChN.IsInput)
            {
                SetBinding("InputFunction", currentChN, cmbInputFunction, Selector.SelectedIndexProperty);
                SetBinding("Latched", currentChN, chkbLatched, ToggleButton.IsCheckedProperty);
                SetBinding("DisplayMode", currentChN, chkbSuppressAuxDisp, ToggleButton.IsCheckedProperty);
            }
            else
            {
                SetBinding("OutputFunction", currentChN, cmbOutputFunction, Selector.SelectedIndexProperty);
                SetBinding("NonSilenceable", currentChN, chkbNonSilenceable, ToggleButton.IsCheckedProperty);
            }
            SetBinding("DeviceText", currentChN, tbChannel, TextBox.TextProperty);
            if (currentChN.ShowViewSensorRef1)
            {
                SetBinding("ViewSensorRef1", currentChN, nbViewSensorAddrforCh, NumericBox.ValueProperty);
            }
        }

        /// <summary>
        /// Creates a two-way binding from a control property to a named property on the source.
        /// NotifyOnSourceUpdated raises SourceUpdated whenever the control writes back, which lets
        /// a SourceUpdated handler on the element or an ancestor notice the edit.
        /// </summary>
        private static void SetBinding(string path, object source, FrameworkElement target, DependencyProperty property)
        {
            var binding = new Binding
            {
                Mode = BindingMode.TwoWay,
                Source = source,
                Path = new PropertyPath(path),
                NotifyOnSourceUpdated = true
            };
            target.SetBinding(property, binding);
        }

        /// <summary>
        /// Shows or hides detail controls from the device's parameter flags; IsModule selects the
        /// branch. Modules hide every module control and then show only those whose
        /// ModuleParams.Show* flag is set. Sensors first choose between the level/delay controls
        /// and the gas controls, then hide every optional control and show each whose
        /// SensorParams.Display* flag is set.
        /// </summary>
        private void FilterOnDetails(Device currentDevice)
        {
            if (IsModule)
            {
                lblFunction.Visibility = Visibility.Collapsed;
                cmbOutputFunction.Visibility = Visibility.Collapsed;
                chkbNonSilenceable.Visibility = Visibility.Collapsed;
                lblNonSilenceable.Visibility = Visibility.Collapsed;
                chkbLatched.Visibility = Visibility.Collapsed;
                lblLatched.Visibility = Visibility.Collapsed;
                chkbSuppressAuxDisp.Visibility = Visibility.Collapsed;
                lblSuppressAuxDisp.Visibility = Visibility.Collapsed;
                chkbPriority.Visibility = Visibility.Collapsed;
                lblPriority.Visibility = Visibility.Collapsed;
                chkbLoopPowered.Visibility = Visibility.Collapsed;
                lblLoopPowered.Visibility = Visibility.Collapsed;
                lblInputFunction.Visibility = Visibility.Collapsed;
                cmbInputFunction.Visibility = Visibility.Collapsed;
                chkbSC.Visibility = Visibility.Collapsed;
                chkbOC.Visibility = Visibility.Collapsed;
                lblSC.Visibility = Visibility.Collapsed;
                lblOC.Visibility = Visibility.Collapsed;
                lblViewSensorAddr1.Visibility = Visibility.Collapsed;
                nbViewSensorAddr1.Visibility = Visibility.Collapsed;
                lblViewSensorAddr2.Visibility = Visibility.Collapsed;
                nbViewSensorAddr2.Visibility = Visibility.Collapsed;
                btnGet1stAddress.Visibility = Visibility.Collapsed;
                btnGet2ndAddress.Visibility = Visibility.Collapsed;
                lblViewSensorAddrforCh.Visibility = Visibility.Collapsed;
                nbViewSensorAddrforCh.Visibility = Visibility.Collapsed;
                btnGet1stChAddress.Visibility = Visibility.Collapsed;

                if (currentDevice.ModuleParams.ShowBlinkOps)
                {
                    lblBlinkOP.Visibility = Visibility.Visible;
                    cmbBlinkOptions.Visibility = Visibility.Visible;
                }
                else
                {
                    lblBlinkOP.Visibility = Visibility.Collapsed;
                    cmbBlinkOptions.Visibility = Visibility.Collapsed;
                }
                // The blink combo stays visible when ShowBlinkOps is set but is disabled while
                // SetNonBlink is true.
                cmbBlinkOptions.IsEnabled = !currentDevice.ModuleParams.SetNonBlink;
                if (currentDevice.ModuleParams.ShowInputFunction)
                {
                    lblInputFunction.Visibility = Visibility.Visible;
                    cmbInputFunction.Visibility = Visibility.Visible;
                    if (currentDevice.ModuleParams.InputFunction == 2)
                    {
                        chkbLatched.Visibility = Visibility.Visible;
                        lblLatched.Visibility = Visibility.Visible;
                    }
                }
                if (currentDevice.ModuleParams.ShowDisplayMode)
                {
                    chkbSuppressAuxDisp.Visibility = Visibility.Visible;
                    lblSuppressAuxDisp.Visibility = Visibility.Visible;
                }
                if (currentDevice.ModuleParams.ShowLoopPowered)
                {
                    chkbLoopPowered.Visibility = Visibility.Visible;
                    lblLoopPowered.Visibility = Visibility.Visible;
                }
                if (currentDevice.ModuleParams.ShowNonsilenceable)
                {
                    chkbNonSilenceable.Visibility = Visibility.Visible;
                    lblNonSilenceable.Visibility = Visibility.Visible;
                }
                if (currentDevice.ModuleParams.ShowOutputfunc)
                {
                    lblFunction.Visibility = Visibility.Visible;
                    cmbOutputFunction.Visibility = Visibility.Visible;
                }
                if (currentDevice.ModuleParams.ShowPriority)
                {
                    chkbPriority.Visibility = Visibility.Visible;
                    lblPriority.Visibility = Visibility.Visible;
                }
                if (currentDevice.ModuleParams.ShowSensorRef1)
                {
                    lblViewSensorAddr1.Visibility = Visibility.Visible;
                    nbViewSensorAddr1.Visibility = Visibility.Visible;
                    btnGet1stAddress.Visibility = Visibility.Visible;
                }
                if (currentDevice.ModuleParams.ShowSensorRef2)
                {
                    lblViewSensorAddr2.Visibility = Visibility.Visible;
                    nbViewSensorAddr2.Visibility = Visibility.Visible;
                    btnGet2ndAddress.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Gas sensors hide the alarm, pre-alarm and delay controls and show the profile
                // and calibration controls; other sensors show the delay controls and hide the gas
                // ones.
                if (currentDevice.SensorParams.DisplayGasOptions)
                {
                    lblAlarmLev.Visibility = Visibility.Collapsed;
                    AlarmLevel.Visibility = Visibility.Collapsed;
                    lblPreALev.Visibility = Visibility.Collapsed;
                    PreAlarmLev.Visibility = Visibility.Collapsed;
                    lblDelay.Visibility = Visibility.Collapsed;
                    AlarmDelay.Visibility = Visibility.Collapsed;
                    lblGasProfNum.Visibility = Visibility.Visible;
                    cmbGasProfNum.Visibility = Visibility.Visible;
                    lblCalibVal.Visibility = Visibility.Visible;
                    nbCalcValue.Visibility = Visibility.Visible;
                    tblCalculate.Visibility = Visibility.Visible;
                    btnCalc.Visibility = Visibility.Visible;
                }
                else
                {
                    lblDelay.Visibility = Visibility.Visible;
                    AlarmDelay.Visibility = Visibility.Visible;
                    lblGasProfNum.Visibility = Visibility.Collapsed;
                    cmbGasProfNum.Visibility = Visibility.Collapsed;
                    lblCalibVal.Visibility = Visibility.Collapsed;
                    nbCalcValue.Visibility = Visibility.Collapsed;
                    tblCalculate.Visibility = Visibility.Collapsed;
                    btnCalc.Visibility = Visibility.Collapsed;
                }

                AWAC.Visibility = Visibility.Collapsed;
                AWACGroup.Visibility = Visibility.Collapsed;
                ckbOptiplex.Visibility = Visibility.Collapsed;
                lblOptiplex.Visibility = Visibility.Collapsed;
                chkbThermalOnly.Visibility = Visibility.Collapsed;
                lblThermalOnly.Visibility = Visibility.Collapsed;
                chbAppNum.Visibility = Visibility.Collapsed;
                lblAppNum.Visibility = Visibility.Collapsed;
                ApplNum.Visibility = Visibility.Collapsed;
                txtBlkLink.Visibility = Visibility.Collapsed;
                RemOP.Visibility = Visibility.Collapsed;
                RemoteOP.Visibility = Visibility.Collapsed;
                chkbPrioritySensor.Visibility = Visibility.Collapsed;
                lblPrioritySensor.Visibility = Visibility.Collapsed;
                ckbNonSilenceable.Visibility = Visibility.Collapsed;
                lblbNonSilenceable.Visibility = Visibility.Collapsed;
                ckbRefSen.Visibility = Visibility.Collapsed;
                lblRefSen.Visibility = Visibility.Collapsed;
                lblThAramMode.Visibility = Visibility.Collapsed;
                cmbThAlarmMode.Visibility = Visibility.Collapsed;

                if (currentDevice.SensorParams.DisplayAwac)
                {
                    AWAC.Visibility = Visibility.Visible;
                    AWACGroup.Visibility = Visibility.Visible;
                }

                if (currentDevice.SensorParams.DisplaytOption)
                {
                    ckbOptiplex.Visibility = Visibility.Visible;
                    lblOptiplex.Visibility = Visibility.Visible;
                }
                if (currentDevice.SensorParams.DisplayThermalOnly)
                {
                    chkbThermalOnly.Visibility = Visibility.Visible;
                    lblThermalOnly.Visibility = Visibility.Visible;
                }
                if (currentDevice.SensorParams.DisplayApplNum)
                {
                    chbAppNum.Visibility = Visibility.Visible;
                    lblAppNum.Visibility = Visibility.Visible;
                    ApplNum.Visibility = Visibility.Visible;
                    txtBlkLink.Visibility = Visibility.Visible;
                }
                if (currentDevice.SensorParams.DisplayRemOP)
                {
                    RemOP.Visibility = Visibility.Visible;
                    RemoteOP.Visibility = Visibility.Visible;
                }
                if (currentDevice.SensorParams.DisplayPriority)
                {
                    chkbPrioritySensor.Visibility = Visibility.Visible;
                    lblPrioritySensor.Visibility = Visibility.Visible;
                }
                if (currentDevice.SensorParams.DisplayNonSilenceable)
                {
                    ckbNonSilenceable.Visibility = Visibility.Visible;
                    lblbNonSilenceable.Visibility = Visibility.Visible;
                }
                if (currentDevice.SensorParams.DisplayRefOption)
                {
                    ckbRefSen.Visibility = Visibility.Visible;
                    lblRefSen.Visibility = Visibility.Visible;
                }
                if (currentDevice.SensorParams.DisplayThAlarmMode)
                {
                    lblThAramMode.Visibility = Visibility.Visible;
                    cmbThAlarmMode.Visibility = Visibility.Visible;
                }
            }
        }

        private void SetBindingsForScrollViewer(Device myDevice)
        {
            var currentPanel = FirePanel.CurrentPanel;
            // This BlinkOption binding on the Device is used by cmbBlinkOptions for modules when
            // ShowBlinkOps is set, and by cmbBlinkOps for sensors.
            var binding = new Binding
            {
                Source = myDevice,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("BlinkOption"),
                NotifyOnSourceUpdated = true
            };
            if (IsModule)
            {
                if (myDevice.ModuleParams.ShowBlinkOps)
                {
                    cmbBlinkOptions.SetBinding(Selector.SelectedIndexProperty, binding);
                }
                binding = new Binding
                {
                    Mode = BindingMode.TwoWay,
                    Source = myDevice.ModuleParams,
                    Path = new PropertyPath("AlarmDelay"),
                    NotifyOnSourceUpdated = true
                };
                nbAlarmDelay.SetBinding(NumericBox.ValueProperty, binding);
                binding = new Binding
                {
                    Mode = BindingMode.TwoWay,
                    Source = myDevice.ModuleParams,
                    Path = new PropertyPath("FaultDelay"),
                    NotifyOnSourceUpdated = true
                };
                nbPreAlarmDelay.SetBinding(NumericBox.ValueProperty, binding);
                // Channel text is bound only when the device's Channel equals 1.
                if (myDevice.Channel == 1)
                {
                    binding = new Binding
                    {
                        Mode = BindingMode.TwoWay,
                        Source = myDevice,
                        Path = new PropertyPath("ChannelAText"),
                        NotifyOnSourceUpdated = true
                    };
                    tbChannel.SetBinding(TextBox.TextProperty, binding);
                }
                if (myDevice.ModuleParams.ShowPriority)
                {
                    binding = new Binding
                                  {
                                      Mode = BindingMode.TwoWay,
                                      Source = myDevice,
                                      Path = new PropertyPath("PriorityDevice"),
                                      NotifyOnSourceUpdated = true
                                  };
                    chkbPriority.SetBinding(ToggleButton.IsCheckedProperty, binding);

                }
                if (myDevice.ModuleParams.ShowOutputfunc)
                {
                    binding = new Binding
                                  {
                                      Mode = BindingMode.TwoWay,
                                      Source = myDevice.ModuleParams,
                                      Path = new PropertyPath("OutputFunction"),
                                      NotifyOnSourceUpdated = true
                                  };
                    cmbOutputFunction.SetBinding(Selector.SelectedIndexProperty, binding);
                }
                if (myDevice.ModuleParams.ShowNonsilenceable)
                {
                    binding = new Binding
                                  {
                                      Mode = BindingMode.TwoWay,
                                      Source = myDevice.ModuleParams,
                                      Path = new PropertyPath("NonSilenceable"),
                                      NotifyOnSourceUpdated = true
                                  };
                    chkbNonSilenceable.SetBinding(ToggleButton.IsCheckedProperty, binding);
                }
                if (myDevice.ModuleParams.ShowLoopPowered)
                {
                    binding = new Binding
                                  {
                                      Mode = BindingMode.TwoWay,
                                      Source = myDevice.ModuleParams,
                                      Path = new PropertyPath("LoopPowered"),
                                      NotifyOnSourceUpdated = true
                                  };
                    chkbLoopPowered.SetBinding(ToggleButton.IsCheckedProperty, binding);
                }
                if (myDevice.ModuleParams.ShowInputFunction)
                {
                    binding = new Binding
                                  {
                                      Mode = BindingMode.TwoWay,
                                      Source = myDevice.ModuleParams,
                                      Path = new PropertyPath("InputFunction"),
                                      NotifyOnSourceUpdated = true
                                  };
                    cmbInputFunction.SetBinding(Selector.SelectedIndexProperty, binding);
                }
                // Latched is bound for every module, whatever its ShowInputFunction flag.
                binding = new Binding
                              {
                                  Mode = BindingMode.TwoWay,
                                  Source = myDevice.ModuleParams,
                                  Path = new PropertyPath("Latched"),
                                  NotifyOnSourceUpdated = true
                              };
                chkbLatched.SetBinding(ToggleButton.IsCheckedProperty, binding);
                if (myDevice.ModuleParams.ShowDisplayMode)
                {
                    binding = new Binding
                                  {
                                      Mode = BindingMode.TwoWay,
                                      Source = myDevice.ModuleParams,
                                      Path = new PropertyPath("DisplayMode"),
                                      NotifyOnSourceUpdated = true
                                  };
                    chkbSuppressAuxDisp.SetBinding(ToggleButton.IsCheckedProperty, binding);
                }
                if (myDevice.ModuleParams.ShowSensorRef1)
                {
                    binding = new Binding
                    {
                        Mode = BindingMode.TwoWay,
                        Source = myDevice.ModuleParams,
                        Path = new PropertyPath("SensorRef1"),
                        NotifyOnSourceUpdated = true
                    };
                    nbViewSensorAddr1.SetBinding(NumericBox.ValueProperty, binding);
                }
                if (myDevice.ModuleParams.ShowSensorRef2)
                {
                    binding = new Binding
                    {
                        Mode = BindingMode.TwoWay,
                        Source = myDevice.ModuleParams,
                        Path = new PropertyPath("SensorRef2"),
                        NotifyOnSourceUpdated = true
                    };
                    nbViewSensorAddr2.SetBinding(NumericBox.ValueProperty, binding);
                }
            }
            else
            {
                cmbBlinkOps.SetBinding(Selector.SelectedIndexProperty, binding);
                var gasBinding = new Binding();
                var preAlarmLevBinding = new Binding();
                var alarmDelayBinding = new Binding();
                var faultDelayBinding = new Binding();
                gasBinding.Mode = BindingMode.TwoWay;
                preAlarmLevBinding.Mode = BindingMode.TwoWay;
                alarmDelayBinding.Mode = BindingMode.TwoWay;
                faultDelayBinding.Mode = BindingMode.TwoWay;
                gasBinding.NotifyOnSourceUpdated = true;
                preAlarmLevBinding.NotifyOnSourceUpdated = true;
                alarmDelayBinding.NotifyOnSourceUpdated = true;
                faultDelayBinding.NotifyOnSourceUpdated = true;

                gasBinding.Source = myDevice.SensorParams;
                preAlarmLevBinding.Source = myDevice.SensorParams;
                alarmDelayBinding.Source = myDevice.SensorParams;
                faultDelayBinding.Source = myDevice.SensorParams;

                // The binding named gasBinding carries AlarmLev and drives the AlarmLevel box.
                gasBinding.Path = new PropertyPath("AlarmLev");
                preAlarmLevBinding.Path = new PropertyPath("PrealarmLev");
                alarmDelayBinding.Path = new PropertyPath("AlarmDelay");
                faultDelayBinding.Path = new PropertyPath("FaultDelay");

                AlarmDelay.SetBinding(NumericBox.ValueProperty, alarmDelayBinding);
                PreAlarmLev.SetBinding(NumericBox.ValueProperty, preAlarmLevBinding);
                AlarmLevel.SetBinding(NumericBox.ValueProperty, gasBinding);
                // The level boxes take their maximum from SensorParams.MaxLevel, so the limit
                // changes with each sensor.
                PreAlarmLev.Maximum = myDevice.SensorParams.MaxLevel;
                AlarmLevel.Maximum = myDevice.SensorParams.MaxLevel;

                binding = new Binding
                {
                    Mode = BindingMode.TwoWay,
                    NotifyOnSourceUpdated = true,
                    Source = myDevice.SensorParams,
                    Path = new PropertyPath("TOD")
                };
                cmbTOD.SetBinding(Selector.SelectedIndexProperty, binding);
                binding = new Binding
                {
                    Mode = BindingMode.TwoWay,
                    NotifyOnSourceUpdated = true,
                    Source = myDevice.SensorParams,
                    Path = new PropertyPath("TODAlarmLev")
                };
                nbTODLev.SetBinding(NumericBox.ValueProperty, binding);
                nbTODLev.Maximum = myDevice.SensorParams.MaxLevel;
                binding = new Binding
                {
                    Source = myDevice.SensorParams,
                    Path = new PropertyPath("CoincidenceConfT"),
                    NotifyOnSourceUpdated = true,
                    Mode = BindingMode.TwoWay
                };
                nbConfTime.SetBinding(NumericBox.ValueProperty, binding);

                if (myDevice.SensorParams.DisplayAwac)
                {
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("AWACgroups"),
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true
                    };
                    AWAC.SetBinding(NumericBox.ValueProperty, binding);
                }

                if (myDevice.SensorParams.DisplaytOption)
                {
                    // ckbOptiplex and ckbRefSen both bind to TypeOption, so when both are shown
                    // they show the same value.
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("TypeOption"),
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true
                    };
                    ckbOptiplex.SetBinding(ToggleButton.IsCheckedProperty, binding);
                }
                if (myDevice.SensorParams.DisplayRefOption)
                {
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("TypeOption"),
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true
                    };
                    ckbRefSen.SetBinding(ToggleButton.IsCheckedProperty, binding);
                }
                if (myDevice.SensorParams.DisplayThermalOnly)
                {
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("ThermalOnlyByZone"),
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true
                    };
                    chkbThermalOnly.SetBinding(ToggleButton.IsCheckedProperty, binding);

                }
                if (myDevice.SensorParams.DisplayApplNum)
                {
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        NotifyOnSourceUpdated = true,
                        Path = new PropertyPath("UseApplNum"),
                        Mode = BindingMode.TwoWay
                    };
                    chbAppNum.SetBinding(ToggleButton.IsCheckedProperty, binding);
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        NotifyOnSourceUpdated = true,
                        Path = new PropertyPath("ApplNum"),
                        Mode = BindingMode.TwoWay
                    };
                    ApplNum.SetBinding(NumericBox.ValueProperty, binding);
                }
                if (myDevice.SensorParams.DisplayRemOP)
                {
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("RemOutput"),
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true
                    };
                    RemoteOP.SetBinding(Selector.SelectedIndexProperty, binding);
                }
                if (myDevice.SensorParams.DisplayPriority)
                {
                    // Unlike the other bindings here, this one does not set NotifyOnSourceUpdated,
                    // so toggling it raises no SourceUpdated event.
                    binding = new Binding
                    {
                        Source = myDevice,
                        Path = new PropertyPath("PriorityDevice"),
                        Mode = BindingMode.TwoWay
                    };
                    chkbPrioritySensor.SetBinding(ToggleButton.IsCheckedProperty, binding);

                }
                if (myDevice.SensorParams.DisplayNonSilenceable)
                {
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("NonSilenceable"),
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true
                    };
                    ckbNonSilenceable.SetBinding(ToggleButton.IsCheckedProperty, binding);
                }

                if (myDevice.SensorParams.DisplayGasOptions)
                {
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("CalibRationValue"),
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true
                    };
                    nbCalcValue.SetBinding(NumericBox.ValueProperty, binding);
                    binding = new Binding
                    {
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("GasProfileNumber"),
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true
                    };
                    cmbGasProfNum.SetBinding(Selector.SelectedIndexProperty, binding);
                }
                if (myDevice.SensorParams.DisplayThAlarmMode)
                {
                    binding = new Binding
                    {
                        Mode = BindingMode.TwoWay,
                        NotifyOnSourceUpdated = true,
                        Source = myDevice.SensorParams,
                        Path = new PropertyPath("ThermalAlarmMode")
                    };
                    cmbThAlarmMode.SetBinding(Selector.SelectedIndexProperty, binding);
                }
            }
        }

        /// <summary>
        /// Used when a loop is selected: hides the grid and every category, device and channel
        /// panel, leaving only the loop name.
        /// </summary>
        private void HideControls()
        {
            SensorBtn.Visibility = Visibility.Collapsed;
            ModuleBtn.Visibility = Visibility.Collapsed;
            lblDevCount.Visibility = Visibility.Collapsed;
            DevicesCount.Visibility = Visibility.Collapsed;
            DeviceDescriptionGrid.Visibility = Visibility.Collapsed;
            lblItemCode.Visibility = Visibility.Collapsed;
            txtItemCode.Visibility = Visibility.Collapsed;
            expCategory.Visibility = Visibility.Collapsed;
            expModules.Visibility = Visibility.Collapsed;
            expModulesAdv.Visibility = Visibility.Collapsed;
            expChannel.Visibility = Visibility.Collapsed;
            expSensorDetails.Visibility = Visibility.Collapsed;
            expSensorAdv.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// flag true shows a single device's details; false shows the category summary with count
        /// and add button. The channel expander is set to Hidden first, so it keeps its layout
        /// space, and callers make it visible again for modules with channels.
        /// </summary>
        private void DisplayDetails(bool flag)
        {
            DeviceDescriptionGrid.Visibility = Visibility.Visible;
            expChannel.Visibility = Visibility.Hidden;

            if (IsModule)
            {
                if (flag)
                {
                    expModules.Visibility = Visibility.Visible;
                    expModulesAdv.Visibility = Visibility.Visible;
                    lblItemCode.Visibility = Visibility.Visible;
                    txtItemCode.Visibility = Visibility.Visible;
                    expModules.IsEnabled = true;
                    expModules.IsExpanded = true;
                    expModulesAdv.IsEnabled = true;
                    expModulesAdv.IsExpanded = true;
                    expCategory.Visibility = Visibility.Collapsed;
                    lblDevCount.Visibility = Visibility.Hidden;
                    DevicesCount.Visibility = Visibility.Hidden;
                    ModuleBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    expCategory.Visibility = Visibility.Visible;
                    ModuleBtn.Visibility = Visibility.Visible;
                    lblDevCount.Visibility = Visibility.Visible;
                    DevicesCount.Visibility = Visibility.Visible;
                    expModules.Visibility = Visibility.Collapsed;
                    expModulesAdv.Visibility = Visibility.Collapsed;
                    lblItemCode.Visibility = Visibility.Hidden;
                    txtItemCode.Visibility = Visibility.Hidden;
                }
                SensorBtn.Visibility = Visibility.Collapsed;
                expSensorDetails.Visibility = Visibility.Collapsed;
                expSensorAdv.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (flag)
                {
                    expSensorDetails.Visibility = Visibility.Visible;
                    // Gas sensors hide and collapse the advanced sensor expander; other sensors
                    // show and expand it.
                    if (GasIfSelected)
                    {
                        expSensorAdv.Visibility = Visibility.Collapsed;
                        expSensorAdv.IsEnabled = false;
                        expSensorAdv.IsExpanded = false;
                    }
                    else
                    {
                        expSensorAdv.Visibility = Visibility.Visible;
                        expSensorAdv.IsEnabled = true;
                        expSensorAdv.IsExpanded = true;
                    }
                    lblItemCode.Visibility = Visibility.Visible;
                    txtItemCode.Visibility = Visibility.Visible;
                    expSensorDetails.IsEnabled = true;
                    expSensorDetails.IsExpanded = true;
                    expCategory.Visibility = Visibility.Collapsed;
                    lblDevCount.Visibility = Visibility.Hidden;
                    DevicesCount.Visibility = Visibility.Hidden;
                    SensorBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    expCategory.Visibility = Visibility.Visible;
                    SensorBtn.Visibility = Visibility.Visible;
                    lblDevCount.Visibility = Visibility.Visible;
                    DevicesCount.Visibility = Visibility.Visible;
                    expSensorDetails.Visibility = Visibility.Collapsed;
                    expSensorAdv.Visibility = Visibility.Collapsed;
                    lblItemCode.Visibility = Visibility.Hidden;
                    txtItemCode.Visibility = Visibility.Hidden;
                }
                ModuleBtn.Visibility = Visibility.Collapsed;
                expModules.Visibility = Visibility.Collapsed;
                expModulesAdv.Visibility = Visibility.Collapsed;
            }
        }

        #endregion
        #region EventHandlers for DataGrid

        /// <summary>
        /// Any value written back from the grid marks the loop changed.
        /// </summary>
        private void DataGrid_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            LoopVM.LoopHasChanged = true;
        }

        /// <summary>
        /// A new help content object is created on each toggle, and the viewer's visibility is
        /// copied from the view model.
        /// </summary>
        private void ToggleIntegratedHelp()
        {
            HelpContext.Content = new IntergratedHelp_Contents();
            HelpViewer.Visibility = _loopViewModel.ShowIntegratedHelp;
            UpdateLayout();
        }

        /// <summary>
        /// Selecting a row highlights the matching tree node without selecting it, and then runs
        /// the same detail steps as a tree device selection, in the same order, before enabling
        /// parameter changes.
        /// </summary>
        private void DeviceDescriptionGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = (DataGrid)sender;
            var item = grid.SelectedItem as Device;
            if (item != null && item.GetType() == typeof(Device))
            {
                FindDeviceItem(treeView1, item.Desc, item.LoopNum);
                _deviceSelected = true;
                txtItemCode.DataContext = item;
                PropertiesTxt.Text = item.Desc;
                IsModule = item.IsModule;
                GasIfSelected = (item.DevTypeCode == 8);
                DisplayDetails(true);
                nbCellNumber.Visibility = Visibility.Collapsed;
                lblCell.Visibility = Visibility.Collapsed;
                if (IsModule)
                {
                    if (item.Channels.Count != 0)
                    {
                        expChannel.Visibility = Visibility.Visible;
                        expChannel.IsEnabled = true;
                        nbZoneNumber.Visibility = Visibility.Collapsed;
                        lblZoneNum.Visibility = Visibility.Collapsed;
                        lblZoneRefNumCh.Visibility = Visibility.Collapsed;
                        nbChannelZoneRef.Visibility = Visibility.Collapsed;
                    }
                }
                FilterOnDetails(item);
                ConstructInputFunctionsComboBoxItems(item);
                SetBindingsForScrollViewer(item);
                _allowParamChange = true;
            }
        }

        /// <summary>
        /// Recursively walks the visual tree and marks tree items whose header text equals the
        /// device description; the loop number keeps same-named devices on the two loops apart. A
        /// matching node that is not already selected gets white on blue, is brought into view and
        /// is collapsed, while non-matching nodes go back to black on transparent. The header is
        /// cast to Device, so any header whose text matches must be a Device.
        /// </summary>
        public void FindDeviceItem(DependencyObject obj, string filter, int loopNum)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var node = obj as TreeViewItem;
                if (node != null)
                {
                    if (node.Header.ToString().Equals(filter))
                    {
                        if (((Device)node.Header).LoopNum != loopNum)
                        {
                            // A node on the other loop is skipped together with its children for
                            // this child index, since continue also skips the recursive call.
                            continue;
                        }
                        if (!node.IsSelected)
                        {
                            node.Foreground = Brushes.White;
                            node.Background = Brushes.CornflowerBlue;
                            node.BringIntoView();
                            if (node.IsExpanded)
                            {
                                node.IsExpanded = false;
                            }
                        }
                    }
                    else
                    {
                        node.Foreground = Brushes.Black;
                        node.Background = Brushes.Transparent;
                    }
                }
                FindDeviceItem(VisualTreeHelper.GetChild(obj, i), filter, loopNum);
            }
        }

        #endregion
        #region Search in Datagrid

        /// <summary>
        /// Each keystroke rescans the grid; only rows whose visual containers exist are visited.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            FindControlItem(DeviceDescriptionGrid);
        }


        /// <summary>
        /// Finds DataGridCell elements at any depth and keeps recursing into each cell after
        /// highlighting it.
        /// </summary>
        private void FindControlItem(DependencyObject obj)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var grdCell = obj as DataGridCell;
                if (grdCell != null)
                {
                    HighlightText(grdCell);
                }
                FindControlItem(VisualTreeHelper.GetChild(obj, i));
            }
        }

        private void HighlightText(object controlItem)
        {
            if (controlItem != null)
            {
                if (controlItem is TextBlock)
                {
                    // The escaped search text sits in a capture group, so Regex.Split keeps the
                    // matched parts in its output. Searching "de" in "Smoke detector" gives "Smoke
                    // ", "de" and "tector", and only "de" gets the green background; Escape makes
                    // characters such as "." match literally, and the match ignores case.
                    var regExPattern = "(" + Regex.Escape(txtSearch.Text) + ")";
                    var rex = new Regex(regExPattern, RegexOptions.IgnoreCase);
                    var textBlock = controlItem as TextBlock;
                    // An empty search rebuilds the text as one plain inline, removing earlier
                    // highlights.
                    if (txtSearch.Text.Length == 0)
                    {
                        var text = textBlock.Text;
                        textBlock.Inlines.Clear();
                        textBlock.Inlines.Add(text);
                        return;
                    }
                    var matchString = rex.Split(textBlock.Text);
                    textBlock.Inlines.Clear();
                    foreach (var s in matchString)
                    {
                        if (rex.Match(s).Success)
                        {
                            textBlock.Inlines.Add(new Run(s) { Background = Brushes.LightGreen });
                        }
                        else
                        {
                            textBlock.Inlines.Add(s);
                        }
                    }
                }
                else
                {
                    // Anything other than a TextBlock is searched through its visual children.
                    for (var i = 0; i < VisualTreeHelper.GetChildrenCount(controlItem as DependencyObject); i++)
                    {
                        HighlightText(VisualTreeHelper.GetChild(controlItem as DependencyObject, i));
                    }
                }
            }
        }

        #endregion
    }
}
