// Stands in for PCLink of the PearlCommsComponent panel link library, which is not available here:
// the panel's commands, each one request and its reply over Port (see Frame.cs).
using System;
using System.IO;

namespace PearlCommsComponent
{
    /// <summary>
    /// The link to the panel. Each call sends one request to the node NodeID selects (0, the
    /// default, is the panel on the port) and waits for its reply. A call returns false when the
    /// panel refuses the command, when no reply comes in time, when the port fails, and from Abort
    /// until ClearAbort. The port is closed after each call unless KeepOpen is set, and opened again
    /// by the next one.
    /// </summary>
    public class PCLink
    {
        /// <summary>
        /// One entry of a panel folder.
        /// </summary>
        public struct DirEntry
        {
            public string filename;
            public int size;
        }

        private const int ReplyTimeout = 500;
        private readonly object _callLock = new object();
        private volatile bool _aborted;
        private bool _keepOpen;
        private bool _broadcastNext;
        private byte _sequence;

        public IPort Port { get; set; }

        /// <summary>
        /// The node that the following calls address: 0 is the panel on the port, 1 to 125 a node
        /// of its network.
        /// </summary>
        public byte NodeID { get; set; }

        /// <summary>
        /// Keeps the port open between calls; clearing it closes the port.
        /// </summary>
        public bool KeepOpen
        {
            get { return _keepOpen; }
            set
            {
                lock (_callLock)
                {
                    _keepOpen = value;
                    if (!value)
                    {
                        ClosePort();
                    }
                }
            }
        }

        #region Link control
        /// <summary>
        /// Stops the call in progress and fails every call until ClearAbort.
        /// </summary>
        public void Abort()
        {
            _aborted = true;
        }

        public bool Aborted()
        {
            return _aborted;
        }

        public void ClearAbort()
        {
            _aborted = false;
        }

        /// <summary>
        /// Sends the next call to every node of the network.
        /// </summary>
        public void BroadcastNext()
        {
            _broadcastNext = true;
        }
        #endregion

        #region Panel identity
        public bool GetInfo(ref string info)
        {
            byte[] reply;
            if (!Request(Command.GetInfo, null, out reply))
            {
                return false;
            }
            info = Frame.Text(reply, 0);
            return true;
        }

        public bool GetVersion(ref double version, ref char boardRev)
        {
            byte[] reply;
            if (!Request(Command.GetVersion, null, out reply) || reply.Length < 3)
            {
                return false;
            }
            version = ((reply[0] << 8) | reply[1]) / 100.0;
            boardRev = (char)reply[2];
            return true;
        }

        public bool GetDetailedVersionInfo(ref string info)
        {
            byte[] reply;
            if (!Request(Command.GetDetailedVersion, null, out reply))
            {
                return false;
            }
            info = Frame.Text(reply, 0);
            return true;
        }

        public bool HardReset()
        {
            byte[] reply;
            return Request(Command.HardReset, null, out reply);
        }
        #endregion

        #region Panel files
        /// <summary>
        /// Reads the first entry of a folder (first true) or the next one. After the last entry the
        /// call succeeds with an empty filename.
        /// </summary>
        public bool GetDirEntry(string dir, ref DirEntry entry, bool first)
        {
            byte[] request = Concat(new byte[] { (byte)(first ? 1 : 0) }, Frame.Text(dir));
            byte[] reply;
            if (!Request(Command.GetDirEntry, request, out reply) || reply.Length < 4)
            {
                return false;
            }
            entry.size = Frame.GetInt(reply, 0);
            entry.filename = Frame.Text(reply, 4);
            return true;
        }

        public bool FileExists(string path, ref bool exists)
        {
            byte[] reply;
            if (!Request(Command.FileExists, Frame.Text(path), out reply) || reply.Length < 1)
            {
                return false;
            }
            exists = reply[0] != 0;
            return true;
        }

        public bool DeleteFile(string path)
        {
            byte[] reply;
            return Request(Command.DeleteFile, Frame.Text(path), out reply);
        }
        #endregion

        #region Panel commands
        /// <summary>
        /// The panel shows 0:\SSD\UserLogo.bin, or its own logo when there is none.
        /// </summary>
        public bool RefreshLogo()
        {
            byte[] reply;
            return Request(Command.RefreshLogo, null, out reply);
        }

