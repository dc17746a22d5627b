/*
 * Reads the node list and version details of a panel network, lets the user pick nodes in a
 * dialog, rebuilds the site configuration from the received .cfg files of each picked panel, and
 * exports the node list to an Excel sheet. ReadNetworkInformation fills TransferredItems. The two
 * refresh methods then walk the items whose Transferred flag is set and read the Panel{n} folder
 * of each one into a PanelViewModel before saving it. SendToExcelCmd is exposed through
 * CommandBindings and writes the same collection to NetworkInfo.xlsx. Every path shares
 * _transferredItems, so the read has to run before refresh or export can do anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Windows.Controls;

using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;

using PearlCommsComponent;

using WpfConfigTool.Communications;
using WpfConfigTool.Model;

namespace WpfConfigTool.ViewModels
{
    /// <summary>
    /// Serves as the DataContext of the SelectNtwNodes dialog, so the dialog binds to
    /// TransferredItems and CommandBindings of this same instance.
    /// </summary>
    public class NetworkInfoVM
    {
        private string _ntwInfoList;
        /// <summary>
        /// Node IDs for which CreateFolders makes a Panel{n} subfolder; the list starts empty.
        /// </summary>
        private List<byte> _panelNodeList = new List<byte>();
        /// <summary>
        /// The refresh paths act only on items with Transferred set, and the export command is
        /// enabled only while this collection holds at least one item.
        /// </summary>
        private ObservableCollection<NetworkInfo> _transferredItems = new ObservableCollection<NetworkInfo>();
        /// <summary>
        /// Built once by InitializeCommandBindings in the constructor, so it is never null after
        /// construction.
        /// </summary>
        private CommandBindingCollection _commandBindings;
        private readonly RoutedCommand _sendToExcelCmd = new RoutedCommand();
        /// <summary>
        /// Joined to the folder the user picks on export; if a file with this name already exists
        /// there, it is deleted first.
        /// </summary>
        private string _xlsfileName = "NetworkInfo.xlsx";

        public RoutedCommand SendToExcelCmd
        {
            get { return _sendToExcelCmd; }
        }

        public CommandBindingCollection CommandBindings
        {
            get { return _commandBindings; }
        }

        /// <summary>
        /// The constructor is the only place here that assigns it, setting it to false.
        /// </summary>
        public bool NetInfoHasChanged
        {
            get;
            private set;
        }

        public string NtwInoList
        {
            get { return _ntwInfoList; }
            set { _ntwInfoList = value; }
        }

        /// <summary>
        /// The setter swaps in a new collection instance, and ReadNetworkInformation relies on this
        /// to replace the whole list.
        /// </summary>
        public ObservableCollection<NetworkInfo> TransferredItems
        {
            get { return _transferredItems; }
            set { _transferredItems = value; }
        }

        public NetworkInfoVM()
        {
            _ntwInfoList = string.Empty;
            NetInfoHasChanged = false;
            _transferredItems.Clear();
            InitializeCommandBindings();
        }

        /// <summary>
        /// Returns false if the connection fails or if either fetch step fails. Returns true
        /// without fetching anything when the connected panel reports address 0. Otherwise it
        /// returns true after the selection dialog closes.
        /// </summary>
        public bool ReadNetworkInformation()
        {
            bool result = false;
            PanelCommsManager commsMgr = new PanelCommsManager();
            string currentDevice = string.Empty;

            if (commsMgr.ConnectToNetwork())
            {
                // Captures the digits after "Panel" and whitespace. For example, "Panel 3" gives
                // Address "3".
                const string adressPattern = "(Panel)\\s(?<Address>\\d{1,125})";
                currentDevice = commsMgr.GetInfo();
                string panelVersion = commsMgr.GetDetailedVersionInfo();
                Regex regex = new Regex("(panel \\d)");
                byte panelAdress = 0;
                if (Regex.IsMatch(currentDevice, adressPattern))
                {
                    // byte.TryParse leaves panelAdress at 0 when the digits exceed 255 or fail to
                    // parse.
                    byte.TryParse(Regex.Match(currentDevice, adressPattern).Groups["Address"].Value,
                                    out panelAdress);
                }

                // Address 0 covers a stand-alone panel and also any device text that did not match
                // the pattern.
                if (panelAdress == 0)
                {
                    System.Windows.MessageBox.Show("You are connected to a Stand Alone panel.\n" +
                       "Network information is not available!");
                    return true;
                }

                // Fetches the node list first, then the version info of the nodes; each step runs
                // only if the previous one succeeded.
                result = commsMgr.DoFetchNetworkList();
                if (result)
                {
                    result = commsMgr.DoGetNodeVersionInfo();
                    if (result)
                    {
                        // The connected panel is added as an item of its own, marked Transferred
                        // and holding the detailed version read above.
                        TransferredItems = new ObservableCollection<NetworkInfo>(commsMgr.GetTransferredItems());
                        var item = new NetworkInfo(panelAdress)
                        {
                            Transferred = true, VersionInfo = panelVersion
                        };
                        int idx = 0;
                        // Inserts before the first item with a larger address. For example, with
                        // addresses 1, 4, 7 and panel 5, the item 7 is found at index 2, giving 1,
                        // 4, 5, 7. If no address is larger, the panel is appended.
                        var found = TransferredItems.FirstOrDefault(_ => _.Address > panelAdress);
                        if (found != null)
                        {
                            idx = TransferredItems.IndexOf(found);
                            if (idx != -1)
                                TransferredItems.Insert(idx, item);
                        }
                        else
                            TransferredItems.Add(item);

                        SelectNtwNodes dlg = new SelectNtwNodes()
                            {
                                Owner = System.Windows.Application.Current.MainWindow,
                                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                                DataContext = this
                            };
                        // Modal call; the user selects nodes in the dialog, which works on this
                        // view model's items.
                        dlg.ShowDialog();                                                
                    }
                }                
            }
            
            return result;
        }

        /// <summary>
        /// Runs RefreshConfigWorkerThread inside a ProgressDialog and passes rootFolder to it; the
        /// worker reads the folder back through GetDialogInfo.
        /// </summary>
        private bool DoRefreshNetworkConfig(string rootFolder)
        {
            bool done = false;
            ProgressDialog dlg = new ProgressDialog(RefreshConfigWorkerThread, 
                "Updating Site Configuration... ", rootFolder, true, true, false)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
            dlg.ShowDialog();

            return done;
        }

        /// <summary>
        /// For each transferred panel, this either adds a new panel or loads the existing settings.
        /// It then reads PanelSettings.cfg followed by the other valid .cfg files, stopping at the
        /// first failed read, and saves only when the reads succeeded.
        /// </summary>
        private void RefreshConfigWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                string folder = updater.GetDialogInfo();
                bool done = false;
                bool allOk = true;
                PanelViewModel panelVM = new PanelViewModel();
                foreach (var item in _transferredItems.Where(info => info.Transferred))
                {
                    if (panelVM.CanAddNewPanel(item.Address))
                    {
                        panelVM.AddNewFirePanel();
                    }
                    else
                    {
                        panelVM.LoadPanelSettings();
                    }

                    // Looks in the Panel{n} folder under the chosen folder, for example Panel5 for
                    // address 5; Directory.GetFiles throws if that folder does not exist.
                    string[] fileNames = Directory.GetFiles(Path.Combine(folder, string.Format("Panel{0}", item.Address)), "*.cfg");
                    // If PanelSettings.cfg is absent, FirstOrDefault yields false, so result stays
                    // false unless a later valid file reads successfully.
                    bool result = fileNames.Select(fileName => new { fileName, fName = Path.GetFileName(fileName) })
                        .Where(a => a.fName.Equals("PanelSettings.cfg"))
                        .Select(a => panelVM.ReadConfigFiles(a.fileName, true)).FirstOrDefault();

                    foreach (string fileName in fileNames)
                    {
                        string fName = Path.GetFileName(fileName);
                        // Skips PanelSettings.cfg because it was already read above.
                        if ((panelVM.IsValidConfigFilename(fName)) && (!fName.Equals("PanelSettings.cfg")))
                        {
                            result = panelVM.ReadConfigFiles(fileName, true);
                            // done holds the outcome of the current panel; allOk gathers the
                            // outcome of every panel.
                            done = result;
                            if (!result)
                                break;
                        }
                    }

                    if (result)
                    {                        
                        // The static NeedsSaving flag is set before SavePanelConfig is called.
                        PanelViewModel.NeedsSaving = true;
                        done = panelVM.SavePanelConfig();                        
                        if (done)
                        {
                            updater.OnUpdateStatusMessage(string.Format("Panel {0} configuration saved!",
                                       item.Address));
                        }
                    }
                    // allOk becomes false for good once any panel fails to read or save.
                    allOk = allOk && result && done;
                }
                updater.OnFinished();
                // With no transferred items the loop never runs and done stays false, so the
                // failure message is shown.
                OnRefreshConfigCompleted(done && allOk);
            }
        }

        /// <summary>
        /// The worker thread calls this method. Off the UI thread, it reposts itself to the
        /// dispatcher at Background priority and returns at once; the reposted call then takes the
        /// else branch.
        /// </summary>
        private void OnRefreshConfigCompleted(bool result)
        {
            // Make sure the execution occours in the main UI thread! 
            if (System.Windows.Application.Current.Dispatcher.Thread != Thread.CurrentThread)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback((a) =>
                {
                    OnRefreshConfigCompleted(result);
                    return;
                }), null);
            }
            else
            {
                if (result)
                {
                    System.Windows.Forms.MessageBox.Show("Site Configuration has been updated successfully!",
                        ConfigStrings.txtDataTransfer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    Microsoft.Windows.Controls.MessageBox.Show("Site Configuration updates failed!", 
                        ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Does the same work as the worker but synchronously, showing one message box per saved
        /// panel. It returns whatever was last assigned to result, so it is false with no
        /// transferred items, and a later panel's outcome overwrites an earlier one's.
        /// </summary>
        private bool RefreshNetworkConfiguration(string rootFolder)
        {
            bool result = false;
            PanelViewModel panelVM = new PanelViewModel();
            foreach (var item in _transferredItems.Where(info => info.Transferred))
            {
                if (panelVM.CanAddNewPanel(item.Address))
                {
                    panelVM.AddNewFirePanel();
                }
                else
                {
                    panelVM.LoadPanelSettings();
                }

                string[] fileNames = Directory.GetFiles(Path.Combine(rootFolder, string.Format("Panel{0}", item.Address)), "*.cfg");
                bool readOk = fileNames.Select(fileName => new { fileName, fName = Path.GetFileName(fileName) })
                    .Where(a => a.fName.Equals("PanelSettings.cfg"))
                    .Select(a => panelVM.ReadConfigFiles(a.fileName, true)).FirstOrDefault();

                foreach (string fileName in fileNames)
                {
                    string fName = Path.GetFileName(fileName);
                    if ( (panelVM.IsValidConfigFilename(fName)) && (!fName.Equals("PanelSettings.cfg")) )
                    {
                        readOk = panelVM.ReadConfigFiles(fileName, true);
                        result = readOk;
                        if (!readOk)
                            break;
                    }
                }
                
                if (readOk)
                {
                    PanelViewModel.NeedsSaving = true;
                    result = panelVM.SavePanelConfig();                    
                    if (result)
                    {
                        Microsoft.Windows.Controls.MessageBox.Show(string.Format("Panel {0} configuration saved!",
                            item.Address));
                    }                   
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a Receive folder next to the executing assembly, with one Panel{n} subfolder per
        /// entry in _panelNodeList, and removes old .cfg files from any subfolder that already
        /// exists.
        /// </summary>
        private string CreateFolders()
        {
            string folderName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Receive");
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            foreach (byte nodeId in _panelNodeList)
            {
                string nodeFolder = Path.Combine(folderName, string.Format("Panel{0}", nodeId));
                if (!Directory.Exists(nodeFolder))
                {
                    Directory.CreateDirectory(nodeFolder);
                }
                else
                {                    
                    // Remove existing files in folder
                    foreach (string oldFile in Directory.GetFiles(nodeFolder, "*.cfg"))
                    {
                        try
                        {
                            File.Delete(oldFile);
                        }
                        catch (IOException ex)
                        {
                            // An empty return value signals that a deletion failed; the remaining
                            // files and nodes are still processed.
                            folderName = string.Empty;
                            Microsoft.Windows.Controls.MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            return folderName;
        }

        private void InitializeCommandBindings()
        {
            _commandBindings = new CommandBindingCollection();
            CommandBinding toExcelCmdBinding = new CommandBinding(SendToExcelCmd, SendtoExcelExecuted,
                (s, e) =>
                {
                    // Enables export only when at least one network item exists.
                    e.CanExecute = _transferredItems.Count != 0;
                });
            _commandBindings.AddRange(new[] { toExcelCmdBinding });
        }

        /// <summary>
        /// Asks for a target folder, replaces any existing NetworkInfo.xlsx there, and reports
        /// success only when CreateXlsFile returns true.
        /// </summary>
        private void SendtoExcelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FolderBrowserDialog fdlg = new FolderBrowserDialog()
            {
                Description = ConfigStrings.msgSelectCfgFolder,
                ShowNewFolderButton = true,
                RootFolder = Environment.SpecialFolder.MyComputer
            };
            if (fdlg.ShowDialog() == DialogResult.OK)
            {
                string targetFileName = Path.Combine(fdlg.SelectedPath, _xlsfileName);
                if (File.Exists(targetFileName))
                {
                    try
                    {
                        // ExcelPackage opens an existing file at this path, so deleting it first
                        // makes the workbook start empty instead of gaining a second "Network
                        // Info" sheet.
                        File.Delete(targetFileName);
                    }
                    catch (IOException ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                        // If the old file can't be deleted, the export stops without writing
                        // anything.
                        return;
                    }
                }

                if (CreateXlsFile(targetFileName))
                {
                    System.Windows.MessageBox.Show(string.Format("File {0} has been create successfully!", targetFileName));
                }
            }
        }

        private bool CreateXlsFile(string fileName)
        {
            string wSheetName = "Network Info";
            try
            {
                using (var package = new ExcelPackage(new FileInfo(fileName)))
                {
                    var ws = package.Workbook.Worksheets.Add(wSheetName);

                    ws.Cells[1, 1].Value = ConfigStrings.hdrAddress;
                    ws.Cells[1, 2].Value = ConfigStrings.txtVersion;
                    // The header style covers columns 1 to 3 even though only the first two header
                    // cells get values.
                    using (var range = ws.Cells[1, 1, 1, 3])
                    {
                        range.Style.Font.Bold = true;
                        range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.CornflowerBlue);
                        range.Style.Font.Color.SetColor(System.Drawing.Color.White);
                    }
                    ws.Cells.AutoFitColumns(0);
                    // The Version header is merged across columns 2 to 14 to match the width of
                    // the version cells below it.
                    ws.Cells[1, 2, 1, 14].Merge = true;

                    // Each item takes two rows starting at row 2, so item k (counting from 0) uses
                    // rows 2+2k and 3+2k. For example, the third item fills rows 6 and 7.
                    int row = 2;
                    foreach (var item in _transferredItems)
                    {
                        ws.Cells[row, 1].Style.Numberformat.Format = "###";
                        ws.Cells[row, 1].Value = item.Address;                        
                        // CR-LF breaks in the version text are joined with ", " and the text is
                        // then wrapped inside the merged block.
                        ws.Cells[row, 2].Value = item.VersionInfo.Replace("\r\n", ", ");
                        ws.Cells[row, 1, row + 1, 1].Merge = true;
                        ws.Cells[row, 1, row + 1, 1].Style.Border.BorderAround(ExcelBorderStyle.Thin, System.Drawing.Color.Black);
                        ws.Cells[row, 2, row + 1, 14].Merge = true;                        
                        ws.Cells[row, 2, row + 1, 14].Style.WrapText = true; 
                        ws.Cells[row, 2, row + 1, 14].Style.Border.BorderAround(ExcelBorderStyle.Thin, System.Drawing.Color.Black);

                        row = row + 2;
                    }

                    // Locks the sheet against edits; no password is set.
                    ws.Protection.IsProtected = true;

                    package.Save();
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including a null VersionInfo or an error on Save, ends up here and
                // returns false, so no success message is shown.
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }
    }
}
