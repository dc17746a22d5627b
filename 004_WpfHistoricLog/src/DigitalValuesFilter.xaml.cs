using System.Windows;
using System.Windows.Input;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for DigitalValuesFilter.xaml
    /// </summary>
    public partial class DigitalValuesFilter : Window
    {
        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();

        /// <summary>
        /// The inclusive range of the digital byte; set only on confirm, so both stay 0 after Cancel.
        /// </summary>
        public byte Value1;
        public byte Value2;

        public DigitalValuesFilter()
        {
            InitializeComponent();
            nbValue1.Focus();
        }

        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK stays disabled while the second value is below the first.
            if (nbValue2.Value >= nbValue1.Value)
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Value1 = (byte)nbValue1.Value;
            Value2 = (byte)nbValue2.Value;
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
