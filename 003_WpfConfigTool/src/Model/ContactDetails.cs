namespace WpfConfigTool.Model
{
    /// <summary>
    /// The maintenance company's contact details: the row of tblMaintenanceInfo and the record of
    /// MaintenanceInfo.cfg.
    /// </summary>
    public class ContactDetails
    {
        public int Id { get; set; }

        public string CompanyName { get; set; }

        public string CompanyReference { get; set; }

        public string CompanyTelephone { get; set; }

        public string CompanyEmail { get; set; }
    }
}
