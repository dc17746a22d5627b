// Stands in for LogInfo of the PearlCommsComponent panel link library, which is not available here.
namespace PearlCommsComponent
{
    /// <summary>
    /// The panel's event log as PCLink.GetLogInfo reads it: records are numbered from 0, oldest
    /// first; the DeletedRecords oldest ones are gone, so the records left are DeletedRecords to
    /// TotalRecords - 1.
    /// </summary>
    public class LogInfo
    {
        public int TotalRecords { get; set; }
        public int DeletedRecords { get; set; }
    }
}
