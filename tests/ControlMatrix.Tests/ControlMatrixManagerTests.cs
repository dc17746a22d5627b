/*
 * Checks how the manager exports, re-imports and vets cause and effect rules against the shared
 * fixture database and its three stored rules. The export is compared byte for byte with the
 * records in tblCeRules. The file's records are fed back through TranslateRulesAndSave after the
 * table is emptied. Firmware compatibility is probed on either side of a version boundary. The
 * round trip leaves the table as TranslateRulesAndSave rebuilt it, and the other tests in the
 * collection then read that table.
 */
namespace ControlMatrix.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using DataAccessLayer;
    using Xunit;

    /// <summary>
    /// The jobs the configuration tool hands to ControlMatrixManager, on a project database with a
    /// panel and its rules.
    /// </summary>
    [Collection(ProjectDatabase.Collection)]
    public class ControlMatrixManagerTests
    {
        private const int HeaderSize = ProjectDatabase.HeaderSize;
        private const int RecordSize = ProjectDatabase.RecordSize;
        private const int NumberOfRules = ProjectDatabase.NumberOfRules;
        private readonly ProjectDatabase db;

        public ControlMatrixManagerTests(ProjectDatabase db)
        {
            this.db = db;
        }

        [Fact]
        public void ExportRulesWritesTheStoredRulesToControlMatrixRulesCfg()
        {
            byte[] file = this.db.Export();

            Assert.Equal("CE", new string(new[] { (char)file[0], (char)file[1] }));
            // Every rule slot is written, not only the used ones: 29 + 64 × 35 = 2269 bytes.
            Assert.Equal(HeaderSize + (NumberOfRules * RecordSize), file.Length);
            Dictionary<short, byte[]> stored = this.db.StoredRules();
            Assert.Equal(new short[] { 1, 2, 3 }, stored.Keys.OrderBy(k => k));
            foreach (KeyValuePair<short, byte[]> rule in stored)
            {
                // Rule numbers start at 1 and file slots at 0, so rule 3 is read from byte 29 + 2
                // × 35 = 99.
                Assert.Equal(rule.Value, Record(file, rule.Key - 1));
            }
        }

        [Fact]
        public void TranslateRulesAndSaveOfTheFileRecordsPutsTheSameRulesBack()
        {
            byte[] file = this.db.Export();
            Dictionary<short, byte[]> before = this.db.StoredRules();
            DataAccessLayerFactory.GetDataAccessLayer().ExecuteQuery("DELETE FROM tblCeRules WHERE PanelID = ?", ProjectDatabase.PanelID);

            // Header bytes 22 and 23 are handed back exactly as the export wrote them, as the
            // validity checks in RuleTests also do.
            this.db.Manager.TranslateRulesAndSave(ProjectDatabase.Records(file), RecordSize, NumberOfRules, file[22], file[23]);

            Dictionary<short, byte[]> after = this.db.StoredRules();
            Assert.Equal(before.Keys.OrderBy(k => k), after.Keys.OrderBy(k => k));
            foreach (KeyValuePair<short, byte[]> rule in before)
            {
                Assert.Equal(rule.Value, after[rule.Key]);
            }
        }

        [Fact]
        public void IsCompatibleWithPanelNeedsFirmwareThatKnowsDelays()
        {
            // Rule 2 has a delay, which panels take from firmware 1.08 on.
            Assert.False(this.db.Manager.IsCompatibleWithPanel(1.07));
            Assert.True(this.db.Manager.IsCompatibleWithPanel(1.08));
        }

        private static byte[] Record(byte[] file, int index)
        {
            byte[] record = new byte[RecordSize];
            // The record for slot index starts after the header plus index whole records.
            Buffer.BlockCopy(file, HeaderSize + (index * RecordSize), record, 0, RecordSize);
            return record;
        }
    }
}
