// Stands in for FileTransfer of the PearlCommsComponent panel link library, which is not available
// here: file reads and writes on the panel's drive, through the requests of a PCLink.
using System;
using System.IO;

namespace PearlCommsComponent
{
    /// <summary>
    /// Moves files between the PC and the panel over a PCLink, so the link's port, node, KeepOpen
    /// and abort state apply to it too. The panel has one file open at a time. Transferred counts
    /// the file bytes moved since ClearTransferred.
    /// </summary>
    public class FileTransfer
    {
        private const int ChunkSize = 500;
        private readonly PCLink _link;
        private int _transferred;

        /// <summary>
        /// The owner is not used: the tools pass null.
        /// </summary>
        public FileTransfer(object owner, PCLink link)
        {
            _link = link;
        }

        public int Transferred()
        {
            return _transferred;
        }

        public void ClearTransferred()
        {
            _transferred = 0;
        }

        /// <summary>
        /// Opens a panel file to read ("r") or to write anew ("w").
        /// </summary>
        public bool FileOpen(string path, string mode)
        {
            int size;
            return Open(path, mode, out size);
        }

        /// <summary>
        /// Reads size bytes of the open file from position; a read that passes the end fails.
        /// </summary>
        public bool FileRead(ref byte[] buffer, int position, int size)
        {
            byte[] request = new byte[6];
            Frame.PutInt(request, 0, position);
            request[4] = (byte)(size >> 8);
            request[5] = (byte)size;
            byte[] reply;
            if (!_link.Request(Command.FileRead, request, out reply) || reply.Length != size)
            {
                return false;
            }
            buffer = reply;
            _transferred += size;
            return true;
        }

        /// <summary>
        /// Closes the open file; with none open it succeeds as well.
        /// </summary>
        public bool FileClose()
        {
            byte[] reply;
            return _link.Request(Command.FileClose, null, out reply);
        }

        /// <summary>
        /// Copies a PC file to the panel, replacing a panel file of that name.
        /// </summary>
        public bool Send(string localFile, string panelPath)
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(localFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            int size;
            if (!Open(panelPath, "w", out size))
            {
                return false;
            }
            for (int position = 0; position < data.Length; position += ChunkSize)
            {
                byte[] chunk = new byte[Math.Min(ChunkSize, data.Length - position)];
                Buffer.BlockCopy(data, position, chunk, 0, chunk.Length);
                byte[] reply;
                if (!_link.Request(Command.FileWrite, chunk, out reply))
                {
                    FileClose();
                    return false;
                }
                _transferred += chunk.Length;
            }
            return FileClose();
        }

        /// <summary>
        /// Copies a panel file to the PC, replacing a PC file of that name.
        /// </summary>
        public bool Read(string panelPath, string localFile)
        {
            int size;
            if (!Open(panelPath, "r", out size))
            {
                return false;
            }
            byte[] data = new byte[size];
            for (int position = 0; position < size; position += ChunkSize)
            {
                byte[] chunk = null;
                if (!FileRead(ref chunk, position, Math.Min(ChunkSize, size - position)))
                {
                    FileClose();
                    return false;
                }
                Buffer.BlockCopy(chunk, 0, data, position, chunk.Length);
            }
            if (!FileClose())
            {
                return false;
            }
            try
            {
                File.WriteAllBytes(localFile, data);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        private bool Open(string path, string mode, out int size)
        {
            size = 0;
            byte[] request = new byte[1 + path.Length];
            request[0] = (byte)mode[0];
            Frame.Text(path).CopyTo(request, 1);
            byte[] reply;
            if (!_link.Request(Command.FileOpen, request, out reply) || reply.Length < 4)
            {
                return false;
            }
            size = Frame.GetInt(reply, 0);
            return true;
        }
    }
}
