/*
 * Checks that panels and their maintenance details survive a round trip through the project
 * database, which the "Project" collection shares across test classes. Each test makes a panel
 * current with ProjectDatabase.NewPanel, changes model objects, calls Save, and reads the values
 * back through fresh model objects or the panel list query. The first test also checks listing
 * order and that Delete removes a panel's rows. The second checks company text with quotes and
 * ampersands and the 120 limit on loop resistance thresholds.
 */
namespace WpfConfigTool.Tests
{
    using System.Data;
    using System.Linq;
    using WpfConfigTool.Model;
    using WpfConfigTool.ViewModels;
    using Xunit;

    /// <summary>
    /// The project's panels in the database: saved, listed and deleted, with their settings, access
    /// keys and maintenance details. PanelViewModel (which lists them for the Project View) cannot load
    /// under Mono, so the list is read with its query.
    /// </summary>
    [Collection("Project")]
    public class PanelTests
    {
        /// <summary>
        /// PanelViewModel.GetPanelList's query; LoadFirePanels unboxes its columns as bytes.
        /// </summary>
        private const string PanelList = "SELECT PanelName, PanelID, NetworkType, NumberOfZones, " +
                                         "DeviceLEDBlinkOperation, NumberOfLoops, PanelType, PanelVer,PanelInfo " +
                                         "FROM tblPanels ORDER BY tblPanels.PanelID";

        private static DataRow[] ListPanels(params byte[] panelIds)
        {
            // Rows come from the dataset's "Table" and are matched on column 1 unboxed as a byte,
            // so the query's column order matters; the filter keeps out other tests' panels in the
            // shared database.
            return ProjectDatabase.Dal.ExecuteDataSet(PanelList).Tables["Table"].Rows.Cast<DataRow>()
                                  .Where(row => panelIds.Contains((byte)row[1])).ToArray();
        }

        [Fact]
        public void PanelsAreSavedListedBackAndDeleted()
        {
            FirePanel first = ProjectDatabase.NewPanel("First");
            first.PanelSettings.ResoundAction = 2;
            first.CommsCardSetting.CardA_Present = true;
            first.CommsCardSetting.CardA_RS485BaudRate = 9600;
            first.TVPrograms[2].Tone = 5;
            first.SoftKeys[0].FunctionID = 3;
            first.SoftKeys[0].Name = "Lights";
            first.PulseOptions.SynchronizeSounders = true;
            first.PulseOptions.ON_Period = 3;
            first.PulseOptions.OFF_Period = 7;
            // PanelConfig's Save saves the access keys before the panel, while a new one's PanelID is still 0.
            new PanelAccessKeyVM { KeyReset = PanelAccessSecurityLevel.Level2 }.Save();
            Assert.True(first.Save());
            FirePanel second = ProjectDatabase.NewPanel("Second");
            // NewPanel made the second panel current before this check, so a fresh key view model
            // reads the default Level1 rather than the Level2 saved above.
            Assert.Equal(PanelAccessSecurityLevel.Level1, new PanelAccessKeyVM().KeyReset);
            Assert.True(second.Save());

            // Save gives each new panel its PanelID, and the second panel gets a higher one than
            // the first.
            Assert.True(first.PanelID != 0 && second.PanelID > first.PanelID);
            DataRow[] rows = ListPanels(first.PanelID, second.PanelID);
            // The query orders rows by PanelID, so the first panel's row comes before the
            // second's.
            Assert.Equal(new[] { "First", "Second" }, rows.Select(row => (string)row[0]));
            // Network type, zones, LED blink option, loops and panel type, as LoadFirePanels unboxes them.
            Assert.Equal(new byte[] { 0, 8, 0, 2, 1 }, Enumerable.Range(2, 5).Select(column => (byte)rows[0][column]));

            // The settings the Project View loads for the chosen panel (LoadPanelSettings).
            FirePanel.CurrentPanel = new FirePanel { PanelID = first.PanelID, Description = "First" };
            // These constructors read the saved settings for the given PanelID rather than
            // building blank ones.
            Assert.Equal(2, new PanelSettings(first.PanelID, 0, 1).ResoundAction);
            CommsCardSettings comms = new CommsCardSettings(first.PanelID, 0, 1);
            Assert.True(comms.CardA_Present);
            Assert.Equal(9600, comms.CardA_RS485BaudRate);
            Assert.Equal(5, FirePanel.CurrentPanel.LoadTVPrograms(first.PanelID, 0)[2].Tone);
            SoftKey key = FirePanel.CurrentPanel.LoadSoftKeys(first.PanelID, 0)[0];
            Assert.Equal(new object[] { (byte)3, "Lights" }, new object[] { key.FunctionID, key.Name });
            FirePanel.CurrentPanel.LoadPulseOptions();
            PulseOptions pulse = FirePanel.CurrentPanel.PulseOptions;
            Assert.Equal(new object[] { true, (byte)3, (byte)7 }, new object[] { pulse.SynchronizeSounders, pulse.ON_Period, pulse.OFF_Period });
            // With the first panel current again, the access keys read back as Level2, the level
            // saved just before first.Save.
            Assert.Equal(PanelAccessSecurityLevel.Level2, new PanelAccessKeyVM().KeyReset);

            Assert.True(first.Delete());
            Assert.Equal(new[] { "Second" }, ListPanels(first.PanelID, second.PanelID).Select(row => (string)row[0]));
            // After Delete, the first panel's TV programs load with the default tone of 0.
            Assert.Equal(0, FirePanel.CurrentPanel.LoadTVPrograms(first.PanelID, 0)[2].Tone);
        }

        [Fact]
        public void MaintenanceDetailsAreSavedAndLoadedWithThresholdsUpTo120()
        {
            FirePanel panel = ProjectDatabase.NewPanel("Maintained");
            Assert.True(panel.Save());
            MaintenanceInfoVm maintenance = new MaintenanceInfoVm();
            maintenance.CompanyName = "Fire & Safety \"Ltd\"";
            maintenance.CompanyTelephone = "0123 456";
            string message = null;
            // Loop 0 accepts 120: the call returns false with no message, and the saved threshold
            // loads back as 120.
            Assert.False(maintenance.CanChangeValue("120", 0, ref message));
            // Loop 1 rejects 121: the call returns true with a message naming the limit 120, and
            // loop 1's threshold stays 0.
            Assert.True(maintenance.CanChangeValue("121", 1, ref message));
            Assert.Contains("120", message);
            maintenance.Save();

            // A new MaintenanceInfoVm loads from the database, so these asserts read back what
            // Save stored.
            MaintenanceInfoVm loaded = new MaintenanceInfoVm();
            Assert.Equal("Fire & Safety \"Ltd\"", loaded.CompanyName);
            Assert.Equal("0123 456", loaded.CompanyTelephone);
            Assert.Equal(new byte[] { 120, 0 }, loaded.LoopMaintenanceInfo.Select(loop => loop.ResistanceThreshold));
        }
    }
}
