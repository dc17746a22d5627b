namespace WpfConfigTool.Model
{
    /// <summary>
    /// One range of panels, zones or control events whose events the panel display shows.
    /// </summary>
    public class DisplayFilter
    {
        public int Id { get; set; }

        public DisplayFilterType DisplayFilterType { get; set; }

        public int RangeFrom { get; set; }

        public int RangeTo { get; set; }
    }
}
