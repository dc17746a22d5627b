using System;
using System.Data;
using System.Linq;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// One of the 10 profiles of the gas interface: the detector's kind, its fault thresholds, its
    /// analogue levels at 0 and 100 ppm, and where the action and alarm levels are entered and left.
    /// </summary>
    internal class GasProfile
    {
        /// <summary>
        /// Columns of tblGasProfiles after ProfileNum, LatchAlarm1, LatchAlarm2 and DetectorType, in
        /// the order of the record's values.
        /// </summary>
        private const string ValueColumns = "MinFaultThreshold, MaxFaultThreshold, AnalogueLev_0ppm, AnalogueLev_100ppm, Action1_Entry, Action1_Exit, Action2_Entry, Action2_Exit, Alarm1_Entry, Alarm1_Exit, Alarm2_Entry, Alarm2_Exit";

        public GasProfile(byte profileNum)
        {
            ProfileNum = profileNum;
        }

        internal GasProfile(DataRow row)
            : this((byte)row["ProfileNum"])
        {
            LatchAlarm1 = (bool)row["LatchAlarm1"];
            LatchAlarm2 = (bool)row["LatchAlarm2"];
            DetectorType = (byte)row["DetectorType"];
            Values = Array.ConvertAll(ValueColumns.Split(','), column => (double)row[column.Trim()]);
        }

        #region Public Properties

        public byte ProfileNum { get; set; }

        public bool LatchAlarm1 { get; set; }

        public bool LatchAlarm2 { get; set; }

        /// <summary>
        /// 0 saturation, 1 depletion, 2 two ppm, 3 three ppm: the order of DetectorTypeName's list.
        /// </summary>
        public byte DetectorType { get; set; }

        /// <summary>
        /// The detector type as the grid shows it, from the same texts in the same order as the
        /// grid's list.
        /// </summary>
        public string DetectorTypeName
        {
            get { return DetectorTypeNames[DetectorType < DetectorTypeNames.Length ? DetectorType : 0]; }
            set { DetectorType = (byte)Math.Max(Array.IndexOf(DetectorTypeNames, value), 0); }
        }

        public double MinFaultThreshold { get; set; }

        public double MaxFaultThreshold { get; set; }

        public double AnalogueLev_0ppm { get; set; }

        public double AnalogueLev_100ppm { get; set; }

        public double Action1_Entry { get; set; }

        public double Action1_Exit { get; set; }

        public double Action2_Entry { get; set; }

        public double Action2_Exit { get; set; }

        public double Alarm1_Entry { get; set; }

        public double Alarm1_Exit { get; set; }

        public double Alarm2_Entry { get; set; }

        public double Alarm2_Exit { get; set; }

        private static string[] DetectorTypeNames
        {
            get { return new[] { ConfigStrings.txtSaturation, ConfigStrings.txtDepletion, ConfigStrings.txt2ppm, ConfigStrings.txt3ppm }; }
        }

        /// <summary>
        /// The twelve values in the order of ValueColumns.
        /// </summary>
        private double[] Values
        {
            get
            {
                return new[] { MinFaultThreshold, MaxFaultThreshold, AnalogueLev_0ppm, AnalogueLev_100ppm, Action1_Entry, Action1_Exit,
                               Action2_Entry, Action2_Exit, Alarm1_Entry, Alarm1_Exit, Alarm2_Entry, Alarm2_Exit };
            }
            set
            {
                MinFaultThreshold = value[0];
                MaxFaultThreshold = value[1];
                AnalogueLev_0ppm = value[2];
                AnalogueLev_100ppm = value[3];
                Action1_Entry = value[4];
                Action1_Exit = value[5];
                Action2_Entry = value[6];
                Action2_Exit = value[7];
                Alarm1_Entry = value[8];
                Alarm1_Exit = value[9];
                Alarm2_Entry = value[10];
                Alarm2_Exit = value[11];
            }
        }

        #endregion Public Properties

        /// <summary>
        /// The 27-byte "GI" record: profile number, latch flags (alarm 1 in bit 0, alarm 2 in bit 1),
        /// detector type, then the twelve values in hundredths, two bytes each, high byte first.
        /// Example: 12.5 is written as 0x04, 0xE2.
        /// </summary>
        public byte[] GetDataBuffer(int recordSize, double panelVer)
        {
            byte[] dataBuffer = new byte[recordSize];
            dataBuffer[0] = ProfileNum;
            dataBuffer[1] = (byte)((LatchAlarm1 ? 1 : 0) | (LatchAlarm2 ? 2 : 0));
            dataBuffer[2] = DetectorType;
            double[] values = Values;
            for (int i = 0; i < values.Length; i++)
            {
                ushort hundredths = (ushort)Math.Round(values[i] * 100);
                dataBuffer[3 + (2 * i)] = (byte)(hundredths >> 8);
                dataBuffer[4 + (2 * i)] = (byte)(hundredths & 0xFF);
            }
            return dataBuffer;
        }

        public void UpdateGasProfileSettings(byte[] data, byte recSize, byte major, byte minor)
        {
            LatchAlarm1 = (data[1] & 1) != 0;
            LatchAlarm2 = (data[1] & 2) != 0;
            DetectorType = data[2];
            double[] values = new double[12];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = ((data[3 + (2 * i)] << 8) + data[4 + (2 * i)]) / 100.0;
            }
            Values = values;
        }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            object[] values = new object[] { ProfileNum, LatchAlarm1, LatchAlarm2, DetectorType };
            PanelTables.Insert(dataAccess, "tblGasProfiles", panelId, networkType, "ProfileNum, LatchAlarm1, LatchAlarm2, DetectorType, " + ValueColumns,
                               values.Concat(Values.Cast<object>()).ToArray());
        }
    }
}
