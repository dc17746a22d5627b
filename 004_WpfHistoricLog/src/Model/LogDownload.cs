/*
 * Reads a panel's historic log through a PCLink connection, decodes each binary record into a
 * LogData and passes it to the ICSVProcessor. It can also copy whole log files to a local folder,
 * or decode a log file already saved on disk. When the version from GetVersion passes the
 * threshold in UpdateAccessorMode, records are fetched one by one by record number. Otherwise the
 * 0:\LOG directory listing fills _list, and each file is read in 96-byte entries through
 * FileTransfer. _total, _progress, _list and log_info are shared between GetQtyEntries and the
 * reading loops, so counting has to run before reading. Long reads run as ProgressDialog workers,
 * with KeepOpen set for the run and cleared in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PearlCommsComponent;
using WpfHistoricLog.Communications;
using WpfHistoricLog.Properties;

namespace WpfHistoricLog.Model
{
    internal class LogDownload
    {
        /// <summary>
        /// Event names from the resource text, one per line. An event code read from an entry
        /// indexes this list directly, so the order of the lines decides each event's name.
        /// </summary>
        List<string> _eventCodes = new List<string>();
        /// <summary>
        /// Device type names, indexed by the device type number in an entry in the same way as the
        /// event codes.
        /// </summary>
        List<string> _typeCodes = new List<string>();
        /// <summary>
        /// Set only by UpdateAccessorMode. GetQtyEntries reads it to choose between record counting
        /// and a directory scan.
        /// </summary>
        bool _useLogAccessors;
        /// <summary>
        /// Receives every decoded entry, including the placeholder entries built for dates that
        /// cannot be parsed.
        /// </summary>
        ICSVProcessor processor;
        string _destinationFolder = string.Empty;
        /// <summary>
        /// Built over the same pclink, so file reads share its port, its KeepOpen flag and its
        /// abort state.
        /// </summary>
        FileTransfer xfer;
        PCLink pclink;
        /// <summary>
        /// Supplies the port names and creates the IPort that SetSelectedStream hands to pclink.
        /// </summary>
        StreamController _stream = new StreamController();

        public PCLink Link
        {
            get { return pclink; }
            set { pclink = value; }
        }
        public IPort Port
        {
            get { return pclink.Port; }
            set { pclink.Port = value;}
        }
        /// <summary>
        /// In accessor mode this is TotalRecords minus DeletedRecords. The three-argument AddFile
        /// adds each file's entry count to it, while the five-argument AddFile counts files.
        /// </summary>
        private int _total;
        private int _progress;
        /// <summary>
        /// Set by Abort and cleared at the start of Start and ReadLogData. Only Start's file loop
        /// reads it.
        /// </summary>
        bool InterruptReading;
        /// <summary>
        /// Filled by GetLogInfo in GetQtyEntries. Its TotalRecords is the base for the record
        /// numbers, which count down from the highest.
        /// </summary>
        LogInfo log_info = new LogInfo();

        /// <summary>
        /// One panel log file. In entry mode, entries counts 96-byte records. In file-copy mode,
        /// entries counts 500-byte chunks, lastBuffSize is the size of the final chunk and
        /// maxBufferSize is the whole file size.
        /// </summary>
        struct FileList
        {
            public string filepath;
            public int entries;
	        public int lastBuffSize;
	        public int maxBufferSize;
        };
        /// <summary>
        /// Reverses the arguments, so Array.Sort puts paths in descending order; for example,
        /// HL000002.LOG sorts before HL000001.LOG.
        /// </summary>
        class ListComparer : IComparer<FileList>
        {
            public int Compare(FileList x, FileList y)
            {
                return (y.filepath.CompareTo(x.filepath));
            }
        };
        /// <summary>
        /// Array.Resize(ref _list, 0) creates an empty array even when _list is null. After either
        /// scan, _list is therefore an empty array, never null.
        /// </summary>
        FileList[] _list;
        /// <summary>
        /// The split removes empty lines, so a blank line in the resource text shifts every later
        /// code down by one index.
        /// </summary>
        public LogDownload(ICSVProcessor proc)
        {
            processor = proc;
            pclink = new PCLink();
            xfer = new FileTransfer(null, pclink);

            _eventCodes = DisplayText.txtEventCodes.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            _typeCodes = DisplayText.txtDeviceTypes.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// The previous stream's port is closed before the new one is created, and the Port setter
        /// then points pclink at the new port.
        /// </summary>
        internal void SetSelectedStream(string selected)
        {
            if (_stream.Port != null && _stream.Port.Open)
            {
                _stream.Port.Close();
            }
            this.Port = _stream.SetPort(selected);
        }

        internal string[] GetAvailablePorts()
        {
            return _stream.GetUsbAndComPortNames();
        }

        /// <summary>
        /// An empty string means the board gave no information. ConnectToPanel retries until the
        /// text is no longer empty.
        /// </summary>
        internal string GetInfo()
        {
            string board_info = "";
            pclink.ClearAbort();
            pclink.GetInfo(ref board_info);

            return board_info;
        }

        public bool GetLogInfo(ref LogInfo info)
        {
            pclink.ClearAbort();
            return pclink.GetLogInfo(ref info);
        }

        /// <summary>
        /// Counts in whichever mode _useLogAccessors already holds, which is false until
        /// UpdateAccessorMode has run. KeepOpen stays true after return until a later read clears
        /// it.
        /// </summary>
        internal int Total()
        {
            pclink.ClearAbort();
            KeepOpen = true;
            GetQtyEntries();

            return _total;
        }

        /// <summary>
        /// Returns the last count without querying the panel.
        /// </summary>
        internal int GetMaxRecords()
        {
            return _total;
        }

        internal int Progress()
        {
            return _progress;
        }

        /// <summary>
        /// Aborts the link and also raises InterruptReading for Start's file loop.
        /// </summary>
        internal void Abort()
        {
            pclink.Abort();
            InterruptReading = true;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it first.
        /// </summary>
        private void ReadStringFile(string filename, ref List<string> lines)
        {
            using (var sr = new StreamReader(filename))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }
        }

        public bool KeepOpen
        {
            get { return pclink.KeepOpen; }
            set { pclink.KeepOpen = value; }
        }

        // Opens connection and reads the log entries, either record by record
        // or from the log files in the list, and passes each one to the processor.
        internal void Start()
        {
            try
            {
                // Clears any earlier abort, so the Aborted checks below reflect only this run.
                pclink.ClearAbort();
                KeepOpen = true;
                InterruptReading = false;
                // The mode must be decided before GetQtyEntries, because GetQtyEntries branches on
                // _useLogAccessors.
                if (UpdateAccessorMode())
                {

                    GetQtyEntries();
                    _progress = 0;

                    while (_progress < _total)
                    {
                        // Reads from the highest record number down. For example, with
                        // TotalRecords 100 and DeletedRecords 20, _total is 80 and records 99 down
                        // to 20 are requested.
                        if (!GetLogEntry(log_info.TotalRecords-(_progress+1), null))
                        {
                            break;
                        }

                        if (pclink.Aborted())
                            break;

                        _progress++;
                    }
                }
                else
                {
                    // This branch does not rescan the directory. It reads whatever _list the last
                    // GetQtyEntries call left, for example one made by Total().
                    for (int i = 0; i < _list.Length; i++)
                    {
                        GetLogData(i, null);
                        if (pclink.Aborted())
                            break;
                        // FileClose is called only when InterruptReading is set, because of the
                        // &&, and the loop ends only if the close succeeds.
                        if (InterruptReading && xfer.FileClose())
                            break;
                    }
                }

            }
            finally
            {
                // Releases the held connection even when an exception leaves the loop.
                KeepOpen = false;
            }
        }


        /// <summary>
        /// Accessor mode needs a version above 1.09, or exactly 1.09 with a board revision of 'E'
        /// or later. For example, 1.09 with 'D' gives false and 1.10 with any revision gives true.
        /// A failed GetVersion also gives false.
        /// </summary>
        private bool UpdateAccessorMode()
        {
            pclink.ClearAbort();
            double version = 0;
            char board_rev = ' ';
            if (pclink.GetVersion(ref version, ref board_rev))
            {
                if (version > 1.09 || (version == 1.09 && board_rev >= 'E'))
                {
                    _useLogAccessors = true;
                    return true;
                }
            }

            _useLogAccessors = false;
            return false;
        }


        /// <summary>
        /// Reads entries from the last to the first. With 3 entries, the offsets are 29 + 2×96 =
        /// 221, then 125, then 29, each 96 bytes long.
        /// </summary>
        private void GetLogData(int idx, IProgressWorker updater)
        {
            string filename = _list[idx].filepath;
            int records = 0;

            try
            {
                if (xfer.FileOpen(filename, "r"))
                {
                    for (records = _list[idx].entries; records > 0; records--)
                    {
                        if (updater != null && updater.IsInterrupted())
                            break;

                        byte[] buff = null;
                        // A failed chunk read ends this file, and its remaining entries are
                        // skipped.
                        if (!xfer.FileRead(ref buff, (records - 1) * 96 + 29, 96))
                            // If can't get the chunk stop trying to read entries
                            return;

                        // A null buffer aborts the whole link, so the caller's Aborted check stops
                        // the loop over files.
                        if (buff == null)
                        {
                            pclink.Abort();
                            return;
                        }
                        ProcessEntry(buff);

                        _progress++;

                        if(updater != null)
                            updater.UpdateIndeterminateStep(string.Format("{0} of {1}", Progress(), _total));
                        if (updater != null && updater.IsInterrupted())
				            break;
                    }
                    xfer.FileClose();
                }
            }
            catch (System.IO.IOException e)
            {
                // The error is shown and swallowed, and the caller goes on to the next file.
                Microsoft.Windows.Controls.MessageBox.Show(e.Message);
            }
            finally
            {
                // KeepOpen is cleared after every file, so later files in the same loop run with
                // KeepOpen false.
                KeepOpen = false;
            }
        }

        /// <summary>
        /// Retrieves a Log Entry from the panel based on record number.
        /// </summary>
        /// <param name="record_no">ith record in the panel</param>
        /// <returns>True - if Log Entry was read successfully and processed. False - if Log Entry wasn't read</returns>
        public bool GetLogEntry(int record_no, IProgressWorker updater)
        {
            byte[] buffer = null;
            if (pclink.GetLogEntry(record_no, ref buffer))
            {
                ProcessEntry(buffer);
                if(updater != null)
                    updater.UpdateIndeterminateStep(string.Format("{0} of {1}", Progress(), _total));
                return true;
            }

            return false;
        }


        /// <summary>
        /// Converts binary log data into their proper values. 
        /// </summary>
        /// <param name="b">Binary log data</param>
        private void ProcessEntry(byte[] b)
        {
            // Layout: bytes 0–1 are the big-endian year, byte 2 the month, byte 3 the day and
            // bytes 4–7 the big-endian milliseconds since midnight. Buffers shorter than 29 bytes
            // are dropped without notice.
            if (b.Length < 29)
                return;

            // For example, bytes 00 36 EE 80 give 3,600,000 ms, which the next lines turn into
            // "01:00:00".
            int msSinceMidnight = (b[4] << 24) + (b[5] << 16) + (b[6] << 8) + (b[7]);

            int year = ((b[0] << 8) + b[1]);
            int month = b[2];
            int day = b[3];

            // Hours are milliseconds divided by 3,600,000, while minutes and seconds are taken
            // modulo 60.
            string time = (msSinceMidnight / (60000 * 60)).ToString("00") + ":" + ((msSinceMidnight / 60000) % 60).ToString("00") + ":" + ((msSinceMidnight / 1000) % 60).ToString("00");
            string date = day.ToString("00") + "/" + month.ToString("00") + "/" + year.ToString("0000");

            // The en-GB culture parses the text day first, to match the dd/MM/yyyy string built
            // above.
            System.Globalization.CultureInfo ukCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
            System.Globalization.DateTimeStyles styles = System.Globalization.DateTimeStyles.None;

            DateTime dTime = DateTime.MinValue;
            // An impossible date, such as month 13, an all-zero date or an hour of 24 or more,
            // sends a placeholder entry with the current time and corrupt-data texts, and decoding
            // stops there.
            if (!DateTime.TryParse(date + " " + time, ukCulture, styles, out dTime))
            {
                var newData = new LogData{Panel=0, Loop=0, Address=0, SubAddress=0, Zone=0, AnalogueValue=0, DigitalValue=0};
                newData.DateTime_Txt = date + " " + time;
                newData.LogDateTime = DateTime.Now;
                newData.Event_txt = DisplayText.txtEventMsgCorrupted;
                newData.DevType = DisplayText.txtUndefined;
                newData.Comments = DisplayText.txtCorruptDataDetected;
                processor.ProcessData(newData);
                return;
            }

            // Event code in bytes 8–9, big-endian. Codes past the end of the list become "Unknown
            // n".
            int event_code = (b[8] << 8) + b[9];
            string event_txt = (event_code >= _eventCodes.Count) ? "Unknown " + event_code : _eventCodes[event_code];
	        int panel = (b[10] << 8) + (b[11]);
	        int loop = (b[12] << 8) + (b[13]);
            int addr = (b[14] << 8) + (b[15]);
            // For example, a raw address of 165 is stored as 5.
            if (addr > 160) // if address is greater than Max Address, then it is Ext
                addr -= 160;
            int subaddr = b[16];
            int reference = b[17];
            // Device type in bytes 18–19, big-endian. Like the event codes, values past the end of
            // the list become "Unknown n".
            int devtype = b[18] << 8 | b[19];
            string dev_txt = devtype >= _typeCodes.Count ? "Unknown " + devtype : _typeCodes[devtype];

            // These 2 are not referenced anywhere in the code
            int state = b[20];
            int options = b[21];
            // Zone in bytes 22–23, big-endian, unless the high byte equals the panel number. In
            // that case only the low byte is used: panel 2 with bytes 02 07 gives zone 7 instead
            // of 519.
            int zone = (b[22] << 8) + (b[23]);
            if (panel == b[22])
                zone = b[23];

            int in1 = b[24];
            int in2 = b[25];
            int an = b[26];

            int dg = b[27];
            // Twelve-bit value made from byte 27 as the high 8 bits and the low nibble of byte 25.
            // For example, 0xAB and 0x3C give 0xABC, which is 2748.
            int an4095 = b[27] << 4 | b[25] & 0xF;

            string comments = string.Empty;
            // The comment text runs from byte 28 to the end, is decoded as big-endian UTF-16 and
            // is cut at the first NUL. A 96-byte entry leaves 68 bytes, which is at most 34
            // characters.
            if (b.Length > 28)
            {
                byte[] temp = new byte[b.Length - 28];
                Buffer.BlockCopy(b, 28, temp, 0, b.Length - 28);
                string bmr = System.Text.Encoding.BigEndianUnicode.GetString(temp);
                if (bmr.IndexOf('\0') != -1)
                {
                    comments = bmr.Substring(0, bmr.IndexOf('\0'));
                }
                else
                {
                    comments = bmr;
                }
            }

            LogData newEntry = new LogData();
            // The time parts match the text that TryParse accepted above.
            if (year != 0 && month != 0 && day != 0)
                newEntry.LogDateTime = new DateTime(year, month, day, msSinceMidnight / (60000 * 60), (msSinceMidnight / 60000) % 60, (msSinceMidnight / 1000) % 60, DateTimeKind.Local); 
            newEntry.Date_Txt = date;
            newEntry.Time_txt = time;
            newEntry.DateTime_Txt = date + " " + time;
            newEntry.Event_txt = event_txt;
            newEntry.Panel = (byte)panel;
            newEntry.Loop = (byte)loop;
            newEntry.Address = (byte)addr;
            newEntry.SubAddress = (byte)subaddr;
            newEntry.Reference = (byte)reference;
            newEntry.DevType = dev_txt;
            newEntry.Zone = (uint)zone;
            newEntry.Comments = comments;
            // Device types above 14 store the digital byte and the rest store the 12-bit analogue
            // value. The other field keeps its default.
            if (!dev_txt.Equals(string.Empty))
            {
                if (devtype > 14)
                    newEntry.DigitalValue = (byte)dg;
                else
                newEntry.AnalogueValue = an4095;
            }
            processor.ProcessData(newEntry);
        }

        // Finds out the number of records stored in the panel.
        private void GetQtyEntries()
        {

            // If GetLogInfo fails, TotalRecords is zeroed, but _total and _progress keep their
            // previous values.
            if (_useLogAccessors)
            {
                if (pclink.GetLogInfo(ref log_info))
                {
                    _progress = 0;
                    _total = log_info.TotalRecords - log_info.DeletedRecords;
                }
                else
                    log_info.TotalRecords = 0;
                return;
            }

            // Reset data
            Array.Resize(ref _list, 0);
            // Totals restart at zero so that AddFile can add each file's entries to them.
            _total = 0;
            _progress = 0;

            PCLink.DirEntry d = new PCLink.DirEntry();

            bool first = true;

            // The first call starts the listing and later calls continue it. The loop ends when
            // GetDirEntry fails or returns an empty name.
            while (pclink.GetDirEntry("0:\\LOG", ref d, first))
            {
                first = false;

                // If name is empty - then abort
                if (string.IsNullOrEmpty(d.filename))
                    break;

                // Accepts 12-character names such as HL000001.LOG. A size of 317 gives (317 − 29)
                // / 96 = 3 entries, while a size of 300 leaves a remainder and the file is
                // skipped.
                if (d.filename.Length == 12 && d.filename.Substring(0, 2) == "HL" && d.filename.Substring(8, 4) == ".LOG")
                {
                    //It's a valid log
                    // each entry takes 96 bytes + 29 bytes of file data
                    if ((d.size - 29) % 96 == 0)
                    {
                        // Load it into an array
                        int entries = (d.size - 29) / 96;
                        AddFile(d.filename, entries);
                    }
                }
            }
        }

        /// <summary>
        /// Grows the array by one and sorts the whole list again after each addition, keeping the
        /// paths in descending order.
        /// </summary>
        private void AddFile(string filename, int entries)
        {
            _total += entries;

            filename = "0:\\LOG\\" + filename;

            if (_list == null)
            {
                _list = new FileList[1];
                _list[0].filepath = filename;
                _list[0].entries = entries;
            }
            else
            {
                Array.Resize(ref _list, _list.Length + 1);
                int x = _list.Length;
                _list[x - 1].filepath = filename;
                _list[x - 1].entries = entries;
            }

            ListComparer comparer= new ListComparer();
            Array.Sort(_list, comparer);
        }


        /****************************************************************
        *							ReadLogFiles						*
        *****************************************************************/

        internal bool DoReadLogFiles(string folder, string panelInfo)
        {
            // The folder is passed to the dialog and comes back to the worker through
            // GetDialogInfo. The call blocks until the dialog closes.
            var message = new StringBuilder();
            message.AppendLine(DisplayText.txtDownloadingLogFiles);
            message.AppendLine(panelInfo);
            // Show the ProgressDialog
            var progressDialog = new ProgressDialog(ReadLogFileWorkerThread,
                message.ToString(), folder, true, false, true);
            progressDialog.Owner = Application.Current.MainWindow;
            progressDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            progressDialog.ShowDialog();
            return progressDialog.DialogResult.Value;
        }

        /// <summary>
        /// Runs as the dialog's worker. OnFinished is called before the completion beep and
        /// message.
        /// </summary>
        private void ReadLogFileWorkerThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                var destFolder = updater.GetDialogInfo();
                bool result = false;

                result = ReadLogFiles(destFolder, updater);

                updater.OnFinished();
                OnReadLogFilesCompleted(result);
            }
        }

        /// <summary>
        /// Beeps, then shows a completed or incomplete message depending on the result.
        /// </summary>
        void OnReadLogFilesCompleted(bool result)
        {
            if (Dispatcher.CurrentDispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.SendOrPostCallback)(_ => OnReadLogFilesCompleted(result)), null);
                return;
            }

            Console.Beep(800, 1000);
            if (result)
            {
                System.Windows.Forms.MessageBox.Show(DisplayText.txtXferCompleted, DisplayText.txtDataTransfer,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(DisplayText.txtXferIncomplete, DisplayText.txtDataTransfer,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Here _total counts files rather than entries. A path under overrideDirectory is used
        /// when one is given, and the list is not sorted, so it stays in listing order.
        /// </summary>
        private void AddFile(string filename, int entries, int size, int max, string overrideDirectory = null)
        {
            _total+=1;

            if (string.IsNullOrEmpty(overrideDirectory))
            {
                filename = "0:\\LOG\\" + filename;
            }
            else
            {
                filename = Path.Combine(overrideDirectory, filename);
            }

            if (_list == null)
            {
                _list = new FileList[1];
                _list[0].filepath = filename;
                _list[0].entries = entries;
                _list[0].lastBuffSize = size;
                _list[0].maxBufferSize = max;
            }
            else
            {
                Array.Resize(ref _list, _list.Length + 1);
                int x = _list.Length;
                _list[x - 1].filepath = filename;
                _list[x - 1].entries = entries;
                _list[x - 1].lastBuffSize = size;
                _list[x - 1].maxBufferSize = max;
            }
        }

        /*****************************************************************
        *							GetLogFileEntries					*
        ******************************************************************/

        private void GetLogFileEntries()
        {
             // Reset data
             Array.Resize(ref _list, 0);
             // Unlike GetQtyEntries, this scan accepts any name of at least 9 characters with a
             // .log extension in any case, and counts 500-byte chunks instead of entries.
             _total = 0;
             _progress = 0;

            PCLink.DirEntry d = new PCLink.DirEntry();

            bool first = true;

            while (pclink.GetDirEntry("0:\\LOG", ref d, first))
            {
                first = false;

                // An empty name ends the scan, keeping the files found so far.
                if (string.IsNullOrEmpty(d.filename))
                {
                    // If name is empty - then abort
                    return;
                }


                // For example, a size of 1234 gives 3 chunks with a last chunk of 234 bytes, and a
                // size of 1000 gives 3 chunks with a last chunk of 0 bytes.
                if (d.filename.Length >= 9 && Path.GetExtension(d.filename).ToLower() == ".log")
                {
                    int entries = (d.size / (500)) + 1;
                    int lastReadSize = d.size % 500;
                    int bufferSize = d.size;
                    AddFile(d.filename, entries, lastReadSize, bufferSize);
                }

            }
        }

        /*****************************************************************
        *							ReadLogFiles						*
        ******************************************************************/

        private bool ReadLogFiles(string destFolder, IProgressWorker updater)
        {
            // Copies every listed file, walking _list from the last index to the first, while the
            // progress text counts files as 1/_total, 2/_total and so on.
            try
            {
                pclink.ClearAbort();
                pclink.KeepOpen = true;

                _destinationFolder = destFolder;
                GetLogFileEntries();
                int fileCount = 1;
                for (int i = _list.Length - 1; i >= 0; i--)
                {
		            if (i < 0)
		            {
			            return false;
		            }

                    string filename = Path.GetFileName(_list[i].filepath);
		            
                    updater.UpdateIndeterminateStep(string.Format("{0} {1}/{2} - {3}", DisplayText.txtTransferring, fileCount, _total, filename));
                    
                    // Copies the whole panel file to the destination folder under the same file
                    // name.
                    xfer.Read(_list[i].filepath, Path.Combine(_destinationFolder, filename));
                    fileCount++;

                    // An interruption closes the open file and aborts the link only if the close
                    // succeeds. The Aborted check then returns false.
                    if (updater.IsInterrupted())
                    {
                        if (xfer.FileClose())
                            pclink.Abort();
                    }

                    if (pclink.Aborted())
                    {
                        pclink.KeepOpen = false;
                        return false;
                    }
                }

                // An empty directory listing counts as failure, so the completion message reports
                // an incomplete transfer.
                if (_list.Length == 0)
                {
                    return false;
                }
                return true;
            }

            finally
            {
                pclink.KeepOpen = false;
            }
        }


        // Called to read binary log files then write their contents
        // to disk
        private void GetLogFileData(int idx, IProgressWorker updater)
        {
            // Gathers a file's chunks into a buffer sized to the whole file, using lastBuffSize
            // for the final chunk, then writes the buffer to disk.
            string filename = _list[idx].filepath;

            try
            {
                if (xfer.FileOpen(filename, "r"))
                {
                    updater.UpdateIndeterminateStep(string.Format("{0} {1}/{2} - {3}", DisplayText.txtTransferring, Progress(), _total, filename));
                    int readCounter = 0;
                    int readSize = 500;

                    byte[] TransmitBuffer = new byte[_list[idx].maxBufferSize];
                    

                    for (int reads = _list[idx].entries; reads > 0; reads--)
                    {
                        if (reads == 1)
                        {
                            readSize = _list[idx].lastBuffSize;
                        }

                       if (updater.IsInterrupted())
                            break;

                        byte[] buff = null;
                        if (!xfer.FileRead(ref buff, readCounter, readSize))
                            // If can't get the chunk stop trying to read entries
                            return;

                        if (buff == null)
                        {
                            Abort();
                            return;
                        }

                        Buffer.BlockCopy(buff, 0, TransmitBuffer, readCounter, readSize);

                        if (updater.IsInterrupted())
                            break;

                        readCounter += readSize-1;
                    }
                    xfer.FileClose();
                    // Nothing is written when interrupted, but _progress still advances.
                    if (!updater.IsInterrupted())
                    {
                        WriteLogFile(TransmitBuffer, filename);
                    }

                    _progress++;
                }
            }
            catch (System.IO.IOException e)
            {
                Microsoft.Windows.Controls.MessageBox.Show(e.Message);
            }
            finally
            {
                xfer.FileClose();

            }
        }


        // Actual write of the log file to disk
        private bool WriteLogFile(byte[] TransmitBuffer, string sdPath)
        {

            // The name after the last backslash is joined to _destinationFolder.
            // FileMode.CreateNew throws IOException when the file already exists, which is
            // reported here and gives false.
            var result = true;

            // get filename
            int pos = sdPath.LastIndexOf("\\");
            var newFilename = sdPath.Substring(pos + 1);
            var FullFilePath = _destinationFolder + @"\" + newFilename;

            // Check to see if destination file already exist
            try
            {
                using (FileStream fs = new FileStream(FullFilePath, FileMode.CreateNew))
                using (BinaryWriter writer = new BinaryWriter(fs))
                    foreach (byte t in TransmitBuffer)
                    {
                        writer.Write(t);
                    }
            }
            catch (IOException e)
            {
                Microsoft.Windows.Controls.MessageBox.Show(string.Format(DisplayText.errWriteFile, e.GetType().Name));
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Only queries the panel while info is empty, up to 10 times at 100 ms intervals. If the
        /// caller passes non-empty info, no query is made and the result is true whenever the
        /// dialog was accepted.
        /// </summary>
        internal bool ConnectToPanel(ref string info)
        {
            bool result = false;

            if (_stream == null)
                return result;
                
            ComPortSetup dialog = new ComPortSetup(_stream);
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowDialog();
        
            if (dialog.DialogResult == true)
            {
                SetSelectedStream(dialog.SelectedPort);
                Mouse.OverrideCursor = Cursors.Wait;

                for (int i = 0; info.Equals(string.Empty) && i < 10; i++)
                {
                    info = GetInfo();
                    System.Threading.Thread.Sleep(100);
                }

                Mouse.OverrideCursor = Cursors.Arrow;

                if (!info.Equals(string.Empty))
                    result = true;
            }
            return result;
        }


        /*****************************************************************
        *							ReadLoglData						*
        ******************************************************************/

        internal bool DoReadLogData(string info)
        {
            // Blocks until the progress dialog closes and returns its DialogResult.
            var message = new StringBuilder();
            message.AppendLine(DisplayText.txtReadingHistoricLog);
            message.Append(info);
            var progressDialog = new ProgressDialog(ReadLogDataThread,
                message.ToString(), string.Empty, true, true, true);
            progressDialog.Owner = Application.Current.MainWindow;
            progressDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            progressDialog.ShowDialog();
            return progressDialog.DialogResult.Value;
        }

        /// <summary>
        /// Runs as the dialog's worker. OnFinished is called before the completion message.
        /// </summary>
        private void ReadLogDataThread(IProgressWorker updater)
        {
            if (updater != null)
            {
                bool result = false;

                result = ReadLogData(updater);

                updater.OnFinished();
                OnReadLogDataCompleted(result);
            }
        }

        /****************************************************************
        *							ReadLog								*
        *****************************************************************/

        bool ReadLogData(IProgressWorker updater)
        {
            // Unlike Start, this rescans in file mode, reports progress through updater and
            // returns false on abort. A failed GetLogEntry also ends the loop with false.
            bool res = true;

            try
            {
                pclink.ClearAbort();
                KeepOpen = true;
                InterruptReading = false;
                if (UpdateAccessorMode())
                {

                    GetQtyEntries();
                    _progress = 0;

                    while (_progress < _total)
                    {
                        if (!GetLogEntry(log_info.TotalRecords - (_progress + 1), updater))
                        {
                            res = false;
                            break;
                        }

                        // An interruption becomes a link abort, so the next check returns false.
                        if (updater.IsInterrupted())
                            pclink.Abort();

                        if (pclink.Aborted())
                            return false;

                        _progress++;
                    }
                }
                else
                {
                    GetQtyEntries();
                    for (int i = 0; i < _list.Length; i++)
                    {
                        GetLogData(i, updater);
                        if (pclink.Aborted())
                            return false;
                        // In file mode, an interruption returns true when FileClose succeeds.
                        if (updater.IsInterrupted() && xfer.FileClose())
                            return res;
                    }
                }

            }
            finally
            {
                KeepOpen = false;
            }

            return res;
        }



        /// <summary>
        /// Only success shows a message, built from Progress() and _total. A failure shows nothing
        /// here.
        /// </summary>
        void OnReadLogDataCompleted(bool result)
        {
            if (Dispatcher.CurrentDispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (System.Threading.SendOrPostCallback)(_ => OnReadLogDataCompleted(result)), null);
                return;
            }

            if (result == true)
            {
                    System.Windows.Forms.MessageBox.Show(string.Format(DisplayText.txtXferResult, Progress(), _total), 
                        DisplayText.txtDataTransfer, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Loads the whole file into memory, then decodes 96-byte records after the 29-byte header
        /// until the stream position reaches the file length.
        /// </summary>
        internal bool OpenLogFile(string fileName)
        {
            bool res = false;
            System.IO.FileInfo info = new FileInfo(fileName);
            MemoryStream fileStream = new MemoryStream((int)info.Length);
            try
            {
                fileStream.Write(File.ReadAllBytes(info.FullName), 0, (int)info.Length);
            }
            catch (IOException e)
            {
                Microsoft.Windows.Controls.MessageBox.Show(e.Message);
                return res;
            }

            BinaryReader br = new BinaryReader(fileStream);
            
            // The do loop runs at least once. A file of 29 bytes or less still passes a short
            // buffer to ProcessEntry, which ignores it.
            fileStream.Position = 29; // Skip first 29 bytes
            try
            {
                do
                {
                    // At the end of the stream, ReadBytes returns fewer bytes, and ProcessEntry
                    // drops any piece shorter than 29 bytes.
                    byte[] buff = br.ReadBytes(96);
                    ProcessEntry(buff);
                
                } while (fileStream.Position < info.Length);
            }
            catch (EndOfStreamException ex)
            {
                Console.WriteLine("{0} caught and ignored. Using default values.", ex.GetType().Name);
            }
            finally
            {
                br.Close();
                // Once the file has been read into memory, the result is true however the decoding
                // loop ended.
                res = true;
            }
            return res;
        }
    }
}
