namespace ControlMatrix.Tests
{
    using System;
    using System.Linq;
    using ControlMatrix.Model;
    using ControlMatrix.ViewModels;
    using DataAccessLayer;
    using Xunit;

    /// <summary>
    /// The cause and effect editor's job beneath its window: opened for a panel through
    /// ControlMatrixManager, it loads its views as LoadDataAndSetTitle does, and its commands change
    /// the rules as their handlers do.
    /// </summary>
    [Collection(ProjectDatabase.Collection)]
    public sealed class CauseAndEffectEditorTests : IDisposable
    {
        // A panel of its own, so that the fixture panel's rules stay as the other tests know them.
        private const byte PanelID = 2;
        private readonly ProjectDatabase db;

        public CauseAndEffectEditorTests(ProjectDatabase db)
        {
            this.db = db;
        }

        [Fact]
        public void ACellCauseWithSounderCircuit3IsCopiedSavedAndReadBack()
        {
            // As the configuration tool stores them: loop devices put in cells 2, 1, 2 and none
            // (the loop view's Cell column), and the VdS card fitted (the VdS/UE tab).
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            dataAccess.ExecuteQuery("INSERT INTO tblPanels (PanelName, PanelID, NetworkType, NumberOfZones, NumberOfLoops, PanelType) VALUES (?, ?, ?, ?, ?, ?)",
                                    "Cell panel", PanelID, (byte)0, (byte)16, (byte)2, (byte)PanelTypes.Pearl);
            dataAccess.ExecuteQuery("INSERT INTO tblPanelOptions (PanelID, NetworkType, UseNetworkZones) VALUES (?, ?, ?)", PanelID, (byte)0, false);
            byte[] deviceCells = { 2, 1, 2, 0 };
            for (int i = 0; i < deviceCells.Length; i++)
            {
                dataAccess.ExecuteQuery("INSERT INTO tblDevices (PanelID, NetworkType, LoopNumber, DeviceID, Channel, DeviceType, DeviceCategory, Description, CellNum) " +
                                        "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                                        PanelID, (byte)0, (byte)1, (short)(i + 1), (byte)0, (byte)DeviceTypes.PhotoDetector, false, "Office", deviceCells[i]);
            }
            dataAccess.ExecuteQuery("INSERT INTO tblRemoteFireOptions (PanelID, NetworkType, CardPresent) VALUES (?, ?, ?)", PanelID, (byte)0, true);

            new ControlMatrixManager(this.db.ConnectionString, PanelID, 0, false);
            FirePanel panel = FirePanel.CurrentPanel;
            VopViewModel vops = new VopViewModel();
            vops.SetNtwPanelID(panel.PanelID);
            vops.LoadVops();
            RuleViewModel rules = new RuleViewModel();
            rules.GetTvDescriptions();
            rules.LoadRules();
            CellViewModel cells = new CellViewModel();
            cells.SetNtwPanelID(panel.PanelID);
            cells.PanelAddress = panel.Address;
            cells.LoadCells();
            ZoneViewModel zones = new ZoneViewModel();
            zones.SetNtwPanelID(panel.PanelID);
            zones.PanelAddress = panel.Address;
            zones.LoadZones();
            LoopVM loops = new LoopVM();
            loops.SetNtwPanelID(panel.PanelID);
            loops.PanelAddress = panel.Address;
            loops.LoadLoops();
            loops.InitializeCurrentPanelLoops();
            Assert.Equal(new byte[] { 1, 2 }, cells.Cells.Select(c => c.CellNumber));

            // Line 1: cells 1 to 2 in alarm (CellInAlarmCmd) activate sounder circuit 3, which the
            // gallery takes only with the card fitted.
            Cell first = cells.Cells.First();
            Cell last = cells.Cells.Last();
            rules.UpdateInput(0, string.Empty, new InputRule
            {
                EventID = (int)RuleViewModel.InputEvents.InAlarm,
                MatchZone = true,
                Address = first.PanelAddress,
                IsLocal = first.PanelAddress == panel.Address,
                CellID = first.CellNumber,
                Offset = (byte)(last.CellNumber - first.CellNumber)
            });
            Assert.True(rules.IsVdSCardPresent());
            string effect = CeStrings.txtActivate + " " + string.Format(CeStrings.txtSounderCirc, 3);
            rules.UpdateOutput(0, effect, new OutputRule { ActionCode = 0, FunctionID = 10 });

            // Copied to line 2 (CopyRuleCmd, PasteRuleCmd), saved and read back as on reopening.
            CbeRule line = rules._CbeRules[0];
            CbeRule copy = new CbeRule(line.RuleID, line.Cause, line.Delay, line.ToD, line.Effect, line.Comments);
            copy.Input.Copy(line.Input);
            copy.Output.Copy(line.Output);
            rules.CopyRules.Add(copy);
            rules.PasteRules(1);
            Assert.True(rules.SaveRules());
            RuleViewModel saved = new RuleViewModel();
            saved.LoadRules();

            foreach (CbeRule rule in saved._CbeRules.Take(2))
            {
                Assert.Equal(line.Cause, rule.Cause);
                Assert.Equal(effect, rule.Effect);
                Assert.Equal(10, rule.Output.FunctionID);
            }
        }

        public void Dispose()
        {
            // The other tests work on the fixture's panel.
            new ControlMatrixManager(this.db.ConnectionString, ProjectDatabase.PanelID, 0, false);
        }
    }
}
