/*
 * Holds one log entry as settable properties with no logic of its own: date and time as text and
 * as a DateTime, event text, byte-sized location fields, a zone, comments and two readings.
 */
namespace WpfHistoricLog.Model
{
    using System;

    internal class LogData
    {
        public string Date_Txt { get; set; }

        public string Time_txt { get; set; }

        public string DateTime_Txt { get; set; }

        /// <summary>
        /// Set separately from the three text date and time properties, so nothing here keeps them
        /// in step.
        /// </summary>
        public DateTime LogDateTime { get; set; }

        public string Event_txt { get; set;}

        public byte Panel { get; set; }

        public byte Loop { get; set; }

        public byte Address { get; set; }

        public byte SubAddress { get; set; }

        public byte Reference { get; set; }

        public string DevType { get; set; }

        public UInt32 Zone { get; set; }

        public string Comments { get; set; }

        public byte DigitalValue { get; set; }

        public int AnalogueValue { get; set; }
    }
}
