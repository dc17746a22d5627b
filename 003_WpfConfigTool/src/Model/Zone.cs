/*
 * Holds one fire-panel zone's settings and writes them to the tblZoneReference table through a
 * DataAccessLayerBaseClass. SaveZone is the entry point. It counts matching rows with
 * GetExistingRecord, then calls UpdateRecord if any exist and AddNewRecord otherwise. Each SQL
 * statement is built as text from the properties and from FirePanel.CurrentPanel. When the current
 * panel's settings use network zones, rows are matched by NetworkZoneID across all panels instead
 * of by PanelID and LocalZoneID, and a zone whose NetworkZone is 0 is not written at all. In that
 * mode a warning box appears if the same network zone is already held by another panel.
 */
using System;
using System.Windows;
using System.Data;
using System.Collections.Generic;
using WpfConfigTool.ViewModels;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// This is the zone model to hold Zone information
    /// </summary>
    internal class Zone
    {
        /// <summary>
        /// A new zone starts as local zone 1 on panel 0, with no network zone, an empty
        /// description, zero coincidence counts and an alarm status timeout of 5; CBELine keeps its
        /// default of 0.
        /// </summary>
        public Zone()
        {
            IsNetwork = false;
            PanelID = 0x00;
            ZoneNumber = 0x01;
            NetworkZone = 0x00;
            ZoneDescription = string.Empty;
            AlarmStatusCoincCnt = 0x00;
            ThAlarmStatusCoincCnt = 0x00;
            AutoResetFrom1stAlarm = false;
            AlarmStatusTimeout = 0x05;
        }

        public Boolean IsNetwork { get; set; }

        public byte ZoneNumber { get; set; }

        /// <summary>
        /// NetworkZone is an int, unlike the byte zone and panel numbers; 0 means no network zone,
        /// and under network zones such a zone is skipped by SaveZone and AddNewRecord.
        /// </summary>
        public int NetworkZone { get; set; }

        public byte PanelID { get; set; }

        public string ZoneDescription { get; set; }

        public UInt64 CBELine { get; set; }

        public byte AlarmStatusCoincCnt { get; set; }

        public byte ThAlarmStatusCoincCnt { get; set; }

        public bool AutoResetFrom1stAlarm { get; set; }

        public byte AlarmStatusTimeout { get; set; }

        /// <summary>
        /// Returns true when the row was written or when the zone is skipped under network zones;
        /// false comes from ExecuteQuery reporting zero. GetExistingRecord may show a conflict
        /// warning first, but the save still goes ahead.
        /// </summary>
        internal bool SaveZone(DataAccessLayerBaseClass dataAccess)
        {
            bool outcome = false;
            FirePanel currentPanel = FirePanel.CurrentPanel;

            if ((null != currentPanel.PanelSettings) && (currentPanel.PanelSettings.UseNetworkZones) && (0 == NetworkZone))
            {
                return true;
            }

            // Filter clause
            string filter = string.Format(" WHERE PanelID={0} ", currentPanel.PanelID);

            // Get existing zones records for the panel,
            if (GetExistingRecord("tblZoneReference", filter, dataAccess) != 0)
            {
                // Any number of matching rows above zero leads to an update; the panel filter,
                // e.g. " WHERE PanelID=3 " for panel 3, is passed on so the update targets the
                // same rows that were counted.
                outcome = UpdateRecord(filter, dataAccess);
            }
            else
            {
                outcome = AddNewRecord(dataAccess);
            }

            return outcome;
        }

        /// <summary>
        /// Builds one INSERT with SiteID fixed at 0, and with PanelID and NetworkType taken from
        /// the current panel rather than from this zone's PanelID property.
        /// </summary>
        private bool AddNewRecord(DataAccessLayerBaseClass dataAccess)
        {
            bool outcome = false;
            FirePanel currentPanel = FirePanel.CurrentPanel;

            if ((null != currentPanel.PanelSettings) && (currentPanel.PanelSettings.UseNetworkZones) && (0 == NetworkZone))
            {
                return true;
            }

            string tempStr = ZoneDescription;

            // Only descriptions longer than 32 characters are shortened, keeping their first 31;
            // the property itself is changed, not just the SQL text.
            if (!string.IsNullOrEmpty(tempStr) && (tempStr.Length > 32))
            {
                ZoneDescription = tempStr.Remove(31);
            }

            string sqlStr = ZoneDescription;
            if (!string.IsNullOrEmpty(ZoneDescription))
            {
                // Doubling each single quote keeps the description inside its quoted SQL literal,
                // so Lobby's becomes Lobby''s.
                sqlStr = ZoneDescription.Replace("'", "''");
            }

            string sqlInsert = "INSERT INTO tblZoneReference ";
            string sqlFieldNames = "(SiteID, PanelID, NetworkType, LocalZoneID, Description, AlarmStatusCoincCnt, AutoResetFrom1stAlarm, AlarmStatusTimeout, NetworkZoneID, ThAlarmStatusCoincCnt) ";

            // The boolean goes in as the unquoted text True or False; the other values go in as
            // decimal numbers.
            string zoneClause = string.Format(" VALUES (0, {0},{1},{2},'{3}',{4},{5},{6}, {7}, {8})",
                                              currentPanel.PanelID, currentPanel.NetworkType, ZoneNumber,
                                              sqlStr, AlarmStatusCoincCnt, AutoResetFrom1stAlarm.ToString(), AlarmStatusTimeout, NetworkZone, ThAlarmStatusCoincCnt);

            sqlInsert += (sqlFieldNames + zoneClause);

            if (dataAccess.ExecuteQuery(sqlInsert) != 0)
            {
                outcome = true;
            }

            return outcome;
        }

        private bool UpdateRecord(string Filter, DataAccessLayerBaseClass dataAccess)
        {
            bool outcome = false;
            FirePanel currentPanel = FirePanel.CurrentPanel;

            string tempStr = ZoneDescription;

            if (!string.IsNullOrEmpty(tempStr) && (tempStr.Length > 32))
            {
                ZoneDescription = tempStr.Remove(31);
            }

            string sqlStr = ZoneDescription;
            if (!string.IsNullOrEmpty(ZoneDescription))
            {
                sqlStr = ZoneDescription.Replace("'", "''");
            }


            string sqlUpdate = "UPDATE tblZoneReference SET ";
            // Without network zones the statement ends as e.g. " WHERE PanelID=3  AND
            // LocalZoneID=5", so only zone 5 of panel 3 is updated.
            string zoneClause = string.Format(" AND LocalZoneID={0}", ZoneNumber);

            string vars = string.Format(" SiteID=0, Description='{0}', AlarmStatusCoincCnt={1}, AutoResetFrom1stAlarm={2}, AlarmStatusTimeout={3}, NetworkType={4}, NetworkZoneID={5}, ThAlarmStatusCoincCnt={6}", sqlStr, AlarmStatusCoincCnt, AutoResetFrom1stAlarm.ToString(), AlarmStatusTimeout, currentPanel.NetworkType, NetworkZone, ThAlarmStatusCoincCnt);

            // for panels on a network, LocalZoneID will be equal to the network Zone number
            if ((null != currentPanel.PanelSettings) && (currentPanel.PanelSettings.UseNetworkZones))
            {
                Filter = string.Empty;    // Need to exclude panel filter for these
                // Under network zones the row is found by NetworkZoneID alone, so it may belong to
                // any panel, and LocalZoneID moves into the SET list instead of being matched.
                zoneClause = string.Format(" WHERE NetworkZoneID={0}", NetworkZone);
                vars = string.Format(" SiteID=0, Description='{0}', AlarmStatusCoincCnt={1}, AutoResetFrom1stAlarm={2}, AlarmStatusTimeout={3}, NetworkType={4}, LocalZoneID={5}, ThAlarmStatusCoincCnt={6}", sqlStr, AlarmStatusCoincCnt, AutoResetFrom1stAlarm.ToString(), AlarmStatusTimeout, currentPanel.NetworkType, ZoneNumber, ThAlarmStatusCoincCnt);
            }

            // The order is fixed: SET list, then the panel filter (empty under network zones),
            // then the zone clause, which begins with AND or WHERE to suit it.
            sqlUpdate = sqlUpdate + vars + Filter + zoneClause;

            if (dataAccess.ExecuteQuery(sqlUpdate) != 0)
            {
                outcome = true;
            }

            return outcome;
        }

        /// <summary>
        /// Returns how many rows of TableName match this zone, using the same panel and zone
        /// clauses as UpdateRecord so that its count and the update agree.
        /// </summary>
        private int GetExistingRecord(string TableName, string Filter, DataAccessLayerBaseClass dataAccess)
        {
            int result = 0;
            PanelSettings settings = FirePanel.CurrentPanel.PanelSettings;
            string zoneClause = string.Format(" AND LocalZoneID={0}", ZoneNumber);

            bool CheckForConflicts = false;
            // Check if we are dealing with panels on a network, if true then ignore the Local Zone Number
            // otherwise use it in the filter
            if ((null != settings) && (settings.UseNetworkZones))
            {
                CheckForConflicts = true;
                Filter = string.Empty;
                zoneClause = string.Format(" WHERE NetworkZoneID={0}", NetworkZone);
            }

            // Get Record count for LocalZoneID specified for the panel.
            string strSQL = string.Format("SELECT * FROM {0}", TableName);

            strSQL += Filter;
            strSQL += zoneClause;

            DataSet dataset = dataAccess.ExecuteDataSet(strSQL);
            // The count comes from the first table of the returned DataSet.
            result = dataset.Tables[0].Rows.Count;

            // Raise a warning if the network zone is configured on another panel
            if ((true == CheckForConflicts) && (0 != result) && (0 != NetworkZone))
            {
                // Column 3 is read as the panel ID and must hold a byte for the unboxing cast. A
                // row from another non-zero panel raises a warning while the current panel ID is
                // also non-zero, with one box per such row.
                foreach (DataRow row in dataset.Tables[0].Rows)
                {
                    // col3 - PanelID
                    if ((byte)row[3] != FirePanel.CurrentPanel.PanelID &&
                        (byte)row[3] != 0x00 &&
                        FirePanel.CurrentPanel.PanelID != 0x00)

                    {
                        string message = ConfigStrings.msgConfilictingNtwZones + Environment.NewLine + Environment.NewLine;
                        message += string.Format(ConfigStrings.msgAlreadyConfigured, this.NetworkZone) + Environment.NewLine;
                        message += ConfigStrings.msgNoDuplicateRecords;
                        message += Environment.NewLine + Environment.NewLine + ConfigStrings.msgResolution + Environment.NewLine;
                        message += ConfigStrings.msgReviewZoneConfig + Environment.NewLine;
                        message += ConfigStrings.msgSyncConfiguration;

                        Microsoft.Windows.Controls.MessageBox.Show(message, ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            // The count is returned whether or not a warning was shown.
            return result;
        }
    }
}
