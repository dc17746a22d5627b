using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Markup;
using ItsPrintEngine.Control;
using ItsPrintEngine.Utils;
using Microsoft.Win32;
using WpfHistoricLog.Model;
using WpfHistoricLog.Properties;
using WpfHistoricLog.ViewModel;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml. The window is the owner LogDownload gives its port
    /// and progress dialogs (Application.Current.MainWindow). HistoricLogVM has no commands or
    /// change notification, so every job is joined here in code-behind and the grid is given a
    /// new table each time the shown set changes.
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        #region Private members
        /// <summary>
        /// holds the routed commands that are executed by controls in the UI
        /// </summary>
        public static RoutedCommand ConnectCmd = new RoutedCommand();
        public static RoutedCommand DataTransferCmd = new RoutedCommand();
        public static RoutedCommand FileTransferCmd = new RoutedCommand();
        public static RoutedCommand StopCmd = new RoutedCommand();
        public static RoutedCommand ExcelCmd = new RoutedCommand();
        public static RoutedCommand AboutCmd = new RoutedCommand();
        public static RoutedCommand FilterEventsCmd = new RoutedCommand();
        public static RoutedCommand FilterTypeCmd = new RoutedCommand();
        public static RoutedCommand FilterNodeCmd = new RoutedCommand();
        public static RoutedCommand FilterZonesCmd = new RoutedCommand();
        public static RoutedCommand FilterLoopAddressCmd = new RoutedCommand();
        public static RoutedCommand FilterPeriodCmd = new RoutedCommand();
        public static RoutedCommand FilterDigitalCmd = new RoutedCommand();
        public static RoutedCommand FilterAnalogueCmd = new RoutedCommand();
        public static RoutedCommand ClearFilterCmd = new RoutedCommand();

        private HistoricLogVM _historicLogVM = new HistoricLogVM();

        /// <summary>
        /// The panel's answer to the last connect; empty while no panel is connected.
        /// </summary>
        private string _panelInfo = string.Empty;

        /// <summary>
        /// The set the grid shows: the whole log or the result of the last filter. Print and
        /// export take this set.
        /// </summary>
        private ObservableCollection<LogData> _currentSet = new ObservableCollection<LogData>();
        #endregion

        #region Constructor
        public MainWindow()
        {
            InitializeComponent();
            this.ShowLogSet(_historicLogVM.HistoricData, string.Empty);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Shows set in the grid, with its record count and the name of the filter that made it.
        /// </summary>
        private void ShowLogSet(ObservableCollection<LogData> set, string filterName)
        {
            _currentSet = set;
            dtgLogData.ItemsSource = _historicLogVM.CreateLogDataTable(set).DefaultView;
            txtRecords.Text = set.Count + " " + DisplayText.MainWindow_StatusBar_Records;
            txtCurrentFilter.Text = filterName.Equals(string.Empty) ? string.Empty : DisplayText.MainWindow_Ribbon_CurrentFilter + ": " + filterName;
        }
        #endregion

        #region File commands
        private void CommandBinding_CanExecute_Open(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opens a log file saved from the panel (.LOG) or a spreadsheet written by the Excel
        /// command (.xls); either replaces the whole log.
        /// </summary>
        private void CommandBinding_Executed_Open(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = DisplayText.MainWindow_Tooltip_OpenHistoricLog;
            dialog.Filter = "Historic Log (*.LOG)|*.LOG|Excel (*.xls)|*.xls";
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            // A record that arrived after a stopped download is left in the staging list.
            _historicLogVM.DataLogs.Clear();
            if (Path.GetExtension(dialog.FileName).ToLower() == ".xls")
            {
                // ReadXlsfile expects the caller to show the wait cursor.
                Mouse.OverrideCursor = Cursors.Wait;
                _historicLogVM.ReadXlsfile(dialog.FileName);
                Mouse.OverrideCursor = null;
            }
            else
            {
                _historicLogVM.OpenLogFile(dialog.FileName);
            }
            this.ShowLogSet(_historicLogVM.HistoricData, string.Empty);
        }

        private void CommandBinding_CanExecute_CurrentSet(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentSet.Count > 0;
        }

        /// <summary>
        /// Writes the shown set to a new spreadsheet. The sheet is created in the file, so an
        /// existing file is refused.
        /// </summary>
        private void CommandBinding_Executed_Excel(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = DisplayText.DialogMessage_Title_SaveWithFilename;
            dialog.FileName = DisplayText.SaveDialog_FileName;
            dialog.DefaultExt = ".xls";
            dialog.Filter = "Excel (*.xls)|*.xls";
            dialog.OverwritePrompt = false;
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            if (File.Exists(dialog.FileName))
            {
                MessageBox.Show(DisplayText.ErrorMessage_FileAlreadyInUse, DisplayText.DialogMessage_Title_Information, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            _historicLogVM.CreateXlsFile(dialog.FileName, _currentSet);
            Mouse.OverrideCursor = null;
        }

        private void CommandBinding_Executed_Print(object sender, ExecutedRoutedEventArgs e)
        {
            DataTable dataTable = _historicLogVM.CreateLogDataTable(_currentSet);
            // Twelve column widths, in the column order of CreateLogDataTable.
            List<double> columnWidths = new List<double> { 120, 130, 45, 40, 55, 75, 40, 130, 45, 55, 65, 200 };
            // Create a "deep" clone of the header
            string xaml = XamlWriter.Save(new LogDataHeader());
            IPrintControl printCtrl = PrintControlFactory.Create(dataTable, columnWidths, xaml, DisplayText.Print_Footer, DisplayText.Print_Title, Thread.CurrentThread.CurrentUICulture.Name);
            printCtrl.ShowPrintPreview();
        }

        private void CommandBinding_CanExecute_Close(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void CommandBinding_CanExecute_Help(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Help(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentReaderWindow help = new DocumentReaderWindow();
            help.Owner = this;
            help.ShowDialog();
        }

        private void CommandBinding_Executed_About(object sender, ExecutedRoutedEventArgs e)
        {
            new WPFAboutHLog(this).ShowDialog();
        }
        #endregion

        #region Communication commands
        private void CommandBinding_CanExecute_Connect(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Asks for the port and queries the panel. Connect returns at once when the info passed
        /// in is not empty, so it always starts from an empty string.
        /// </summary>
        private void CommandBinding_Executed_Connect(object sender, ExecutedRoutedEventArgs e)
        {
            string info = string.Empty;
            if (_historicLogVM.Connect(ref info))
            {
                _panelInfo = info;
                txtPanelInfo.Text = DisplayText.MainWindow_StatusBar_PanelInfo + info;
            }
            else
            {
                _panelInfo = string.Empty;
                txtPanelInfo.Text = DisplayText.MainWindow_StatusBar_NotConnected;
            }
        }

        private void CommandBinding_CanExecute_Connected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_panelInfo.Equals(string.Empty);
        }

        /// <summary>
        /// Downloads the panel's log. The records collect in the VM's staging list (DataLogs),
        /// emptied first of what a stopped download left; as OpenLogFile does for a file, they
        /// then replace the whole log and the list is emptied.
        /// </summary>
        private void CommandBinding_Executed_DataTransfer(object sender, ExecutedRoutedEventArgs e)
        {
            _historicLogVM.DataLogs.Clear();
            if (_historicLogVM.ReadLogData(_panelInfo))
            {
                _historicLogVM.HistoricData.Clear();
                foreach (LogData logitem in _historicLogVM.DataLogs)
                {
                    _historicLogVM.HistoricData.Add(logitem);
                }
                _historicLogVM.DataLogs.Clear();
            }
            this.ShowLogSet(_historicLogVM.HistoricData, string.Empty);
        }

        /// <summary>
        /// Copies the panel's log files into a folder the user picks.
        /// </summary>
        private void CommandBinding_Executed_FileTransfer(object sender, ExecutedRoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = DisplayText.txtSelectFolder;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _historicLogVM.ReadLogFiles(_panelInfo, dialog.SelectedPath);
                }
            }
        }

        private void CommandBinding_Executed_Stop(object sender, ExecutedRoutedEventArgs e)
        {
            _historicLogVM.StopComm();
        }
        #endregion

        #region Filter commands
        /// <summary>
        /// Every filter starts from the whole log, so filters do not stack.
        /// </summary>
        private void CommandBinding_CanExecute_Filter(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _historicLogVM.HistoricData.Count > 0;
        }

        private void CommandBinding_Executed_FilterEvents(object sender, ExecutedRoutedEventArgs e)
        {
            EventFilter filter = new EventFilter();
            filter.Owner = this;
            if (filter.ShowDialog() == true)
            {
                this.ShowLogSet(_historicLogVM.SelectEvents(filter.PanelEvent), DisplayText.MainWindow_Ribbon_FilterOnEvents);
            }
        }

        private void CommandBinding_Executed_FilterType(object sender, ExecutedRoutedEventArgs e)
        {
            TypeFilter filter = new TypeFilter();
            filter.Owner = this;
            if (filter.ShowDialog() == true)
            {
                this.ShowLogSet(_historicLogVM.SelectTypes(filter.DeviceType), DisplayText.MainWindow_Ribbon_DeviceType);
            }
        }

        private void CommandBinding_Executed_FilterNode(object sender, ExecutedRoutedEventArgs e)
        {
            NodeFilter filter = new NodeFilter();
            filter.Owner = this;
            if (filter.ShowDialog() == true)
            {
                this.ShowLogSet(_historicLogVM.SelectPanelNode(filter.Node), DisplayText.MainWindow_Ribbon_NetworkNode);
            }
        }

        private void CommandBinding_Executed_FilterZones(object sender, ExecutedRoutedEventArgs e)
        {
            ZoneFilter filter = new ZoneFilter();
            filter.Owner = this;
            if (filter.ShowDialog() == true)
            {
                this.ShowLogSet(_historicLogVM.SelectZones(filter.Start, filter.End), DisplayText.MainWindow_Ribbon_Zones);
            }
        }

        private void CommandBinding_Executed_FilterLoopAddress(object sender, ExecutedRoutedEventArgs e)
        {
            LoopAddressFilter filter = new LoopAddressFilter();
            filter.Owner = this;
            if (filter.ShowDialog() == true)
            {
                this.ShowLogSet(_historicLogVM.SelectLoopAddress(filter.Node, filter.Loop, filter.Start, filter.End), DisplayText.MainWindow_Ribbon_LoopAndAddress);
            }
        }

        private void CommandBinding_Executed_FilterPeriod(object sender, ExecutedRoutedEventArgs e)
        {
            DateTimeFilter filter = new DateTimeFilter();
            filter.Owner = this;
            if (filter.ShowDialog() == true)
            {
                this.ShowLogSet(_historicLogVM.SelectPeriod(filter.Start, filter.End), string.Format(DisplayText.DialogMessage_FilterEventsBetween, filter.Start, filter.End));
            }
        }

        private void CommandBinding_Executed_FilterDigital(object sender, ExecutedRoutedEventArgs e)
        {
            DigitalValuesFilter filter = new DigitalValuesFilter();
            filter.Owner = this;
            if (filter.ShowDialog() == true)
            {
                this.ShowLogSet(_historicLogVM.SelectDigitalValues(filter.Value1, filter.Value2), DisplayText.MainWindow_Ribbon_DigitalValues);
            }
        }

        private void CommandBinding_Executed_FilterAnalogue(object sender, ExecutedRoutedEventArgs e)
        {
            AnalogueFilter filter = new AnalogueFilter();
            filter.Owner = this;
            if (filter.ShowDialog() == true)
            {
                this.ShowLogSet(_historicLogVM.SelectAnalogValues(filter.Value1, filter.Value2), DisplayText.MainWindow_Ribbon_AnalogueValues);
            }
        }

        private void CommandBinding_Executed_ClearFilter(object sender, ExecutedRoutedEventArgs e)
        {
            this.ShowLogSet(_historicLogVM.HistoricData, string.Empty);
        }
        #endregion
    }
}
