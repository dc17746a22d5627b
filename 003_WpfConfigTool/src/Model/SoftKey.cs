using System.Data;
using System.Text;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// One of the panel's 4 soft keys: its function, the access level it needs, and the texts the
    /// display shows for it.
    /// </summary>
    internal class SoftKey
    {
        /// <summary>
        /// The texts of a version 2.0 record: 31 single-byte (ISO 8859-1) characters each.
        /// </summary>
        private const int TextSize = 31;

        private static readonly Encoding TextEncoding = Encoding.GetEncoding(28591);

        public SoftKey(byte key)
        {
            Key = key;
            Name = string.Empty;
            KeyActiveDesc = string.Empty;
            KeyInactiveDesc = string.Empty;
        }

        internal SoftKey(DataRow row)
            : this((byte)row["KeyID"])
        {
            FunctionID = (byte)row["FunctionID"];
            AccessLevel = (byte)row["AccessLevel"];
            Name = (string)row["Name"];
            KeyActiveDesc = (string)row["KeyActiveDesc"];
            KeyInactiveDesc = (string)row["KeyInactiveDesc"];
        }

        public byte Key { get; set; }

        /// <summary>
        /// 1 toggles the key status output, 2 and 4 activate or deactivate it, 3 opens a password
        /// protected submenu.
        /// </summary>
        public byte FunctionID { get; set; }

        public byte AccessLevel { get; set; }

        public string Name { get; set; }

        public string KeyActiveDesc { get; set; }

        public string KeyInactiveDesc { get; set; }

        /// <summary>
        /// The "SK" record: key, function, access level and two spare bytes (the whole 5-byte record
        /// of versions 1.x), then from 98 bytes (version 2.0, firmware 1.07) the name, the active
        /// and the inactive text.
        /// </summary>
        public byte[] GetDataBuffer(byte recordSize, double panelVer)
        {
            byte[] dataBuffer = new byte[recordSize];
            dataBuffer[0] = Key;
            dataBuffer[1] = FunctionID;
            dataBuffer[2] = AccessLevel;
            if (recordSize >= 5 + (3 * TextSize))
            {
                SetText(dataBuffer, 5, Name);
                SetText(dataBuffer, 5 + TextSize, KeyActiveDesc);
                SetText(dataBuffer, 5 + (2 * TextSize), KeyInactiveDesc);
            }
            return dataBuffer;
        }

        public void UpdateSofKeySettings(byte[] data, byte recSize, byte major, byte minor)
        {
            FunctionID = data[1];
            AccessLevel = data[2];
            if (recSize >= 5 + (3 * TextSize))
            {
                Name = GetText(data, 5);
                KeyActiveDesc = GetText(data, 5 + TextSize);
                KeyInactiveDesc = GetText(data, 5 + (2 * TextSize));
            }
        }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            PanelTables.Insert(dataAccess, "tblSoftKeys", panelId, networkType, "KeyID, FunctionID, AccessLevel, Name, KeyActiveDesc, KeyInactiveDesc",
                               Key, FunctionID, AccessLevel, Name ?? string.Empty, KeyActiveDesc ?? string.Empty, KeyInactiveDesc ?? string.Empty);
        }

        private static void SetText(byte[] dataBuffer, int offset, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                byte[] bytes = TextEncoding.GetBytes(text.Length > TextSize ? text.Remove(TextSize) : text);
                System.Buffer.BlockCopy(bytes, 0, dataBuffer, offset, bytes.Length);
            }
        }

        private static string GetText(byte[] data, int offset)
        {
            return TextEncoding.GetString(data, offset, TextSize).TrimEnd('\0');
        }
    }
}
