/*
 * Hosts the panel configuration page. It fills a set of tabs with editor controls that all share
 * one static PanelViewModel, and it handles routed commands for saving, printing, exporting and
 * importing .cfg files, authenticating, and exchanging configuration and logos with a panel
 * through PanelCommsManager. The constructor builds the tabs with whatever view model the static
 * field already holds. container_LoadCompleted later stores the view model passed as navigation
 * extra data and rebinds the tabs to it. Nine tabs load their content from XAML and bind straight
 * to the view model, while display filtering, maintenance info and the command key are controls
 * built in code, each with its own Context that is saved separately. Save, Send and Page_Unloaded
 * check those contexts' DataHasChanged flags together with the static PanelViewModel.NeedsSaving
 * flag before they persist or send anything.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Navigation;
using System.Windows.Markup;
using System.Reflection;
using System.Configuration;
using Microsoft.Win32;
using Microsoft.Windows.Controls;

using ControlMatrix;
using WpfConfigTool.Communications;
using WpfConfigTool.ViewModels;
using ItsPrintEngine.Control;
using ItsPrintEngine.Utils;
using WpfConfigTool.ZoneManager;
using WpfConfigTool.Model;
using WpfConfigTool.Model.Licensor;
using WpfConfigTool.Help;

namespace WpfConfigTool
{
    /// <summary>
    /// Interaction logic for PanelConfig.xaml
    /// </summary>
    public partial class PanelConfig : System.Windows.Controls.Page
    {
        #region Fields

        /// <summary>
        /// Static, so every instance of the page sees the same view model. It stays null until
        /// container_LoadCompleted stores the navigation extra data, and while it is null the
        /// constructor binds the tabs to null.
        /// </summary>
        static PanelViewModel _panelViewModel;
        /// <summary>
        /// True only while ReadPanelConfig runs LoadUserControls. During that call it makes
        /// LoadUserControls copy display filters, contact details and the access key from the view
        /// model into the freshly built controls.
        /// </summary>
        bool _importedFromConfigFiles = false;
        /// <summary>
        /// These three controls are created anew by LoadUserControls and container_LoadCompleted.
        /// Save, Send, Page_Unloaded and the tab selection handler reach into their Context
        /// objects, so the controls must exist before any of those handlers run.
        /// </summary>
        ModelView.MaintenanceInfoUC _maintenanceInfo;
        ModelView.DisplayFiltering _panelDisplayFiltering;
        ModelView.PanelCommandKeyUC _panelCommandKey;

        #endregion

        #region Application Commands 

        /// <summary>
        /// Static, so every instance of the page and any markup that refers to them share one
        /// instance of each command.
        /// </summary>
        public static RoutedCommand ExportPanelSettings = new RoutedCommand();
        public static RoutedCommand ImportPanelSettings = new RoutedCommand();
        public static RoutedCommand SavePanelConfig = new RoutedCommand();
        public static RoutedCommand PrintPanelConfig = new RoutedCommand();
        public static RoutedCommand AuthenticateCmd = new RoutedCommand();
        public static RoutedCommand SendCmd = new RoutedCommand();
        public static RoutedCommand ReceiveCmd = new RoutedCommand();
        public static RoutedCommand SendLogoCmd = new RoutedCommand();
        public static RoutedCommand ReloadDefaultLogoCmd = new RoutedCommand();
        public static RoutedCommand LaunchExternalHelp = new RoutedCommand();

        #endregion

        #region Class constructors

        /// <summary>
        /// Builds every tab immediately, using the static view model as it stands when the page is
        /// created.
        /// </summary>
        public PanelConfig()
        {
            InitializeComponent();

            // The status icons and tooltip change only when licensing reports a registration.
            // Otherwise the markup's own images stay.
            if (Licensing.IsRegistered())
            {
                int daysLeft = Licensing.GetNumberOfDaysLeft();
                BitmapImage bitmap = new BitmapImage();
                {
                    // Between BeginInit and EndInit the UriSource can be reassigned freely. Only
                    // the value present at EndInit is loaded, so the warning branch replaces the
                    // ok image before anything is read.
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri("/Images/ok.png", UriKind.Relative);
                    // Thirty or fewer days left switch to the warning icon: 30 days gives
                    // Warning.png, 31 gives ok.png.
                    if (daysLeft <= 30)
                    {
                        bitmap.UriSource = new Uri("/Images/Warning.png", UriKind.Relative);
                    }
                    bitmap.EndInit();
                }
                // The same bitmap instance is used as the source of both images.
                imgRegister.Source = bitmap;
                imgAuthorize.Source = bitmap;
                btnRegister.ToolTip = ConfigStrings.ttAuthenticated;
            }

            // Must follow InitializeComponent, because it writes to the named tab items that the
            // markup creates.
            LoadUserControls();

            LoadConfigStrings();
        }

        #endregion

        /// <summary>
        /// Rebuilds the content of every tab. Each of the nine XAML-backed tabs gets a new control
        /// from Application.LoadComponent, and both the tab and its content get _panelViewModel as
        /// DataContext. The as-casts are dereferenced at once, so a XAML root of another type
        /// throws NullReferenceException. The remaining three tabs get newly constructed controls.
        /// Each call discards the previous tab controls.
        /// </summary>
        private void LoadUserControls()
        {
            // Pass view model along to next page
            ProductSpecTab.DataContext = _panelViewModel;
            // LoadComponent parses the compiled XAML resource at this relative URI and returns a
            // new root object on every call.
            ProductSpecTab.Content = Application.LoadComponent(new System.Uri("ModelView/ProductSpec.xaml", System.UriKind.Relative));
            (ProductSpecTab.Content as ProductSpec).DataContext = _panelViewModel;        

            UEconfigTab.DataContext = _panelViewModel;
            UEconfigTab.Content = Application.LoadComponent(new System.Uri("Modelview/Options.xaml", System.UriKind.Relative));
            (UEconfigTab.Content as VdSCardOptions).DataContext = _panelViewModel;

            BaseCardTab.DataContext = _panelViewModel;
            BaseCardTab.Content = Application.LoadComponent(new System.Uri("Modelview/BaseCard.xaml", System.UriKind.Relative));
            (BaseCardTab.Content as ModelView.BaseCard).DataContext = _panelViewModel;

            AddOnCardsTab.DataContext = _panelViewModel;
            AddOnCardsTab.Content = Application.LoadComponent(new System.Uri("Modelview/AddOnCards.xaml", System.UriKind.Relative));
            (AddOnCardsTab.Content as ModelView.AddOnCards).DataContext = _panelViewModel;

            TODprgTab.DataContext = _panelViewModel;
            TODprgTab.Content = Application.LoadComponent(new System.Uri("Modelview/TimeOfDay.xaml", System.UriKind.Relative));
            (TODprgTab.Content as ModelView.TimeOfDay).DataContext = _panelViewModel;

            TvTab.DataContext = _panelViewModel;
            TvTab.Content = Application.LoadComponent(new System.Uri("Modelview/ToneAndVolumes.xaml", System.UriKind.Relative));
            (TvTab.Content as ModelView.ToneAndVolumes).DataContext = _panelViewModel;

            SoftKeyTab.DataContext = _panelViewModel;
            SoftKeyTab.Content = Application.LoadComponent(new System.Uri("Modelview/SoftKeyOptions.xaml", System.UriKind.Relative));
            (SoftKeyTab.Content as ModelView.SoftKeyOptions).DataContext = _panelViewModel;

            VopTab.DataContext = _panelViewModel;
            VopTab.Content = Application.LoadComponent(new System.Uri("Modelview/VopConfig.xaml", System.UriKind.Relative));
            (VopTab.Content as ModelView.VopConfig).DataContext = _panelViewModel;

            GasProfTab.DataContext = _panelViewModel;
            GasProfTab.Content = Application.LoadComponent(new System.Uri("Modelview/GasProfileSettings.xaml", System.UriKind.Relative));
            (GasProfTab.Content as ModelView.GasProfileSettings).DataContext = _panelViewModel;

            // New instances start from whatever their own constructors put into Context. Nothing
            // from the view model reaches them unless the flag below is set.
            _panelDisplayFiltering = new ModelView.DisplayFiltering();
            _maintenanceInfo = new ModelView.MaintenanceInfoUC();
            _panelCommandKey = new ModelView.PanelCommandKeyUC();
            // The loaders run before the controls become tab content, so their contexts are
            // already filled when the tabs are first laid out.
            if (_importedFromConfigFiles)
            {
                //the other tabs will be initialized also, cause they are not yet instantiated 
                LoadDisplayFiltersFromPanelViewModel();
                LoadMaintenanceInfoFromPanelViewModel();
                LoadPanelKeySecuritySettingsFromPanelViewModel();
            }
            DisplayFilteringTab.Content = _panelDisplayFiltering;
            // UpdateLayout forces a synchronous layout pass, so the newly assigned content is
            // measured and arranged now rather than on a later dispatcher pass.
            _panelDisplayFiltering.UpdateLayout();

            MaintenanceInfoTab.Content = _maintenanceInfo;
            _maintenanceInfo.UpdateLayout();

            PanelCommandKeyTab.Content = _panelCommandKey;
            PanelCommandKeyTab.UpdateLayout();

            // Static flag on the view model type, set only after every tab has been given content.
            PanelViewModel.ControlsLoaded = true;
        }

        /// <summary>
        /// Replaces the display filter list with the view model's filters. Every current filter's
        /// Id is queued in ListToDelete, the list is cleared, the new filters are appended and
        /// SaveAllFilters is called with the list in that state. With current filters of Id 3 and 5
        /// and two filters in the view model, ListToDelete gains 3 and 5 and the list ends with the
        /// two new filters. A null collection changes nothing. An empty one leaves the list empty
        /// with every old Id queued.
        /// </summary>
        private void LoadDisplayFiltersFromPanelViewModel()
        {
            if (_panelViewModel.PanelConfigurationDisplayFilters == null)
            {
                return;
            }
            // empty the existing
            foreach (DisplayFilter existingFilter in _panelDisplayFiltering.Context.FiltersList)
            {
                _panelDisplayFiltering.Context.ListToDelete.Add(existingFilter.Id);
            }
            _panelDisplayFiltering.Context.FiltersList.Clear();
            // add the new ones
            foreach (DisplayFilter newFilter in _panelViewModel.PanelConfigurationDisplayFilters)
            {
                _panelDisplayFiltering.Context.FiltersList.Add(newFilter);
            }
            _panelDisplayFiltering.Context.SaveAllFilters();
        }

        /// <summary>
        /// Swaps in the view model's contact details as the maintenance control's model. When they
        /// are null, the control keeps what its constructor loaded.
        /// </summary>
        private void LoadMaintenanceInfoFromPanelViewModel()
        {
            if (_panelViewModel.PanelContactDetails == null)
            {
                return;
            }
            _maintenanceInfo.Context.Model = _panelViewModel.PanelContactDetails;
        }

        /// <summary>
        /// The key is copied only when present, but ToggleValidationSummary runs whenever the
        /// security object exists, even with a null key. A null security object changes nothing.
        /// </summary>
        private void LoadPanelKeySecuritySettingsFromPanelViewModel()
        {
            if (_panelViewModel.PanelAccessKeySecurity != null)
            {
                if (_panelViewModel.PanelAccessKeySecurity.PanelAccessKey != null)
                {
                    _panelCommandKey.Context.PanelAccessKey = _panelViewModel.PanelAccessKeySecurity.PanelAccessKey;
                }
                _panelCommandKey.Context.ToggleValidationSummary();
            }
        }

        // Called when the application navigates with extra data.
        public void container_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Labels are refreshed on every completed navigation, including one without extra
            // data.
            LoadConfigStrings();

            if (e.ExtraData != null)
            {
                // The cast throws InvalidCastException if extra data of another type arrives. The
                // value becomes the shared static view model for every page instance. The nine
                // XAML tab controls are only rebound here, not reloaded, while the three
                // code-built controls are recreated below.
                _panelViewModel = (PanelViewModel)e.ExtraData;

                ProductSpecTab.DataContext = _panelViewModel;
                (ProductSpecTab.Content as ProductSpec).DataContext = _panelViewModel;

                UEconfigTab.DataContext = _panelViewModel;
                (UEconfigTab.Content as VdSCardOptions).DataContext = _panelViewModel;

                (AddOnCardsTab.Content as ModelView.AddOnCards).DataContext = _panelViewModel;

                (BaseCardTab.Content as ModelView.BaseCard).DataContext = _panelViewModel;

                (TvTab.Content as ModelView.ToneAndVolumes).DataContext = _panelViewModel;

                (TODprgTab.Content as ModelView.TimeOfDay).DataContext = _panelViewModel;

                (SoftKeyTab.Content as ModelView.SoftKeyOptions).DataContext = _panelViewModel;

                (VopTab.Content as ModelView.VopConfig).DataContext = _panelViewModel;

                (GasProfTab.Content as ModelView.GasProfileSettings).DataContext = _panelViewModel;

                _panelDisplayFiltering = new ModelView.DisplayFiltering();
                _maintenanceInfo = new ModelView.MaintenanceInfoUC();
                _panelCommandKey = new ModelView.PanelCommandKeyUC();
                // Besides an import, the static ReadNewConfig flag on the view model type also
                // triggers copying filters, contact details and the access key into the new
                // controls.
                if (_importedFromConfigFiles || PanelViewModel.ReadNewConfig)
                {
                    //the other tabs will be initialized also, cause they are not yet instantiated 
                    LoadDisplayFiltersFromPanelViewModel();
                    LoadMaintenanceInfoFromPanelViewModel();
                    LoadPanelKeySecuritySettingsFromPanelViewModel();
                }
                DisplayFilteringTab.Content = _panelDisplayFiltering;
                _panelDisplayFiltering.UpdateLayout();

                MaintenanceInfoTab.Content = _maintenanceInfo;
                _maintenanceInfo.UpdateLayout();

                PanelCommandKeyTab.Content = _panelCommandKey;
                PanelCommandKeyTab.UpdateLayout();

                PanelViewModel.ControlsLoaded = true;
                // ReadNewConfig is cleared only after the copy above has used it, so later
                // navigations rebind without reloading those values.
                if (PanelViewModel.ReadNewConfig)
                {
                    ProductSpecTab.Focus();
                    PanelViewModel.ReadNewConfig = false;
                }
            }
        }

        /// <summary>
        /// Copies texts from ConfigStrings into the menu headers, link texts, button tooltips and
        /// the nine XAML tab headers. The three code-built tabs get no header here.
        /// </summary>
        public void LoadConfigStrings()
        {
            mnuFile.Header = ConfigStrings.mnuFile;
            Save.Header = ConfigStrings.ttSave;
            Print.Header = ConfigStrings.ttPrint;
            Help.Header = ConfigStrings.ttHelp;
            mnuComms.Header = ConfigStrings.mnuComms;
            mnuReceive.Header = ConfigStrings.mnuReceive;
            mnuSend.Header = ConfigStrings.mnuSend;
            mnuAuthorize.Header = ConfigStrings.mnuAuthorize;
            mnuExtData.Header = ConfigStrings.mnuExtData;
            ImportLoopCfg.Header = ConfigStrings.ImportLoopCfg;
            ExportLoopCfg.Header = ConfigStrings.ExportLoopCfg;
            
            linkLoopView.Text = ConfigStrings.linkLoopView;
            linkPrjView.Text = ConfigStrings.linkPrjView;
            linkZoneView.Text = ConfigStrings.linkZoneView;

            btnSave.ToolTip = ConfigStrings.menuSaveDb;
            btnPrint.ToolTip = ConfigStrings.ttPrint;
            btnSend.ToolTip = ConfigStrings.ttSend;
            btnReceive.ToolTip = ConfigStrings.ttReceive;
            btnRegister.ToolTip = ConfigStrings.ttAuthenticate;
            btnCbeEditor.ToolTip = ConfigStrings.ttCEeditor;
            btnHelp.ToolTip = ConfigStrings.ttHelp;
            
            ProductSpecTab.Header = ConfigStrings.ProductSpecTab;
            BaseCardTab.Header = ConfigStrings.BaseCardTab;
            UEconfigTab.Header = ConfigStrings.UEconfigTab;
            AddOnCardsTab.Header = ConfigStrings.AddOnCardsTab;
            SoftKeyTab.Header = ConfigStrings.SoftKeyTab;
            TODprgTab.Header = ConfigStrings.TODprgTab;
            TvTab.Header = ConfigStrings.TvTab;
            VopTab.Header = ConfigStrings.txtVirtualOutputs;
            GasProfTab.Header = ConfigStrings.txtGasProfiles;
        }

        private void CommandBinding_CanExecute_ExportConfigFiles(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_ExportConfigFiles(object sender, ExecutedRoutedEventArgs e)
        {
            // Moving focus to the first tab takes it off whichever editor had it, so any binding
            // that updates its source on LostFocus commits before the files are written.
            ProductSpecTab.Focus();
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();

            folderDialog.Description = ConfigStrings.msgSelectCfgFolder;

            // Reads the folder kept in AppDomain data under DataDirectory. When that is missing or
            // empty, the dialog starts at the parent of the folder holding the executing assembly:
            // an assembly in C:\App\bin starts the dialog at C:\App.
            string dataDirectory = (string)AppDomain.CurrentDomain.GetData("DataDirectory");

            if (string.IsNullOrEmpty(dataDirectory))
            {
                // Gets the current assembly
                FileInfo localExecutionInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                // Get the folder that's in
                DirectoryInfo solutionFolder = localExecutionInfo.Directory.Parent;
                folderDialog.SelectedPath = solutionFolder.FullName;
            }
            else
            {
                folderDialog.SelectedPath = dataDirectory;
            }

            // Cancelling the dialog leaves DataDirectory and every file untouched.
            if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string database_path = folderDialog.SelectedPath;

            // Stored back into AppDomain data, so the next export or import dialog opens at the
            // chosen folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", database_path);//for future load

            // The folder name is Backup followed by day, month and year, with no padding or
            // separators. Day 7 of month 11 gives Backup711 followed by the four-digit year. The
            // folder sits inside the chosen folder.
            string backupPath = database_path + "\\Backup" + DateTime.Today.Day.ToString() + DateTime.Today.Month.ToString() + DateTime.Today.Year.ToString();
            {
                try
                {
                    // Every top-level .cfg already in the folder is copied into the backup before
                    // CreateConfigFiles writes there. The backup folder is created only when at
                    // least one .cfg exists, and copies already in it are overwritten.
                    string[] fileNames = Directory.GetFiles(database_path, "*.cfg");
                    {
                        foreach (string s in fileNames)
                        {
                            string name = Path.GetFileName(s);
                            try
                            {
                                if (!Directory.Exists(backupPath))
                                {
                                    Directory.CreateDirectory(backupPath);
                                }
                                File.Copy(Path.Combine(database_path, name), Path.Combine(backupPath, name), true);
                            }
                            catch (System.IO.IOException iox)
                            {
                                // An IOException on one file is shown, and the loop moves on to
                                // the next file.
                                System.Windows.MessageBox.Show(iox.Message);
                            }
                        }
                        // The backup folder may already exist from an earlier export on the same
                        // day, so the message also requires files found in this run.
                        if (Directory.Exists(backupPath) && fileNames.Length != 0)
                        {
                            string msg = ConfigStrings.msgConfigFilesExist + Environment.NewLine + string.Format(ConfigStrings.msgMovedToFolder, backupPath);
                            string title = ConfigStrings.txtExportCfgFiles;
                            Microsoft.Windows.Controls.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Information);
                            this.UpdateLayout();
                        }
                    }
                }
                catch (DirectoryNotFoundException dirEx)
                {
                    // The error is only shown. Execution continues below, and the export is still
                    // attempted.
                    Microsoft.Windows.Controls.MessageBox.Show(dirEx.Message);
                }
            }

            Mouse.OverrideCursor = Cursors.Wait;
            // Export passes the literal 1.07 as the version argument, whereas Send passes the
            // version reported by the connected panel.
            bool configExported = _panelViewModel.CreateConfigFiles(database_path, 1.07);
            Mouse.OverrideCursor = Cursors.Arrow;
            if (configExported)
            {
                string msg = ConfigStrings.msgFilesCreatedOk + Environment.NewLine + string.Format(ConfigStrings.msgFolderParam, database_path);
                string title = ConfigStrings.txtExportCfgFiles;
                Microsoft.Windows.Controls.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Information);
                this.UpdateLayout();
                // Static flag, set only when CreateConfigFiles reports success.
                PanelViewModel.PanelCfgExported = true;
            }
        }

        private void CommandBinding_CanExecute_ImportConfigFiles(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_ImportConfigFiles(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();

            folderDialog.Description = ConfigStrings.msgImportFolder;

            // Starting folder follows the same rule as export: DataDirectory if set, otherwise the
            // parent of the assembly's folder.
            string dataDirectory = (string)AppDomain.CurrentDomain.GetData("DataDirectory");// returns the pathname

            if (string.IsNullOrEmpty(dataDirectory))
            {
                // Gets the current assembly
                FileInfo localExecutionInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                // Get the folder that's in
                DirectoryInfo solutionFolder = localExecutionInfo.Directory.Parent;
                folderDialog.SelectedPath = solutionFolder.FullName;
            }
            else
            {
                folderDialog.SelectedPath = dataDirectory;
            }

            if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string database_path = folderDialog.SelectedPath;

            AppDomain.CurrentDomain.SetData("DataDirectory", database_path);//for future load

            try
            {
                bool readOk = false;
                // Only top-level .cfg files are considered. An empty result shows a message and
                // stops before anything is read.
                string[] fileNames = Directory.GetFiles(database_path, "*.cfg");
                if (fileNames.GetLength(0) == 0)
                {
                    Microsoft.Windows.Controls.MessageBox.Show(string.Format(ConfigStrings.msgCfgNotFoundAt, database_path));
                    this.UpdateLayout();
                    return;
                }
                Mouse.OverrideCursor = Cursors.Wait;
                // Files whose names fail IsValidConfigFilename are skipped. readOk holds only the
                // result of the last file read, so when no name is valid it stays false and the
                // tabs are not rebuilt.
                foreach (string s in fileNames)
                {
                    string name = Path.GetFileName(s);
                    if (_panelViewModel.IsValidConfigFilename(name))
                    {
                        readOk = _panelViewModel.ReadConfigFiles(s, false);
                        // The first failed read clears the change flags on the panel, loop and
                        // zone view models and the UseConfigData flags on the current panel, then
                        // ends the loop, leaving the later files unread.
                        if (!readOk)
                        {
                            PanelViewModel.NeedsSaving = false;
                            LoopVM.LoopHasChanged = false;
                            ZoneViewModel.ZonesHaveChanged = false;
                            FirePanel.CurrentPanel.ConfigData.UseConfigData = false;
                            FirePanel.CurrentPanel.ConfigData.UseConfigDataMaintInfo = false;
                            FirePanel.CurrentPanel.ConfigData.UseConfigData_Ce = false;
                            FirePanel.CurrentPanel.ConfigData.UseConfigData_Z = false;
                            break;
                        }
                    }
                }
                Mouse.OverrideCursor = Cursors.Arrow;
                // After a successful read the tabs are rebuilt, and NeedsSaving is set, so the
                // imported data counts as unsaved until Save runs.
                if (readOk)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    LoadUserControls();
                    Mouse.OverrideCursor = Cursors.Arrow;
                    PanelViewModel.NeedsSaving = true;
                    this.UpdateLayout();
                }
            }
            catch (DirectoryNotFoundException dirEx)
            {
                Microsoft.Windows.Controls.MessageBox.Show(dirEx.Message);
            }
        }

        private void CommandBinding_CanExecute_SavePanelConfig(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_SavePanelConfig(object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // Focus moves off the current editor first, as in export, so LostFocus bindings commit
            // before saving.
            ProductSpecTab.Focus();
            // The two code-built contexts are saved before the panel config, whatever its outcome.
            // Display filters are saved, and the confirmation shown, only when SavePanelConfig
            // returns true.
            _maintenanceInfo.Context.Save();
            _panelCommandKey.Context.Save();
            if (_panelViewModel.SavePanelConfig())
            {
                _panelDisplayFiltering.Context.SaveAllFilters();
                Mouse.OverrideCursor = Cursors.Arrow;
                Microsoft.Windows.Controls.MessageBox.Show(Application.Current.MainWindow, ConfigStrings.msgConfigSavedOk);
                this.UpdateLayout();
            }
            // Reset again, so the wait cursor also clears when SavePanelConfig returns false.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CommandBinding_CanExecute_Close(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            // Ends the whole application, not only this page.
            Application.Current.Shutdown();
        }

        private void CommandBinding_CanExecute_Print(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute defaults to false, so printing stays disabled until a view model has
            // arrived.
            if (_panelViewModel != null)
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_Print(object sender, ExecutedRoutedEventArgs e)
        {
            DataTable dataTable = _panelViewModel.CreatePanelDetailsTable();
            // One width per column: two columns of 350 each.
            List<double> columnWidths = new List<double> { 350.0, 350.0 };
            // Create a "deep" clone of the header
            string xaml = XamlWriter.Save(new ControlMatrix.HeaderTemplate());
            // Build the document footer
            string filePath = ConfigurationManager.AppSettings["ConnectionString"];
            // The footer shows the connection string from "Data Source=" onward: "Provider=P;Data
            // Source=C:\db\cfg.sdf" gives "Data Source=C:\db\cfg.sdf". Without that text, IndexOf
            // returns -1 and Substring throws ArgumentOutOfRangeException. A missing setting makes
            // filePath null, and IndexOf then throws NullReferenceException.
            int index = filePath.IndexOf("Data Source=");
            string fileName = filePath.Substring(index);
            string footer = string.Format(ConfigStrings.txtFooter, fileName, _panelViewModel.GetCurrentPanel().Description);
            // Networked panels get their address appended to the footer text.
            if (_panelViewModel.GetCurrentPanel().IsNetworked)
            {
                footer += string.Format(ConfigStrings.txtFooterNtw, _panelViewModel.GetCurrentPanel().Address);
            }
            // The current UI culture name is handed to the print engine along with the table,
            // header XAML, footer and title.
            IPrintControl printCtrl = PrintControlFactory.Create(dataTable, columnWidths, xaml, footer, ConfigStrings.txtPanelConfigDetails, Thread.CurrentThread.CurrentUICulture.Name);
            printCtrl.ShowPrintPreview();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // Each code-built control is saved only when its context reports changes. Then the
            // panel config is saved when NeedsSaving is set or the current panel's PanelID is 0.
            if (_maintenanceInfo.Context.DataHasChanged)
            {
                _maintenanceInfo.Context.Save();
            }
            if (_panelCommandKey.Context.DataHasChanged)
            {
                _panelCommandKey.Context.Save();
            }
            if (_panelDisplayFiltering.Context.DataHasChanged)
            {
                _panelDisplayFiltering.Context.SaveAllFilters();
            }
            Mouse.OverrideCursor = Cursors.Arrow;
            if (_panelViewModel.GetCurrentPanel().PanelID == 0 || PanelViewModel.NeedsSaving)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                _panelViewModel.SavePanelConfig();
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        private void CommandBinding_CanExecute_Help(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Help(object sender, ExecutedRoutedEventArgs e)
        {
            // Without a view model there is no visibility to toggle, so the command does nothing.
            if (_panelViewModel == null)
            {
                return;
            }

            // Flips between Visible and Collapsed. Any other value, such as Hidden, becomes
            // Visible.
            _panelViewModel.ShowIntegratedHelp = (_panelViewModel.ShowIntegratedHelp == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;

            ToggleIntegratedHelp();
        }

        private void CommandBinding_CanExecute_LaunchExternalHelp(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when Help\Configurer Help.pdf exists beside the executing assembly. The
            // file check runs each time WPF requeries command state.
            string dataDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string filePath = Path.Combine(dataDirectory, "Help\\Configurer Help.pdf");
            e.CanExecute = File.Exists(filePath);
        }

        private void CommandBinding_Executed_LaunchExternalHelp(object sender, ExecutedRoutedEventArgs e)
        {
            string dataDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string filePath = Path.Combine(dataDirectory, "Help\\Configurer Help.pdf");

            // The path names a document rather than a program, so Start relies on shell execute to
            // open it with the application associated with PDF files.
            var psi = new ProcessStartInfo(filePath);

            Process proc = new Process();
            {
                proc.StartInfo = psi;
                proc.Start();
            }
        }

        private void ToggleIntegratedHelp()
        {
            // A new help content control is created on every toggle, including when the viewer is
            // being hidden.
            HelpContext.Content = new IntergratedHelp_Contents();
            this.HelpViewer.Visibility = _panelViewModel.ShowIntegratedHelp;
            this.UpdateLayout();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // FindName searches the toolbar's applied template for the named part. It returns null
            // when the template has no such part, and then nothing is hidden.
            FrameworkElement resizeGrip = panelTB.Template.FindName("OverflowGrid", panelTB) as FrameworkElement;
            if (resizeGrip != null)
            {
                resizeGrip.Visibility = Visibility.Collapsed;
            }
        }

        private void CommandBinding_CanExecute_AuthenticateCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_AuthenticateCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // The UI cultures "es" and "nl" return at once. Send, SendLogo and ReloadDefaultLogo
            // skip their licence check for the same two cultures.
            string selectedLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            if (selectedLanguage.Equals("es") || selectedLanguage.Equals("nl"))
            {
                return;
            }

            bool registrationRequested = false;

            // A registered user is asked whether to re-authenticate, with the days left in the
            // message. Only Yes opens the dialog; No and Cancel end the command with nothing
            // changed.
            if (Licensing.IsRegistered())
            {
                string msg = string.Format(ConfigStrings.msgReAuthenticate, Licensing.GetNumberOfDaysLeft());
                string title = ConfigStrings.txtAuthentication;
                if (Microsoft.Windows.Controls.MessageBox.Show(msg, title, MessageBoxButton.YesNoCancel) == MessageBoxResult.Yes)
                {
                    registrationRequested = true;
                }
            }

            // The non-short-circuit | evaluates both operands, so IsRegistered is called again.
            // The dialog opens for an unregistered user or after an accepted re-authentication.
            if (!Licensing.IsRegistered() | registrationRequested)
            {
                ModelView.AuthenticationDialog authenticationDialog = new ModelView.AuthenticationDialog();
                authenticationDialog.ShowDialog();

                // DialogResult is a bool?, so only an explicit true updates the icons. The ok icon
                // is used whatever the days left, unlike in the constructor.
                if (authenticationDialog.DialogResult == true)
                {
                    BitmapImage bitmap = new BitmapImage();
                    {
                        bitmap.BeginInit();
                        bitmap.UriSource = new Uri("/Images/ok.png", UriKind.Relative);
                        bitmap.EndInit();
                    }
                    imgRegister.Source = bitmap;
                    imgAuthorize.Source = bitmap;
                    btnRegister.ToolTip = ConfigStrings.ttAuthenticated;
                }
            }
        }

        private void CommandBinding_CanExecute_Receive(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Receive(object sender, ExecutedRoutedEventArgs e)
        {
            ReadPanelConfig();
        }

        private void ReadPanelConfig()
        {
            // Nothing changes unless ReadCfgFromPanel returns true. The flag brackets
            // LoadUserControls, so only this rebuild copies the received values into the
            // code-built controls, and the configuration is saved right after.
            if (_panelViewModel.ReadCfgFromPanel())
            {
                Mouse.OverrideCursor = Cursors.Wait;
                _importedFromConfigFiles = true;//flag
                ProductSpecTab.Focus();
                // Force a re-evaluation of the bindings 
                // to force an update on the panel count
                // to avoid the validation error check at the end of the method
                LoadUserControls();
                this.UpdateLayout();
                this.UpdateLayout();
                _importedFromConfigFiles = false;
                Mouse.OverrideCursor = Cursors.Arrow;
                _panelViewModel.SavePanelConfig();
            }
        }

        private void CommandBinding_CanExecute_Send(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Send(object sender, ExecutedRoutedEventArgs e)
        {
            // Unregistered users are blocked, except under the "es" and "nl" UI cultures, where
            // the check is skipped.
            if (!Licensing.IsRegistered() &&
                !Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("es") &&
                !Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("nl"))
            {
                string msg = ConfigStrings.msgAuthenticationReq;
                string title = ConfigStrings.txtAuthentication;
                Microsoft.Windows.Controls.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Zone data is validated before anything else. Network zones are always checked; local
            // zones are checked only with German settings. A failed check returns without any
            // message from this method.
            if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
            {
                NetworkZoneManager ntZoneManager = new NetworkZoneManager(FirePanel.CurrentPanel.PanelSettings.UseGermanSettings);
                if (!ntZoneManager.IsDataValid())
                {
                    return;
                }
            }
            else
            {
                if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
                {
                    LocalZoneManager lclZoneManager = new LocalZoneManager();
                    if (!lclZoneManager.IsDataValid())
                    {
                        return;
                    }
                }
            }
            //the code below is executed only if the above checks are done first
            if (_maintenanceInfo.Context.DataHasChanged)
            {
                // Changes still pending in any of the three code-built controls mark the panel as
                // unsaved, which blocks the send below until the user saves.
                PanelViewModel.NeedsSaving = true;
            }
            if (_panelDisplayFiltering.Context.DataHasChanged)
            {
                PanelViewModel.NeedsSaving = true;
            }
            if (_panelCommandKey.Context.DataHasChanged)
            {
                PanelViewModel.NeedsSaving = true;
            }
            if (PanelViewModel.NeedsSaving)
            {
                string msg = ConfigStrings.msgPlsSaveBefore;
                string title = ConfigStrings.txtUnsaved;
                Microsoft.Windows.Controls.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Get send path
            string sendFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Send";
            // The Send folder beside the assembly is created on demand, and its .cfg files are
            // deleted at the end of the command.
            if (!Directory.Exists(sendFolder))
            {
                Directory.CreateDirectory(sendFolder);
            }
            PanelCommsManager commsManager = new PanelCommsManager();
            string response = String.Empty;
            // ConnectToPanel fills response by ref. The same response is later handed to the
            // compatibility check and to DoSendConfig.
            if (commsManager.ConnectToPanel(ref response) == CommunicationDialogResult.Yes)
            {
                // 1.05 is only the starting value. GetPanelVersion overwrites it when it succeeds.
                double answer = 1.05;
                if (commsManager.GetPanelVersion(ref answer))
                {
                    // Accepted versions run from 1.05 to 1.21 inclusive: 1.21 passes, while 1.22
                    // and 1.04 are rejected. These returns come before any file is written in this
                    // call.
                    if (answer < 1.05 || answer > 1.21)
                    {
                        System.Windows.MessageBox.Show(string.Format("The panel returned the following version number : {0}\n This version number is not recognised by the tool!", answer));
                        return;
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("The panel did not return its version number.\n Sorry, but you can't proceed sending the configuration.");
                    return;
                }

                // Only a compatible configuration gets the version fields stored and files
                // created. Otherwise the command goes straight to the cleanup below.
                if (_panelViewModel.IsConfigCompatibleWithPanel(response, answer))
                {
                    FirePanel.CurrentPanel.PanelVer = answer;

                    // Formatted with two decimals for display: 1.2 shows as "1.20".
                    FirePanel.CurrentPanel.PanelVerDisplay = string.Format("{0:0.00}", answer);

                    FirePanel.CurrentPanel.PanelVerInfo = commsManager.GetDetailedVersionInfo();

                    // Files are generated in the Send folder for the version the panel reported,
                    // unlike export's fixed argument, and are sent only if creation succeeds.
                    Mouse.OverrideCursor = Cursors.Wait;

                    // Create the files
                    bool configExported = _panelViewModel.CreateConfigFiles(sendFolder, answer);
                    Mouse.OverrideCursor = Cursors.Arrow;
                    if (configExported)
                    {
                        // Send files to panel
                        commsManager.DoSendConfig(response, sendFolder);
                    }
                }
            }

            // Delete any leftover config files
            if (Directory.Exists(sendFolder))
            {
                // Runs whether or not the connection, compatibility check or send succeeded, so no
                // .cfg file, from this send or earlier, stays in the Send folder.
                string[] fileNames = System.IO.Directory.GetFiles(sendFolder, "*.cfg");

                foreach (string fileName in fileNames)
                {
                    File.Delete(fileName);
                }
            }
        }

        private void btnCbeEditor_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // Focus moves off the current editor before the save, as in the other save paths.
            ProductSpecTab.Focus();

            // If anything has changed, save to database
            if (PanelViewModel.NeedsSaving == true)
            {
                _panelViewModel.SavePanelConfig();
                PanelViewModel.NeedsSaving = false;
            }

            Mouse.OverrideCursor = Cursors.Arrow;

            // Open control matrix manager
            ControlMatrixManager controlMatrixManager =
                new ControlMatrixManager(
                        ConfigurationManager.AppSettings["ConnectionString"],
                        FirePanel.CurrentPanel.PanelID,
                        FirePanel.CurrentPanel.NetworkType,
                        FirePanel.CurrentPanel.PanelSettings.UseNetworkZones);

            // Display control matrix
            controlMatrixManager.DisplayControlMatrix(Thread.CurrentThread.CurrentUICulture.Name);

            // After DisplayControlMatrix returns, the current panel's TOD programs are reloaded by
            // PanelID and network type, and the tabs are rebuilt so the page reads those programs
            // afresh.
            FirePanel.CurrentPanel.TODPrograms =
                FirePanel.CurrentPanel.LoadTODPrograms(
                        FirePanel.CurrentPanel.PanelID,
                        FirePanel.CurrentPanel.NetworkType);

            Mouse.OverrideCursor = Cursors.Wait;
            LoadUserControls();
            Mouse.OverrideCursor = Cursors.Arrow;
            this.UpdateLayout();
        }

        private void CommandBinding_CanExecute_SendLogoCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_SendLogoCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Same licence gate as Send: unregistered users are stopped unless the UI culture is
            // "es" or "nl".
            if (!Licensing.IsRegistered() &&
                !Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("es") &&
                !Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("nl"))
            {
                string msg = ConfigStrings.msgAuthenticationReq;
                string title = ConfigStrings.txtAuthentication;
                Microsoft.Windows.Controls.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            {
                // The dialog starts at C:\, and RestoreDirectory puts the process's current
                // directory back after the dialog closes.
                openFileDialog.InitialDirectory = @"c:\";
                openFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";
                openFileDialog.FilterIndex = 2;
                openFileDialog.RestoreDirectory = true;
            }

            // ShowDialog returns a bool? here, and only an explicit true continues.
            if (openFileDialog.ShowDialog() == true)
            {
                if (File.Exists(openFileDialog.FileName))
                {
                    // The connection is attempted only after DoConvertLogo reports success. A
                    // failed conversion ends the command without a message from this method.
                    if (_panelViewModel.DoConvertLogo(openFileDialog.FileName))
                    {
                        PanelCommsManager commsManager = new PanelCommsManager();
                        string response = String.Empty;
                        if (commsManager.ConnectToPanel(ref response) == CommunicationDialogResult.Yes)
                        {
                            commsManager.DoSendLogo(response);
                        }
                        else
                        {
                            // Shown whenever the connection attempt returns anything other than
                            // Yes.
                            Microsoft.Windows.Controls.MessageBox.Show(ConfigStrings.msgNotResp, ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }
        }

        private void CommandBinding_Executed_ReloadDefaultLogoCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Same licence gate as Send and SendLogo.
            if (!Licensing.IsRegistered() &&
                !Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("es") &&
                !Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals("nl"))
            {
                string msg = ConfigStrings.msgAuthenticationReq;
                string title = ConfigStrings.txtAuthentication;
                Microsoft.Windows.Controls.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // No file is chosen here. After a successful connection the panel is only asked to
            // reload its default logo, using the connection response.
            PanelCommsManager commsManager = new PanelCommsManager();
            string response = String.Empty;
            if (commsManager.ConnectToPanel(ref response) == CommunicationDialogResult.Yes)
            {
                commsManager.DoReloadDefaultLogo(response);
            }
            else
            {
                Microsoft.Windows.Controls.MessageBox.Show(ConfigStrings.msgNotResp, ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Hovering underlines the link and sets an application-wide hand cursor through
        /// Mouse.OverrideCursor. The matching MouseLeave removes the underline and sets the
        /// override to Arrow rather than clearing it. The handlers below follow the same pattern.
        /// </summary>
        private void hplLoopView_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hplLoopView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void hplLoopView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hplLoopView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void hplzoneView_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hplzoneView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void hplzoneView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hplzoneView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Hyperlink_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hplPanelView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Hyperlink_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hplPanelView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void hplProjectView_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hplProjectView.TextDecorations = TextDecorations.Underline;
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void hplProjectView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hplProjectView.TextDecorations = null;
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void PanelTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selectors nested inside the tabs also reach this
            // handler; the TabControl check skips those of other types. The null checks cover
            // events raised before the named tabs are assigned.
            TabControl tabControl = e.Source as TabControl;
            if (tabControl == null)
            {
                return;
            }
            if (ProductSpecTab == null)
            {
                return;
            }
            if (DisplayFilteringTab == null)
            {
                return;
            }
            // Work is done only when the display filtering tab is the selected one.
            if (!DisplayFilteringTab.IsSelected)
            {
                return;
            }
            // Direct casts: both tabs must already hold the controls that LoadUserControls puts
            // there, or an InvalidCastException is thrown.
            ProductSpec productSpecUC = (ProductSpec)ProductSpecTab.Content;
            ModelView.DisplayFiltering displayFilteringUC = (ModelView.DisplayFiltering)DisplayFilteringTab.Content;
            bool useNtwZones;
            // IsChecked is a bool?, so its text is "True", "False" or empty for null, and TryParse
            // turns the empty text into false. A checked box gives "True", so useNtwZones becomes
            // true.
            bool.TryParse(productSpecUC.chkbUseNtwZones.IsChecked.ToString(), out useNtwZones);
            displayFilteringUC.Context.UseNetworkZones = useNtwZones;
            DisplayFilteringTab.UpdateLayout();
        }
    }
}
