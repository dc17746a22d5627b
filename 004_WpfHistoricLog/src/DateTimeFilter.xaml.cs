using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for DateTimeFilter.xaml
    /// </summary>
    public partial class DateTimeFilter : Window
    {
        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();

        /// <summary>
        /// The inclusive period; set only on confirm.
        /// </summary>
        public DateTime Start;
        public DateTime End;

        public DateTimeFilter()
        {
            InitializeComponent();
            // Both boxes start filled, so the expected date and time format can be seen.
            txtFrom.Text = DateTime.Today.ToString(CultureInfo.CurrentCulture);
            txtTo.Text = DateTime.Now.ToString(CultureInfo.CurrentCulture);
            txtFrom.Focus();
        }

        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK stays disabled until both boxes hold a date and time and the end is not before
            // the start.
            DateTime start, end;
            if (DateTime.TryParse(txtFrom.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out start) &&
                DateTime.TryParse(txtTo.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out end) &&
                end >= start)
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Start = DateTime.Parse(txtFrom.Text, CultureInfo.CurrentCulture);
            End = DateTime.Parse(txtTo.Text, CultureInfo.CurrentCulture);
            this.DialogResult = true;
            this.Close();
        }

        private void CommandBinding_CanExecute_CancelCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_CancelCmd(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
