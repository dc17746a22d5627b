namespace ControlMatrix.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using ControlMatrix.Model;
    using ControlMatrix.ViewModels;
    using DataAccessLayer;
    using Xunit;

    /// <summary>
    /// The tests that use the project database share one: under Mono, ConfigurationManager.AppSettings
    /// does not take up a connection string that the manager writes after it was first read.
    /// </summary>
    [CollectionDefinition(ProjectDatabase.Collection)]
    public class ProjectDatabaseCollection : ICollectionFixture<ProjectDatabase>
    {
    }

    /// <summary>
    /// A fresh project database in a temporary folder, made from Schema.sql, holding one panel and
    /// three rules of it made as the editor makes them. The manager is given its connection string,
    /// as the configuration tool does, and so writes it to the application's configuration.
    /// </summary>
    public sealed class ProjectDatabase : IDisposable
    {
        public const string Collection = "Project database";
        public const byte PanelID = 1;
        public const int HeaderSize = 29;
        public const int RecordSize = 35;
        public const int NumberOfRules = 64;
        public const string PanelName = "Stairwell panel";

        public ProjectDatabase()
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "controlmatrix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Folder);
            this.ConnectionString = "Data Source=" + Path.Combine(this.Folder, "Project.db");

            // The first manager creates the database; the panel it finds there comes with the second.
            new ControlMatrixManager(this.ConnectionString, PanelID, 0, false);
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            dataAccess.ExecuteQuery("INSERT INTO tblPanels (PanelName, PanelID, NetworkType, NumberOfZones, NumberOfLoops, PanelType) VALUES (?, ?, ?, ?, ?, ?)",
                                    PanelName, PanelID, (byte)0, (byte)16, (byte)2, (byte)PanelTypes.Pearl);
            dataAccess.ExecuteQuery("INSERT INTO tblPanelOptions (PanelID, NetworkType, UseNetworkZones) VALUES (?, ?, ?)", PanelID, (byte)0, false);
            this.Manager = new ControlMatrixManager(this.ConnectionString, PanelID, 0, false);

            RuleViewModel rules = new RuleViewModel();
            rules.LoadRules();
            // Evacuate activates sounder circuit 1.
            rules.UpdateInput(0, CeStrings.txtEvac, new InputRule { EventID = 0, FunctionID = 1, IsLocal = true });
            rules.UpdateOutput(0, CeStrings.txtActivate + " " + string.Format(CeStrings.txtSounderCirc, 1), new OutputRule { ActionCode = 0, FunctionID = 1 });
            // An alarm in any zone activates zones 3 to 5 after a standard delay of 30 s.
            rules.UpdateInput(1, CeStrings.txtAlarmAnyZ, new InputRule { EventID = 0, MatchZone = true, IsLocal = true });
            rules.UpdateOutput(1, null, new OutputRule { ActionCode = 0, SpecificZone = true, ZoneID = 3, Offset = 2 });
            rules.AddDelayType(1, CeStrings.txtStandardDelay, 30);
            // An alarm of device 1/12 disables device 2/7.
            rules.UpdateInput(2, null, new InputRule { EventID = 0, LoopNum = 1, DeviceID = 12, IsLocal = true });
            rules.UpdateOutput(2, null, new OutputRule { ActionCode = 1, LoopNum = 2, DeviceID = 7 });
            if (!rules.SaveRules())
            {
                throw new InvalidOperationException("The rules were not saved.");
            }
        }

        public string Folder { get; private set; }

        public string ConnectionString { get; private set; }

        public ControlMatrixManager Manager { get; private set; }

        /// <summary>
        /// The panel's rules as stored: rule number and record.
        /// </summary>
        public Dictionary<short, byte[]> StoredRules()
        {
            DataSet ds = DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT RuleID, RuleData FROM tblCeRules WHERE PanelID = ? AND NetworkType = ?", PanelID, (byte)0);
            Dictionary<short, byte[]> rules = new Dictionary<short, byte[]>();
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                rules.Add((short)row["RuleID"], (byte[])row["RuleData"]);
            }
            return rules;
        }

        /// <summary>
        /// The file that ExportRules writes to a new folder.
        /// </summary>
        public byte[] Export()
        {
            string folder = Path.Combine(this.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            this.Manager.ExportRules(folder, 1.13);
            return File.ReadAllBytes(Path.Combine(folder, "ControlMatrixRules.cfg"));
        }

        /// <summary>
        /// The records of an exported file, as a panel hands them over: the file without its header.
        /// </summary>
        public static byte[] Records(byte[] file)
        {
            byte[] records = new byte[file.Length - HeaderSize];
            Buffer.BlockCopy(file, HeaderSize, records, 0, records.Length);
            return records;
        }

        public void Dispose()
        {
            FirePanel.CurrentPanel = null;
            Directory.Delete(this.Folder, true);
        }
    }
}
