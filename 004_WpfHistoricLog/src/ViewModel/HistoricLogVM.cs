/*
 * Serves as the view model for a historic event log, delegating panel communication and log-file
 * reading to a LogDownload that is built with this object as its ICSVProcessor. LogDownload hands
 * each parsed record back through ProcessData into the static DataLogs buffer. OpenLogFile then
 * moves that buffer into HistoricData, which is the working set every Select method filters into a
 * fresh collection. Excel export and import go through the Jet OLE DB provider: CreateXlsFile
 * writes a HistoricLog worksheet from a DataTable built by MakeDataTables, and ReadXlsfile reads
 * that sheet back and rebuilds HistoricData through UpdateLogInfo.
 */
namespace WpfHistoricLog.ViewModel
{
    using Microsoft.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;
    using WpfHistoricLog.Model;
    using WpfHistoricLog.Properties;
    using MessageBox = Microsoft.Windows.Controls.MessageBox;

    /// <summary>
    /// Implements ICSVProcessor so that LogDownload can push each record it parses back into this
    /// view model.
    /// </summary>
    internal class HistoricLogVM : ICSVProcessor
    {
        /// <summary>
        /// Created once in the constructor with this instance as its processor; every port, panel
        /// and file operation below is forwarded to it.
        /// </summary>
        private LogDownload _logDownload;

        /// <summary>
        /// The working record set: UpdateLogInfo and OpenLogFile clear and refill it, and the
        /// Select methods and exports read from it.
        /// </summary>
        public ObservableCollection<LogData> HistoricData
        {
            get
            {
                return this.m_HistoricData;
            }

            set
            {
                this.m_HistoricData = value;
            }
        }

        /// <summary>
        /// Static, so the buffer is shared by every HistoricLogVM instance; ProcessData appends to
        /// it and OpenLogFile empties it after copying.
        /// </summary>
        public static ObservableCollection<LogData> m_DataLogs = new ObservableCollection<LogData>();

        /// <summary>
        /// Both accessors go to the static field, so assigning through any instance replaces the
        /// buffer for all of them.
        /// </summary>
        public ObservableCollection<LogData> DataLogs
        {
            get
            {
                return m_DataLogs;
            }

            set
            {
                m_DataLogs = value;
            }
        }

        private ObservableCollection<LogData> m_HistoricData = new ObservableCollection<LogData>();

        public HistoricLogVM()
        {
            // Passing this lets LogDownload call back into ProcessData for each record it
            // produces.
            _logDownload = new LogDownload(this);
        }

        /// <summary>
        /// Explicit interface implementation, callable only through an ICSVProcessor reference;
        /// records land in the static buffer and reach HistoricData only when OpenLogFile copies
        /// them across.
        /// </summary>
        void ICSVProcessor.ProcessData(LogData data)
        {
            m_DataLogs.Add(data);
        }

        public string[] GetPorts()
        {
            return _logDownload.GetAvailablePorts();
        }

        /// <summary>
        /// The stream is selected by port name before GetInfo is called, and this method returns
        /// whatever GetInfo gives back.
        /// </summary>
        public string GetPanelInfo(string portName)
        {
            _logDownload.SetSelectedStream(portName);
            return _logDownload.GetInfo();
        }

        public void StartComm()
        {
            _logDownload.Start();
        }

        public void InitializeHistoricCodes()
        {
        }

        /// <summary>
        /// Thin pass-throughs: the total, maximum and progress values come straight from
        /// LogDownload with nothing cached here.
        /// </summary>
        public int GetTotal()
        {
            return _logDownload.Total();
        }

        public int GetMaxRecords()
        {
            return _logDownload.GetMaxRecords();
        }

        public int GetProgressStatus()
        {
            return _logDownload.Progress();
        }

        /// <summary>
        /// Stopping communication is forwarded as an Abort on LogDownload.
        /// </summary>
        public void StopComm()
        {
            _logDownload.Abort();
        }

