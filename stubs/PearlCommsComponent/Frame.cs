// Stands in for the wire protocol of the PearlCommsComponent panel link library, which is not
// available here. The protocol is this stand-in's own; stubs/PanelSimulator speaks it in place of
// the panel.
//
// Every request and every reply is one frame:
//   0      STX (0x02)
//   1      sequence number (a reply carries the one of its request)
//   2      command (a reply carries the one of its request)
//   3      node address: 0 = the panel on the link, 1..125 = a node of its network, 0xFF = all nodes
//   4      status: 0 in a request; in a reply 0 = done, else a Status code
//   5..6   payload length, big-endian (at most MaxPayload)
//   7..    payload
//   last   checksum: the two's complement of the sum of bytes 1 to the end of the payload
// Payload numbers are big-endian; paths and texts are ASCII.
using System;
using System.Collections.Generic;
using System.Text;

namespace PearlCommsComponent
{
    /// <summary>
    /// The commands and the payloads of their requests and replies.
    /// </summary>
    internal enum Command : byte
    {
        GetInfo = 0x01,               // reply: info text
        GetVersion = 0x02,            // reply: version x 100 (2 bytes), board revision (1 byte)
        GetDetailedVersion = 0x03,    // reply: text
        HardReset = 0x04,
        GetDirEntry = 0x10,           // request: first (1 byte), folder; reply: size (4), name ("" after the last)
        FileExists = 0x11,            // request: path; reply: 1 or 0
        DeleteFile = 0x12,            // request: path
        FileOpen = 0x13,              // request: mode 'r' or 'w', path; reply: size (4)
        FileRead = 0x14,              // request: position (4), size (2); reply: the bytes
        FileWrite = 0x15,             // request: the bytes, added at the end of the file open for 'w'
        FileClose = 0x16,
        RefreshLogo = 0x20,
        ApplyConfigChanges = 0x21,
        RefreshNodeList = 0x30,
        FetchNodeList = 0x31,         // reply: count (1), bitmap of nodes 0..127 (16 bytes, LSB first)
        NetSyncStop = 0x32,
        ClearNetSyncStats = 0x33,
        NetSyncAdd = 0x34,            // request: path
        NetSyncDelete = 0x35,         // request: path
        GetLogInfo = 0x40,            // reply: total records (4), deleted records (4)
        GetLogEntry = 0x41            // request: record number (4); reply: the record
    }

    /// <summary>
    /// The status byte of a reply.
    /// </summary>
    internal enum Status : byte
    {
        Ok = 0,
        NotFound = 1,
        BadRequest = 2,
        NoFileOpen = 3,
        NoSuchNode = 4,
        OutOfRange = 5
    }

    internal class Frame
    {
        internal const byte Stx = 0x02;
        internal const byte Broadcast = 0xFF;
        internal const int MaxPayload = 4096;
        private const int HeaderSize = 7;
        private const int PollInterval = 50;

        internal byte Sequence;
        internal Command Command;
        internal byte Node;
        internal Status Status;
        internal byte[] Payload = new byte[0];

        internal byte[] ToBytes()
        {
            byte[] bytes = new byte[HeaderSize + Payload.Length + 1];
            bytes[0] = Stx;
            bytes[1] = Sequence;
            bytes[2] = (byte)Command;
            bytes[3] = Node;
            bytes[4] = (byte)Status;
            bytes[5] = (byte)(Payload.Length >> 8);
            bytes[6] = (byte)Payload.Length;
            Buffer.BlockCopy(Payload, 0, bytes, HeaderSize, Payload.Length);
            byte sum = 0;
            for (int i = 1; i < bytes.Length - 1; i++)
            {
                sum += bytes[i];
            }
            bytes[bytes.Length - 1] = (byte)-sum;
            return bytes;
        }

        internal void WriteTo(IPort port)
        {
            byte[] bytes = ToBytes();
            port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads the next whole frame. Bytes before an STX and frames with a bad length or checksum
        /// are skipped. Returns null when the deadline passes or cancelled() turns true first.
        /// </summary>
        internal static Frame Read(IPort port, DateTime deadline, Func<bool> cancelled)
        {
            List<byte> bytes = new List<byte>();
            int length = 0;
            while (true)
            {
                if (cancelled())
                {
                    return null;
                }
                double left = (deadline - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0)
                {
                    return null;
                }
                int b = port.ReadByte((int)Math.Min(left, PollInterval) + 1);
                if (b == -1)
                {
                    continue;
                }
                if (bytes.Count == 0 && b != Stx)
                {
                    continue;
                }
                bytes.Add((byte)b);
                if (bytes.Count == HeaderSize)
                {
                    length = (bytes[5] << 8) | bytes[6];
                    if (length > MaxPayload)
                    {
                        bytes.Clear();
                    }
                }
                else if (bytes.Count == HeaderSize + length + 1)
                {
                    byte sum = 0;
                    for (int i = 1; i < bytes.Count; i++)
                    {
                        sum += bytes[i];
                    }
                    if (sum == 0)
                    {
                        byte[] payload = new byte[length];
                        bytes.CopyTo(HeaderSize, payload, 0, length);
                        return new Frame { Sequence = bytes[1], Command = (Command)bytes[2], Node = bytes[3], Status = (Status)bytes[4], Payload = payload };
                    }
                    bytes.Clear();
                    length = 0;
                }
            }
        }

        #region Payload helpers
        internal static byte[] Text(string text)
        {
            return Encoding.ASCII.GetBytes(text ?? string.Empty);
        }

        internal static string Text(byte[] payload, int offset)
        {
            return Encoding.ASCII.GetString(payload, offset, payload.Length - offset);
        }

        internal static void PutInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        internal static int GetInt(byte[] buffer, int offset)
        {
            return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
        }
        #endregion
    }
}
