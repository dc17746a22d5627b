/*
 * Modal dialog that asks for one line of text and hands it back upper-cased through a public
 * field. The caller reads that field after the dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for EventFilter.xaml
    /// </summary>
    public partial class EventFilter : Window
    {
        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        /// <summary>
        /// Stays empty unless the dialog is confirmed.
        /// </summary>
        public string PanelEvent = string.Empty;
        public EventFilter()
        {
            InitializeComponent();
            txtFilter.Focus();
        }

        private void CommandBinding_CanExecute_CancelCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_CancelCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return false; this works only when the window
            // was opened with ShowDialog, otherwise WPF throws.
            this.DialogResult = false;
            this.Close();
        }

        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute starts as false, so confirming stays disabled while the box is empty.
            if (!txtFilter.Text.Equals(string.Empty))
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // ToUpper follows the current culture, so "abc" comes back as "ABC".
            PanelEvent = txtFilter.Text.ToUpper();
            this.DialogResult = true;
            this.Close();
        }
    }
}