        /// <summary>
        /// Returns true only when the table creation and every row insert complete; any exception
        /// inside the try is shown in a message box and false is returned. MakeDataTables runs
        /// before the try and handles its own errors, so a table with fewer rows can still be
        /// exported.
        /// </summary>
        internal bool CreateXlsFile(string filepath, ObservableCollection<LogData> currentset)
        {
            bool returnOk = false;
            string tableName = "HistoricLog";
            DataTable dt = this.MakeDataTables(tableName, currentset);

            // Jet 4.0 with Excel 8.0 extended properties treats the path as an .xls workbook; the
            // path is concatenated into the string as given.
            string connection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filepath + ";" + "Extended Properties=Excel 8.0;";
            try
            {
                using (OleDbConnection cn = new OleDbConnection(connection))
                {
                    cn.Open();

                    StringBuilder sb = new StringBuilder();
                    // Through the Jet Excel driver, CREATE TABLE adds a worksheet named
                    // HistoricLog, the same name ReadXlsfile selects later.
                    sb.Append("CREATE TABLE ").Append("[" + tableName + "]");
                    sb.Append("(");

                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // The indices follow MakeDataTables' column order: 2-6 are Panel, Loop,
                        // Address, SubAddress and Ref, and 8-10 are Zone, Digital and Analogue, so
                        // those are declared number; 0, 1, 7 and 11 (DateTime, Event, Type, Info)
                        // are declared text. Any change to the column order in MakeDataTables must
                        // be mirrored here.
                        if ((i == 2) || (i == 3) || (i == 4) || (i == 5) || (i == 6) || (i == 8) || (i == 9) || (i == 10))
                        {
                            sb.Append("[" + dt.Columns[i].ColumnName + "] number,");
                        }
                        else
                        {
                            sb.Append("[" + dt.Columns[i].ColumnName + "] text,");
                        }
                    }

                    // Removes the comma left after the last column, e.g. "...[Info] text," becomes
                    // "...[Info] text" before ")" closes the list.
                    sb = sb.Remove(sb.Length - 1, 1);
                    sb.Append(")");

                    // This one command object is reused for every insert below; only its
                    // CommandText and parameters change per row.
                    OleDbCommand cmd = new OleDbCommand(sb.ToString(), cn);
                    cmd.ExecuteNonQuery();

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // The builder and the parameter list are reset so that each row's
                        // statement binds only that row's twelve values.
                        sb.Clear();
                        cmd.Parameters.Clear();

                        StringBuilder sbColumns = new StringBuilder();
                        StringBuilder sbValues = new StringBuilder();

                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            sbColumns.Append("[" + dt.Columns[j].ColumnName + "]");
                            // OLE DB binds by position, so the ? placeholders are matched to
                            // parameters in the order AddWithValue adds them, and the "@p" names
                            // play no part in the matching.
                            sbValues.Append("?");
                            // Every value is sent as its string form, leaving the provider to
                            // convert text into the number columns; a DBNull Info cell becomes an
                            // empty string.
                            cmd.Parameters.AddWithValue("@p" + j, dt.Rows[i][j].ToString());

                            // Appends a separator after every column except the last.
                            if (j != dt.Columns.Count - 1)
                            {
                                sbColumns.Append(",");
                                sbValues.Append(",");
                            }
                        }

                        // With twelve columns this yields " insert into [HistoricLog](
                        // [DateTime],[Event],...,[Info]) values (?,?,...,?)", one statement per
                        // row.
                        cmd.CommandText = sb.Append(" insert into [" + tableName + "]( ").Append(sbColumns.ToString()).Append(") values (").Append(sbValues).Append(")").ToString();
                        cmd.ExecuteNonQuery();
                    }

                    // Closes explicitly inside the using block, which would also close the
                    // connection when it disposes it.
                    cn.Close();
                }

