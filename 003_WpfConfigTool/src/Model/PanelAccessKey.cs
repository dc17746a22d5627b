/*
 * Holds the security level needed for each of nine panel key actions, and moves the levels in and
 * out of a shared panel configuration buffer at fixed offsets 84 to 92. GetDataBuffer writes into
 * the caller's array and returns that same array, so the rest of the buffer has to be filled
 * elsewhere. LoadFromDataBuffer reads the same offsets back. Every level defaults to Level1.
 */
using System;
using System.Globalization;

namespace WpfConfigTool.Model
{
    public class PanelAccessKey
    {
        public int Id;
        public byte PanelID { get; set; }
        public PanelAccessSecurityLevel KeyMuteBuzzer { get; set; }
        public PanelAccessSecurityLevel KeyExtendDelay { get; set; }
        public PanelAccessSecurityLevel KeyEndDelay { get; set; }
        public PanelAccessSecurityLevel KeySilenceAlarms { get; set; }
        public PanelAccessSecurityLevel KeySoundAlarms { get; set; }
        public PanelAccessSecurityLevel KeyReset { get; set; }
        public PanelAccessSecurityLevel KeyDisableFireOutput { get; set; }
        public PanelAccessSecurityLevel KeyDisableFireProtection { get; set; }
        public PanelAccessSecurityLevel KeyDisableAlarms { get; set; }


        public PanelAccessKey()
        {
            PanelID = 0;
            Id = 0;
            KeyMuteBuzzer = PanelAccessSecurityLevel.Level1;
            KeyExtendDelay = PanelAccessSecurityLevel.Level1;
            KeyEndDelay = PanelAccessSecurityLevel.Level1;
            KeySilenceAlarms = PanelAccessSecurityLevel.Level1;
            KeySoundAlarms = PanelAccessSecurityLevel.Level1;
            KeyReset = PanelAccessSecurityLevel.Level1;
            KeyDisableFireOutput = PanelAccessSecurityLevel.Level1;
            KeyDisableFireProtection = PanelAccessSecurityLevel.Level1;
            KeyDisableAlarms = PanelAccessSecurityLevel.Level1;
        }
        /// <summary>
        /// Writes each level's numeric value in place as one byte. The array must have at least 93
        /// elements, or indexing throws. Bytes outside 84 to 92 are left as they were.
        /// </summary>
        public byte[] GetDataBuffer(byte[] dataBuffer)
        {
            // The offsets follow the property order, from mute buzzer at 84 to disable alarms at
            // 92. LoadFromDataBuffer relies on the same mapping.
            dataBuffer[84] = (byte)KeyMuteBuzzer;
            dataBuffer[85] = (byte)KeyExtendDelay;
            dataBuffer[86] = (byte)KeyEndDelay;
            dataBuffer[87] = (byte)KeySilenceAlarms;
            dataBuffer[88] = (byte)KeySoundAlarms;
            dataBuffer[89] = (byte)KeyReset;
            dataBuffer[90] = (byte)KeyDisableFireOutput;
            dataBuffer[91] = (byte)KeyDisableFireProtection;
            dataBuffer[92] = (byte)KeyDisableAlarms;
            return dataBuffer;
        }

        /// <summary>
        /// A buffer shorter than 93 bytes is ignored, and the current levels stay as they are.
        /// </summary>
        internal void LoadFromDataBuffer(byte[] dataBuffer)
        {
            if (dataBuffer.Length < 93)
                return;
            int _KeyMuteBuzzer = dataBuffer[84];
            int _KeyExtendDelay = dataBuffer[85];
            int _KeyEndDelay = dataBuffer[86];
            int _KeySilenceAlarms = dataBuffer[87];
            int _KeySoundAlarms = dataBuffer[88];
            int _KeyReset = dataBuffer[89];
            int _KeyDisableFireOutput = dataBuffer[90];
            int _KeyDisableFireProtection = dataBuffer[91];
            int _KeyDisableAlarms = dataBuffer[92];

            // Enum.Parse of a numeric string accepts any number, even one with no named level, so
            // a byte of 7 becomes level value 7 without an error.
            KeyMuteBuzzer = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeyMuteBuzzer.ToString(CultureInfo.InvariantCulture));
            KeyExtendDelay = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeyExtendDelay.ToString(CultureInfo.InvariantCulture));
            KeyEndDelay = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeyEndDelay.ToString(CultureInfo.InvariantCulture));
            KeySilenceAlarms = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeySilenceAlarms.ToString(CultureInfo.InvariantCulture));
            KeySoundAlarms = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeySoundAlarms.ToString(CultureInfo.InvariantCulture));
            KeyReset = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeyReset.ToString(CultureInfo.InvariantCulture));
            KeyDisableFireOutput = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeyDisableFireOutput.ToString(CultureInfo.InvariantCulture));
            KeyDisableFireProtection = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeyDisableFireProtection.ToString(CultureInfo.InvariantCulture));
            KeyDisableAlarms = (PanelAccessSecurityLevel)Enum.Parse(typeof(PanelAccessSecurityLevel), _KeyDisableAlarms.ToString(CultureInfo.InvariantCulture));
        }
    }

    

}
