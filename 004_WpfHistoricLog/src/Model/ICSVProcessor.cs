namespace WpfHistoricLog.Model
{
    /// <summary>
    /// interface for csv processing that occurs during a twin dial serial transfer of log data
    /// It is setup to create and archive a csv file on a incremental size basis
    /// </summary>
    interface ICSVProcessor
    {
        /// <summary>
        /// Implementation will read in a LogData object and call add row to a csv file
        /// </summary>
        /// <param name="data"></param>
        void ProcessData(LogData data);
    }
}
