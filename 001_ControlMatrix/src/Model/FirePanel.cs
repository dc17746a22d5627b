/*
 * Holds the panel whose rules are being edited and moves its node address and time-of-day programs
 * between memory and the database. Every query is keyed by PanelID and NetworkType, so both must
 * be set before GetAddress, LoadTODPrograms or SaveTimers is called. LoadTODPrograms rebuilds the
 * program list, and SaveTimers writes that same list back. The static CurrentPanel gives all
 * callers one shared panel instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using DataAccessLayer;

namespace ControlMatrix.Model
{
    /// <summary>
    /// The panel whose cause and effect rules are being edited. ControlMatrixManager sets
    /// CurrentPanel from tblPanels and tblPanelOptions.
    /// </summary>
    public class FirePanel
    {
        /// <summary>
        /// Number of time-of-day programs of a panel.
        /// </summary>
        public const int NumberOfTODPrograms = 10;

        /// <summary>
        /// Description starts empty rather than null, and TODPrograms starts empty until
        /// LoadTODPrograms fills it.
        /// </summary>
        public FirePanel()
        {
            Description = string.Empty;
            TODPrograms = new ObservableCollection<TODProgram>();
        }

        /// <summary>
        /// Static, so every caller shares it; it stays null until something assigns it.
        /// </summary>
        public static FirePanel CurrentPanel { get; set; }

        public string Description { get; set; }
        public byte PanelID { get; set; }
        public byte NetworkType { get; set; }
        public bool IsNetworked { get; set; }
        public byte PanelType { get; set; }
        public string PanelTypeName { get; set; }
        public byte NumberOfZones { get; set; }
        public byte NumberOfLoops { get; set; }
        /// <summary>
        /// True when the panel network numbers its zones network-wide.
        /// </summary>
        public bool NetworkZones { get; set; }
        /// <summary>
        /// Node address of a networked panel; 0 for a stand-alone panel.
        /// </summary>
        public byte Address { get; set; }
        /// <summary>
        /// The setter is private, so observers of this collection keep the same instance; loading
        /// clears and refills it in place.
        /// </summary>
        public IList<TODProgram> TODPrograms { get; private set; }

        /// <summary>
        /// Reads the panel's node address from the network settings. The address stays as it is
        /// when the panel is not a node there.
        /// </summary>
        public void GetAddress()
        {
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            // The arguments fill the ? placeholders by position, so their order must follow the
            // SQL: NetworkType first, then PanelID.
            object address = dataAccess.ExecuteScalar("SELECT Address FROM tblNetworkSetting WHERE NetworkType = ? AND PanelID = ?",
                                                      NetworkType, PanelID);
            if (address != null)
                Address = Convert.ToByte(address);
        }

        /// <summary>
        /// Loads the panel's ten time-of-day programs; a program not stored yet starts empty.
        /// </summary>
        public void LoadTODPrograms()
        {
            // Clearing first keeps a second load from appending another ten programs, which would
            // break the index lookup below.
            TODPrograms.Clear();
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            DataSet ds = dataAccess.ExecuteDataSet("SELECT ProgID, Start1, End1, Start2, End2, Start3, End3, Start4, End4, Days, " +
                                                   "ManualOverride, DayModeAutoEntry, DayModeAutoExit, DayModeAffectLed " +
                                                   "FROM tblTODPrograms WHERE PanelID = ? AND NetworkType = ?", PanelID, NetworkType);
            // Creates all ten slots before reading rows, so program n always sits at index n - 1
            // and programs with no stored row keep their defaults.
            for (byte progId = 1; progId <= NumberOfTODPrograms; progId++)
            {
                TODPrograms.Add(new TODProgram(progId));
            }
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                // A row with ProgID 3 updates TODPrograms[2]. A ProgID outside 1 to 10 throws.
                // These casts are unboxing casts, so each column must hold exactly the cast type,
                // or an InvalidCastException follows.
                TODProgram program = TODPrograms[(byte)row["ProgID"] - 1];
                program.SetTimes((short)row["Start1"], (short)row["End1"], (short)row["Start2"], (short)row["End2"],
                                 (short)row["Start3"], (short)row["End3"], (short)row["Start4"], (short)row["End4"]);
                program.Days = (byte)row["Days"];
                program.ManualOverride = (bool)row["ManualOverride"];
                program.DayModeAutoEntry = (bool)row["DayModeAutoEntry"];
                program.DayModeAutoExit = (bool)row["DayModeAutoExit"];
                program.DayModeAffectLed = (bool)row["DayModeAffectLed"];
            }
        }

        /// <summary>
        /// Stores the time-of-day programs, replacing the panel's stored ones.
        /// </summary>
        public void SaveTimers()
        {
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            // The delete and every insert run in one transaction, so a failure at any point leaves
            // the stored programs as they were.
            dataAccess.BeginTransaction();
            try
            {
                // Deleting and then inserting every slot means each save writes all ten programs,
                // including empty ones.
                dataAccess.ExecuteQuery("DELETE FROM tblTODPrograms WHERE PanelID = ? AND NetworkType = ?", PanelID, NetworkType);
                foreach (TODProgram program in TODPrograms)
                {
                    dataAccess.ExecuteQuery("INSERT INTO tblTODPrograms (PanelID, NetworkType, ProgID, Start1, End1, Start2, End2, " +
                                            "Start3, End3, Start4, End4, Days, ManualOverride, DayModeAutoEntry, DayModeAutoExit, DayModeAffectLed) " +
                                            "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                                            PanelID, NetworkType, program.ProgId,
                                            TODProgram.ToMinutes(program.Start1), TODProgram.ToMinutes(program.End1),
                                            TODProgram.ToMinutes(program.Start2), TODProgram.ToMinutes(program.End2),
                                            TODProgram.ToMinutes(program.Start3), TODProgram.ToMinutes(program.End3),
                                            TODProgram.ToMinutes(program.Start4), TODProgram.ToMinutes(program.End4),
                                            program.Days, program.ManualOverride, program.DayModeAutoEntry,
                                            program.DayModeAutoExit, program.DayModeAffectLed);
                }
                dataAccess.CommitTransaction();
            }
            catch
            {
                dataAccess.RollbackTransaction();
                // A bare throw rethrows the original exception with its stack after the rollback.
                throw;
            }
        }
    }
}
