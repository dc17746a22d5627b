using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// One of the panel's 10 time-of-day programs: four time windows on the selected days, and how
    /// the day mode follows them.
    /// </summary>
    internal class TODProgram
    {
        public TODProgram(byte progId)
        {
            ProgId = progId;
            // Monday first, as the days bitmap counts them.
            DayOfWeek[] days = { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday,
                                 DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };
            SelectedDays = new ObservableCollection<WeekDay>(
                days.Select(day => new WeekDay { Day = day, Name = CultureInfo.CurrentUICulture.DateTimeFormat.GetDayName(day) }));
        }

        /// <summary>
        /// Loads the program from its row of tblTODPrograms; times are kept as minutes after midnight.
        /// </summary>
        internal TODProgram(DataRow row)
            : this((byte)row["ProgID"])
        {
            Days = (byte)row["Days"];
            ManualOverride = (bool)row["ManualOverride"];
            DayModeAutoEntry = (bool)row["DayModeAutoEntry"];
            DayModeAutoExit = (bool)row["DayModeAutoExit"];
            DayModeAffectLed = (bool)row["DayModeAffectLed"];
            Start1 = DateTime.MinValue.AddMinutes((short)row["Start1"]);
            End1 = DateTime.MinValue.AddMinutes((short)row["End1"]);
            Start2 = DateTime.MinValue.AddMinutes((short)row["Start2"]);
            End2 = DateTime.MinValue.AddMinutes((short)row["End2"]);
            Start3 = DateTime.MinValue.AddMinutes((short)row["Start3"]);
            End3 = DateTime.MinValue.AddMinutes((short)row["End3"]);
            Start4 = DateTime.MinValue.AddMinutes((short)row["Start4"]);
            End4 = DateTime.MinValue.AddMinutes((short)row["End4"]);
        }

        #region Public Properties

        public byte ProgId { get; set; }

        public ObservableCollection<WeekDay> SelectedDays { get; private set; }

        public bool ManualOverride { get; set; }

        public bool DayModeAutoEntry { get; set; }

        public bool DayModeAutoExit { get; set; }

        public bool DayModeAffectLed { get; set; }

        public DateTime Start1 { get; set; }

        public DateTime End1 { get; set; }

        public DateTime Start2 { get; set; }

        public DateTime End2 { get; set; }

        public DateTime Start3 { get; set; }

        public DateTime End3 { get; set; }

        public DateTime Start4 { get; set; }

        public DateTime End4 { get; set; }

        /// <summary>
        /// The selected days as a bitmap, Monday in bit 0 to Sunday in bit 6.
        /// </summary>
        private byte Days
        {
            get
            {
                byte days = 0;
                for (int i = 0; i < SelectedDays.Count; i++)
                {
                    if (SelectedDays[i].IsSelected)
                    {
                        days |= (byte)(1 << i);
                    }
                }
                return days;
            }
            set
            {
                for (int i = 0; i < SelectedDays.Count; i++)
                {
                    SelectedDays[i].IsSelected = (value & (1 << i)) != 0;
                }
            }
        }

        private DateTime[] Times
        {
            get { return new[] { Start1, End1, Start2, End2, Start3, End3, Start4, End4 }; }
        }

        #endregion Public Properties

        /// <summary>
        /// The "TD" record: program number, days bitmap, manual override, then hour and minute of
        /// Start1, End1 ... Start4, End4 (bytes 3 to 18), a spare byte, and from 23 bytes on (firmware
        /// 1.11) the three day mode flags.
        /// </summary>
        public byte[] GetDataBuffer(byte recordSize)
        {
            byte[] dataBuffer = new byte[recordSize];
            dataBuffer[0] = ProgId;
            dataBuffer[1] = Days;
            dataBuffer[2] = (byte)(ManualOverride ? 1 : 0);
            DateTime[] times = Times;
            for (int i = 0; i < times.Length; i++)
            {
                dataBuffer[3 + (2 * i)] = (byte)times[i].Hour;
                dataBuffer[4 + (2 * i)] = (byte)times[i].Minute;
            }

            if (recordSize >= 23)
            {
                dataBuffer[20] = (byte)(DayModeAutoEntry ? 1 : 0);
                dataBuffer[21] = (byte)(DayModeAutoExit ? 1 : 0);
                dataBuffer[22] = (byte)(DayModeAffectLed ? 1 : 0);
            }
            return dataBuffer;
        }

        /// <summary>
        /// Takes the values of a record laid out as GetDataBuffer writes it, 20 or 23 bytes.
        /// </summary>
        public void UpdateTODSettings(byte[] data)
        {
            Days = data[1];
            ManualOverride = (data[2] == 1);
            Start1 = GetTime(data, 3);
            End1 = GetTime(data, 5);
            Start2 = GetTime(data, 7);
            End2 = GetTime(data, 9);
            Start3 = GetTime(data, 11);
            End3 = GetTime(data, 13);
            Start4 = GetTime(data, 15);
            End4 = GetTime(data, 17);
            if (data.Length >= 23)
            {
                DayModeAutoEntry = (data[20] == 1);
                DayModeAutoExit = (data[21] == 1);
                DayModeAffectLed = (data[22] == 1);
            }
        }

        /// <summary>
        /// The selected days and the time windows that are set, e.g. "Mon, Tue  08:00-12:00
        /// 13:00-17:00".
        /// </summary>
        public string GetProgramDescription()
        {
            StringBuilder description = new StringBuilder();
            description.Append(string.Join(", ", SelectedDays.Where(day => day.IsSelected)
                .Select(day => CultureInfo.CurrentUICulture.DateTimeFormat.GetAbbreviatedDayName(day.Day)).ToArray()));

            DateTime[] times = Times;
            for (int i = 0; i < times.Length; i += 2)
            {
                if (times[i].TimeOfDay != TimeSpan.Zero || times[i + 1].TimeOfDay != TimeSpan.Zero)
                {
                    description.AppendFormat("  {0:HH:mm}-{1:HH:mm}", times[i], times[i + 1]);
                }
            }
            return description.ToString();
        }

        internal void Save(DataAccessLayerBaseClass dataAccess, byte panelId, byte networkType)
        {
            PanelTables.Insert(dataAccess, "tblTODPrograms", panelId, networkType,
                               "ProgID, Days, ManualOverride, DayModeAutoEntry, DayModeAutoExit, DayModeAffectLed, Start1, End1, Start2, End2, Start3, End3, Start4, End4",
                               ProgId, Days, ManualOverride, DayModeAutoEntry, DayModeAutoExit, DayModeAffectLed,
                               GetMinutes(Start1), GetMinutes(End1), GetMinutes(Start2), GetMinutes(End2),
                               GetMinutes(Start3), GetMinutes(End3), GetMinutes(Start4), GetMinutes(End4));
        }

        private static DateTime GetTime(byte[] data, int offset)
        {
            return DateTime.MinValue.AddHours(data[offset]).AddMinutes(data[offset + 1]);
        }

        private static short GetMinutes(DateTime time)
        {
            return (short)((time.Hour * 60) + time.Minute);
        }
    }

    /// <summary>
    /// A day of the week that a time-of-day program may run on.
    /// </summary>
    internal class WeekDay
    {
        public DayOfWeek Day { get; set; }

        public string Name { get; set; }

        public bool IsSelected { get; set; }
    }
}
