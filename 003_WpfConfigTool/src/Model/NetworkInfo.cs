namespace WpfConfigTool.Model
{
    /// <summary>
    /// A node found on the panel network, with the version text it gave.
    /// </summary>
    public class NetworkInfo
    {
        public NetworkInfo(byte address)
        {
            Address = address;
            VersionInfo = string.Empty;
        }

        public byte Address { get; set; }

        public bool Transferred { get; set; }

        public string VersionInfo { get; set; }
    }
}