                returnOk = true;
            }
            catch (Exception ex)
            {
                // Rows inserted before the failure remain in the file, because nothing rolls them
                // back.
                MessageBox.Show(ex.Message);
            }

            return returnOk;
        }

        /// <summary>
        /// Builds a twelve-column table in a fixed order that CreateXlsFile relies on by index. On
        /// an exception it shows the message and returns the table holding whatever rows were added
        /// before the failure.
        /// </summary>
        private DataTable MakeDataTables(string TableName, ObservableCollection<LogData> currentset)
        {
            DataTable myTable = new DataTable(TableName);

            try
            {
                // Create new DataColumn, set DataType, ColumnName and add to DataTable.
                DataColumn myDataColumn;

                // Column 1: DateTime
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.String");
                myDataColumn.ColumnName = "DateTime";
                // ReadOnly only blocks edits to rows already in the table; the loop below sets
                // values on detached rows from NewRow before adding them, which is allowed.
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the Column to the DataColumnCollection.
                myTable.Columns.Add(myDataColumn);

                // Column 2: Event
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.String");
                myDataColumn.ColumnName = "Event";
                myDataColumn.AutoIncrement = false;
                // The padded caption is kept only on the column; CreateXlsFile uses ColumnName, so
                // the padding never reaches the sheet.
                myDataColumn.Caption = "Event              ";
                myDataColumn.MaxLength = 255;
                myDataColumn.ReadOnly = false;
                myDataColumn.Unique = false;
                // Add the Column to the DataColumnCollection.
                myTable.Columns.Add(myDataColumn);

                // Create third column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.Byte");
                myDataColumn.ColumnName = "Panel";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Panel";
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create fourth column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.Byte");
                myDataColumn.ColumnName = "Loop";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Loop";
                myDataColumn.ReadOnly = false;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create fifth column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.Byte");
                myDataColumn.ColumnName = "Address";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Address";
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create sixth column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.Byte");
                myDataColumn.ColumnName = "SubAddress";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "SubAddress";
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create seventh column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.Byte");
                myDataColumn.ColumnName = "Ref";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Ref";
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create eighth column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.String");
                myDataColumn.ColumnName = "Type";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Device Type                ";
                myDataColumn.MaxLength = 255;
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create ninth column.
                myDataColumn = new DataColumn();
                // The last three numeric columns are UInt32, while the five before them are Byte.
                myDataColumn.DataType = System.Type.GetType("System.UInt32");
                myDataColumn.ColumnName = "Zone";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Zone";
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create tenth column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.UInt32");
                myDataColumn.ColumnName = "Digital";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Digital";
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create eleventh column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.UInt32");
                myDataColumn.ColumnName = "Analogue";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Analogue";
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                // Create twelfth column.
                myDataColumn = new DataColumn();
                myDataColumn.DataType = System.Type.GetType("System.String");
                myDataColumn.ColumnName = "Info";
                myDataColumn.AutoIncrement = false;
                myDataColumn.Caption = "Info";
                myDataColumn.MaxLength = 255;
                myDataColumn.ReadOnly = true;
                myDataColumn.Unique = false;
                // Add the column to the table.
                myTable.Columns.Add(myDataColumn);

                DataSet ds = new DataSet();
                ds.Tables.Add(myTable);

                DataRow myDataRow;
                foreach (LogData logitem in currentset)
                {
                    myDataRow = myTable.NewRow();
                    // Stored as text in the current culture's format; UpdateLogInfo parses it back
                    // with CurrentCulture, so a file reads back correctly only under a culture
                    // that accepts that format.
                    myDataRow["DateTime"] = logitem.LogDateTime.ToString();
                    myDataRow["Event"] = logitem.Event_txt;
                    myDataRow["Panel"] = logitem.Panel;
                    myDataRow["Loop"] = logitem.Loop;
                    myDataRow["Address"] = logitem.Address;
                    myDataRow["SubAddress"] = logitem.SubAddress;
                    myDataRow["Ref"] = logitem.Reference;
                    myDataRow["Type"] = logitem.DevType;
                    myDataRow["Zone"] = logitem.Zone;
                    myDataRow["Digital"] = logitem.DigitalValue;
                    myDataRow["Analogue"] = logitem.AnalogueValue;
                    // Null or empty comments leave Info as DBNull, which CreateXlsFile then
                    // exports as an empty string.
                    if (!string.IsNullOrEmpty(logitem.Comments))
                    {
                        myDataRow["Info"] = logitem.Comments;
                    }

                    myTable.Rows.Add(myDataRow);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

                return myTable;
            }

            return myTable;
        }

        /// <summary>
        /// Runs in this order: open the workbook, fill a DataSet from the HistoricLog sheet, close,
        /// then rebuild HistoricData. Around each error dialog the cursor is switched to Arrow and
        /// afterwards set back to Wait, so resetting it remains the caller's job.
        /// </summary>
        internal void ReadXlsfile(string ExcelFile)
        {
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ExcelFile + ";Extended Properties=Excel 8.0;";
            OleDbConnection objConn = new OleDbConnection();
            objConn.ConnectionString = connectionString;

            try
            {
                objConn.Open();
            }
            catch (OleDbException ex)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                MessageBox.Show(String.Format("Error {0}", ex.Message), "File Open Failed", MessageBoxButton.OK, MessageBoxImage.Hand);
                Mouse.OverrideCursor = Cursors.Wait;
                return;
            }

            string firstTableName = "HistoricLog";
            // Jet addresses an Excel worksheet as [Name$], here the sheet CreateXlsFile creates.
            OleDbDataAdapter objCmdSelect = new OleDbDataAdapter("SELECT * FROM [" + firstTableName + "$]", objConn);
            DataSet objDataset1 = new DataSet();

            try
            {
                // If the fill fails, the DataSet is left with no tables; Tables[0] in
                // UpdateLogInfo then raises IndexOutOfRangeException, which is reported below as
                // an invalid file format.
                objCmdSelect.Fill(objDataset1);
            }
            catch (OleDbException)
            {
            }
            finally
            {
                // Runs whether or not the fill succeeded, so the connection is closed before the
                // rows are processed.
                if (objConn.State != ConnectionState.Closed)
                {
                    objConn.Close();
                }
            }

            try
            {
                // Only IndexOutOfRangeException is caught here; parse or cast exceptions from
                // UpdateLogInfo reach the caller.
                this.UpdateLogInfo(objDataset1);
            }
            catch (IndexOutOfRangeException ex)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                MessageBox.Show(String.Format("Error {0}", ex.Message), "Invalid File Format", MessageBoxButton.OK, MessageBoxImage.Hand);
                Mouse.OverrideCursor = Cursors.Wait;
            }
        }

        /// <summary>
        /// Clears HistoricData first, so an exception partway through leaves only the rows added
        /// before it. Cells are read by position in CreateXlsFile's column order, not by name.
        /// </summary>
        private void UpdateLogInfo(DataSet ExcelData)
        {
            DateTime testDate = DateTime.MinValue;

            this.HistoricData.Clear();
            //// Process all Log Data
            foreach (DataRow rowd in ExcelData.Tables[0].Rows)
            {
                LogData logdata = new LogData();

                string s1 = rowd[0].ToString(); // "DateTime"
                // When parsing fails, TryParse sets testDate to DateTime.MinValue; that value
                // becomes LogDateTime below, while DateTime_Txt keeps the raw cell text.
                if (!DateTime.TryParse(s1, CultureInfo.CurrentCulture, DateTimeStyles.None, out testDate))
                {
                    LogData tempLogData = new LogData();

                    tempLogData.Panel = 0;
                    tempLogData.Loop = 0;
                    tempLogData.Address = 0;
                    tempLogData.SubAddress = 0;
                    tempLogData.Zone = 0;
                    tempLogData.AnalogueValue = 0;
                    tempLogData.DigitalValue = 0;

                    tempLogData.DateTime_Txt = s1;
                    tempLogData.LogDateTime = System.DateTime.Now;
                    tempLogData.Event_txt = DisplayText.txtEventMsgCorrupted;
                    tempLogData.DevType = DisplayText.txtUndefined;
                    tempLogData.Comments = DisplayText.txtCorruptDataDetected;
                }

                logdata.LogDateTime = testDate;

                logdata.DateTime_Txt = s1;
                // The direct cast throws InvalidCastException when the cell is empty (DBNull).
                logdata.Event_txt = (string)rowd[1]; // "Event"

                string val;
                val = rowd[2].ToString();      // "Panel"
                // Byte.Parse needs an integer text from 0 to 255: "12" gives 12, while an empty
                // cell's "" throws FormatException and "300" throws OverflowException.
                logdata.Panel = Byte.Parse(val);
                val = rowd[3].ToString();      // "Loop"
                logdata.Loop = Byte.Parse(val);
                val = rowd[4].ToString();      // "Address"
                logdata.Address = Byte.Parse(val);
                val = rowd[5].ToString();      // "SubAddress"
                logdata.SubAddress = Byte.Parse(val);
                val = rowd[6].ToString();      // "Ref"
                logdata.Reference = Byte.Parse(val);
                logdata.DevType = (string)rowd[7];
                val = rowd[8].ToString();      // "Zone"
                // The zone is parsed as a UInt32, so values above 255 are accepted here, unlike
                // the Byte fields above.
                logdata.Zone = UInt32.Parse(val);

                // Check the number of fields so we can work with older and newer XLS files.
                if (rowd.ItemArray.Length > 10)
                {
                    // Twelve-column files (indices 0-11) have Digital, Analogue and Info;
                    // ten-column files (0-9) carry the comment at index 9. A length above 10 picks
                    // the newer layout, and empty Digital or Analogue cells become 0.
                    logdata.DigitalValue = (rowd[9] is DBNull) ? Byte.Parse("0") : Byte.Parse(rowd[9].ToString());
                    logdata.AnalogueValue = (rowd[10] is DBNull) ? int.Parse("0") : int.Parse(rowd[10].ToString());
                    logdata.Comments = rowd[11].ToString();
                }
                else
                {
                    // In the older layout, Digital and Analogue keep whatever defaults LogData
                    // gives them.
                    logdata.Comments = rowd[9].ToString();
                }

                this.HistoricData.Add(logdata);
            }
        }

        /// <summary>
        /// IndexOf(string) is a case-sensitive, culture-sensitive match; an empty filter returns 0
        /// for every record and so selects all of them.
        /// </summary>
        internal ObservableCollection<LogData> SelectEvents(string filter)
        {
            var q2 = from data in this.HistoricData
                     where data.Event_txt.IndexOf(filter) != -1
                     select data;

            ObservableCollection<LogData> CurrentLogSet = new ObservableCollection<LogData>();
            foreach (LogData logitem in q2)
            {
                CurrentLogSet.Add(logitem);
            }

            return CurrentLogSet;
        }

        /// <summary>
        /// Both bounds are inclusive; rows whose date text failed to parse carry DateTime.MinValue
        /// and match only when dtStart is MinValue.
        /// </summary>
        internal ObservableCollection<LogData> SelectPeriod(DateTime dtStart, DateTime dtEnd)
        {
            var q2 = from data in this.HistoricData
                     where ((data.LogDateTime >= dtStart) && (data.LogDateTime <= dtEnd))
                     select data;

            ObservableCollection<LogData> CurrentLogSet = new ObservableCollection<LogData>();
            foreach (LogData logitem in q2)
            {
                CurrentLogSet.Add(logitem);
            }

            return CurrentLogSet;
        }

        /// <summary>
        /// Unlike SelectEvents, this match is ordinal and ignores case, so filter "smoke" matches
        /// "Smoke Detector".
        /// </summary>
        internal ObservableCollection<LogData> SelectTypes(string filter)
        {
            var q2 = from data in this.HistoricData
                     where data.DevType.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1
                     select data;

            ObservableCollection<LogData> CurrentLogSet = new ObservableCollection<LogData>();
            foreach (LogData logitem in q2)
            {
                CurrentLogSet.Add(logitem);
            }

            return CurrentLogSet;
        }

        /// <summary>
        /// Selects records whose Panel equals NodeID exactly.
        /// </summary>
        internal ObservableCollection<LogData> SelectPanelNode(byte NodeID)
        {
            var q2 = from data in this.HistoricData
                     where (data.Panel == NodeID)
                     select data;

            ObservableCollection<LogData> CurrentLogSet = new ObservableCollection<LogData>();
            foreach (LogData logitem in q2)
            {
                CurrentLogSet.Add(logitem);
            }

            return CurrentLogSet;
        }

        /// <summary>
        /// The bounds are inclusive and byte-typed, so any zone above 255 can never be selected,
        /// even though Zone itself is parsed as a UInt32.
        /// </summary>
        internal ObservableCollection<LogData> SelectZones(byte Start, byte End)
        {
            var q2 = from data in this.HistoricData
                     where ((data.Zone >= Start) && (data.Zone <= End))
                     select data;

            ObservableCollection<LogData> CurrentLogSet = new ObservableCollection<LogData>();
            foreach (LogData logitem in q2)
            {
                CurrentLogSet.Add(logitem);
            }

            return CurrentLogSet;
        }

        /// <summary>
        /// A record must match the panel and the loop exactly and have an address within Start..End
        /// inclusive.
        /// </summary>
        internal ObservableCollection<LogData> SelectLoopAddress(byte Node, byte Loop, byte Start, byte End)
        {
            var q2 = from data in this.HistoricData
                     where (data.Panel == Node) && (data.Loop == Loop) &&
                                ((data.Address >= Start) && (data.Address <= End))
                     select data;

            ObservableCollection<LogData> CurrentLogSet = new ObservableCollection<LogData>();
            foreach (LogData logitem in q2)
            {
                CurrentLogSet.Add(logitem);
            }

            return CurrentLogSet;
        }

        /// <summary>
        /// Both limits are inclusive; Value1 greater than Value2 selects nothing.
        /// </summary>
        internal ObservableCollection<LogData> SelectDigitalValues(byte Value1, byte Value2)
        {
            var q2 = from data in this.HistoricData
                     where ((data.DigitalValue >= Value1) && (data.DigitalValue <= Value2))
                     select data;

            ObservableCollection<LogData> CurrentLogSet = new ObservableCollection<LogData>();
            foreach (LogData logitem in q2)
            {
                CurrentLogSet.Add(logitem);
            }

            return CurrentLogSet;
        }

        /// <summary>
        /// Inclusive uint range; as with the other Select methods, the result is a new collection,
        /// so HistoricData itself is not changed.
        /// </summary>
        internal ObservableCollection<LogData> SelectAnalogValues(uint Value1, uint Value2)
        {
            var q2 = from data in this.HistoricData
                     where ((data.AnalogueValue >= Value1) && (data.AnalogueValue <= Value2))
                     select data;

            ObservableCollection<LogData> CurrentLogSet = new ObservableCollection<LogData>();
            foreach (LogData logitem in q2)
            {
                CurrentLogSet.Add(logitem);
            }

            return CurrentLogSet;
        }

        /// <summary>
        /// Builds a display table whose column headers are the localized DisplayText strings;
        /// AddRow fills the cells by index, so both lists must keep the same order. The first
        /// column shows DateTime_Txt, the raw text, rather than the parsed LogDateTime.
        /// </summary>
        public DataTable CreateLogDataTable(ObservableCollection<LogData> currentset)
        {
            DataTable table = new DataTable();
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_DateAndTime, typeof(string));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_Event, typeof(string));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_Panel, typeof(Byte));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_Loop, typeof(Byte));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_Address, typeof(Byte));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_SubAddress, typeof(Byte));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_Reference, typeof(Byte));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_DeviceType, typeof(string));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_Zone, typeof(UInt32));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_DigitalValue, typeof(UInt32));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_AnalogueValue, typeof(UInt32));
            this.AddColumn(table, DisplayText.MainWindow_GridColumn_Info, typeof(string));

            foreach (LogData logitem in currentset)
            {
                this.AddRow(table, logitem);
            }

            return table;
        }

        private void AddRow(DataTable dataTable, LogData log)
        {
            DataRow row = dataTable.NewRow();
            row[0] = log.DateTime_Txt;
            row[1] = log.Event_txt;
            row[2] = log.Panel;
            row[3] = log.Loop;
            row[4] = log.Address;
            row[5] = log.SubAddress;
            row[6] = log.Reference;
            row[7] = log.DevType;
            row[8] = log.Zone;
            row[9] = log.DigitalValue;
            row[10] = log.AnalogueValue;
            row[11] = log.Comments;

            dataTable.Rows.Add(row);
        }

        private void AddColumn(DataTable dataTable, string columnName, Type type)
        {
            DataColumn col = new DataColumn(columnName, type);

            dataTable.Columns.Add(col);
        }

        /// <summary>
        /// The result is whatever DoReadLogData returns; this method adds nothing to it.
        /// </summary>
        internal bool ReadLogData(string info)
        {
            return _logDownload.DoReadLogData(info);
        }

        internal bool ReadLogFiles(string info, string folder)
        {
            // DoReadLogFiles takes the folder first, so the arguments are passed in the opposite
            // order to this method's parameters.
            return _logDownload.DoReadLogFiles(folder, info);
        }

        /// <summary>
        /// LogDownload.OpenLogFile feeds records into the static DataLogs through ProcessData. On
        /// success they are copied into HistoricData, which is cleared first, and the buffer is
        /// then emptied. On false, neither collection is touched here.
        /// </summary>
        internal bool OpenLogFile(string filename)
        {
            bool retVal = true;
            retVal = _logDownload.OpenLogFile(filename);

            if (retVal)
            {
                HistoricData.Clear();
                foreach (LogData logitem in DataLogs)
                {
                    HistoricData.Add(logitem);
                }
                DataLogs.Clear();
            }

            return retVal;
        }

        internal bool Connect(ref string info)
        {
            // Any text the panel connection produces comes back to the caller through the ref
            // parameter.
            return _logDownload.ConnectToPanel(ref info);
        }
    }
}
