/*
 * Drives a panel over a PCLink connection: choosing a port through a dialog, reading version and
 * info text, sending or removing a logo, sending .cfg files to the panel, pulling .cfg files back
 * into a local folder, and listing network nodes with their version details. Long operations run
 * as a worker handed to a modal ProgressDialog; each worker calls a transfer method, then
 * updater.OnFinished, then a completion method that shows the outcome. Transfers set
 * PCLink.KeepOpen for their duration and reset it in a finally block, and many single requests
 * call ClearAbort first. A receive first builds the list of panel files and then reads each one in
 * 500-byte pieces; _total, _progress and _destinationFolder carry state between those steps. The
 * version read depends on _ntwInfo, which only the network-list fetch fills, so that fetch has to
 * run first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PearlCommsComponent;
using System.Collections.ObjectModel;
using WpfConfigTool.Model;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace WpfConfigTool.Communications
{
    internal class PanelCommsManager
    {
        /// <summary>
        /// Destination folder on the panel for sent .cfg files, and the folder of the single
        /// maintenanceinfo.cfg entry gathered when receiving.
        /// </summary>
        private const string ConfigFolder = @"0:\EDIT\";
        /// <summary>
        /// Panel path of the logo file: SendLogo writes it, ReloadDefaultLogo deletes it, and the
        /// network-sync methods add or delete it.
        /// </summary>
        private const string LogoBinPath = @"0:\SSD\UserLogo.bin";

        private PCLink pclink;
        private FileTransfer xfer;
        /// <summary>
        /// Filled by GetNetworkNodes with one NetworkInfo per node address; the version read then
        /// sets each item's VersionInfo and Transferred. GetNetworkNodes appends without clearing.
        /// </summary>
        private ObservableCollection<NetworkInfo> _transferredItems = new ObservableCollection<NetworkInfo>();
        public ObservableCollection<NetworkInfo> TransferredItems
        {
            get { return _transferredItems; }
            set { _transferredItems = value; }
        }
        /// <summary>
        /// When receiving, this is the number of files listed by GetConfigFileEntries; when
        /// sending, each .cfg file's byte length is added so it can be set against FileTransfer's
        /// transferred byte count.
        /// </summary>
        private int _total;
        /// <summary>
        /// Files saved during a receive; reset by GetConfigFileEntries and compared with _total to
        /// decide success.
        /// </summary>
        private int _progress;
        /// <summary>
        /// Local folder that WriteConfigFile saves into; the receive methods set it before any file
        /// is read.
        /// </summary>
        private string _destinationFolder = string.Empty;
        private StreamController stream = new StreamController();
        /// <summary>
        /// Node list text such as "1-3,5,6,9" from FetchNodeList, parsed into node items by
        /// GetNetworkNodes.
        /// </summary>
        private string _ntwInfo = string.Empty;

        internal PanelCommsManager()
        {
            pclink = new PCLink();
            // The FileTransfer is given this same PCLink, so file transfers and direct requests go
            // through one link.
            xfer = new FileTransfer(null, pclink);
            _transferredItems.Clear();
        }

        internal int Total()
        {
            return _total;
        }
        public int Progress()
        {
            return _progress;
        }
        internal int Transferred()
        {
            // Byte count kept by FileTransfer; cleared by InitializeCom and at the start of each
            // send or receive.
            return xfer.Transferred();
        }
        /// <summary>
        /// Setting it replaces the port on the shared PCLink; SetSelectedStream is the only caller
        /// here that sets it.
        /// </summary>
        internal IPort Port
        {
            get { return pclink.Port; }
            set { pclink.Port = value; }
        }
        internal void Abort()
        {
            pclink.Abort();
        }

        #region Communications Methods
        // Communications methods

        /// <summary>
        /// Show Setup Com port dialog and connect to network
        /// </summary>
        /// <remarks>
        /// User interaction
        /// </remarks>
        internal bool ConnectToNetwork()
        {
            bool connected = false;
            if (stream == null)
            {
                return connected;
            }
            // The dialog is modal, so ShowDialog returns only after the user picks a port or
            // closes it; only a true DialogResult assigns the port.
            ComPortSetup portSetup = new ComPortSetup(stream);
            portSetup.Owner = Application.Current.MainWindow;
            portSetup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            portSetup.ShowDialog();
            // portSetup will return selected com port
            if (portSetup.DialogResult == true)
            {
                // SelectedPort is the Name on the port dialog which is actually the
                // Port Label. BuildList must retain the port label in the Tag property.
                SetSelectedStream(portSetup.SelectedPort);
                // True here only means a port was assigned; nothing has been exchanged with the
                // network yet.
                connected = true;
            }
            return connected;
        }

        /// <summary>
        /// Show Setup Com port dialog and connect to panel, if successful it returns
        /// the string object containing the panel version
        /// </summary>
        /// <remarks>
        /// User interaction
        /// </remarks>
        internal CommunicationDialogResult ConnectToPanel(ref string info)
        {
            // No covers both a missing stream and a chosen port on which GetInfo never returned
            // text; Cancel is kept apart so callers can tell a user cancel from a failed
            // connection.
            CommunicationDialogResult result = CommunicationDialogResult.No;
            if (stream == null)
            {
                return result;
            }
            ComPortSetup portSetup = new ComPortSetup(stream);
            portSetup.Owner = Application.Current.MainWindow;
            portSetup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            portSetup.ShowDialog();
            // portSetup will return selected com port
            if (portSetup.DialogResult == true)
            {
                // SelectedPort is the Name on the port dialog which is actually the
                // Port Label. BuildList must retain the port label in the Tag property.
                SetSelectedStream(portSetup.SelectedPort);
                Mouse.OverrideCursor = Cursors.Wait;
                // Polls up to 10 times, 100 ms apart, so roughly one second at most, and stops as
                // soon as GetInfo returns text. Because info is passed by ref, a caller that
                // passes non-empty text skips the polling and gets Yes straight away.
                for (int i = 0; info.Equals(string.Empty) && i < 10; i++)
                {
                    info = GetInfo();
                    Thread.Sleep(100);
                }
                Mouse.OverrideCursor = Cursors.Arrow;
                if (!info.Equals(string.Empty))
                {
                    result = CommunicationDialogResult.Yes;
                }
            }
            else if (portSetup.DialogCancel)
            {
                result = CommunicationDialogResult.Cancel;
            }
            return result;
        }

        /// <summary>
        /// Reset panel using PCLink
        /// </summary>
        internal bool RestartPanel()
        {
            // Clears any abort left by an earlier Abort call before the reset is requested.
            pclink.ClearAbort();
            return pclink.HardReset();
        }

        #endregion Communications

        private void SetSelectedStream(string selected)
        {
            // stream.SetPort turns the chosen port label into the IPort assigned to the link.
            Port = stream.SetPort(selected);
        }
        internal string GetInfo()
        {
            string info = string.Empty;
            pclink.ClearAbort();
            // An empty return is what ConnectToPanel treats as no answer and retries.
            pclink.GetInfo(ref info);
            return info;
        }
        internal bool GetPanelVersion(ref double version)
        {
            pclink.ClearAbort();
            char subVersion = '\0';
            // subVersion is requested but dropped; only the numeric version reaches the caller.
            return pclink.GetVersion(ref version, ref subVersion);
        }
        internal string GetDetailedVersionInfo()
        {
            string result = string.Empty;
            pclink.ClearAbort();
            pclink.GetDetailedVersionInfo(ref result);
            // Commas in the reply become colons; the version read stores this text in
            // NetworkInfo.VersionInfo.
            result = result.Replace(",", ":");
            return result;
        }

        internal void InitializeCom()
        {
            xfer.ClearTransferred();
        }
        internal void SetNodeID(byte value)
        {
            // The version read selects each node by setting this before calling
            // GetDetailedVersionInfo.
            pclink.NodeID = value;
        }
        /// <summary>
        /// Reads one listed panel file in pieces into a buffer of its full size, then saves it
        /// locally. Example: a 1234-byte file has 3 entries and lastBuffSize 234, so reads of 500,
        /// 500 and 234 bytes land at offsets 0, 500 and 1000. A size that is a multiple of 500,
        /// such as 1000, gives 3 entries whose final read is 0 bytes.
        /// </summary>
        private void GetConfigData(int idx, IProgressWorker updater)
        {
            string filename = list[idx].filepath;
            try
            {
                // A file that cannot be opened is skipped without being counted; the finally block
                // still runs.
                if (!xfer.FileOpen(filename, "r"))
                {
                    return;
                }
                int position = 0;
                int size = 500;
                byte[] DownloadBuffer = new byte[list[idx].maxBufferSize];
                for (int entries = list[idx].entries; entries > 0; entries--)
                {
                    // Only the final read uses the remainder size; every earlier read is 500
                    // bytes.
                    if (entries == 1)
                    {
                        size = list[idx].lastBuffSize;
                    }
                    // Interruption is checked before and after each read, so a cancel takes effect
                    // within one piece.
                    if (updater.IsInterrupted())
                        break;
                    byte[] ReceiveBuffer = null;
                    if (!xfer.FileRead(ref ReceiveBuffer, position, size))
                    {
                        return;
                    }
                    // A read that reports success but returns no data aborts the link and leaves
                    // the file uncounted.
                    if (ReceiveBuffer == null)
                    {
                        Abort();
                        return;
                    }
                    // Each piece is copied at its file offset, so the buffer ends up holding the
                    // file in order.
                    Buffer.BlockCopy(ReceiveBuffer, 0, DownloadBuffer, position, size);
                    if (updater.IsInterrupted())
                        break;
                    position += size;
                }
                xfer.FileClose();
                // When interrupted, the write is skipped, but the increment below is still
                // reached.
                if (!updater.IsInterrupted())
                {
                    if (!WriteConfigFile(DownloadBuffer, filename))
                        return;
                }
                // _progress counts files, not bytes; ReceiveConfiguration reports it against the
                // file count in _total, and a file that was not saved is not counted.
                _progress++;
            }
#pragma warning disable
            catch (IOException ex)
            {
                // Invoke shows the error box on the UI thread and blocks this worker until it is
                // closed; the file is not counted.
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, ex.Message)));
            }
#pragma warning restore
            finally
            {
                // Runs on every exit, so the file is also closed after early returns and
                // exceptions, not only after the close above.
                xfer.FileClose();
            }
        }

        /// <summary>
        /// Rebuilds the file list and resets both counters before a receive. The EDIT folder is
        /// read first, so a maintenanceinfo.cfg there becomes the first entry, followed by the .cfg
        /// files of the SSD folder.
        /// </summary>
        private void GetConfigFileEntries()
        {
            Array.Resize(ref list, 0);
            _total = 0;
            _progress = 0;
            PCLink.DirEntry dirEntry = new PCLink.DirEntry();
            bool start = true;
            GetConfigFileEntries_EditFolder();
            // The first call passes start as true to begin the listing, and later calls pass false
            // to continue it; a false return or an empty filename ends the loop.
            while (pclink.GetDirEntry("0:\\SSD", ref dirEntry, start))   
            {
                if (dirEntry.filename == "")
                    break;
                int len = dirEntry.filename.Length;
                if (len > 4)
                {
                    // Only names longer than four characters that end in lower-case ".cfg" are
                    // taken here, while the EDIT folder check ignores case.
                    if (dirEntry.filename.Substring(len - 4, 4) == ".cfg")
                    {
                        // Example: a 1234-byte file gives 3 entries and a remainder of 234, and
                        // max keeps the full 1234 for the download buffer.
                        int entries = (dirEntry.size / 500) + 1;    // 500byte per CF file buffer
                        int size = dirEntry.size % 500;     // remainder
                        int max = dirEntry.size;
                        AddFile(dirEntry.filename, entries, size, max);
                    }
                }
                start = false;
            }
        }

        private void GetConfigFileEntries_EditFolder()
        {
            PCLink.DirEntry dirEntry = new PCLink.DirEntry();
            for (bool start = true; pclink.GetDirEntry("0:\\EDIT", ref dirEntry, start); start = false)
            {
                if (string.IsNullOrEmpty(dirEntry.filename)) break;

                if (dirEntry.filename.Length > 4 && Path.GetExtension(dirEntry.filename).ToLower() == ".cfg")
                {
                    int entries = (dirEntry.size / 500) + 1;    // 500byte per CF file buffer
                    int size = dirEntry.size % 500;     // remainder
                    int max = dirEntry.size;
                    // Of the EDIT folder's .cfg files, only maintenanceinfo.cfg, in any letter
                    // case, is added, and it keeps the EDIT folder as its directory.
                    if(dirEntry.filename.ToLower() == "maintenanceinfo.cfg")
                        AddFile(dirEntry.filename, entries, size, max, ConfigFolder);
                }
            }
        }
        /// <summary>
        /// Appends one FileList entry and counts it in _total. Without overrideDirectory the path
        /// is 0:\SSD\ followed by the name; with it, Path.Combine joins the two, so 0:\EDIT\ and
        /// maintenanceinfo.cfg give 0:\EDIT\maintenanceinfo.cfg.
        /// </summary>
        private void AddFile(string filename, int entries, int size, int max, string overrideDirectory = null)
        {
            _total++;
            if (string.IsNullOrEmpty(overrideDirectory))
            {
                filename = @"0:\SSD\" + filename;
            }
            else
            {
                filename = Path.Combine(overrideDirectory, filename);
            }
            // A null list starts as a one-element array; otherwise the array grows by one and the
            // new last slot is filled.
            if (list == null)
            {
                list = new FileList[1];
                list[0].filepath = filename;
                list[0].entries = entries;
                list[0].lastBuffSize = size;
                list[0].maxBufferSize = max;
            }
            else
            {
                Array.Resize(ref list, list.Length + 1);
                int length = list.Length;
                list[length - 1].filepath = filename;
                list[length - 1].entries = entries;
                list[length - 1].lastBuffSize = size;
                list[length - 1].maxBufferSize = max;
            }
        }
        /// <summary>
        /// Saves a downloaded buffer under the panel file's own name in _destinationFolder; for
        /// example, 0:\SSD\a.cfg becomes the destination folder followed by \a.cfg.
        /// </summary>
        private bool WriteConfigFile(byte[] TransmitBuffer, string sdPath)
        {
            bool retVal = true;
            int ix = sdPath.LastIndexOf(@"\");
            string filename = sdPath.Substring(ix + 1);
            string toFileName = _destinationFolder + @"\" + filename;
            try
            {
                // CreateNew throws an IOException for an existing file, so receiving into a folder
                // that already holds the file counts as a failed write and leaves that file
                // uncounted.
                using (FileStream fs = new FileStream(toFileName, FileMode.CreateNew))
                using (BinaryWriter file = new BinaryWriter(fs))
                {
                    foreach (byte b in TransmitBuffer)
                    {
                        file.Write(b);
                    }
                }
            }
#pragma warning disable
            catch (IOException)
            {
                // The failure is written only to the console; the caller sees just the false
                // result.
                Console.WriteLine(string.Format(ConfigStrings.errWriteFile, toFileName));
                retVal = false;
            }
#pragma warning restore
            return retVal;
        }
        internal void DoReloadDefaultLogo(string info)
        {
            // Runs LoadDefaultLogoWorkerThread under a modal progress dialog, with info passed as
            // the dialog's info argument.
            ProgressDialog dialog = new ProgressDialog(LoadDefaultLogoWorkerThread, ConfigStrings.msgSendingLogo, info, true, true, false);
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowDialog();
        }
        private void LoadDefaultLogoWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                InitializeCom();
                // Deleting the logo file from the panel is the reload step. RefreshLogo follows
                // only if the delete succeeded, and its result does not change what is reported.
                bool result = ReloadDefaultLogo(LogoBinPath);
                if (result)
                {
                    RefreshLogo();
                }
                updater.OnFinished();
                OnSendLogoCompleted(result);
            }
        }
        /// <summary>
        /// The parameter hides the constant of the same name. When the existence query succeeds,
        /// the delete is attempted whatever exists holds, and its result is returned; when the
        /// query fails, exists is returned as that query left it.
        /// </summary>
        private bool ReloadDefaultLogo(string LogoBinPath)
        {
            bool exists = false;
            if (pclink.FileExists(LogoBinPath, ref exists))
            {
                return pclink.DeleteFile(LogoBinPath);
            }
            return exists;
        }
        internal bool SendLogo(string fileName)
        {
            bool retVal = false;
            try
            {
                // KeepOpen stays set for both the send and the logo refresh, and the finally block
                // resets it even if the send throws.
                pclink.KeepOpen = true;
                if (xfer.Send(fileName, LogoBinPath))
                {
                    // The result is that of the refresh; a failed send returns false without
                    // trying a refresh.
                    retVal = RefreshLogo();
                }
            }
            finally
            {
                pclink.KeepOpen = false;
            }
            return retVal;
        }
        internal bool RefreshLogo()
        {
            if (!pclink.RefreshLogo())
            {
                return false;
            }
            return true;
        }
        internal void DoSendLogo(string comPort)
        {
            ProgressDialog dialog = new ProgressDialog(SendLogoWorkerThread, ConfigStrings.msgSendingLogo, comPort, true, true, false);
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowDialog();
        }
        public void SendLogoWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                InitializeCom();
                // The logo sent is always UserLogo.bin from the folder of the running assembly;
                // comPort is only passed to the dialog.
                var directory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string fileName = directory + "\\UserLogo.bin";
                bool result = SendLogo(fileName);
                updater.OnFinished();
                OnSendLogoCompleted(result);
            }
        }
        /// <summary>
        /// Shows only a success box; a failed logo send or reload shows nothing here.
        /// </summary>
        private void OnSendLogoCompleted(bool result)
        {
            if (Dispatcher.CurrentDispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new SendOrPostCallback((a) => { OnSendLogoCompleted(result); }), null);
                return;
            }
            if (result)
            {
                // Invoke on the application dispatcher shows the box on the UI thread and blocks
                // the worker until it is dismissed.
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, ConfigStrings.txtXferCompleted,
                    ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Information)));
            }
        }

#region Config Panel
        // Send Configuration
        internal void DoSendConfig(string panelInfo, string folder)
        {
            // Both panelInfo and folder are handed to the dialog, and the worker takes its source
            // folder from updater.GetDialogInfo.
            ProgressDialog dialog = new ProgressDialog(ConfigurePanelWorkerThread, panelInfo, folder, true, false, true);
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowDialog();
        }
        private void ConfigurePanelWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                string sourceFolder = updater.GetDialogInfo();
                bool result = false;
                result = SendConfiguration(sourceFolder, updater);
                updater.OnFinished();
                OnConfiguringPanelCompleted(result);
            }
        }
        /// <summary>
        /// Sends every .cfg file in sourceFolder to the panel's EDIT folder under the same name and
        /// stops at the first failed send. Progress is reported as bytes transferred out of the
        /// summed file lengths. A folder with no .cfg files gives true without sending anything.
        /// </summary>
        private bool SendConfiguration(string sourceFolder, IProgressWorker updater)
        {
            try
            {
                pclink.ClearAbort();
                pclink.KeepOpen = true;
                xfer.ClearTransferred();
                // In Directory.GetFiles, a three-character extension pattern also matches longer
                // extensions that begin with .cfg.
                string[] fileArray = Directory.GetFiles(sourceFolder, "*.cfg");
                foreach (string file in fileArray)
                {
                    FileInfo info = new FileInfo(file);
                    // The lengths are added to whatever _total already holds.
                    _total += (int)info.Length;
                }
                foreach (string file in fileArray)
                {
                    string filename = Path.GetFileName(file);
                    if (!xfer.Send(file, ConfigFolder + filename))
                    {
                        return false;
                    }
                    updater.RecordStepXofY(ConfigStrings.msgConfiguringPanel, Transferred(), _total);
                }
                return true;
            }
            finally
            {
                pclink.KeepOpen = false;
            }
        }
#pragma warning disable
        private void OnConfiguringPanelCompleted(bool result)
        {
            if (Dispatcher.CurrentDispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new SendOrPostCallback((a) => { OnConfiguringPanelCompleted(result); }), null);
                return;
            }
            // Beeps at 800 Hz for one second whether the send succeeded or not.
            Console.Beep(800, 1000);
            if (result)
            {
                // On success, the panel is told to apply the new files before the message is
                // shown; the return value is not checked.
                ApplyConfigChanges();

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(ConfigStrings.txtXferCompleted);
                sb.AppendLine(ConfigStrings.txtConfPanelChanges);
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, sb.ToString(),
                    ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Information)));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, ConfigStrings.txtXferIncomplete,
                    ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Error)));
            }
        }
#pragma warning restore

        internal bool ApplyConfigChanges()
        {
            if (!pclink.ApplyConfigChanges())
            {
                return false;
            }
            return true;
        }
#endregion Config Panel

#region Receive Panel Config
        // Receive Configuration
        internal bool DoReceivePanelConfig(string folder, string panelInfo)
        {
            var dialog = new ProgressDialog(ReceiveConfigWorkerThread, panelInfo, folder,
                                    true, false, true) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            dialog.ShowDialog();
            // The returned bool is the progress dialog's own result, separate from the transfer
            // outcome shown in the message box.
            return dialog.DialogResult.Value;
        }

        private void ReceiveConfigWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                string destFolder = updater.GetDialogInfo();
                bool result = false;
                result = ReceiveConfiguration(destFolder, updater);
                updater.OnFinished();
                OnReceivePanelConfigCompleted(result);
            }
        }

        /// <summary>
        /// Reads each listed panel file into destFolder and succeeds only when every listed file
        /// was counted. Example: with 4 files listed and 3 counted, _progress 3 differs from _total
        /// 4, so the result is false; with no files listed, 0 equals 0 and the result is true.
        /// </summary>
        private bool ReceiveConfiguration(string destFolder, IProgressWorker updater)
        {
            try
            {
                pclink.ClearAbort();
                pclink.KeepOpen = true;
                xfer.ClearTransferred();
                _destinationFolder = destFolder;
                GetConfigFileEntries();
                for (int i = 0; i < list.Length; i++)
                {
                    GetConfigData(i, updater);
                    // The early return needs both an interrupt and a successful FileClose;
                    // otherwise the loop goes on to report progress and continue.
                    if (updater.IsInterrupted() && xfer.FileClose())
                    {
                        return false;
                    }
                    // Progress is reported as files done out of files listed.
                    updater.RecordStepXofY(ConfigStrings.txtTransferring, Progress(), _total);
                }
                return _progress == _total;
            }
            finally
            {
                pclink.KeepOpen = false;
            }
        }
        // GUI thread
#pragma warning disable
        private void OnReceivePanelConfigCompleted(bool result)
        {
            if (Dispatcher.CurrentDispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new SendOrPostCallback((a) => { OnReceivePanelConfigCompleted(result); }), null);
                return;
            }
            Console.Beep(800, 1000);
            if (result)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, ConfigStrings.txtXferCompleted,
                    ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Information)));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, ConfigStrings.txtXferIncomplete,
                    ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Error)));
            }
        }
#pragma warning restore
#endregion Receive Panel Config

#region Network Panel Config
        // Receive Configuration
        /// <summary>
        /// Start the Thread for calling ReceiveNtwConfigWorkerThread which reads all the panels fron network
        /// </summary>
        internal bool DoReceiveNtwPanelConfig(string folder, string panelInfo)
        {
            var dialog = new ProgressDialog(ReceiveNtwConfigWorkerThread, panelInfo, folder,
                                    true, false, true) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            dialog.ShowDialog();
            return dialog.DialogResult.Value;
        }
        /// <summary>
        /// On this thread, read all panels connected to network and call ReceiveNtwConfiguration sequentially
        /// </summary>
        private void ReceiveNtwConfigWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                string destFolder = updater.GetDialogInfo();
                bool result = false;
                result = ReceiveNtwConfiguration(destFolder, updater);
                updater.OnFinished();
                OnReceiveNtwPanelConfigCompleted(result);
            }
        }

        /// <summary>
        /// Same sequence as ReceiveConfiguration: list the files, read each one into destFolder,
        /// and succeed only when every listed file was counted.
        /// </summary>
        private bool ReceiveNtwConfiguration(string destFolder, IProgressWorker updater)
        {
            try
            {
                pclink.ClearAbort();
                pclink.KeepOpen = true;
                xfer.ClearTransferred();
                _destinationFolder = destFolder;
                GetConfigFileEntries();
                for (int i = 0; i < list.Length; i++)
                {
                    GetConfigData(i, updater);
                    if (updater.IsInterrupted() && xfer.FileClose())
                    {
                        return false;
                    }
                    updater.RecordStepXofY(ConfigStrings.txtTransferring, Progress(), _total);
                }
                return _progress == _total;
            }
            finally
            {
                pclink.KeepOpen = false;
            }
        }
        // GUI thread
#pragma warning disable
        private void OnReceiveNtwPanelConfigCompleted(bool result)
        {
            if (Dispatcher.CurrentDispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new SendOrPostCallback((a) => { OnReceiveNtwPanelConfigCompleted(result); }), null);
                return;
            }
            Console.Beep(800, 1000);
            // Only a failure is announced; success shows no message here.
            if (!result)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, ConfigStrings.txtXferIncomplete,
                    ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Error)));
            }
        }
#pragma warning restore
#endregion Network Panel Config

        /// <summary>
        /// Filled by the network-list fetch; empty until that fetch receives text.
        /// </summary>
        public string NtwInfo
        {
            get { return _ntwInfo; }
        }

#region Get Network Version Info
        internal bool DoGetNodeVersionInfo()
        {
            // Works only after DoFetchNetworkList has filled _ntwInfo; while it is empty no nodes
            // are listed and the worker reports false.
            var dialog = new ProgressDialog(ReceiveVersionInfoWorkerThread,
                "Reading Version Information, please wait...", string.Empty, true, false, false)
            { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            dialog.ShowDialog();
            return dialog.DialogResult.Value;
        }
        private void ReceiveVersionInfoWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                // First, get the Node List
                GetNetworkNodes();
                // retVal is overwritten for each node, so the reported result is whether the last
                // node answered; an empty node list leaves it false.
                bool retVal = false;
                int progress = 0;
                foreach (NetworkInfo info in _transferredItems)
                {
                    // Each node is selected through NodeID before its version request.
                    SetNodeID(info.Address);
                    progress++;
                    info.VersionInfo = GetDetailedVersionInfo();
                    // An empty reply marks the node as not transferred.
                    info.Transferred = !string.IsNullOrEmpty(info.VersionInfo);
                    retVal = info.Transferred;
                    updater.RecordStepXofY(string.Empty, progress, _transferredItems.Count);
                }
                updater.OnFinished();
                OnReceiveVersionInfoCompleted(retVal);
            }
        }
#pragma warning disable
        private void OnReceiveVersionInfoCompleted(bool ret)
        {
            if (Dispatcher.CurrentDispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new SendOrPostCallback((a) => { OnReceiveVersionInfoCompleted(ret); }), null);
                return;
            }
            if (!ret)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, ConfigStrings.txtXferIncomplete,
                    ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Error)));
            }
        }
#pragma warning restore

        internal bool DoFetchNetworkList()
        {
            var dialog = new ProgressDialog(ReceiveNtwInfoWorkerThread,
                "Gathering network information, please wait...", string.Empty, true, true, false)
            { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterScreen };

            dialog.ShowDialog();
            return dialog.DialogResult.Value;
        }

        private void ReceiveNtwInfoWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                // Cleared because GetNetworkInfo polls only while _ntwInfo is empty.
                _ntwInfo = string.Empty;
                bool retVal = GetNetworkInfo();
                updater.OnFinished();
                OnReceiveNetworkInfoCompleted(retVal);
            }
        }
#pragma warning disable
        private void OnReceiveNetworkInfoCompleted(bool ret)
        {
            if (Dispatcher.CurrentDispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new SendOrPostCallback((a) => { OnReceiveNetworkInfoCompleted(ret); }), null);
                return;
            }
            if (!ret)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow, ConfigStrings.txtXferIncomplete,
                    ConfigStrings.txtDataTransfer, MessageBoxButton.OK, MessageBoxImage.Error)));
            }
        }
#pragma warning restore

        /// <summary>
        /// Asks for a node-list refresh, waits 2 s, then polls FetchNodeList up to 10 times, 2 s
        /// apart, until text arrives, so it can take about 22 s. NetSyncStop runs whether or not
        /// the refresh succeeded, and success means some node-list text was received.
        /// </summary>
        private bool GetNetworkInfo()
        {
            bool retVal = false;
            int retry = 0;
            if (RefreshNodeList())
            {
                Thread.Sleep(2000);
                for (; _ntwInfo.Equals(string.Empty) && retry < 10; retry++)
                {
                    _ntwInfo = FetchNodeList();
                    Thread.Sleep(2000);
                }
            }
            NetSyncStop();
            if (!_ntwInfo.Equals(string.Empty))
            {
                retVal = true;
            }
            return retVal;
        }
#endregion Get Version Info

        /// <summary>
        /// Expands _ntwInfo into NetworkInfo items appended to _transferredItems. Example:
        /// "1-3,5,6" gives addresses 1, 2, 3, 5 and 6. A piece that does not parse as a byte or a
        /// byte range is skipped.
        /// </summary>
        private void GetNetworkNodes()
        {
            if (!_ntwInfo.Equals(string.Empty))
            {
                string[] pieces = Regex.Split(_ntwInfo, @",", RegexOptions.Singleline);
                foreach (string piece in pieces)
                {
                    int dashIx = piece.IndexOf('-');
                    if (dashIx != -1)
                    {
                        string strFrom = piece.Substring(0, dashIx);
                        // Takes the text after the dash up to the end of the piece.
                        string strTo = piece.Substring(dashIx + 1, piece.Length - dashIx - 1);
                        byte from, to;
                        if (byte.TryParse(strFrom, out from) && byte.TryParse(strTo, out to))
                        {
                            // When from is greater than to, the range adds nothing.
                            for (byte i = from; i <= to; i++)
                            {
                                NetworkInfo info = new NetworkInfo(i);
                                _transferredItems.Add(info);
                            }
                        }
                    }
                    else
                    {
                        byte node;
                        if (byte.TryParse(piece, out node))
                        {
                            NetworkInfo info = new NetworkInfo(node);
                            _transferredItems.Add(info);
                        }
                    }
                }
            }
        }
        internal bool RefreshNodeList()
        {
            pclink.ClearAbort();
            return pclink.RefreshNodeList();
        }
        /// <summary>
        /// Turns the panel's node bitmap into compact text. Example: with bits 1, 2, 3, 5, 6 and 9
        /// set the result is "1-3,5,6,9": runs of three or more use a dash, and a run of two is
        /// written as two numbers. A failed fetch returns an empty string.
        /// </summary>
        internal string FetchNodeList()
        {
            byte[] list = null;
            int count = 0;
            string result = "";
            pclink.ClearAbort();
            if (pclink.FetchNodeList(ref count, ref list))
            {
                bool found = false;
                int first = 0, last;
                // Addresses 1 to 125 are scanned; bit 0 is ignored. A run is written when the
                // first clear bit after it is found, or when the scan passes address 125.
                for (int j = 1; j <= 126; j++)
                    if (j <= 125 && BitSet(list, j))
                    {
                        if (!found)
                        {
                            first = j;
                            found = true;
                        }
                    }
                    else if (found)
                    {
                        if (result != "")
                            result += ",";
                        // last is the address just before the clear bit, or 125 when j has reached
                        // 126.
                        last = j - 1;
                        if (last == first)
                            result += first.ToString();
                        else if (last == first + 1)
                            result += first.ToString() + "," + last.ToString();
                        else
                            result += first.ToString() + "-" + last.ToString();
                        found = false;
                    }
            }
            return result;
        }

        internal ObservableCollection<NetworkInfo> GetTransferredItems()
        {
            return _transferredItems;
        }

        /// <summary>
        /// Bits are counted from the low bit of each byte: address 10 is byte 1 with mask 1
        /// &lt;&lt; 2, which is 4.
        /// </summary>
        private bool BitSet(byte[] data, int i)
        {
            if ((data[(i >> 3)] & (1 << (i & 7))) == 0)
                return false;
            else
                return true;
        }
        internal bool NetSyncStop()
        {
            pclink.ClearAbort();
            return pclink.NetSyncStop();
        }
        internal bool ClearNetSyncStats()
        {
            pclink.ClearAbort();
            return pclink.ClearNetSyncStats();
        }
        /// <summary>
        /// Returns false only when NetSyncAdd fails for the logo path.
        /// </summary>
        internal bool NetSyncLogoFile()
        {
            bool retVal = true;
            pclink.ClearAbort();
            if (!pclink.NetSyncAdd(LogoBinPath))
            {
                retVal = false;
            }
            return retVal;
        }
        internal void SetNetworkLogo()
        {
            // BroadcastNext is called before RefreshLogo, and neither result is checked.
            pclink.BroadcastNext();
            pclink.RefreshLogo();
        }
        internal void DeleteNetworkLogo()
        {
            pclink.NetSyncDelete(LogoBinPath);
        }

        /// <summary>
        /// One panel file to download: its full path, the number of reads, the byte count of the
        /// last read, and the total size used for the download buffer.
        /// </summary>
        private struct FileList
        {
            public string filepath;
            public int entries;
            public int lastBuffSize;
            public int maxBufferSize;
        }

        /// <summary>
        /// Rebuilt by GetConfigFileEntries and indexed by GetConfigData.
        /// </summary>
        private FileList[] list;
    }
}
