/*
 * Stores the resistance threshold set for one loop of one panel, with a record Id.
 */
namespace WpfConfigTool.Model
{
    public class MaintenanceInfo
    {
        public int Id { get; set; }
        public int PanelId { get; set; }
        public byte LoopNumber { get; set; }

        public byte ResistanceThreshold { get; set; }

        public MaintenanceInfo()
        {
        }
    }
}
