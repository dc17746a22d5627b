using System.Data;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// One of the panel's 8 tone and volume programs of the sounders.
    /// </summary>
    internal class TVProgram
    {
        public TVProgram(byte prgId)
        {
            PrgID = prgId;
            Name = string.Empty;
        }

        internal TVProgram(DataRow row)
            : this((byte)row["PrgID"])
        {
            Tone = (byte)row["Tone"];
            Volume = (byte)row["Volume"];
            Name = (string)row["Name"];
        }

        public byte PrgID { get; set; }

        public byte Tone { get; set; }

        public byte Volume { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The 4-byte "TV" record of version 1.1: program number, tone, volume and a spare byte.
        /// </summary>
        public byte[] GetDataBuffer(int recordSize)
        {
            byte[] dataBuffer = new byte[recordSize];
            dataBuffer[0] = PrgID;
            dataBuffer[1] = Tone;
            dataBuffer[2] = Volume;
            return dataBuffer;
        }

        /// <summary>
        /// Minor version 1 gives the 4-byte record of GetDataBuffer; older files give 2 bytes, tone
        /// and volume.
        /// </summary>
        public void UpdateTvSettings(byte[] data, byte major, byte minor)
        {
            int offset = (minor == 1) ? 1 : 0;
            Tone = data[offset];
            Volume = data[offset + 1];
        }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            PanelTables.Insert(dataAccess, "tblToneVolume", panelId, networkType, "PrgID, Tone, Volume, Name", PrgID, Tone, Volume, Name ?? string.Empty);
        }
    }
}
