/*
 * Modal dialog that asks for a delay in seconds and hands it back through the public Sec field. A
 * caller shows it with ShowDialog and, when that returns true, reads Sec, which the confirm
 * handler copied from the nbDelay control. Cancelling leaves Sec at its previous value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ControlMatrix;
using ControlMatrix.ViewModels;

namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for DelayPeriod.xaml
    /// </summary>
    public partial class DelayPeriod : Window
    {
        #region  Command
        /// <summary>
        /// Confirm Command.
        /// </summary>
        public static RoutedCommand ConfirmCmd = new RoutedCommand();

        /// <summary>
        /// Cancel command.
        /// </summary>
        public static RoutedCommand CancelCmd = new RoutedCommand();
        #endregion

        /// <summary>
        /// Starts at 5, so a caller reading it after a cancelled dialog gets 5 unless the caller
        /// changed the field itself.
        /// </summary>
        public int Sec = 5; 

        public DelayPeriod()
        {
            InitializeComponent();

            // Translate text strings
            //
            txtCancel.Text = CeStrings.txtCancel;
            txtConfirm.Text = CeStrings.txtConfirm;
            lblDelay.Content = CeStrings.txtDelay;
            lblSec.Content = CeStrings.txtSecond; 
        }

        private void CommandBinding_CanExecute_Confirm(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true ;
        }

        private void CommandBinding_Executed_Confirm(object sender, ExecutedRoutedEventArgs e)
        {
            Sec = nbDelay.Value;  

            // Setting DialogResult requires the window to have been shown with ShowDialog; true
            // tells the caller to read Sec.
            this.DialogResult = true;
            this.Close();
        }
        private void CommandBinding_CanExecute_Cancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
