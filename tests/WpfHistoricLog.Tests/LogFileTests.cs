/*
 * Decodes hand-built panel log files into LogData entries and checks the grid table made from
 * them. Each test writes a temporary .LOG file with the LogRecords builder, and Decode feeds it
 * through LogDownload's entry parser. The parser appends to the view model's DataLogs, which is
 * therefore cleared before and after each test.
 */
namespace WpfHistoricLog.Tests
{
    using System;
    using System.Data;
    using System.IO;
    using WpfHistoricLog.Model;
    using WpfHistoricLog.Properties;
    using WpfHistoricLog.ViewModel;
    using Xunit;

    /// <summary>
    /// Saved panel logs (.LOG) decoded into LogData, and the table the grid shows.
    /// </summary>
    public class LogFileTests : IDisposable
    {
        /// <summary>
        /// A fresh HL plus six characters plus .LOG name in the temp folder, so no test reuses
        /// another's file.
        /// </summary>
        private readonly string logFile = Path.Combine(Path.GetTempPath(), "HL" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".LOG");
        private readonly HistoricLogVM vm = new HistoricLogVM();

        public LogFileTests()
        {
            this.vm.DataLogs.Clear();
        }

        public void Dispose()
        {
            File.Delete(this.logFile);
            this.vm.DataLogs.Clear();
        }

        [Fact]
        public void LogFileRecordsAreDecodedInFileOrder()
        {
            File.WriteAllBytes(this.logFile, LogRecords.LogFile(
                LogRecords.Record(new DateTime(2015, 3, 14, 12, 34, 56), 1, 2, 1, 17, 1, 0x0205, 0x3C, 0xAB, "Kitchen"),
                LogRecords.Record(new DateTime(2015, 3, 15, 8, 0, 0), 2, 3, 2, 166, 30, 0x0102, 0x0F, 0x12, "Hall"),
                LogRecords.Record(new DateTime(2015, 3, 16, 23, 59, 59), 99, 1, 1, 1, 70, 4, 0, 0, string.Empty)));

            // Each 96-byte record after the header yields one entry, appended in the order of the
            // file.
            LogRecords.Decode(new LogDownload(this.vm), this.logFile);

            Assert.Equal(3, this.vm.DataLogs.Count);
            LogData first = this.vm.DataLogs[0];
            // Day comes first, then month, so 14/03/2015 stays unambiguous.
            Assert.Equal("14/03/2015 12:34:56", first.DateTime_Txt);
            Assert.Equal(new DateTime(2015, 3, 14, 12, 34, 56), first.LogDateTime);
            Assert.Equal("PRE-ALARM", first.Event_txt);
            // Sub-address 1 and reference 2 come from the fixed bytes 16 and 17 that the record
            // builder writes.
            Assert.Equal(new byte[] { 2, 1, 17, 1, 2 }, new[] { first.Panel, first.Loop, first.Address, first.SubAddress, first.Reference });
            Assert.Equal("CLIP_HEAT", first.DevType);
            // Zone byte 22 equals the panel, so only byte 23 is the zone.
            Assert.Equal(5u, first.Zone);
            // Device type 1 (up to 14) reports the 12-bit analogue value 0xABC.
            Assert.Equal(2748, first.AnalogueValue);
            Assert.Equal(0, first.DigitalValue);
            Assert.Equal("Kitchen", first.Comments);

            LogData second = this.vm.DataLogs[1];
            Assert.Equal("FAULT", second.Event_txt);
            // Addresses above 160 are the extended range: 166 is address 6.
            Assert.Equal(6, second.Address);
            Assert.Equal("S200_MCP_INDOOR", second.DevType);
            // Byte 22 (1) differs from panel 3, so both zone bytes count: 0x0102 is 258.
            Assert.Equal(258u, second.Zone);
            // Device type 30 (above 14) reports the digital byte.
            Assert.Equal(0x12, second.DigitalValue);
            Assert.Equal(0, second.AnalogueValue);

            LogData third = this.vm.DataLogs[2];
            // Codes with no name become "Unknown" plus the number.
            Assert.Equal("Unknown 99", third.Event_txt);
            Assert.Equal("Unknown 70", third.DevType);

            // The table types digital and analogue values as uint, so the row holds 0u and 2748u.
            DataTable table = this.vm.CreateLogDataTable(this.vm.DataLogs);
            Assert.Equal(12, table.Columns.Count);
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(DisplayText.MainWindow_GridColumn_DateAndTime, table.Columns[0].ColumnName);
            Assert.Equal(new object[] { "14/03/2015 12:34:56", "PRE-ALARM", (byte)2, (byte)1, (byte)17, (byte)1, (byte)2, "CLIP_HEAT", 5u, 0u, 2748u, "Kitchen" }, table.Rows[0].ItemArray);
        }

        [Fact]
        public void RecordWithDateThatDoesNotParseBecomesCorruptedEntry()
        {
            File.WriteAllBytes(this.logFile, LogRecords.LogFile(
                LogRecords.Record(2015, 13, 1, 3600000, 0, 1, 1, 1, 1, 1, 0, 0, "Bad")));

            LogRecords.Decode(new LogDownload(this.vm), this.logFile);

            LogData entry = Assert.Single(this.vm.DataLogs);
            // Month 13 cannot form a date, yet the raw fields still make the text: day 01, month
            // 13, and 3600000 ms is one hour.
            Assert.Equal("01/13/2015 01:00:00", entry.DateTime_Txt);
            Assert.Equal(DisplayText.txtEventMsgCorrupted, entry.Event_txt);
            Assert.Equal(DisplayText.txtUndefined, entry.DevType);
            Assert.Equal(DisplayText.txtCorruptDataDetected, entry.Comments);
            // The record held 1 in all three fields, but a corrupted entry carries zeros.
            Assert.Equal(new byte[] { 0, 0, 0 }, new[] { entry.Panel, entry.Loop, entry.Address });
        }
    }
}
