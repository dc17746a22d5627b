/*
 * Modal dialog that asks for a device type as text and returns it unchanged through a public
 * field. The caller reads that field once the dialog reports true, much like the event text dialog
 * but without upper-casing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for TypeFilter.xaml
    /// </summary>
    public partial class TypeFilter : Window
    {
        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        /// <summary>
        /// Stays empty unless the dialog is confirmed.
        /// </summary>
        public string DeviceType = string.Empty;
        public TypeFilter()
        {
            InitializeComponent();
            txtFilter.Focus();
        }

        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute defaults to false, so confirming is disabled until something is typed.
            if (!txtFilter.Text.Equals(string.Empty))
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Stored exactly as typed, with no case change or trimming.
            DeviceType = txtFilter.Text;
            this.DialogResult = true;
            this.Close();
        }

        private void CommandBinding_CanExecute_CancelCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_CancelCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // A false result leaves DeviceType empty for the caller.
            this.DialogResult = false;
            this.Close();
        }
    }
}
