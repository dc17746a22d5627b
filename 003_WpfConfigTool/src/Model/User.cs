/*
 * Holds one panel user, read from a data row and written back to tblUsers with the panel's id and
 * network type.
 */
using System.Data;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// A user of the panel, kept with the panel's configuration.
    /// </summary>
    internal class User
    {
        internal User(DataRow row)
        {
            UserID = (byte)row["UserID"];
            Name = (string)row["Name"];
        }

        public byte UserID { get; set; }

        public string Name { get; set; }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            // A null Name is stored as an empty string.
            PanelTables.Insert(dataAccess, "tblUsers", panelId, networkType, "UserID, Name", UserID, Name ?? string.Empty);
        }
    }
}
