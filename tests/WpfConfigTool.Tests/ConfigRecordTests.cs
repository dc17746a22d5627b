namespace WpfConfigTool.Tests
{
    using System;
    using System.Linq;
    using WpfConfigTool.Model;
    using WpfConfigTool.ViewModels;
    using Xunit;

    /// <summary>
    /// The records of the .cfg set. PanelViewModel.CreateConfigFiles and ReadConfigFiles, which
    /// frame them with the 29-byte header, cannot load under Mono (PanelViewModel holds a WPF
    /// field); what lies beneath them is tested: each record written from one panel and read into
    /// another, in the sizes the writer chooses by firmware version.
    /// </summary>
    [Collection("Project")]
    public class ConfigRecordTests
    {
        /// <summary>
        /// Distinct small values (valid hours and minutes too), so a field read from the wrong
        /// place shows.
        /// </summary>
        private static byte[] Pattern(int length)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(1 + (i % 20))).ToArray();
        }

        [Fact]
        public void PanelRecordsReadBackGiveTheSamePanel()
        {
            // Name, write, read: the records of firmware 1.15 to 1.21, as CreateConfigFiles writes
            // them and ReadConfigFiles hands them on.
            var records = new Tuple<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>[]
            {
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "GP", p => p.PanelSettings.GetDataBuffer(1, 99), (p, d) => p.PanelSettings.UpdatePanelSettings(d, 1, 9, 99)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "PT", p => p.PanelSettings.GetDescriptionBuffer(66), (p, d) => p.PanelSettings.UpdatePanelText(d)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "CO", p => p.CommsCardSetting.GetDataBuffer(69, 1.15), (p, d) => p.CommsCardSetting.UpdateCommsCardOptions(d, 2, 1)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "RF", p => p.VdSCardSettings.GetDataBuffer(23, 1.17), (p, d) => p.VdSCardSettings.UpdateVdSCardOptions(d, 2, 4)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "TV", p => p.TVPrograms[3].GetDataBuffer(4), (p, d) => p.TVPrograms[3].UpdateTvSettings(d, 1, 1)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "TD", p => p.TODPrograms[1].GetDataBuffer(23), (p, d) => p.TODPrograms[1].UpdateTODSettings(d)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "SK", p => p.SoftKeys[2].GetDataBuffer(98, 1.15), (p, d) => p.SoftKeys[2].UpdateSofKeySettings(d, 98, 2, 0)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "VO", p => p.Vops[10].GetDataBuffer(4, 1.15, true), (p, d) => p.Vops[10].UpdateVopSettings(d, 4, true, 1, 0)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "VT", p => p.Vops[10].GetTxtDataBuffer(), (p, d) => p.Vops[10].UpdateVopDescription(d)),
                Tuple.Create<string, Func<FirePanel, byte[]>, Action<FirePanel, byte[]>>(
                    "GI", p => p.GasProfies[4].GetDataBuffer(27, 1.15), (p, d) => p.GasProfies[4].UpdateGasProfileSettings(d, 27, 1, 0)),
            };
            FirePanel blank = ProjectDatabase.NewPanel("Blank");
            FirePanel received = ProjectDatabase.NewPanel("Received");
            FirePanel sent = ProjectDatabase.NewPanel("Sent");
            foreach (var record in records)
            {
                record.Item3(sent, Pattern(record.Item2(blank).Length));
                byte[] written = record.Item2(sent);
                Assert.NotEqual(record.Item2(blank), written);
                record.Item3(received, written);
                Assert.True(written.SequenceEqual(record.Item2(received)), record.Item1);
            }

            // The access keys (84 to 92) and the loop thresholds (95 on) are laid over the "GP"
            // record, and read from it into the panel's key settings and received data.
            PanelAccessKey keys = new PanelAccessKey { KeyReset = PanelAccessSecurityLevel.Level2CodeConfirmation };
            MaintenanceInfoVm maintenance = new MaintenanceInfoVm();
            maintenance.LoopMaintenanceInfo[1].ResistanceThreshold = 77;
            byte[] settings = maintenance.GetDataBuffer(keys.GetDataBuffer(sent.PanelSettings.GetDataBuffer(1, 99)));
            PanelAccessKey keysRead = new PanelAccessKey();
            keysRead.LoadFromDataBuffer(settings);
            received.ConfigData.LoadFromDataBuffer(settings);
            Assert.Equal(PanelAccessSecurityLevel.Level2CodeConfirmation, keysRead.KeyReset);
            Assert.Equal(new byte[] { 0, 77 }, received.ConfigData.LoopMaintenanceInfo.Select(loop => loop.ResistanceThreshold));
        }

        [Fact]
        public void OlderFirmwareRecordsLeaveOutTheLaterFields()
        {
            FirePanel sent = ProjectDatabase.NewPanel("Sent");
            sent.PanelSettings.UseGermanSettings = true;
            sent.PanelSettings.LocalDisableTimeout = 10;
            sent.PanelSettings.PreventLocalSilence = true;
            sent.SoftKeys[0].FunctionID = 2;
            sent.SoftKeys[0].Name = "Alarm";
            sent.TODPrograms[0].DayModeAutoEntry = true;
            sent.TODPrograms[0].Start1 = DateTime.MinValue.AddHours(7).AddMinutes(30);
            sent.VdSCardSettings.UseDigitalInput = 2;

            // Firmware up to 1.08 takes an 82-byte "GP" record, 1.11 93 bytes, 1.12 on 95 bytes.
            foreach (byte size in new byte[] { 82, 93, 95 })
            {
                PanelSettings read = ProjectDatabase.NewPanel("Received").PanelSettings;
                read.UpdatePanelSettings(sent.PanelSettings.GetDataBuffer(1, size), 1, 1, size);
                Assert.Equal(new object[] { size >= 83, size >= 93 ? 10 : 0, size >= 95 },
                             new object[] { read.UseGermanSettings, (int)read.LocalDisableTimeout, read.PreventLocalSilence });
            }

            FirePanel received = ProjectDatabase.NewPanel("Received");
            // Before 1.07 a soft key record is 5 bytes, without its texts.
            received.SoftKeys[0].UpdateSofKeySettings(sent.SoftKeys[0].GetDataBuffer(5, 1.06), 5, 1, 1);
            Assert.Equal(new object[] { (byte)2, string.Empty }, new object[] { received.SoftKeys[0].FunctionID, received.SoftKeys[0].Name });
            // Before 1.11 a time-of-day record is 20 bytes, without the day mode flags.
            received.TODPrograms[0].UpdateTODSettings(sent.TODPrograms[0].GetDataBuffer(20));
            Assert.Equal(new object[] { 7, 30, false },
                         new object[] { received.TODPrograms[0].Start1.Hour, received.TODPrograms[0].Start1.Minute, received.TODPrograms[0].DayModeAutoEntry });
            // Before 1.17 the remote fire record is 22 bytes, without the digital input.
            received.VdSCardSettings.UpdateVdSCardOptions(sent.VdSCardSettings.GetDataBuffer(22, 1.16), 2, 3);
            Assert.Equal(0, received.VdSCardSettings.UseDigitalInput);
            // A tone/volume record of version 1.0 is tone and volume alone.
            received.TVPrograms[0].UpdateTvSettings(new byte[] { 6, 3 }, 1, 0);
            Assert.Equal(new[] { 6, 3 }, new[] { (int)received.TVPrograms[0].Tone, received.TVPrograms[0].Volume });
        }
    }
}
