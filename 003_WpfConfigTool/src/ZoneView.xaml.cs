/*
 * Code-behind for a WPF page that lists a fire panel's zones in ZonesDataGrid and edits per-zone
 * alarm settings through detail controls that are rebound to whichever zone is selected. The
 * constructor first adapts the grid, menus and popups to whether the current FirePanel uses
 * network zones. It then takes the ZoneViewModel from DataContext and fills it from pending panel
 * config data or from the stored zones. Routed command handlers import and export .cfg files and
 * Excel zone texts, save, print and show help, handing the real work to the view model and setting
 * or clearing the static ZoneViewModel.ZonesHaveChanged flag. That flag drives saving:
 * Page_Unloaded offers to save while it is set, and the CBE button saves without asking before it
 * opens the control matrix. Smaller handlers sort the network-zone and device lists, highlight
 * search text in grid cells and limit the network zone box to digit keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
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
using ItsPrintEngine.Utils;
using Microsoft.Win32;
using WpfConfigTool.Help;
using WpfConfigTool.Model;
using WpfConfigTool.ModelView;
using WpfConfigTool.ViewModels;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace WpfConfigTool
{
    public partial class ZoneView : System.Windows.Controls.Page
    {
        /// <summary>
        /// Assigned once in the constructor from DataContext and read by every handler below, so
        /// none of them run before construction has finished.
        /// </summary>
        private ZoneViewModel _zoneViewModel = null;
        /// <summary>
        /// Together with _lastDirection this is the sort state of AllNtwZonesList: a second click
        /// on the same header reverses the direction, and a click on a different header starts
        /// again at ascending.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;
        /// <summary>
        /// Sort state for DevicesList, kept apart from the AllNtwZonesList fields; RenderSort sets
        /// it only after a sort description has been added, and GetSortDirection relies on that.
        /// </summary>
        private GridViewColumn lastColumnSorted = null;

        /// <summary>
        /// Each of these commands has a CanExecute/Executed handler pair further down. Because they
        /// are static, the same command objects serve every ZoneView instance.
        /// </summary>
        public static RoutedCommand ImportZoneCfgCommand = new RoutedCommand();
        public static RoutedCommand ExportZoneCfgCommand = new RoutedCommand();
        public static RoutedCommand ExportZtToExcelCommand = new RoutedCommand();
        public static RoutedCommand ImportZtFromExcelCommand = new RoutedCommand();
        public static RoutedCommand SaveZonesCfgCommand = new RoutedCommand();
        public static RoutedCommand MoveToZoneCommand = new RoutedCommand();
        public static RoutedCommand PrintZonesCommand = new RoutedCommand();

        public ZoneView()
        {
            InitializeComponent();
            // The layout depends on the panel's settings. A panel with no PanelSettings is laid
            // out like one that uses local zones only.
            FirePanel firePanel = FirePanel.CurrentPanel;
            if (firePanel.PanelSettings != null)
            {
                // Network mode shows the network-zone map menu, the remove menu, the zoom-out
                // button and the network zone info expander, and fills the local index picker.
                if (firePanel.PanelSettings.UseNetworkZones)
                {
                    mnuNtwZoneMap.Visibility = Visibility.Visible;                 
                    // The loop adds the values 1 through 255, which is 255 entries. Selected index
                    // 0 therefore shows the value 1, and every entry fits the byte that
                    // cmbLocalIndex_SelectionChanged parses.
                    for (int index = 1; index < 256; index++)
                    { 
                        cmbLocalIndex.Items.Add(index);                                
                    }
                    cmbLocalIndex.SelectedIndex = 0;
                   mnuRemoveNtwZ.Visibility = Visibility.Visible;
                   btnZoomOut.Visibility = Visibility.Visible;
                   expNtZoneInfo.Visibility = Visibility.Visible;
                    // Freezing two columns keeps the network and local zone columns in view while
                    // the other columns scroll sideways.
                    ZonesDataGrid.FrozenColumnCount = 2;
                }
                else
                {
                    // Local mode hides grid column 1 and renames column 0 to the plain zone ID
                    // header. It also removes the first column of grdViewZones, so that view has
                    // one column fewer from here on.
                    ZonesDataGrid.Columns[1].Visibility = Visibility.Collapsed;
                    ZonesDataGrid.Columns[0].Header = ConfigStrings.hdrZoneID;
                   mnuRemoveNtwZ.Visibility = Visibility.Collapsed;
                    btnZoomOut.Visibility = Visibility.Hidden;
                    expNtZoneInfo.Visibility = Visibility.Collapsed;
                    grdViewZones.Columns.RemoveAt(0);
                }
            }
            else
            {
                // With no panel settings the grid gets the same local-zone layout. The
                // network-zone menus and the first grdViewZones column stay as the markup declares
                // them.
                ZonesDataGrid.Columns[1].Visibility = Visibility.Collapsed;
                ZonesDataGrid.Columns[0].Header = ConfigStrings.hdrZoneID;
                btnZoomOut.Visibility = Visibility.Hidden;
                expNtZoneInfo.Visibility = Visibility.Collapsed;
            }
            if (_zoneViewModel == null)
            {
                // The DataContext must already hold a ZoneViewModel here, because the load calls
                // below dereference the result of this cast.
                _zoneViewModel = (ZoneViewModel)DataContext;
                if (FirePanel.CurrentPanel.ConfigData != null)
                {
                    // Config data pending from the panel is loaded once, and then its flag is
                    // cleared so later visits rebuild the zones through InitializeZones. The zones
                    // are marked changed so that saving or leaving the page will offer to store
                    // them.
                    if (FirePanel.CurrentPanel.ConfigData.UseConfigData_Z)
                    {
                        _zoneViewModel.LoadConfigData();
                        FirePanel.CurrentPanel.ConfigData.UseConfigData_Z = false;
                        ZoneViewModel.ZonesHaveChanged = true;
                    }
                    else
                    {
                        _zoneViewModel.InitializeZones();
                    }
                }
                else
                {
                    _zoneViewModel.InitializeZones();
                }
                // A changed zone map also counts as unsaved zone changes, even when the zones came
                // from InitializeZones.
                if (FirePanel.CurrentPanel.ZoneMapHasChanged)
                {
                    ZoneViewModel.ZonesHaveChanged = true;
                }
            }
            else
            {
                DataContext = _zoneViewModel;
            }
           
            // The first row is selected so the detail controls are bound to a zone from the start.
            // With an empty grid they stay unbound.
            if (ZonesDataGrid.Items.Count!=0)
            {
                ZonesDataGrid.SelectedIndex = 0;
                SetBindingForZoneDetails(ZonesDataGrid.SelectedIndex);             
            }
            ZonesDataGrid.Focus();
        }


        /// <summary>
        /// Binds the four detail controls two-way to properties of Zones[Index]. Each SetBinding
        /// call replaces the control's previous binding, so the controls follow only the newest
        /// zone. Index must be a valid position in Zones, or the indexer throws.
        /// NotifyOnSourceUpdated makes every edit raise the SourceUpdated event, which
        /// Zones_SourceUpdated is written to handle.
        /// </summary>
        void SetBindingForZoneDetails(int Index)
        {
            Binding _bindAutoReset = new Binding();
            _bindAutoReset.Mode = BindingMode.TwoWay;
            _bindAutoReset.Source = _zoneViewModel.Zones[Index];
            _bindAutoReset.Path = new PropertyPath("AutoResetFrom1stAlarm");
            _bindAutoReset.NotifyOnSourceUpdated = true;
            chkAutoReset.SetBinding(ToggleButton.IsCheckedProperty, _bindAutoReset);
            
            Binding _bindAlarmCoincCount = new Binding();
            _bindAlarmCoincCount.Mode = BindingMode.TwoWay;
            _bindAlarmCoincCount.Source = _zoneViewModel.Zones[Index];
            _bindAlarmCoincCount.Path = new PropertyPath("AlarmStatusCoincCnt");
            _bindAlarmCoincCount.NotifyOnSourceUpdated = true;
            nbCoincidenceCount.SetBinding(NumericBox.NumericBox.ValueProperty, _bindAlarmCoincCount);

            Binding _bindThAlarmCoincCount = new Binding();
            _bindThAlarmCoincCount.Mode = BindingMode.TwoWay;
            _bindThAlarmCoincCount.Source = _zoneViewModel.Zones[Index];
            _bindThAlarmCoincCount.Path = new PropertyPath("ThAlarmStatusCoincCnt");
            _bindThAlarmCoincCount.NotifyOnSourceUpdated = true;
            nbthermalCoincCount.SetBinding(NumericBox.NumericBox.ValueProperty, _bindThAlarmCoincCount);

            Binding _bindAlarmStatusTime = new Binding();
            _bindAlarmStatusTime.Mode = BindingMode.TwoWay;
            _bindAlarmStatusTime.Source = _zoneViewModel.Zones[Index];
            _bindAlarmStatusTime.Path = new PropertyPath("AlarmStatusTimeout");
            _bindAlarmStatusTime.NotifyOnSourceUpdated = true;
            nbAlarmStatusTime.SetBinding(NumericBox.NumericBox.ValueProperty, _bindAlarmStatusTime); 
        }
                
        private void zoomPopup_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            zoomPopup.IsOpen = true;
        }

        private void CLoseButton_Click(object sender, RoutedEventArgs e)
        {
            zoomPopup.IsOpen = false;
        }

        /// <summary>
        /// Two buttons share this handler, told apart by Name. NetworkZoneLookUp looks up devices
        /// by the number typed in TextBoxNtwZone, and any other button loads the devices of the
        /// selected grid zone. The popup opens before either branch runs, so it stays open even
        /// when the text does not parse.
        /// </summary>
        private void zoomButton_Click(object sender, RoutedEventArgs e)
        {
            zoomPopup.IsOpen = true;
            Button bn = (Button) sender;
            if (bn.Name.Equals("NetworkZoneLookUp"))
            {
                int nwZone = 0;
                // TryParse accepts any Int32, including 0 and negative values. Only text that is
                // not a number at all is refused here.
                if (Int32.TryParse(TextBoxNtwZone.Text, out nwZone))
                {
                    _zoneViewModel.LoadNetworkZoneDevices(nwZone);
               }
                else
                {
                    System.Windows.MessageBox.Show("Please specify a network zone number!");
                    TextBoxNtwZone.Focus();
                }
            }
            else
            {
                // With no selected row nothing is loaded, and the popup shows whatever devices it
                // held before.
                if (ZonesDataGrid.Items.Count != 0 && ZonesDataGrid.SelectedItem!=null)
                {
                    _zoneViewModel.CurrentZone = (Zone)ZonesDataGrid.SelectedItem;
                    _zoneViewModel.LoadZoneDevices();
                }
            }

        }

        private void ZonesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard also rejects a SelectedIndex past the end of Zones, which can happen while
            // the grid's items and the Zones list are out of step.
            if (_zoneViewModel.Zones.Count!=0 && ZonesDataGrid.SelectedItem != null && ZonesDataGrid.SelectedIndex < _zoneViewModel.Zones.Count)
            {
                _zoneViewModel.CurrentZone = (Zone)ZonesDataGrid.SelectedItem;
               
                if (_zoneViewModel.CurrentZone.IsNetwork)
                {
                    // An unassigned network zone (NetworkZone 0) shows the not-configured title
                    // with its local zone number. A mapped one shows its network zone number, and
                    // local mode always shows the local zone number.
                    if (_zoneViewModel.CurrentZone.NetworkZone == 0)
                    {
                        lblTitle.Content = string.Format(ConfigStrings.txtZoneNotConfAt, 
                            _zoneViewModel.CurrentZone.ZoneNumber);
                    }
                    else
                    {
                        lblTitle.Content = string.Format(ConfigStrings.txtZoneParam,
                            _zoneViewModel.CurrentZone.NetworkZone);
                    }
                }
                else
                {
                    lblTitle.Content = string.Format(ConfigStrings.txtZoneParam, 
                        _zoneViewModel.CurrentZone.ZoneNumber);
                }
                // The position comes from IndexOf on Zones rather than from SelectedIndex. Sorting
                // the grid changes the display order, so the row index and the list position can
                // differ.
                SetBindingForZoneDetails(_zoneViewModel.Zones.IndexOf(_zoneViewModel.CurrentZone));  
            }
        }


        private void CommandBinding_CanExecuteImportZoneCfg(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Asks for a folder and reads every .cfg file in it whose name the view model accepts. The
        /// folder picked is stored as the DataDirectory AppDomain value, which both this dialog and
        /// the export dialog use as their starting folder.
        /// </summary>
        private void CommandBinding_ExecutedImportZoneCfg(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog importDialog = new System.Windows.Forms.FolderBrowserDialog();
            importDialog.Description = ConfigStrings.txtSelectImportFolder;
            // The first time, before DataDirectory is set, the dialog starts in the parent of the
            // folder that holds the executing assembly.
            string directory = (string)AppDomain.CurrentDomain.GetData("DataDirectory");
            if (string.IsNullOrEmpty(directory))
            {
                DirectoryInfo parentDirectory =
                    Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                importDialog.SelectedPath = parentDirectory.FullName;
            }
            else
            {
                importDialog.SelectedPath = directory;
            }
            if (importDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string folderPath = importDialog.SelectedPath;
                AppDomain.CurrentDomain.SetData("DataDirectory", folderPath);

                try
                {
                    bool overlayForm = false;
                    bool zonesImported = false;
                    // Only the top folder is searched. When it holds no .cfg files at all, a
                    // message names the folder and nothing is read.
                    string[] files = Directory.GetFiles(folderPath, "*.cfg");
                    if (files.GetLength(0) == 0)
                    {
                        MessageBox.Show(string.Format(ConfigStrings.msgCfgNotFoundAt, folderPath));
                        this.UpdateLayout();
                        return;
                    }
                    overlayForm = true;

                    foreach (string file in files)
                    {
                        string filename = Path.GetFileName(file);
                        
                        // Files whose names IsValidConfigFilename rejects are skipped without any
                        // message. If no file reads successfully, the success message is not
                        // shown.
                        if (_zoneViewModel.IsValidConfigFilename(filename))
                        {
                            Mouse.OverrideCursor = Cursors.Wait;   
                            // A file that reads successfully marks the zones changed; a file that
                            // fails leaves the flag as it was.
                            if (_zoneViewModel.ReadConfigFiles(file))
                            {
                                ZoneViewModel.ZonesHaveChanged = true;
                                zonesImported = true;
                            }
                            Mouse.OverrideCursor = Cursors.Arrow;   
                        }
                    }
                    if (zonesImported)
                    {
                        MessageBox.Show(ConfigStrings.msgCfgsImported);
                    }
                    if (overlayForm)
                    {
                        this.UpdateLayout();
                    }
                }
                catch (DirectoryNotFoundException dir)
                {
                    MessageBox.Show(dir.Message);
                }
            }
            this.UpdateLayout();
        }

        private void CommandBinding_CanExecuteExportZoneCfg(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Moves an existing LocalZone.cfg and ZoneText.cfg into a backup subfolder, then has the
        /// view model write fresh config files into the chosen folder. The export runs even when
        /// the backup step reported an IOException.
        /// </summary>
        private void CommandBinding_ExecutedExportZoneCfg(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog saveDialog = new System.Windows.Forms.FolderBrowserDialog();
            saveDialog.Description = ConfigStrings.txtSelectFolder;
            string directory = (string) AppDomain.CurrentDomain.GetData("DataDirectory");
            if (string.IsNullOrEmpty(directory))
            {
                DirectoryInfo parentDirectory =
                    Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                saveDialog.SelectedPath = parentDirectory.FullName;
            }    
            else
            {
                saveDialog.SelectedPath = directory;
            }

            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string folderPath = saveDialog.SelectedPath;
                AppDomain.CurrentDomain.SetData("DataDirectory", folderPath);
                // The backup name joins the day, month and year numbers with no separators or
                // padding. For example, day 5 and month 11 give "Backup511" followed by the year
                // digits.
                string backupFolderPath = folderPath + "\\Backup" + DateTime.Today.Day.ToString() + 
                    DateTime.Today.Month.ToString() + DateTime.Today.Year.ToString(); ;

                try
                {
                    string[] files = Directory.GetFiles(folderPath, "*.cfg");
                    foreach (string file in files)
                    {
                        string filename = Path.GetFileName(file);
                        try
                        {
                            // The backup folder is created as soon as the folder holds any .cfg
                            // file, even when neither of the two named files is among them.
                            if (!Directory.Exists(backupFolderPath))
                            {
                                Directory.CreateDirectory(backupFolderPath);
                            }
                            // The copy overwrites a backup of the same name left from earlier that
                            // day, and the original is deleted only after its copy succeeds. An
                            // IOException on one file is shown, and the loop moves on to the next
                            // file.
                            if (String.Equals(filename, "LocalZone.cfg") || String.Equals(filename, "ZoneText.cfg"))
                            {
                                File.Copy(Path.Combine(folderPath, filename), Path.Combine(backupFolderPath, filename), true);
                                File.Delete(Path.Combine(folderPath, filename));
                            }
                        }
                        catch (IOException ioe)
                        {
                            MessageBox.Show(ioe.Message);
                        }
                    }
                    // The moved-files message appears whenever the backup folder exists and the
                    // folder had .cfg files, whether or not any file was actually moved.
                    if ( Directory.Exists(backupFolderPath) && files.Length != 0)
                    {
                        string msgExists = ConfigStrings.msgConfigFilesExist + Environment.NewLine + 
                            String.Format(ConfigStrings.msgMovedToFolder, backupFolderPath);
                        string txtExists = ConfigStrings.txtExportCfgFiles;
                        MessageBox.Show(msgExists, txtExists, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        this.UpdateLayout();
                    }
                }
                catch (DirectoryNotFoundException dir)
                {
                    MessageBox.Show(dir.Message);
                }
                Mouse.OverrideCursor = Cursors.Wait; 
                const double versionDB = 1.06;
                // The version constant is passed unchanged to CreateConfigFiles. ZonesExported is
                // set only when that call reports success.
                if (_zoneViewModel.CreateConfigFiles(folderPath, versionDB))
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                    string msgOk = ConfigStrings.msgFilesCreatedOk + Environment.NewLine +
                        String.Format(ConfigStrings.msgFolderParam, folderPath);
                    string txtOk = ConfigStrings.txtExportCfgFiles;
                    MessageBox.Show(msgOk, txtOk, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    this.UpdateLayout();
                    ZoneViewModel.ZonesExported = true;
                }
                Mouse.OverrideCursor = Cursors.Arrow; 
            }
        }

        private void CommandBinding_CanExecuteExportZtToExcel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Writes the zone texts to an Excel file chosen by the user. An existing file at that path
        /// is deleted first so CreateXlsFile starts without one. A file that is open somewhere else
        /// stops the export before anything is deleted.
        /// </summary>
        private void CommandBinding_ExecutedExportZtToExcel(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog saveXLSdialog = new SaveFileDialog();
            saveXLSdialog.FileName = "ZoneTexts";
            saveXLSdialog.Filter = "Excel Workbook(.xlsx)|*.xlsx|Excel 97-2003 Workbook(.xls)|*.xls";
            if (saveXLSdialog.ShowDialog() == true)
            {
                var xlsfile =  saveXLSdialog.FileName;
                if (File.Exists(xlsfile))
                {
                    FileInfo fileInfo = new FileInfo(xlsfile);
                    if (IsFileLocked(fileInfo))
                    {
                        MessageBox.Show(ConfigStrings.errFileInUse);
                        return;
                    }
                    File.Delete(xlsfile);
                }
                Mouse.OverrideCursor = Cursors.Wait; 
                
                var success = _zoneViewModel.CreateXlsFile(xlsfile);
                Mouse.OverrideCursor = Cursors.Arrow;
                if (success)
                {
                    MessageBox.Show(String.Format(ConfigStrings.msgZTfileCreated, xlsfile));
                    UpdateLayout();
                }
            }

        }

        private void CommandBinding_CanExecuteImportZtFromExcel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Reads zone texts from an Excel file. Any exception thrown while checking or reading the
        /// file is caught and its message shown.
        /// </summary>
        private void CommandBinding_ExecutedImportZtFromExcel(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog openXLSdialog = new OpenFileDialog();
            openXLSdialog.Filter = "Excel Workbook |*.xlsx;*.xls";
            bool? result = openXLSdialog.ShowDialog();
            if (result == true)
            {
                var xlsFile = openXLSdialog.FileName;
                FileInfo fileInfo = new FileInfo(xlsFile);
                // The extension test is case-sensitive, so a name ending in ".XLSX" is refused as
                // an invalid format.
                if (!fileInfo.Extension.Equals(".xlsx") && !fileInfo.Extension.Equals(".xls"))
                {
                    MessageBox.Show(ConfigStrings.errInvalidFileFormat, ConfigStrings.txtError, 
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                try
                {
                    // A file that cannot be opened exclusively, for example one still open in
                    // Excel, is reported as in use and is not read.
                    if (IsFileLocked(fileInfo))
                    {
                        MessageBox.Show(ConfigStrings.errFileInUse);
                        this.UpdateLayout();
                    }
                    else
                    {

                        Mouse.OverrideCursor = Cursors.Wait; 
                        _zoneViewModel.ReadXlsfile(xlsFile);
                        Mouse.OverrideCursor = Cursors.Arrow;      
                        this.UpdateLayout();
                        // The zones are marked changed after any read that does not throw,
                        // whatever the file contained.
                        ZoneViewModel.ZonesHaveChanged = true;
                    }

                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Tests whether the file can be opened for read and write with no sharing, and closes the
        /// handle straight away. Only IOException and its subclasses count as locked; other
        /// exceptions from Open reach the caller.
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
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
        private void CommandBinding_CanExecute_SaveZoneCfg(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Saves the zone configuration through the view model and clears both change flags only
        /// when SaveZoneConfig succeeds. A failed save leaves the flags set, so leaving the page
        /// still offers to save.
        /// </summary>
        private void CommandBinding_Executed_SaveZoneCfg(object sender, ExecutedRoutedEventArgs e)
        {
             Mouse.OverrideCursor = Cursors.Wait; 
            // Moving focus to the expander lets bindings that update on lost focus write the
            // edited value into the zone before SaveZoneConfig reads it.
            expZoneSettings.Focus();
            if (_zoneViewModel.SaveZoneConfig())
            {
                // FreeUpNtwZones runs only in network-zone mode and only after a successful save.
                if (FirePanel.CurrentPanel.PanelSettings != null && FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                {
                    _zoneViewModel.FreeUpNtwZones();
                }
                ZoneViewModel.ZonesHaveChanged = false;
                FirePanel.CurrentPanel.ZoneMapHasChanged = false;
                // The cursor is reset before the modal message box so the box does not show the
                // wait cursor. The second reset covers the failed-save path.
                Mouse.OverrideCursor = Cursors.Arrow; 
                MessageBox.Show(ConfigStrings.msgZoneCfgSaved);
                this.UpdateLayout();
            }
            Mouse.OverrideCursor = Cursors.Arrow; 
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Any edit marks the zones changed. In network mode, an edit on a zone whose network zone
        /// is 0 restores the flag to its value before the edit.
        /// </summary>
        private void Zones_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Keeps the flag's earlier value so it can be restored below. An edit on an unassigned
            // network zone (NetworkZone 0) in network mode therefore leaves the page's changed
            // state as it was.
            bool hadChanges = ZoneViewModel.ZonesHaveChanged;
            ZoneViewModel.ZonesHaveChanged = true;
            FirePanel firePanel = FirePanel.CurrentPanel;
            
            if (firePanel.PanelSettings!= null && firePanel.PanelSettings.UseNetworkZones && 
                ZonesDataGrid.SelectedItem!= null)
            {
                var zone = ZonesDataGrid.SelectedItem as Zone;
                if (zone != null && zone.NetworkZone == 0)
                {
                    ZoneViewModel.ZonesHaveChanged = hadChanges;
                }
            }
        }

        private void CommandBinding_CanExecute_MoveToZone(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_MoveToZone(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void mnuNtwZoneMap_Click(object sender, RoutedEventArgs e)
        {
            object zone = ZonesDataGrid.CurrentItem;
        }

        /// <summary>
        /// Gives the selected zone the local index picked in the combo box, then returns focus to
        /// the grid.
        /// </summary>
        private void cmbLocalIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        
            if (ZonesDataGrid.SelectedItem != null)
            {
                Zone selectedZone = ZonesDataGrid.SelectedItem as Zone;
                // The added item is one of the values 1 to 255 that the constructor put into the
                // list, so it fits a byte.
                var selectedIndex = byte.Parse(e.AddedItems[0].ToString());
                if (_zoneViewModel != null && selectedZone != null)
                {
                    _zoneViewModel.ChangeLocalIndex(selectedZone.ZoneNumber, selectedIndex);
                }
                this.UpdateLayout();    
            }
            ZonesDataGrid.Focus();
        }

        /// <summary>
        /// Saves pending zone edits without a confirmation message, as the Save command does. It
        /// then opens the control matrix for the current panel, using the database named by the
        /// ConnectionString app setting.
        /// </summary>
        private void CBEButton_Click(object sender, RoutedEventArgs e)
        {
            if (ZoneViewModel.ZonesHaveChanged)
            {
                Mouse.OverrideCursor = Cursors.Wait; 
                expZoneSettings.Focus();
                if (_zoneViewModel.SaveZoneConfig())
                {
                    if (FirePanel.CurrentPanel.PanelSettings != null && FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                    {
                        _zoneViewModel.FreeUpNtwZones();
                    }

                    ZoneViewModel.ZonesHaveChanged = false;
                    FirePanel.CurrentPanel.ZoneMapHasChanged = false;
                }
                Mouse.OverrideCursor = Cursors.Arrow; 
            }

            // The last argument is true only when panel settings exist and use network zones,
            // which is the same test the constructor uses.
            ControlMatrixManager cmManager =
                new ControlMatrixManager(ConfigurationManager.AppSettings["ConnectionString"].ToString(),
                                            FirePanel.CurrentPanel.PanelID,
                                           FirePanel.CurrentPanel.NetworkType, 
                                           FirePanel.CurrentPanel.PanelSettings != null && FirePanel.CurrentPanel.PanelSettings.UseNetworkZones);
                                        

            // Cause-and-effect data pending from the panel is translated and saved once, and then
            // its flag is cleared so later clicks skip this step.
            if (FirePanel.CurrentPanel.ConfigData != null && FirePanel.CurrentPanel.ConfigData.UseConfigData_Ce)
            {
                Mouse.OverrideCursor = Cursors.Wait; 
                cmManager.TranslateRulesAndSave(FirePanel.CurrentPanel.ConfigData.CeDataBuffer,
                     FirePanel.CurrentPanel.ConfigData.CbeRecSize,
                     FirePanel.CurrentPanel.ConfigData.CbeNumOfRecs,
                     FirePanel.CurrentPanel.ConfigData.CbeMajor,
                     FirePanel.CurrentPanel.ConfigData.CbeMinor);

                FirePanel.CurrentPanel.ConfigData.UseConfigData_Ce = false;
                Mouse.OverrideCursor = Cursors.Arrow;         
            }

            // The UI culture name is passed so the matrix uses the same language as the rest of
            // the interface.
            cmManager.DisplayControlMatrix(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);

            // The panel's TOD programs are loaded again from its ID and network type after the
            // matrix display call returns.
            FirePanel.CurrentPanel.TODPrograms = 
                FirePanel.CurrentPanel.LoadTODPrograms(FirePanel.CurrentPanel.PanelID, 
                                                       FirePanel.CurrentPanel.NetworkType);
        }

        /// <summary>
        /// When zones have unsaved changes, the panel is marked changed and the user is asked
        /// whether to save. The panel stays marked changed even if the user answers No or the save
        /// fails.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ZoneViewModel.ZonesHaveChanged)
            {
                FirePanel.CurrentPanel.HasChanged = true;
                if (Microsoft.Windows.Controls.MessageBox.Show(ConfigStrings.msgConfChanges, ConfigStrings.msgZoneChanges,
                         MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Unlike the Save command, a save here clears only ZonesHaveChanged and leaves
                    // FirePanel.ZoneMapHasChanged as it was.
                    if (_zoneViewModel.SaveZoneConfig())
                    {
                        if (FirePanel.CurrentPanel.PanelSettings != null &&
                            FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                        {
                            _zoneViewModel.FreeUpNtwZones();
                        }
                        Mouse.OverrideCursor = Cursors.Arrow;
                        ZoneViewModel.ZonesHaveChanged = false;
                    }
                }
            }
        }

        /// <summary>
        /// The hover handlers underline their link and set an application-wide cursor override. The
        /// override stays in place until the matching MouseLeave sets it back to Arrow.
        /// </summary>
        private void hplPanelView_MouseEnter(object sender, MouseEventArgs e)
        {
            hplPanelView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void hplPanelView_MouseLeave(object sender, MouseEventArgs e)
        {
            hplPanelView.TextDecorations = null;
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

        private void hplzoneView_MouseEnter(object sender, MouseEventArgs e)
        {
            hplzoneView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void hplzoneView_MouseLeave(object sender, MouseEventArgs e)
        {
            hplzoneView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void CommandBinding_CanExecute_Help(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Each call flips ShowIntegratedHelp between Visible and Collapsed, then
        /// ToggleIntegratedHelp applies that value to the help viewer.
        /// </summary>
        private void CommandBinding_Executed_Help(object sender, ExecutedRoutedEventArgs e)
        {
            if (_zoneViewModel == null)
            {
                return;
            }

            _zoneViewModel.ShowIntegratedHelp = _zoneViewModel.ShowIntegratedHelp == Visibility.Visible ?
                Visibility.Collapsed : Visibility.Visible;

            ToggleIntegratedHelp();
        }

        private void CommandBinding_CanExecute_LaunchExternalHelp(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only while "Configurer Help.pdf" exists in the Help subfolder
            // next to the executing assembly. WPF checks CanExecute again and again, so this file
            // test runs often.
            string strAppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string pdfPath = Path.Combine(strAppDirectory, @"Help\" + "Configurer Help.pdf");
            e.CanExecute = File.Exists(pdfPath);
        }

        private void CommandBinding_Executed_LaunchExternalHelp(object sender, ExecutedRoutedEventArgs e)
        {
            string strAppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string pdfPath = Path.Combine(strAppDirectory, @"Help\" + "Configurer Help.pdf");
            // The PDF path is started as a document, so under shell execution the viewer
            // registered for PDF files opens it.
            Process.Start(new ProcessStartInfo(pdfPath));
        }

        private void CommandBinding_CanExecute_Print(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Builds a print preview of the zone details table with a header template, column widths
        /// and a footer that names the database and the panel.
        /// </summary>
        private void CommandBinding_Executed_Print(object sender, ExecutedRoutedEventArgs e)
        {
            DataTable dataTable = _zoneViewModel.CreateZoneDetailsTable();

            // One width per column in order, six entries in all, passed to PrintControlFactory
            // together with the table.
            List<double>  colWidths = new List<double> {60, 250, 150, 150, 150, 145};

            HeaderTemplate defaultTemplate = new HeaderTemplate();
            // The header template is serialized to a XAML string, and the print control is given
            // that string rather than the object.
            string headerTemplate = XamlWriter.Save(defaultTemplate);
            string connStr = ConfigurationManager.AppSettings["ConnectionString"].ToString();
            // The footer takes the connection string from "Data Source=" to its end. For example,
            // "Provider=P;Data Source=zones.db" gives "Data Source=zones.db".
            int slashPos = connStr.IndexOf("Data Source=");
            string dbDetails = connStr.Substring(slashPos);
            string footerText = string.Format(ConfigStrings.txtFooter, dbDetails, FirePanel.CurrentPanel.Description);
            // A networked panel adds a second footer part with the panel's address.
            if (FirePanel.CurrentPanel.IsNetworked)
            {
                footerText =
                    footerText + string.Format(ConfigStrings.txtFooterNtw, FirePanel.CurrentPanel.Address);
            }
            PrintControlFactory.Create(dataTable, colWidths, headerTemplate, footerText, ConfigStrings.txtListOfZones,
                Thread.CurrentThread.CurrentUICulture.Name).ShowPrintPreview();
        }

        #region Load Context Menu Commands 
        /// <summary>
        /// Hides the toolbar template's OverflowGrid part, then applies the localized texts. If the
        /// template has no part by that name, only the texts are applied.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var overflowGrid = zoneTB.Template.FindName("OverflowGrid", zoneTB) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }

            LoadConfigStrings();
        }

        /// <summary>
        /// Sets every menu, tooltip, label and column header from ConfigStrings. Calling it again
        /// after the strings change relabels the page.
        /// </summary>
        public void LoadConfigStrings()
        {
           
            mnuFile.Header = ConfigStrings.mnuFile;
            mnuSaveZV.Header = ConfigStrings.ttSave;
            mnuPrintZ.Header = ConfigStrings.ttPrint;
            mnuHelpZV.Header = ConfigStrings.ttHelp;
            mnuCE.Header = ConfigStrings.mnuCeEditor;
            mnuCE_Editor.Header = ConfigStrings.ttCEeditor;
            mnuExtData.Header = ConfigStrings.mnuExtData;
            mnuExportZ.Header = ConfigStrings.mnuExportZ;
            mnuImportZ.Header = ConfigStrings.mnuImportZ;
            mnuImportZoneCfg.Header = ConfigStrings.mnuImportZoneCfg;
            mnuExportZoneCfg.Header = ConfigStrings.mnuExportZoneCfg;
            linkLoopView.Text = ConfigStrings.linkLoopView;
            linkPrjView.Text = ConfigStrings.linkPrjView;
            linkPanelView.Text = ConfigStrings.linkPanelView;

            btnSave.ToolTip = ConfigStrings.ttSave;
            btnPrint.ToolTip = ConfigStrings.ttPrint;
            btnCE.ToolTip = ConfigStrings.ttCEeditor;
            btnHelp.ToolTip = ConfigStrings.ttHelp;
            btnExport.ToolTip = ConfigStrings.mnuExportZ;
            btnImport.ToolTip = ConfigStrings.mnuImportZ;

            // This overwrites any zone title that a selection change set before the page loaded,
            // so the generic zone view title shows until the next selection change.
            lblTitle.Content = ConfigStrings.linkZoneView;
            expZoneSettings.Header = ConfigStrings.txtZoneSettings;
            lblAutoReset.Content = ConfigStrings.txtSetAutoReset;
            lblStatusTout.Content = ConfigStrings.txtAlarmStatToutConf;
            lblAlarmStatusCc.Text = ConfigStrings.txtAlarmCoincCnt;
            lblThermalCnt.Text = ConfigStrings.txtThAlarmCoincCnt;
            zoomButton.ToolTip = ConfigStrings.ttLookUpZone;
            
            hdrLoopAddress.Header = ConfigStrings.hdrAddress;
            hdrCell.Header = ConfigStrings.hdrCell;
            hdrIndex.Header = ConfigStrings.hdrIndex;
            hdrLoop.Header = ConfigStrings.hdrLoop;
            hdrNtwZone.Header = ConfigStrings.txtZoneNum;
            hdrRefNum.Header = ConfigStrings.hdrRef;
            hdrZoneNum.Header = ConfigStrings.hdrZone;
            hdrZoneTxt.Header = ConfigStrings.txtZoneLoc;
            hdrDeviceText.Header = ConfigStrings.hdrDevTxt;
            hdrDeviceType.Header = ConfigStrings.txtDevType;
            hdrChannel.Header = ConfigStrings.txtChannel;
            txtLoadAllZones.Text = ConfigStrings.txtLoadAllNtwZones;
            btnZoomOut.ToolTip = ConfigStrings.txtLoadAllNtwZones;
            hdrPanelAddress.Header = ConfigStrings.txtPanelZone;
            hdrLocatioText.Header = ConfigStrings.txtZoneLoc;
            hdrLocal.Header = ConfigStrings.hdrIndex;
            hdrZoneNumber.Header = ConfigStrings.hdrNtwZone;
        }

        #endregion

        /// <summary>
        /// Removes the selected zone's network zone mapping through the view model. A zone whose
        /// NetworkZone is 0 has no mapping, so it is left alone.
        /// </summary>
        private void mnuRemoveNtwZ_Click(object sender, RoutedEventArgs e)
        {
            if (ZonesDataGrid.Items.Count != 0 && ZonesDataGrid.SelectedItem != null)
            {
                _zoneViewModel.CurrentZone = (Zone)ZonesDataGrid.SelectedItem;
                Zone currentZone = ZonesDataGrid.SelectedItem as Zone;             
                if (currentZone != null)
                {
                    if (currentZone.NetworkZone == 0)
                    {
                        return;
                    }
                    _zoneViewModel.RemoveNetworkZone(currentZone);
                }
            }
        }

        /// <summary>
        /// A new help content object is created on every toggle, and the viewer's visibility is
        /// copied from the view model.
        /// </summary>
        private void ToggleIntegratedHelp()
        {
            HelpContext.Content = new IntergratedHelp_Contents();
            HelpViewer.Visibility = _zoneViewModel.ShowIntegratedHelp;
            this.UpdateLayout();
        }

        #region zoomOut Popup
        private void zoomOutPopUp_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            zoomOutPopUp.IsOpen = false;
        }

        private void btnCloseZoomOut_Click(object sender, RoutedEventArgs e)
        {
            zoomOutPopUp.IsOpen = false;
        }

        /// <summary>
        /// Opens the all-network-zones popup, first saving pending edits and freeing network zones
        /// as the Save command does. LoadAllNetworkZones then runs whether or not the save
        /// succeeded.
        /// </summary>
        private void btnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            zoomOutPopUp.IsOpen = true;
            Mouse.OverrideCursor = Cursors.Wait;
            expZoneSettings.Focus();
            // FreeUpNtwZones is called here without a network-mode check, since the constructor
            // makes this button visible only in network mode.
            if (_zoneViewModel.SaveZoneConfig())
            {
               _zoneViewModel.FreeUpNtwZones();
                ZoneViewModel.ZonesHaveChanged = false;
                FirePanel.CurrentPanel.ZoneMapHasChanged = false;
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            Mouse.OverrideCursor = Cursors.Arrow;
            _zoneViewModel.LoadAllNetworkZones();
        }

        /// <summary>
        /// Sorts AllNtwZonesList by the clicked column and shows an up or down arrow template on
        /// its header. Any previously sorted header loses its arrow.
        /// </summary>
        private void AllNtwZonesList_Click(object sender, RoutedEventArgs e)
        {
           var headerClicked = e.OriginalSource as GridViewColumnHeader;
            System.ComponentModel.ListSortDirection direction;

            if (headerClicked != null)
            {
                // The padding header fills the space to the right of the last column and has no
                // column, so clicks on it are ignored.
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    if (!ReferenceEquals(headerClicked, _lastHeaderClicked))
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        direction = _lastDirection == ListSortDirection.Ascending ?
                                    ListSortDirection.Descending : ListSortDirection.Ascending;
                    }

                    // The column's binding path is used as the property path for sorting.
                    var columnBinding = ((Binding)headerClicked.Column.DisplayMemberBinding).Path.Path;
                    Sort(columnBinding, direction);

                    if (direction == ListSortDirection.Ascending)
                    {
                        headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    if (_lastHeaderClicked != null && !ReferenceEquals(_lastHeaderClicked, headerClicked))
                    {
                        _lastHeaderClicked.Column.HeaderTemplate = null;
                    }

                    _lastHeaderClicked = headerClicked;
                    _lastDirection = direction;
                }
            }
        }

        /// <summary>
        /// Replaces any existing sort with a single description on the default view of the list's
        /// ItemsSource. Other controls bound to the same collection's default view see the new
        /// order too.
        /// </summary>
        private void Sort(string header, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(AllNtwZonesList.ItemsSource);

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(header, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }


        /// <summary>
        /// Sorts DevicesList by the clicked column. The original source must be a
        /// GridViewColumnHeader or the cast throws, and the padding header, which has no column, is
        /// ignored.
        /// </summary>
        private void DevicesList_Click(object sender, RoutedEventArgs e)
        {
            var column = ((GridViewColumnHeader)e.OriginalSource).Column;
            if (column == null)
            {
                return;
            }
            // Remove arrow from previously sorted header  
            if (lastColumnSorted != null)
            {
                lastColumnSorted.HeaderTemplate = null;
            }

            var sorts = DevicesList.Items.SortDescriptions;
            ListSortDirection direction = GetSortDirection(sorts, column);
            RenderSort(sorts, column, direction);
        }

        /// <summary>
        /// A repeat click on the column that is sorted ascending gives descending; every other case
        /// gives ascending. sorts[0] exists whenever lastColumnSorted is set, because RenderSort
        /// adds a sort before it records the column.
        /// </summary>
        ListSortDirection GetSortDirection(SortDescriptionCollection sorts, GridViewColumn column)
        {
            if (column == lastColumnSorted)
            {
                // Sort last column clicked  
                if (sorts[0].Direction == ListSortDirection.Ascending)
                {
                    //apply reverse order  
                    return ListSortDirection.Descending;
                }
            }
            // Default sort order  
            return ListSortDirection.Ascending;
        }

        void RenderSort(SortDescriptionCollection sorts, GridViewColumn column, ListSortDirection direction)
        {
            // The resource key is "HeaderTemplate" plus the direction name, giving
            // HeaderTemplateAscending or HeaderTemplateDescending. FindResource throws if that
            // resource is missing.
            column.HeaderTemplate = (DataTemplate)DevicesList.FindResource("HeaderTemplate" + direction.ToString());
            Binding b = (column.DisplayMemberBinding as Binding);
            // A column without a Binding still gets the arrow template, but the sort is not
            // changed and lastColumnSorted is not updated.
            if (b != null)
            {
                sorts.Clear();
                sorts.Add(new System.ComponentModel.SortDescription(b.Path.Path, direction));
                lastColumnSorted = column;
            }
        }
        
        /// <summary>
        /// Any change to the search text walks the grid again and redraws the highlights in every
        /// cell reached.
        /// </summary>
        private void TxtSearch_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            FindControlItem(ZonesDataGrid);//takes care for all child items  
        }

        /// <summary>
        /// Walks the visual tree below obj depth-first and passes each DataGridCell it meets to
        /// HighlightText. Only cells that currently exist in the visual tree are reached.
        /// </summary>
        private void FindControlItem(DependencyObject obj)
        {
            int Children = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < Children; i++)
            {
                var controlItem = obj as DataGridCell;
                if (controlItem != null)
                {
                    HighlightText(controlItem);
                }
                FindControlItem(VisualTreeHelper.GetChild(obj, i));
            }
        }

        /// <summary>
        /// Rebuilds each TextBlock found under controlItem as a sequence of inlines, with matches
        /// of the search text on a light green background. An empty search puts the plain text back
        /// as a single inline.
        /// </summary>
        private void HighlightText(object controlItem)
        {
            if (controlItem != null)
            {
                if (controlItem is TextBlock)
                {
                    // The capture group makes Split keep the matched pieces in its output. With
                    // the search "a", the text "Hall A" splits into "H", "a", "ll ", "A" and "".
                    var regex = new Regex("(" + Regex.Escape(txtSearch.Text) + ")", RegexOptions.IgnoreCase);

                    var item = controlItem as TextBlock;
                    if (txtSearch.Text.Length == 0)
                    {
                        var temp = item.Text;
                        item.Inlines.Clear();
                        item.Inlines.Add(temp);
                    }
                    else
                    {
                        // Matching is case-insensitive, and the escaped search text is matched
                        // literally. Pieces that match become highlighted Runs and the rest are
                        // added as plain text.
                        var splitText = regex.Split(item.Text);
                        item.Inlines.Clear();

                        foreach (string s in splitText)
                        {
                            if (regex.Match(s).Success)
                            {
                                Run runx = new Run(s);
                                runx.Background = Brushes.LightGreen;
                                item.Inlines.Add(runx);
                            }
                            else
                            {
                                item.Inlines.Add(s);
                            }
                        }
                    }
                }
                else //look for textblock  
                {
                    int Children = VisualTreeHelper.GetChildrenCount(controlItem as DependencyObject);
                    for (int i = 0; i < Children; i++)
                    {
                        HighlightText(VisualTreeHelper.GetChild(controlItem as DependencyObject, i));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Marking the event handled keeps the key from reaching TextBoxNtwZone, so only the keys
        /// HandledKeyInput lets through can edit the network zone number.
        /// </summary>
        private void TextBoxNtwZone_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = HandledKeyInput(e);
        }

        /// <summary>
        /// <para></para>Ignore CapsLock, Ctrl, Enter, Tab, Escape, Shift and Backspace and Delete keys 
        /// </summary>
        /// <param name="e"></param>
        private bool HandledKeyInput(KeyEventArgs e)
        {
            bool handled;
          
            // This is true whenever Shift is held, whatever other modifiers are down.
            bool onlyShiftIsDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            List<Key> list = new List<Key>(){Key.Capital,Key.LeftCtrl, Key.RightCtrl,Key.Return, Key.Tab,
                Key.Escape,Key.LeftShift,  Key.RightShift,  Key.Back,  Key.Delete};

            // Top-row digits pass only without Shift, so Shift plus a digit, which types a symbol,
            // is blocked. Number pad digits pass in every case.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) && onlyShiftIsDown == false)
            {
                handled = false;
            }
            else if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                handled = false;
            }
            else if (list.Contains(e.Key))
            {
                handled = false;
            }
            else
            {
                // Every key not in the list above is swallowed, including arrow keys, Home, End
                // and letters.
                handled = true;
            }

            return handled;
        }

 
    }
}
