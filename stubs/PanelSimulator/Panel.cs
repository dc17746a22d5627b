// Stands in for one fire panel (one node of a panel network): its identity, its drive 0: with the
// folders SSD, EDIT and LOG, and its event log, kept in memory and served through the
// PearlCommsComponent protocol by the Simulator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PearlCommsComponent;

namespace PanelSimulator
{
    /// <summary>
    /// One simulated panel. Paths are like 0:\SSD\PanelSettings.cfg and are matched without regard
    /// to case. Log records are numbered from 0, oldest first; the DeletedRecords oldest are gone.
    /// The records left are also in 0:\LOG as one HLyyMMdd.LOG file a day: a 29-byte header, then
    /// the day's records oldest first.
    /// </summary>
    public class Panel
    {
        public const string SsdFolder = @"0:\SSD";
        public const string EditFolder = @"0:\EDIT";
        public const string LogFolder = @"0:\LOG";
        public const int RecordSize = 96;
        public const int LogHeaderSize = 29;
        private const string LogoPath = @"0:\SSD\UserLogo.bin";
        // Applying a configuration leaves the maintenance details in EDIT, where the tools read them.
        private const string KeptInEdit = "maintenanceinfo.cfg";
        private static readonly string[] Folders = { SsdFolder, EditFolder, LogFolder };
        private static readonly TimeSpan RecordInterval = TimeSpan.FromMinutes(37);

        private readonly Simulator _network;
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly List<byte[]> _log = new List<byte[]>();
        private readonly List<byte> _nodesFound = new List<byte>();
        private string[] _listing = new string[0];
        private int _listingIndex;
        private string _openPath;
        private char _openMode;

        internal Panel(Simulator network, byte address, int version, char boardRevision, int logRecords, int deletedRecords, DateTime lastRecordTime)
        {
            _network = network;
            Address = address;
            Version = version;
            BoardRevision = boardRevision;
            DeletedRecords = Math.Min(deletedRecords, logRecords);
            for (int i = 0; i < logRecords; i++)
            {
                _log.Add(MakeRecord(i, lastRecordTime - TimeSpan.FromTicks(RecordInterval.Ticks * (logRecords - 1 - i))));
            }
            WriteLogFiles();
        }

        #region State
        /// <summary>
        /// The node address: 0 for a stand-alone panel, else 1 to 125.
        /// </summary>
        public byte Address { get; private set; }

        /// <summary>
        /// The firmware version in hundredths: 113 is 1.13.
        /// </summary>
        public int Version { get; private set; }

        public char BoardRevision { get; private set; }

        public int TotalRecords
        {
            get { return _log.Count; }
        }

        public int DeletedRecords { get; private set; }

        /// <summary>
        /// The logo shown: the contents of 0:\SSD\UserLogo.bin at the last RefreshLogo, or null for
        /// the panel's own logo.
        /// </summary>
        public byte[] Logo { get; private set; }

        /// <summary>
        /// What GetInfo answers, e.g. "Fire 2000-v1.13-FB2L-Panel 5" and a carriage return.
        /// </summary>
        public string Info
        {
            get { return string.Format(CultureInfo.InvariantCulture, "Fire 2000-v{0:0.00}-FB2L-Panel {1}\r", Version / 100.0, Address); }
        }

