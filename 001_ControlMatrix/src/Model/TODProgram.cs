using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace ControlMatrix.Model
{
    /// <summary>
    /// One of a panel's time-of-day programs: four time windows, the days of the week it applies
    /// to, manual override and the day mode options. TimeOfDayDlg binds these by name.
    /// </summary>
    public class TODProgram
    {
        public TODProgram(byte progId)
        {
            ProgId = progId;
            Start1 = Start2 = Start3 = Start4 = DateTime.MinValue;
            End1 = End2 = End3 = End4 = DateTime.MinValue;
            SelectedDays = new ObservableCollection<TODDay>();
            // Monday first; DayNames starts with Sunday.
            string[] names = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames;
            for (int i = 1; i <= 7; i++)
            {
                SelectedDays.Add(new TODDay { Name = names[i % 7] });
            }
        }

        public byte ProgId { get; private set; }
        public DateTime Start1 { get; set; }
        public DateTime End1 { get; set; }
        public DateTime Start2 { get; set; }
        public DateTime End2 { get; set; }
        public DateTime Start3 { get; set; }
        public DateTime End3 { get; set; }
        public DateTime Start4 { get; set; }
        public DateTime End4 { get; set; }
        /// <summary>
        /// The days of the week, Monday to Sunday.
        /// </summary>
        public ObservableCollection<TODDay> SelectedDays { get; private set; }
        public bool ManualOverride { get; set; }
        public bool DayModeAutoEntry { get; set; }
        public bool DayModeAutoExit { get; set; }
        public bool DayModeAffectLed { get; set; }

        /// <summary>
        /// The selected days as bits, bit 0 Monday to bit 6 Sunday, as tblTODPrograms.Days holds
        /// them.
        /// </summary>
        public byte Days
        {
            get
            {
                byte days = 0;
                for (int i = 0; i < SelectedDays.Count; i++)
                {
                    if (SelectedDays[i].IsSelected)
                        days |= (byte)(1 << i);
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

        /// <summary>
        /// Sets the four windows from minutes after midnight, as tblTODPrograms holds them.
        /// </summary>
        internal void SetTimes(short start1, short end1, short start2, short end2, short start3, short end3, short start4, short end4)
        {
            Start1 = DateTime.MinValue.AddMinutes(start1);
            End1 = DateTime.MinValue.AddMinutes(end1);
            Start2 = DateTime.MinValue.AddMinutes(start2);
            End2 = DateTime.MinValue.AddMinutes(end2);
            Start3 = DateTime.MinValue.AddMinutes(start3);
            End3 = DateTime.MinValue.AddMinutes(end3);
            Start4 = DateTime.MinValue.AddMinutes(start4);
            End4 = DateTime.MinValue.AddMinutes(end4);
        }

        internal static short ToMinutes(DateTime time)
        {
            return (short)(time.Hour * 60 + time.Minute);
        }
    }

    /// <summary>
    /// A day of the week in a time-of-day program.
    /// </summary>
    public class TODDay
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }
}
