namespace WpfHistoricLog.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using PanelSimulator;
    using PearlCommsComponent;
    using WpfHistoricLog.Model;
    using WpfHistoricLog.ViewModel;
    using Xunit;

    /// <summary>
    /// The Communications tab's jobs against the panel stand-in, in-process. The windows around them
    /// (ComPortSetup, ProgressDialog) are WPF and cannot run under Mono, so the tests take the code
    /// beneath: the panel query that Connect makes once a port is chosen, and the two worker
    /// methods that ProgressDialog runs on its thread (ReadLogData, ReadLogFiles), handed a worker
    /// that stands for the dialog.
    /// </summary>
    public class DownloadTests : IDisposable
    {
        private readonly HistoricLogVM vm = new HistoricLogVM();
        private readonly MemoryPortPair cable = new MemoryPortPair();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "hlog-" + Guid.NewGuid().ToString("N"));
        private LogDownload download;
        private Simulator simulator;

        public DownloadTests()
        {
            this.vm.DataLogs.Clear();
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            this.simulator.Stop();
            this.vm.DataLogs.Clear();
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ConnectThenDownloadReadsEveryRecordLeftNewestFirst()
        {
            Panel panel = this.StartPanel(1.13, 'E', 12, 4);

            Assert.Equal(panel.Info, this.download.GetInfo());
            Assert.True(this.Worker<bool>("ReadLogData", new Dialog()));

            Assert.Equal(8, this.vm.DataLogs.Count);
            Assert.Equal(Enumerable.Range(4, 8).Reverse().Select(n => Text(panel.LogRecord(n))), this.vm.DataLogs.Select(d => d.Comments));
            Assert.Equal(8, this.download.GetMaxRecords());
        }

        /// <summary>
        /// Stop in the progress dialog: the record being read is kept and the download ends with
        /// false.
        /// </summary>
        [Fact]
        public void StopEndsDownloadAfterTheCurrentRecord()
        {
            this.StartPanel(1.13, 'E', 12, 0);

            Assert.False(this.Worker<bool>("ReadLogData", new Dialog { Interrupted = true }));

            Assert.Single(this.vm.DataLogs);
        }

        /// <summary>
        /// Firmware before 1.09 rev E is read from the HL??????.LOG files of 0:\LOG; other files and
        /// files whose size is no whole number of records are passed over. Reading the records
        /// (GetLogData) cannot run under Mono: its catch block names the toolkit MessageBox, whose
        /// Show returns a WPF type. The count taken from the listing is checked.
        /// </summary>
        [Fact]
        public void OldFirmwareCountsTheRecordsOfTheLogFiles()
        {
            Panel panel = this.StartPanel(1.09, 'D', 12, 4);
            panel.WriteFile(@"0:\LOG\HL990101.LOG", LogRecords.LogFile(new byte[96], new byte[96]));
            panel.WriteFile(@"0:\LOG\HL990102.LOG", new byte[29 + 96 + 50]);
            panel.WriteFile(@"0:\LOG\NOTES.LOG", LogRecords.LogFile(new byte[96]));

            try
            {
                this.Worker<bool>("ReadLogData", new Dialog());
            }
            catch (TargetInvocationException e) when (e.InnerException is FileNotFoundException && e.InnerException.Message.Contains("PresentationFramework"))
            {
            }

            Assert.Equal(8 + 2, this.download.GetMaxRecords());
        }

        [Fact]
        public void FileTransferCopiesEveryLogFileToTheFolder()
        {
            Panel panel = this.StartPanel(1.13, 'E', 100, 0);
            string[] files = panel.GetFiles(Panel.LogFolder);
            Assert.True(files.Length > 1);

            Assert.True(this.Worker<bool>("ReadLogFiles", this.folder, new Dialog()));

            Assert.Equal(files, Directory.GetFiles(this.folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            foreach (string file in files)
            {
                Assert.Equal(panel.ReadFile(Panel.LogFolder + "\\" + file), File.ReadAllBytes(Path.Combine(this.folder, file)));
            }
        }

        private static string Text(byte[] record)
        {
            string text = Encoding.BigEndianUnicode.GetString(record, 28, record.Length - 28);
            return text.Substring(0, text.IndexOf('\0'));
        }

        private Panel StartPanel(double version, char boardRevision, int records, int deleted)
        {
            this.simulator = new Simulator(version, boardRevision, 0, null, records, deleted);
            this.simulator.Start(this.cable.PanelEnd);
            this.download = new LogDownload(this.vm);
            this.download.Port = this.cable.ToolEnd;
            return this.simulator.Panel;
        }

        private T Worker<T>(string method, params object[] arguments)
        {
            return (T)typeof(LogDownload).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this.download, arguments);
        }

        /// <summary>
        /// Stands for the ProgressDialog the worker methods report to.
        /// </summary>
        private class Dialog : IProgressWorker
        {
            public bool Interrupted;

            public void OnFinished()
            {
            }

            public bool IsInterrupted()
            {
                return this.Interrupted;
            }

            public string GetDialogInfo()
            {
                return string.Empty;
            }

            public void OnUpdateStatusMessage(string message)
            {
            }

            public void RecordStepXofY(string label, int stepNo, int totalSteps)
            {
            }

            public void UpdateIndeterminateStep(string description)
            {
            }
        }
    }
}
