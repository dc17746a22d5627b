using System.Linq;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// What a sensor type offers and the settings of one sensor: its levels, delays, options, and
    /// which settings the loop view shows for it.
    /// </summary>
    public class SensorDetails
    {
        /// <summary>
        /// The settings kept in tblSensorSpec, under columns of the same names.
        /// </summary>
        internal static readonly string[] TableFields =
        {
            "TypeOption", "AlarmLev", "PrealarmLev", "AWACgroups", "AlarmDelay", "FaultDelay", "NonSilenceable", "TOD",
            "ThermalOnlyByZone", "UseApplNum", "ApplNum", "RemOutput", "TODAlarmLev", "CoincidenceConfT", "ThermalAlarmMode",
            "GasProfileNumber", "CalibRationValue", "CurrentValue", "Pw4"
        };

        // Sensor types by the options they have.
        private static readonly byte[] MultiCriteriaTypes = { 6, 7, 22, 23, 24 };
        private static readonly byte[] ViewTypes = { 4, 23 };
        private static readonly byte[] HeatTypes = { 1, 25, 26, 27 };

        /// <summary>
        /// The settings of a new sensor of the type: alarm level 1, every other setting 0 or off.
        /// </summary>
        public SensorDetails(byte devTypeCode, int protocol)
        {
            bool isGasInterface = (devTypeCode == (byte)DeviceTypes.Type_CLIP_GASIF);
            MaxLevel = (byte)(devTypeCode < (byte)DeviceTypes.Type_S200_ION ? 5 : 9);
            DisplayAwac = MultiCriteriaTypes.Contains(devTypeCode);
            DisplaytOption = DisplayAwac && !ViewTypes.Contains(devTypeCode);
            DisplayRefOption = ViewTypes.Contains(devTypeCode);
            DisplayThermalOnly = DisplayAwac;
            DisplayThAlarmMode = HeatTypes.Contains(devTypeCode);
            DisplayApplNum = (devTypeCode >= (byte)DeviceTypes.Type_S200_ION);
            DisplayGasOptions = isGasInterface;
            DisplayRemOP = !isGasInterface;
            DisplayPriority = !isGasInterface;
            DisplayNonSilenceable = !isGasInterface;
            AlarmLev = 1;
        }

        #region Type

        /// <summary>
        /// The highest alarm, pre-alarm and time-of-day alarm level.
        /// </summary>
        public byte MaxLevel { get; private set; }

        public bool DisplayAwac { get; private set; }

        public bool DisplaytOption { get; private set; }

        /// <summary>
        /// View sensors may serve as reference sensors (TypeOption).
        /// </summary>
        public bool DisplayRefOption { get; private set; }

        public bool DisplayThermalOnly { get; private set; }

        public bool DisplayThAlarmMode { get; private set; }

        public bool DisplayApplNum { get; private set; }

        public bool DisplayRemOP { get; private set; }

        public bool DisplayPriority { get; private set; }

        public bool DisplayNonSilenceable { get; private set; }

        /// <summary>
        /// The gas interface has a gas profile and a calibration value instead of levels.
        /// </summary>
        public bool DisplayGasOptions { get; private set; }

        #endregion

        #region Settings

        public bool TypeOption { get; set; }

        public byte AlarmLev { get; set; }

        public byte PrealarmLev { get; set; }

        public byte AWACgroups { get; set; }

        public byte AlarmDelay { get; set; }

        public byte FaultDelay { get; set; }

        public bool NonSilenceable { get; set; }

        /// <summary>
        /// Time-of-day program (0 none).
        /// </summary>
        public byte TOD { get; set; }

        public bool ThermalOnlyByZone { get; set; }

        public bool UseApplNum { get; set; }

        public byte ApplNum { get; set; }

        public byte RemOutput { get; set; }

        public byte TODAlarmLev { get; set; }

        /// <summary>
        /// Coincidence confirmation time in seconds, kept by the panel in steps of 30.
        /// </summary>
        public byte CoincidenceConfT { get; set; }

        public byte ThermalAlarmMode { get; set; }

        public byte GasProfileNumber { get; set; }

        /// <summary>
        /// The gas interface's calibration: the value the calibration calculator gives from the
        /// measured current and PW4.
        /// </summary>
        public int CalibRationValue { get; set; }

        public double CurrentValue { get; set; }

        public int Pw4 { get; set; }

        #endregion

        internal SensorDetails Copy()
        {
            return (SensorDetails)MemberwiseClone();
        }
    }
}