        /// <summary>
        /// The configuration files sent to 0:\EDIT become the panel's configuration in 0:\SSD.
        /// </summary>
        public bool ApplyConfigChanges()
        {
            byte[] reply;
            return Request(Command.ApplyConfigChanges, null, out reply);
        }
        #endregion

        #region Network
        /// <summary>
        /// The panel looks for the other nodes of its network; FetchNodeList then gives them.
        /// </summary>
        public bool RefreshNodeList()
        {
            byte[] reply;
            return Request(Command.RefreshNodeList, null, out reply);
        }

        /// <summary>
        /// The nodes found: their count, and a 16-byte bitmap in which node n is bit (n &amp; 7) of
        /// byte n &gt;&gt; 3.
        /// </summary>
        public bool FetchNodeList(ref int count, ref byte[] bitmap)
        {
            byte[] reply;
            if (!Request(Command.FetchNodeList, null, out reply) || reply.Length < 17)
            {
                return false;
            }
            count = reply[0];
            bitmap = new byte[16];
            Buffer.BlockCopy(reply, 1, bitmap, 0, 16);
            return true;
        }

        public bool NetSyncStop()
        {
            byte[] reply;
            return Request(Command.NetSyncStop, null, out reply);
        }

        public bool ClearNetSyncStats()
        {
            byte[] reply;
            return Request(Command.ClearNetSyncStats, null, out reply);
        }

        /// <summary>
        /// Copies the panel's file to the other nodes of the network.
        /// </summary>
        public bool NetSyncAdd(string path)
        {
            byte[] reply;
            return Request(Command.NetSyncAdd, Frame.Text(path), out reply);
        }

        /// <summary>
        /// Deletes the file on every node of the network.
        /// </summary>
        public bool NetSyncDelete(string path)
        {
            byte[] reply;
            return Request(Command.NetSyncDelete, Frame.Text(path), out reply);
        }
        #endregion

        #region Event log
        public bool GetLogInfo(ref LogInfo info)
        {
            byte[] reply;
            if (!Request(Command.GetLogInfo, null, out reply) || reply.Length < 8)
            {
                return false;
            }
            info.TotalRecords = Frame.GetInt(reply, 0);
            info.DeletedRecords = Frame.GetInt(reply, 4);
            return true;
        }

        /// <summary>
        /// Reads one record of the event log by its number (see LogInfo).
        /// </summary>
        public bool GetLogEntry(int recordNo, ref byte[] buffer)
        {
            byte[] request = new byte[4];
            Frame.PutInt(request, 0, recordNo);
            byte[] reply;
            if (!Request(Command.GetLogEntry, request, out reply))
            {
                return false;
            }
            buffer = reply;
            return true;
        }
        #endregion

        #region Request and reply
        /// <summary>
        /// Sends one request and waits for its reply. True when the panel answered that it was done;
        /// reply then holds the reply's payload.
        /// </summary>
        internal bool Request(Command command, byte[] payload, out byte[] reply)
        {
            reply = null;
            lock (_callLock)
            {
                byte node = _broadcastNext ? Frame.Broadcast : NodeID;
                _broadcastNext = false;
                if (_aborted || Port == null)
                {
                    return false;
                }
                try
                {
                    if (!Port.Open)
                    {
                        Port.OpenPort();
                    }
                    Frame request = new Frame { Sequence = ++_sequence, Command = command, Node = node, Payload = payload ?? new byte[0] };
                    request.WriteTo(Port);
                    DateTime deadline = DateTime.UtcNow.AddMilliseconds(ReplyTimeout);
                    Frame answer;
                    // A late reply to an earlier request is passed over.
                    while ((answer = Frame.Read(Port, deadline, Aborted)) != null)
                    {
                        if (answer.Sequence == request.Sequence && answer.Command == command)
                        {
                            reply = answer.Payload;
                            return answer.Status == Status.Ok;
                        }
                    }
                    return false;
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException || e is TimeoutException)
                {
                    return false;
                }
                finally
                {
                    if (!_keepOpen)
                    {
                        ClosePort();
                    }
                }
            }
        }

        private void ClosePort()
        {
            if (Port != null && Port.Open)
            {
                try
                {
                    Port.Close();
                }
                catch (IOException)
                {
                    // A port that is gone is closed already.
                }
            }
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            return result;
        }
        #endregion
    }
}
