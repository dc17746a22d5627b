/*
 * Handles the ribbon commands of the cause-and-effect editor: choosing delays, saving rules,
 * exporting to an XLS workbook, exporting and importing .cfg files, and adding input or output
 * conditions from the selected device, channel or cell. Each command has a CanExecute handler and
 * an Executed handler. The CanExecute handler reads the selected row of CbeRulesGrid and selection
 * flags such as DeviceSelected. The Executed handler builds an InputRule or OutputRule and passes
 * it, with the row index, to _ruleVM. The row index is read before each view model call and
 * written back afterwards, so the edited rule stays selected. Export and import store the chosen
 * folder in the AppDomain "DataDirectory" slot, and the next export or import offers that folder
 * first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Win32;
using ControlMatrix.Model;
using ControlMatrix.ViewModels;
using System.Windows.Controls.Ribbon;

namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for CauseAndEffectEditor.xaml
    /// </summary>
    public partial class CauseAndEffectEditor : RibbonWindow
    {
        #region CE Editor Event Handlers
        /// <summary>
        /// This routed command will be executed when Unit Delay menu item is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbDelays_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecuteRoutedEventArgs.CanExecute starts as false, so every early return in these
            // handlers leaves the command disabled. This guard covers requeries that run before
            // the grid exists.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            // With no selected row, the combo is disabled and the method returns before the
            // removal step at the end. An empty selection therefore never clears delays.
            if (index == -1)
            {
                this.cmbDelays.IsEnabled = false;
                return;
            }

            // Delays are offered only when the row has a valid input and the view model reports
            // that the input accepts a delay. The combo's enabled state mirrors the command result
            // so the two stay in step.
            if (_ruleVM.IsValidInput(index))
            {
                e.CanExecute = _ruleVM.IsDelayApplicable(index);
                this.cmbDelays.IsEnabled = e.CanExecute;
            }
            else
            {
                this.cmbDelays.IsEnabled = false;
            }

            // Whenever the combo ends up disabled for a real row, any delays on that row are
            // removed. Because WPF requeries CanExecute repeatedly, RemoveDelays is called again
            // on each requery while the row stays unsuitable.
            if (!this.cmbDelays.IsEnabled)
            {
                _ruleVM.RemoveDelays(index);
                // Focus returns to the grid and the same row is reselected after the view model
                // has changed it.
                CbeRulesGrid.Focus();
                CbeRulesGrid.SelectedIndex = index;
            }
        }

        /// <summary>
        /// This routed command will be executed when any delay menu item in the gallery
        /// is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbgDelays_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Any sender that is not a RibbonGallery is ignored.
            RibbonGallery delayGallery = sender as RibbonGallery;

            if (delayGallery != null)
            {
                // The delay is read only when the gallery has a highlighted item. Without one, the
                // selection change is ignored.
                if (delayGallery.HighlightedItem != null)
                {
                    // The text of the gallery's selected value becomes the delay type that is
                    // passed to AddDelayType.
                    string addedDelay = delayGallery.SelectedValue.ToString();
                    int index = this.CbeRulesGrid.SelectedIndex;
                    // A modal DelayPeriod dialog, centred on screen, asks for the delay length.
                    // ShowDialog blocks until the dialog closes.
                    var delayPeriod = new DelayPeriod();
                    delayPeriod.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    delayPeriod.ShowDialog();
                    // Only an OK result applies the delay, using the dialog's Sec value for the
                    // current row. A cancelled dialog leaves the rule unchanged. Reselecting the
                    // index keeps the edited row selected.
                    if (delayPeriod.DialogResult == true)
                    {
                        _ruleVM.AddDelayType(index, addedDelay, delayPeriod.Sec);
                        CbeRulesGrid.SelectedIndex = index;
                    }
                }
            }
        }

        /// <summary>
        /// This routed command will be executed to save changes 
        /// to configuration files to the required location.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_SaveConfig(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when a rule view model exists and a panel is loaded.
            // Otherwise CanExecute keeps its default of false. Because & does not short-circuit,
            // both operands are evaluated, but neither one dereferences anything.
            if ((_ruleVM != null) & (FirePanel.CurrentPanel != null)) e.CanExecute = true;
        }

        private void CommandBinding_Executed_SaveConfig(object sender, ExecutedRoutedEventArgs e)
        {
            // The cursor is set before and after SaveRules, which runs synchronously on the UI
            // thread.
            Mouse.OverrideCursor = Cursors.Arrow;
            bool Ok = _ruleVM.SaveRules();
            Mouse.OverrideCursor = Cursors.Arrow;
            // NeedsSaving is cleared only when SaveRules returns true, so a failed save keeps the
            // unsaved-changes flag set.
            if (Ok) _ruleVM.NeedsSaving = false;
        }

        private void CommandBinding_CanSaveAsXLS(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is disabled only when there is neither a grid nor a current panel. If
            // either exists, it is enabled as long as _ruleVM is set. If _ruleVM is null,
            // CanExecute keeps its default of false.
            if ((CbeRulesGrid == null) && (FirePanel.CurrentPanel == null))
            {
                e.CanExecute = false;
            }
            else
            {
                if (_ruleVM != null) e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_SaveAsXls(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog suggests ControlMatrix.xls and lists only .xls files.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = "ControlMatrix.xls";
            dialog.DefaultExt = ".xls";
            dialog.Filter = "Excel 97-2003 Workbook(.xls)|*.xls";

            Nullable<bool> result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool. Only true, meaning the user confirmed a file
            // name, continues; false or null ends the command.
            if (result == true)
            {
                bool fileCreated = false;
                string fileName = dialog.FileName;

                // An existing file at the chosen path is deleted before the workbook is written,
                // so the workbook is written to a path where no file exists.
                if (File.Exists(fileName))
                    File.Delete(fileName);
                
                // A wait cursor covers the workbook creation. The confirmation appears only when
                // CreateXlsFile returns true; a false result shows nothing here.
                Mouse.OverrideCursor = Cursors.Wait;
                fileCreated = _ruleVM.CreateXlsFile(fileName);                
                Mouse.OverrideCursor = Cursors.Arrow;
                if (fileCreated)
                    MessageBox.Show(string.Format(CeStrings.msgFileCreatedOk, fileName));
            }
        }

        /// <summary>
        /// This routed command will exports the C & E Enhanced configuration data 
        /// to the configuration files.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_ExportConfigCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same enable rule as the XLS command: disabled only when both the grid and
            // the current panel are missing, and otherwise enabled once _ruleVM exists.
            if ((CbeRulesGrid == null) && (FirePanel.CurrentPanel == null))
            {
                e.CanExecute = false;
            }
            else
            {
                if (_ruleVM != null) e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_ExportConfigCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // A Windows Forms folder browser chooses the export folder. The .cfg file name itself
            // is decided by the view model.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            dialog.Description = CeStrings.msgSelectFolder;
            // The dialog starts in the folder stored in the "DataDirectory" AppDomain slot by an
            // earlier export or import. When that slot is null or empty, it starts one level above
            // the folder that holds the running assembly.
            string path = (string)AppDomain.CurrentDomain.GetData("DataDirectory");
            if (string.IsNullOrEmpty(path))
            {
                string configFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string dataFolderPath = System.IO.Path.GetDirectoryName(configFilePath);
                // Get the parent directory 
                DirectoryInfo di = System.IO.Directory.GetParent(dataFolderPath);
                // Set the default path of the folder browser:
                // One folder above the application folder
                dialog.SelectedPath = di.FullName;
            }
            else
            {
                // set the default path to current data directory set
                dialog.SelectedPath = path;
            }

            // Any result other than OK ends the command without touching files or the stored
            // folder.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Set new folder as application data directory
                string folder = dialog.SelectedPath;

                // Set data directory with the selected folder path
                AppDomain.CurrentDomain.SetData("DataDirectory", folder);

                // Create subfolder under the root C & E folder to move
                // any existing configuration file for backup 
                string outputFolder = folder + "\\Backup" + DateTime.Today.Day.ToString() +
                        DateTime.Today.Month.ToString() + DateTime.Today.Year.ToString();

                // The chosen folder is stored as DataDirectory before any file work, so it becomes
                // the default even if the export later fails. The backup folder name is "Backup"
                // followed by today's day, month and year with no padding or separators. Exports
                // on the same day therefore share one backup folder.
                try
                {
                    // Only files ending in .cfg directly in the chosen folder are examined;
                    // subfolders are not searched.
                    String[] filePath = System.IO.Directory.GetFiles(folder, "*.cfg");

                    foreach (string file in filePath)
                    {
                        // Only the bare file name is kept from the full path.
                        string fileName = System.IO.Path.GetFileName(file);
                        
                        try
                        {
                            // The backup folder is created at the first .cfg file found, even when
                            // that file is not the rules file. Its existence after the loop
                            // therefore shows that at least one .cfg file was present.
                            if (!Directory.Exists(outputFolder))
                            {
                                Directory.CreateDirectory(outputFolder);
                            }

                            // Only ControlMatrixRules.cfg is moved, and the name comparison is
                            // case-sensitive. It is copied into the backup folder, overwriting any
                            // copy from an earlier export that day, and then deleted from the
                            // chosen folder so CreateConfigFiles writes a new one.
                            if (string.Equals(fileName, "ControlMatrixRules.cfg"))
                            {
                                System.IO.File.Copy(System.IO.Path.Combine(folder, fileName),
                                   System.IO.Path.Combine(outputFolder, fileName), true);
                                System.IO.File.Delete(System.IO.Path.Combine(folder, fileName));
                            }
                        }
                        catch (System.IO.IOException exp)
                        {
                            // An IOException from creating the folder, copying or deleting is
                            // shown, and the loop continues with the remaining files.
                            MessageBox.Show(exp.Message);
                        }
                    }

                    // The notice is shown whenever the backup folder exists and at least one .cfg
                    // file was found in the chosen folder.
                    if (Directory.Exists(outputFolder))
                    {
                        if (filePath.Length > 0)
                        {
                            string msg = string.Format("C & E Configuration File already exists at the specified folder!\n" +
                                    "The existing file has been moved to {0} folder.", outputFolder);
                            string cptn = "Export Configuration Files (.cfg)";
                            MessageBox.Show(msg, cptn, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
                catch (DirectoryNotFoundException exp)
                {
                    // A DirectoryNotFoundException is shown, but the export below still runs.
                    MessageBox.Show(exp.Message);
                }

                Mouse.OverrideCursor = Cursors.Wait;
                // The version value is fixed in this handler and handed to CreateConfigFiles
                // together with the target folder.
                double version = 1.06;
                
                bool savedOk = _ruleVM.CreateConfigFiles(folder, version);
                Mouse.OverrideCursor = Cursors.Arrow;

                // The success message depends only on CreateConfigFiles returning true. The backup
                // steps above do not affect it.
                if (savedOk)
                {
                    string msg = string.Format("C & E Configuration File has been created successfully at\n{0} folder!", folder); 
                    string cptn = "Export Configuration Files (.cfg)";
                    MessageBox.Show(msg, cptn, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// This routed command will import the C & E Enhanced configuration data 
        /// from the configuration files to the configuration.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_ImportCfg(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same enable rule as export and XLS save: disabled only when both the grid
            // and the current panel are missing.
            if ((CbeRulesGrid == null) && (FirePanel.CurrentPanel == null))
            {
                e.CanExecute = false;
            }
            else
            {
                if (_ruleVM != null) e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_ImportCfg(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            // The starting folder is chosen the same way as for export: the stored DataDirectory,
            // or one level above the assembly folder.
            dialog.Description = "Select the Folder you whish to import the configuration data from.";
            string path = (string)AppDomain.CurrentDomain.GetData("DataDirectory");
            if (string.IsNullOrEmpty(path))
            {
                string configFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string dataFolderPath = System.IO.Path.GetDirectoryName(configFilePath);
                // Get the parent directory 
                DirectoryInfo di = System.IO.Directory.GetParent(dataFolderPath);
                // Set the default path of the folder browser:
                // One folder above the application folder
                dialog.SelectedPath = di.FullName;
            }
            else
            {
                // The dialog reopens in the folder last used by export or import.
                dialog.SelectedPath = path;
            }
            
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The folder is stored in DataDirectory before it is read, so even a folder
                // without .cfg files becomes the next default.
                string folder = dialog.SelectedPath;

                // Set data directory with the selected folder path
                AppDomain.CurrentDomain.SetData("DataDirectory", folder);
                // Get all files from the selected folder
                try
                {
                    bool configFileExists = false;
                    String[] filePath = System.IO.Directory.GetFiles(folder, "*.cfg");

                    // When the folder holds no .cfg files, the user is told and the command
                    // returns. This means configFileExists is always true once the loop below
                    // runs.
                    if (filePath.GetLength(0) == 0)
                    {
                        MessageBox.Show(string.Format("Configuration file not found at the specified location: {0}", folder));
                        return;
                    }
                    else
                    {
                        configFileExists = true;
                    }

                    foreach (string file in filePath)
                    {
                        string fileName = System.IO.Path.GetFileName(file);
                        // Each .cfg file whose name IsValidConfigFilename accepts is read, in the
                        // order GetFiles returns them. Other .cfg files are skipped without a
                        // message. The wait cursor is set around each read.
                        if(_ruleVM.IsValidConfigFilename(fileName))
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                            _ruleVM.ReadConfigFiles(file);
                            Mouse.OverrideCursor = Cursors.Arrow;
                        }
                    }

                    if (configFileExists)
                    {
                        // Refresh grid resource before validation
                        this.UpdateLayout();

                        // The UpdateLayout call above refreshes the grid before
                        // IsImportedDataValid checks the imported rows. The import is not undone
                        // when rows are invalid; the warning only directs the user to them.
                        if (!_ruleVM.IsImportedDataValid())
                        {
                            string msg = "Invalid C & E lines have been detected in the imported configuration file!\n" +
                                "These rules have been created in the panel and their record No. are marked with '?' indicating ERROR." +
                                  "\n\nThe Editor displays the rules marked with 'INVALID...' in the 'Comments' column.\n" +
                                  "(See last grid column on the right.)\n\n" +
                                  "It is strongly recommended to edit the invalid rules and re-load the panel with correct data!" +
                                  " (See Export C & E Configuration option.)";

                            // The warning uses the toolkit message box with a Stop icon rather
                            // than System.Windows.MessageBox.
                            Microsoft.Windows.Controls.MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                    }
                }
                catch (DirectoryNotFoundException erx)
                {
                    // This covers a folder that disappears between selection and reading. Files
                    // already read stay imported.
                    MessageBox.Show(erx.Message);
                }
            }            
        }

        private void CommandBinding_CanExecuteDeviceOutput(object sender, CanExecuteRoutedEventArgs e)
        {
            // Device output commands are enabled only when the loop view model's network panel ID
            // equals the current panel's ID. The result then follows DeviceSelected. Otherwise
            // CanExecute stays false.
            if (_loopViewModel != null)
            {
                if (_loopViewModel.GetNtwPanelID() == FirePanel.CurrentPanel.PanelID)
                {
                    e.CanExecute = DeviceSelected;
                }
            }
        }

        /// <summary>
        /// This routed command will be executed to add output device activation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_ActivateOutputDevice(object sender, ExecutedRoutedEventArgs e)
        {
            // The row index is captured before UpdateOutput and identifies which rule receives the
            // new output.
            int selectedIndex = CbeRulesGrid.SelectedIndex;
            OutputRule deviceOutput = new OutputRule();
            deviceOutput.ActionCode = (int)RuleViewModel.OutputActions.ActivateDevice;
            // The tree selection is treated as a Device first and then as a Channel. Any other
            // node type adds nothing.
            Device newItem = this.tvLoops.SelectedItem as Device;
            if (newItem != null)
            {
                deviceOutput.LoopNum = newItem.LoopNum;
                deviceOutput.DeviceID = newItem.Address;
                // For a Device, DeviceCategory takes the module flag, and the device's own channel
                // value is copied unchanged. The empty string is passed as UpdateOutput's text
                // argument.
                deviceOutput.DeviceCategory = newItem.IsModule;
                deviceOutput.DeviceText = newItem.DeviceText;
                deviceOutput.Channel = newItem.Channel;
                _ruleVM.UpdateOutput(selectedIndex, string.Empty, deviceOutput);
            }
            else
            {
                // A Channel node is always given DeviceCategory true. Its Address becomes the
                // DeviceID, and the parent device is not looked up.
                Channel newitem2 = this.tvLoops.SelectedItem as Channel;
                
                if (newitem2 != null)
                {
                    deviceOutput.LoopNum = newitem2.LoopNum;
                    deviceOutput.DeviceID = newitem2.Address;
                    deviceOutput.DeviceCategory = true;
                    // The channel's SubAddress is copied only when IndicateOutputChannel is set.
                    // Otherwise Channel keeps the value that a new OutputRule starts with.
                    if (IndicateOutputChannel)
                    {
                        deviceOutput.Channel = newitem2.SubAddress;
                    }

                    deviceOutput.DeviceText = newitem2.DeviceText;
                    _ruleVM.UpdateOutput(selectedIndex, string.Empty, deviceOutput);
                }
            }
        }

        /// <summary>
        /// This routed command will enable if the input condition is valid and non-latched.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_ActivateOutputDevice(object sender, CanExecuteRoutedEventArgs e)
        {
            // Without a grid the command is disabled. Without a selected row it returns early and
            // keeps the default false.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            
            if (index == -1) return;
            
            // Activation is offered only when the row holds a valid non-latched input, a device is
            // selected, and IsOutputDevice is true. If the input check fails, CanExecute is never
            // assigned and stays false.
            if (_ruleVM.IsValidInputWithNonLatchCondition(index))
            {
                if (DeviceSelected)
                {
                    e.CanExecute = IsOutputDevice;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }

        /// <summary>
        /// This routed command will enable if the normal input conditions are false alarm.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_DisableOutputDevice(object sender, CanExecuteRoutedEventArgs e)
        {
            // Follows the same guard pattern as activation: no grid or no selected row leaves the
            // command disabled.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            if (index == -1) return;
            
            // Deactivation is offered for rows whose input is non-fire or true, or an Xfer flag
            // input, and only when the selected device is not a sounder.
            if (_ruleVM.IsNonfireOrTrueInput(index) || _ruleVM.IsXferFlagInput(index))
            {
                if (DeviceSelected)
                {
                    e.CanExecute = !IsSounder;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }

        /// <summary>
        /// This routed command will be executed to add output de-activation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_DisableOutputDevice(object sender, ExecutedRoutedEventArgs e)
        {
            int selectedIndex = CbeRulesGrid.SelectedIndex;
            OutputRule deviceOutput = new OutputRule();
            // Builds an output with the PassCondition action code, in the same way as activation
            // but with a different action.
            deviceOutput.ActionCode = (int)RuleViewModel.OutputActions.PassCondition;
            Device newItem = this.tvLoops.SelectedItem as Device;
            if (newItem != null)
            {
                deviceOutput.LoopNum = newItem.LoopNum;
                deviceOutput.DeviceID = newItem.Address;
                deviceOutput.DeviceCategory = newItem.IsModule;
                deviceOutput.DeviceText = newItem.DeviceText;
                
                // When the device's channel is 1, the output takes that channel number and the
                // channel A text in place of the device text. For any other channel value, Channel
                // keeps its default and the device text is kept.
                if (newItem.Channel == 1)
                {
                    deviceOutput.Channel = newItem.Channel;
                    deviceOutput.DeviceText = newItem.ChannelAText;
                }
                
                _ruleVM.UpdateOutput(selectedIndex, string.Empty, deviceOutput);                
            }
            else
            {
                Channel newitem2 = this.tvLoops.SelectedItem as Channel;
                if (newitem2 != null)
                {
                    deviceOutput.LoopNum = newitem2.LoopNum;
                    deviceOutput.DeviceID = newitem2.Address;
                    deviceOutput.DeviceCategory = true;
                    // Unlike activation, a Channel node always contributes its SubAddress here,
                    // whatever IndicateOutputChannel is set to.
                    deviceOutput.Channel = newitem2.SubAddress;
                    deviceOutput.DeviceText = newitem2.DeviceText;
                    _ruleVM.UpdateOutput(selectedIndex, string.Empty, deviceOutput);
                }
            }
        }

        private void CommandBinding_CanExecute_DevieInput(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever a device is selected, whatever row is selected in the grid.
            e.CanExecute = DeviceSelected;
        }

        /// <summary>
        /// This routed command will enable if the input selected is Alarm Activation Logic/Xfer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_DeviceInThermalAlarmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // The usual guard applies: no grid disables the command, and no selected row leaves it
            // false.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            if (index == -1) return;
            
            // The thermal alarm input is offered only on rows whose activation is Xfer or logic,
            // and only when the selected device is multi-criteria.
            if (_ruleVM.IsActivationXferOrLogic(index))
            {
                if (DeviceSelected)
                {
                    e.CanExecute = IsMultiCriteria;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }

        /// <summary>
        /// This routed command will be executed if Detector in Thermal Alarm
        /// input conditions is added.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_DeviceInThermalAlarm(object sender, ExecutedRoutedEventArgs e)
        {
            int index = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            // Only a Device node is handled. Selecting a Channel does nothing, and the input's
            // Channel field is not set.
            input.EventID = (int)RuleViewModel.InputEvents.ThermalAlarm;
            Device newItem = this.tvLoops.SelectedItem as Device;

            if (newItem != null)
            {
                input.LoopNum = newItem.LoopNum;
                input.DeviceID = newItem.Address;
                input.DeviceCategory = newItem.IsModule;
                input.Address = newItem.PanelAddress;
                input.DeviceText = newItem.DeviceText;
                // IsLocal is true when the device's panel address equals the current panel's
                // address. A device reporting another panel address becomes a non-local input.
                if (newItem.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;
                string delayTypeString = string.Empty;
                // The delay type argument is an empty string for every device input added in this
                // handler and in those below.
                _ruleVM.UpdateInput(index, delayTypeString, input);
                CbeRulesGrid.SelectedIndex = index;
            }
        }

        /// <summary>
        /// This routed command will enable if the selected device has an auxiliary input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_DeviceAuxInputCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same grid and row guard as the other input commands.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            if (index == -1) return;
            
            // The aux input has no rule-type check, unlike the alarm inputs. Any selected row
            // qualifies when the selected device reports IsAuxInput.
            if (DeviceSelected)
            {
                e.CanExecute = IsAuxInput;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// This routed command will be executed if device Aux input button 
        /// is selected for input conditions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_DeviceAuxInputCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int index = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            // The input uses the DevAuxInput event. The fields below are copied from either a
            // Device or a Channel node.
            input.EventID = (int)RuleViewModel.InputEvents.DevAuxInput;

            // Check if device is selected
            Device newItem = this.tvLoops.SelectedItem as Device;
            
            if (newItem != null)
            {
                input.LoopNum = newItem.LoopNum;
                input.DeviceID = newItem.Address;
                input.Channel = newItem.Channel;
                input.DeviceCategory = newItem.IsModule;
                input.Address = newItem.PanelAddress;
                input.DeviceText = newItem.DeviceText;
                if (newItem.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;
            
                string delayTypeString = string.Empty;
                _ruleVM.UpdateInput(index, delayTypeString, input);
                CbeRulesGrid.SelectedIndex = index;
            }
            else
            {
                // For a Channel node, the channel's SubAddress becomes the input channel,
                // DeviceCategory is forced to true, and the channel's own panel address decides
                // IsLocal.
                Channel channel = this.tvLoops.SelectedItem as Channel;
                
                if (channel != null)
                {
                    input.LoopNum = channel.LoopNum;
                    input.DeviceID = channel.Address;
                    input.Channel = channel.SubAddress;
                    input.DeviceCategory = true; // any device
                    input.Address = channel.PanelAddress;
                    input.DeviceText = channel.DeviceText;
                    if (channel.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

                    string delayTypeString = string.Empty;
                    _ruleVM.UpdateInput(index, delayTypeString, input);
                    CbeRulesGrid.SelectedIndex = index;
                }
            }
        }

        private void CommandBinding_CanExecute_DeviceTechnAlarm(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same grid and row guard as the other input commands.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            if (index == -1) return;

            // The technical alarm command is gated only by IsTechnAlarmInput for the selected
            // device, with no check of the row's rule type.
            if (DeviceSelected)
            {
                e.CanExecute = IsTechnAlarmInput;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void CommandBinding_CanExecute_DeviceNonLatchedFireAlarm(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            if (index == -1) return;

            // The non-latched fire alarm command uses the same IsTechnAlarmInput flag, so the two
            // commands are always enabled and disabled together.
            if (DeviceSelected)
            {
                e.CanExecute = IsTechnAlarmInput;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// This routed command will be executed if technical alarm button 
        /// for input condition is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_DeviceTechnAlarm(object sender, ExecutedRoutedEventArgs e)
        {
            int index = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            // The input uses the TechnicalAlarmActive event. It is filled from a Device or a
            // Channel exactly as the aux input is.
            input.EventID = (int)RuleViewModel.InputEvents.TechnicalAlarmActive;
            Device newItem = this.tvLoops.SelectedItem as Device;
            
            if (newItem != null)
            {
                input.LoopNum = newItem.LoopNum;
                input.DeviceID = newItem.Address;
                input.Channel = newItem.Channel;
                input.DeviceCategory = newItem.IsModule;
                input.Address = newItem.PanelAddress;
                input.DeviceText = newItem.DeviceText;
                if (newItem.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

                string delayTypeString = string.Empty;
                _ruleVM.UpdateInput(index, delayTypeString, input);
                CbeRulesGrid.SelectedIndex = index;
            }
            else
            {
                Channel channel = this.tvLoops.SelectedItem as Channel;
                
                if (channel != null)
                {
                    input.LoopNum = channel.LoopNum;
                    input.DeviceID = channel.Address;
                    input.Channel = channel.SubAddress;
                    input.DeviceCategory = true; // any device
                    input.Address = channel.PanelAddress;
                    input.DeviceText = channel.DeviceText;
                    if (channel.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

                    string delayTypeString = string.Empty;
                    _ruleVM.UpdateInput(index, delayTypeString, input);
                    CbeRulesGrid.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// This routed command will be executed if non latched fire alarm button 
        /// for input condition is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_DeviceNonLatchedFireAlarm(object sender, ExecutedRoutedEventArgs e)
        {
            int index = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            // The input uses the NonlatchedFireAlarmActive event. Both the Device and Channel
            // paths copy the same fields as the technical alarm handler.
            input.EventID = (int)RuleViewModel.InputEvents.NonlatchedFireAlarmActive;
            Device newItem = this.tvLoops.SelectedItem as Device;

            if (newItem != null)
            {
                input.LoopNum = newItem.LoopNum;
                input.DeviceID = newItem.Address;
                input.Channel = newItem.Channel;
                input.DeviceCategory = newItem.IsModule;
                input.Address = newItem.PanelAddress;
                input.DeviceText = newItem.DeviceText;
                if (newItem.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

                string delayTypeString = string.Empty;
                _ruleVM.UpdateInput(index, delayTypeString, input);
                CbeRulesGrid.SelectedIndex = index;
            }
            else
            {
                Channel channel = this.tvLoops.SelectedItem as Channel;
                if (channel != null)
                {
                    input.LoopNum = channel.LoopNum;
                    input.DeviceID = channel.Address;
                    input.Channel = channel.SubAddress;
                    input.DeviceCategory = true; // any device
                    input.Address = channel.PanelAddress;
                    input.DeviceText = channel.DeviceText;
                    if (channel.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

                    string delayTypeString = string.Empty;
                    _ruleVM.UpdateInput(index, delayTypeString, input);
                    CbeRulesGrid.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// This routed command will enable if the input selected is Alarm Activation Logic/Xfer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_DeviceInAlarmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same grid and row guard as the other input commands.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            if (index == -1) return;

            if (_ruleVM.IsActivationXferOrLogic(index))
            {
                if (DeviceSelected)
                {
                    // In-alarm is refused for devices that are both output devices and modules,
                    // and for gas interfaces. An output device that is not a module is still
                    // accepted, for example IsOutputDevice true with IsModule false.
                    if ((IsOutputDevice && IsModule) || (IsGasInterface))
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }

        /// <summary>
        /// This routed command will enable if the input selected is Alarm Activation Logic/Xfer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_DeviceInPreAlarmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same grid and row guard as the other input commands.
            if (CbeRulesGrid == null)
            {
                e.CanExecute = false;
                return;
            }

            int index = CbeRulesGrid.SelectedIndex;
            if (index == -1) return;

            if (_ruleVM.IsActivationXferOrLogic(index))
            {
                if (DeviceSelected)
                {
                    // Pre-alarm is stricter than in-alarm: any module is refused, whether or not
                    // it is an output, as is any gas interface.
                    if ((IsModule) || (IsGasInterface))
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
        }

        /// <summary>
        /// This routed command will be executed if Detector in Alarm
        /// input conditions is added.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_DeviceInAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            int index = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            // The input uses the InAlarm event. A Device supplies its own channel; a Channel node
            // supplies its SubAddress.
            input.EventID = (int)RuleViewModel.InputEvents.InAlarm;
            Device newItem = this.tvLoops.SelectedItem as Device;

            if (newItem != null)
            {
                input.LoopNum = newItem.LoopNum;
                input.DeviceID = newItem.Address;
                input.Channel = newItem.Channel;
                input.DeviceCategory = newItem.IsModule;
                input.Address = newItem.PanelAddress;
                input.DeviceText = newItem.DeviceText;
                if (newItem.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

                string delayTypeString = string.Empty;
                _ruleVM.UpdateInput(index, delayTypeString, input);
                CbeRulesGrid.SelectedIndex = index;
            }
            else
            {
                Channel channel = this.tvLoops.SelectedItem as Channel;
                
                if (channel != null)
                {
                    input.LoopNum = channel.LoopNum;
                    input.DeviceID = channel.Address;
                    input.Channel = channel.SubAddress;
                    input.DeviceCategory = true; // any device
                    input.Address = channel.PanelAddress;
                    input.DeviceText = channel.DeviceText;
                    if (channel.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

                    string delayTypeString = string.Empty;
                    _ruleVM.UpdateInput(index, delayTypeString, input);
                    CbeRulesGrid.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// This routed command will be executed if Detector in Pre-Alarm
        /// input conditions is added.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_DeviceInPreAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // The pre-alarm input is built only from a Device node, and no channel is set.
            // Selecting a Channel does nothing.
            int selected = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            input.EventID = (int)RuleViewModel.InputEvents.InPreAlarm;
            Device newItem = this.tvLoops.SelectedItem as Device;

            if (newItem != null)
            {
                input.LoopNum = newItem.LoopNum;
                input.DeviceID = newItem.Address;
                input.DeviceCategory = newItem.IsModule;
                input.Address = newItem.PanelAddress;
                input.DeviceText = newItem.DeviceText;
                if (newItem.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

                string delayTypeString=string.Empty;
                _ruleVM.UpdateInput(selected, delayTypeString, input);
                CbeRulesGrid.SelectedIndex = selected;
            }
        }
        #endregion

        #region Cell Input Event handlers
        private void CommandBinding_CanExecute_CellInputCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cell commands are enabled for 1 to 32 selected cells. Thirty-two consecutive cells
            // span offsets 0 to 31, which is the largest offset the handlers below accept.
            if ((dtgCells.SelectedItems.Count > 0) && (dtgCells.SelectedItems.Count <= 32))
                e.CanExecute = true;
        }

        private void CommandBinding_Executed_CellInAlarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Get the selected cell
            var item = this.dtgCells.SelectedItem as Cell;

            // item, the grid's SelectedItem, is the start cell. endItem ends as whichever selected
            // cell the enumeration of SelectedItems yields last, and the range runs from item to
            // that cell. With a single selected cell both are the same, which gives offset 0.
            Cell endItem = null;
            foreach (object endcell in dtgCells.SelectedItems)
            {
                endItem = endcell as Cell;
            }

            int selected = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            input.EventID = (int)RuleViewModel.InputEvents.InAlarm;
            // MatchZone marks this as a cell-based input. The address and the IsLocal test come
            // from the start cell's panel address.
            input.MatchZone = true;
            input.Address = item.PanelAddress;
            if (item.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

            input.CellID = item.CellNumber;
            if (endItem != null)
            {
                // The offset is the end cell number minus the start cell number, cast to byte. For
                // example, start 10 and end 25 give 15, which is accepted. If the end cell number
                // is lower than the start, the unchecked cast wraps the negative difference: start
                // 10 and end 8 give 254, which is rejected like any offset above 31, with a
                // message and no change to the rule.
                input.Offset = (byte)(endItem.CellNumber - item.CellNumber);
                if (input.Offset > 31)
                {
                    MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, input.CellID, endItem.CellNumber));
                    return;
                }
            }

            string delayTypeString= string.Empty;

            // When endItem is null, Offset keeps the value a new InputRule starts with. The row is
            // reselected after the update, as in the device handlers.
            _ruleVM.UpdateInput(selected, delayTypeString, input);
            CbeRulesGrid.SelectedIndex = selected;
        }

        private void CommandBinding_Executed_CellInPrealarmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Get the selected cell
            var item = this.dtgCells.SelectedItem as Cell;

            Cell endItem = null;
            foreach (object endcell in dtgCells.SelectedItems)
            {
                endItem = endcell as Cell;
            }

            int selected = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            // The pre-alarm cell input follows the same range rule as the in-alarm cell input,
            // with the InPreAlarm event.
            input.EventID = (int)RuleViewModel.InputEvents.InPreAlarm;
            input.MatchZone = true;
            input.Address = item.PanelAddress;
            if (item.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

            input.CellID = item.CellNumber;
            if (endItem != null)
            {
                // Uses the same byte offset calculation and 31 limit as the in-alarm cell command.
                // A rejected range returns before UpdateInput.
                input.Offset = (byte)(endItem.CellNumber - item.CellNumber);
                if (input.Offset > 31)
                {
                    MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, input.CellID, endItem.CellNumber));
                    return;
                }
            }

            string delayTypeString = string.Empty;

            _ruleVM.UpdateInput(selected, delayTypeString, input);
            CbeRulesGrid.SelectedIndex = selected;
        }

        private void CommandBinding_Executed_NonFireActivationCellCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Get the selected cell
            var item = this.dtgCells.SelectedItem as Cell;

            Cell endItem = null;
            foreach (object endcell in dtgCells.SelectedItems)
            {
                endItem = endcell as Cell;
            }

            int selected = CbeRulesGrid.SelectedIndex;
            InputRule input = new InputRule();
            // The non-fire activation cell command builds its range the same way but uses the
            // CloseAlarm event.
            input.EventID = (int)RuleViewModel.InputEvents.CloseAlarm;
            input.MatchZone = true;
            input.Address = item.PanelAddress;
            if (item.PanelAddress != FirePanel.CurrentPanel.Address) input.IsLocal = false; else input.IsLocal = true;

            input.CellID = item.CellNumber;
            if (endItem != null)
            {
                // Uses the same offset calculation as the other cell commands. A range wider than
                // 31 cells, or a reversed one, is refused before the rule changes.
                input.Offset = (byte)(endItem.CellNumber - item.CellNumber);
                if (input.Offset > 31)
                {
                    MessageBox.Show(string.Format(CeStrings.txtInvalidRangeParams, input.CellID, endItem.CellNumber));
                    return;
                }
            }

            string delayTypeString = string.Empty;

            _ruleVM.UpdateInput(selected, delayTypeString, input);
            CbeRulesGrid.SelectedIndex = selected;
        }
        #endregion
    }
}
