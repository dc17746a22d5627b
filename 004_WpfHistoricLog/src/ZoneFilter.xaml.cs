/*
 * Dialog that asks for a start and an end zone through two numeric inputs. Confirm is enabled only
 * while the end zone is at least the start zone. Confirming copies both values into the public
 * Start and End bytes and sets DialogResult to true, while cancelling sets it to false. Callers
 * should read Start and End only after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for ZoneFilter.xaml
    /// </summary>
    public partial class ZoneFilter : Window
    {
        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();

        /// <summary>
        /// Stay zero until the dialog is confirmed.
        /// </summary>
        public byte Start;
        public byte End;

        public ZoneFilter()
        {
            InitializeComponent();
            nbStartZone.Focus();
        }

        /// <summary>
        /// CanExecute starts false, so with a start of 5 and an end of 3 the confirm command stays
        /// disabled.
        /// </summary>
        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (nbEndZone.Value >= nbStartZone.Value)
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Start = (byte)nbStartZone.Value;
            End = (byte)nbEndZone.Value;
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