        /// <summary>
        /// What GetDetailedVersionInfo answers: one line per item.
        /// </summary>
        public string DetailedVersion
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "Node: {0}\r\nFirmware: v{1:0.00}\r\nBoard revision: {2}\r\nLog records: {3}",
                                     Address, Version / 100.0, BoardRevision, TotalRecords - DeletedRecords);
            }
        }
        #endregion

        #region Files
        /// <summary>
        /// The names of the files in one of the folders, sorted.
        /// </summary>
        public string[] GetFiles(string folder)
        {
            lock (_network.SyncRoot)
            {
                folder = folder.TrimEnd('\\');
                return _files.Keys.Where(path => string.Equals(FolderOf(path), folder, StringComparison.OrdinalIgnoreCase))
                                  .Select(path => path.Substring(path.LastIndexOf('\\') + 1))
                                  .OrderBy(name => name, StringComparer.Ordinal).ToArray();
            }
        }

        /// <summary>
        /// The file's contents, or null when there is no such file.
        /// </summary>
        public byte[] ReadFile(string path)
        {
            lock (_network.SyncRoot)
            {
                byte[] data;
                return _files.TryGetValue(path, out data) ? data : null;
            }
        }

        /// <summary>
        /// Stores a file in one of the folders, replacing one of that name. False for another folder.
        /// </summary>
        public bool WriteFile(string path, byte[] data)
        {
            lock (_network.SyncRoot)
            {
                if (!IsInFolder(path))
                {
                    return false;
                }
                _files.Remove(path);
                _files.Add(path, data);
                return true;
            }
        }

        private static string FolderOf(string path)
        {
            int slash = path.LastIndexOf('\\');
            return slash < 0 ? string.Empty : path.Substring(0, slash);
        }

        private static bool IsInFolder(string path)
        {
            return Folders.Contains(FolderOf(path), StringComparer.OrdinalIgnoreCase) && path.Length > FolderOf(path).Length + 1;
        }
        #endregion

        #region Event log
        /// <summary>
        /// A record that is still in the log, or null.
        /// </summary>
        public byte[] LogRecord(int number)
        {
            return number >= DeletedRecords && number < TotalRecords ? _log[number] : null;
        }

        /// <summary>
        /// Record number i of this panel at the given time: the devices on its loops take turns, and
        /// the text names the device. All numbers are big-endian; the text is UTF-16BE.
        /// </summary>
        private byte[] MakeRecord(int i, DateTime time)
        {
            byte[] record = new byte[RecordSize];
            int loop = 1 + i % 2;
            int address = 1 + (i * 7) % 126;
            int zone = 1 + i % 16;
            int value = (i * 97) % 4096;
            int ms = (int)time.TimeOfDay.TotalMilliseconds;
            PutShort(record, 0, time.Year);
            record[2] = (byte)time.Month;
            record[3] = (byte)time.Day;
            Frame.PutInt(record, 4, ms - ms % 1000);
            PutShort(record, 8, 1 + i % 12);       // event code
            PutShort(record, 10, Address);         // panel
            PutShort(record, 12, loop);
            PutShort(record, 14, address);
            record[16] = 0;                        // sub-address
            record[17] = (byte)(i % 4);            // reference
            PutShort(record, 18, i % 20);          // device type
            record[22] = Address;                  // zone of this panel
            record[23] = (byte)zone;
            record[25] = (byte)(value & 0x0F);     // in2: low nibble of the 12-bit value
            record[26] = (byte)(value >> 4);       // analogue
            record[27] = (byte)(value >> 4);       // digital: high 8 bits of the 12-bit value
            byte[] text = Encoding.BigEndianUnicode.GetBytes(string.Format(CultureInfo.InvariantCulture, "Zone {0} Loop {1} Device {2}", zone, loop, address));
            Buffer.BlockCopy(text, 0, record, 28, text.Length);
            return record;
        }

        /// <summary>
        /// Writes the records left in the log to 0:\LOG, one file a day. The header holds "HL", the
        /// year (2 bytes), month, day and the number of records (4 bytes), then zeros.
        /// </summary>
        private void WriteLogFiles()
        {
            var days = Enumerable.Range(DeletedRecords, TotalRecords - DeletedRecords).GroupBy(n => new DateTime((_log[n][0] << 8) | _log[n][1], _log[n][2], _log[n][3]));
            foreach (var day in days)
            {
                using (MemoryStream file = new MemoryStream())
                {
                    byte[] header = new byte[LogHeaderSize];
                    Encoding.ASCII.GetBytes("HL").CopyTo(header, 0);
                    PutShort(header, 2, day.Key.Year);
                    header[4] = (byte)day.Key.Month;
                    header[5] = (byte)day.Key.Day;
                    Frame.PutInt(header, 6, day.Count());
                    file.Write(header, 0, header.Length);
                    foreach (int n in day)
                    {
                        file.Write(_log[n], 0, RecordSize);
                    }
                    _files[LogFolder + @"\HL" + day.Key.ToString("yyMMdd", CultureInfo.InvariantCulture) + ".LOG"] = file.ToArray();
                }
            }
        }

        private static void PutShort(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }
        #endregion

        #region Requests
        /// <summary>
        /// Carries out one request addressed to this panel. The simulator holds SyncRoot.
        /// </summary>
        internal Status Handle(Command command, byte[] request, out byte[] reply)
        {
            reply = new byte[0];
            switch (command)
            {
                case Command.GetInfo:
                    reply = Frame.Text(Info);
                    return Status.Ok;
                case Command.GetVersion:
                    reply = new byte[] { (byte)(Version >> 8), (byte)Version, (byte)BoardRevision };
                    return Status.Ok;
                case Command.GetDetailedVersion:
                    reply = Frame.Text(DetailedVersion);
                    return Status.Ok;
                case Command.GetDirEntry:
                    return NextDirEntry(request, out reply);
                case Command.FileExists:
                    reply = new byte[] { (byte)(ReadFile(Frame.Text(request, 0)) != null ? 1 : 0) };
                    return Status.Ok;
                case Command.DeleteFile:
                    return _files.Remove(Frame.Text(request, 0)) ? Status.Ok : Status.NotFound;
                case Command.FileOpen:
                    return OpenFile(request, out reply);
                case Command.FileRead:
                    return ReadOpenFile(request, out reply);
                case Command.FileWrite:
                    if (_openPath == null || _openMode != 'w')
                    {
                        return Status.NoFileOpen;
                    }
                    _files[_openPath] = (ReadFile(_openPath) ?? new byte[0]).Concat(request).ToArray();
                    return Status.Ok;
                case Command.FileClose:
                    _openPath = null;
                    return Status.Ok;
                case Command.RefreshLogo:
                    Logo = ReadFile(LogoPath);
                    return Status.Ok;
                case Command.ApplyConfigChanges:
                    ApplyConfigChanges();
                    return Status.Ok;
                case Command.RefreshNodeList:
                    _nodesFound.Clear();
                    _nodesFound.AddRange(_network.Nodes.Select(node => node.Address).Where(address => address != Address && address != 0));
                    return Status.Ok;
                case Command.FetchNodeList:
                    reply = new byte[17];
                    reply[0] = (byte)_nodesFound.Count;
                    foreach (byte address in _nodesFound)
                    {
                        reply[1 + (address >> 3)] |= (byte)(1 << (address & 7));
                    }
                    return Status.Ok;
                case Command.GetLogInfo:
                    reply = new byte[8];
                    Frame.PutInt(reply, 0, TotalRecords);
                    Frame.PutInt(reply, 4, DeletedRecords);
                    return Status.Ok;
                case Command.GetLogEntry:
                    if (request.Length < 4 || LogRecord(Frame.GetInt(request, 0)) == null)
                    {
                        return Status.OutOfRange;
                    }
                    reply = LogRecord(Frame.GetInt(request, 0));
                    return Status.Ok;
                case Command.HardReset:
                case Command.NetSyncStop:
                case Command.ClearNetSyncStats:
                case Command.NetSyncAdd:
                case Command.NetSyncDelete:
                    return Status.Ok;
                default:
                    return Status.BadRequest;
            }
        }

        private Status NextDirEntry(byte[] request, out byte[] reply)
        {
            reply = new byte[4];
            if (request.Length < 1)
            {
                return Status.BadRequest;
            }
            string folder = Frame.Text(request, 1).TrimEnd('\\');
            if (request[0] != 0)
            {
                if (!Folders.Contains(folder, StringComparer.OrdinalIgnoreCase))
                {
                    return Status.NotFound;
                }
                _listing = GetFiles(folder).Select(name => folder + @"\" + name).ToArray();
                _listingIndex = 0;
            }
            // After the last entry: size 0 and no name.
            if (_listingIndex >= _listing.Length)
            {
                return Status.Ok;
            }
            string path = _listing[_listingIndex++];
            byte[] data = ReadFile(path) ?? new byte[0];
            reply = new byte[4 + path.Length - path.LastIndexOf('\\') - 1];
            Frame.PutInt(reply, 0, data.Length);
            Frame.Text(path.Substring(path.LastIndexOf('\\') + 1)).CopyTo(reply, 4);
            return Status.Ok;
        }

        private Status OpenFile(byte[] request, out byte[] reply)
        {
            reply = new byte[4];
            if (request.Length < 2)
            {
                return Status.BadRequest;
            }
            char mode = (char)request[0];
            string path = Frame.Text(request, 1);
            _openPath = null;
            if (mode == 'w')
            {
                if (!WriteFile(path, new byte[0]))
                {
                    return Status.NotFound;
                }
            }
            else if (mode != 'r')
            {
                return Status.BadRequest;
            }
            byte[] data = ReadFile(path);
            if (data == null)
            {
                return Status.NotFound;
            }
            Frame.PutInt(reply, 0, data.Length);
            _openPath = path;
            _openMode = mode;
            return Status.Ok;
        }

        private Status ReadOpenFile(byte[] request, out byte[] reply)
        {
            reply = new byte[0];
            if (_openPath == null || _openMode != 'r')
            {
                return Status.NoFileOpen;
            }
            if (request.Length < 6)
            {
                return Status.BadRequest;
            }
            byte[] data = ReadFile(_openPath);
            if (data == null)
            {
                return Status.NotFound;
            }
            int position = Frame.GetInt(request, 0);
            int size = (request[4] << 8) | request[5];
            if (position < 0 || position + size > data.Length)
            {
                return Status.OutOfRange;
            }
            reply = new byte[size];
            Buffer.BlockCopy(data, position, reply, 0, size);
            return Status.Ok;
        }

        /// <summary>
        /// Moves the .cfg files of EDIT to SSD, replacing those of the same names, except the
        /// maintenance details.
        /// </summary>
        private void ApplyConfigChanges()
        {
            foreach (string name in GetFiles(EditFolder))
            {
                if (Path.GetExtension(name).ToLower() == ".cfg" && name.ToLower() != KeptInEdit)
                {
                    string editPath = EditFolder + @"\" + name;
                    WriteFile(SsdFolder + @"\" + name, _files[editPath]);
                    _files.Remove(editPath);
                }
            }
        }
        #endregion
    }
}
