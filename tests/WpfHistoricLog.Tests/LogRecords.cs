namespace WpfHistoricLog.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using WpfHistoricLog.Model;

    /// <summary>
    /// Builds panel log records (96 bytes, big-endian, see LogDownload.ProcessEntry) and log files
    /// (a 29-byte header, then the records).
    /// </summary>
    internal static class LogRecords
    {
        public const int HeaderSize = 29;
        public const int RecordSize = 96;

        public static byte[] Record(DateTime time, int eventCode, int panel, int loop, int address, int deviceType, int zone, byte in2, byte digital, string text)
        {
            return Record(time.Year, time.Month, time.Day, (int)time.TimeOfDay.TotalMilliseconds, eventCode, panel, loop, address, deviceType, zone, in2, digital, text);
        }

        public static byte[] Record(int year, int month, int day, int msSinceMidnight, int eventCode, int panel, int loop, int address, int deviceType, int zone, byte in2, byte digital, string text)
        {
            byte[] b = new byte[RecordSize];
            Put16(b, 0, year);
            b[2] = (byte)month;
            b[3] = (byte)day;
            Put16(b, 4, msSinceMidnight >> 16);
            Put16(b, 6, msSinceMidnight & 0xFFFF);
            Put16(b, 8, eventCode);
            Put16(b, 10, panel);
            Put16(b, 12, loop);
            Put16(b, 14, address);
            b[16] = 1;
            b[17] = 2;
            Put16(b, 18, deviceType);
            Put16(b, 22, zone);
            b[25] = in2;
            b[27] = digital;
            Encoding.BigEndianUnicode.GetBytes(text).CopyTo(b, 28);
            return b;
        }

        public static byte[] LogFile(params byte[][] records)
        {
            byte[] header = new byte[HeaderSize];
            return header.Concat(records.SelectMany(r => r)).ToArray();
        }

        /// <summary>
        /// The records of a log file, one 96-byte chunk after the header at a time, as
        /// LogDownload.OpenLogFile hands them to ProcessEntry. OpenLogFile itself cannot run under
        /// Mono: its catch block names the toolkit MessageBox, whose Show returns a WPF type.
        /// </summary>
        public static void Decode(LogDownload download, string logFile)
        {
            MethodInfo processEntry = typeof(LogDownload).GetMethod("ProcessEntry", BindingFlags.Instance | BindingFlags.NonPublic);
            using (BinaryReader reader = new BinaryReader(File.OpenRead(logFile)))
            {
                reader.BaseStream.Position = HeaderSize;
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    processEntry.Invoke(download, new object[] { reader.ReadBytes(RecordSize) });
                }
            }
        }

        private static void Put16(byte[] b, int offset, int value)
        {
            b[offset] = (byte)(value >> 8);
            b[offset + 1] = (byte)value;
        }
    }
}
