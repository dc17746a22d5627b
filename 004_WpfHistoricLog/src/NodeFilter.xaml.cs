/*
 * Modal dialog that asks for one node number and returns it through the public Node field when
 * DialogResult is true. Cancelling leaves Node at 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for NodeFilter.xaml
    /// </summary>
    public partial class NodeFilter : Window
    {
        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        public byte Node;
        public NodeFilter()
        {
            InitializeComponent();
            nbNode.Focus();
        }

        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike the text dialogs, confirming is always allowed, so whatever value the control
            // holds is accepted.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // The value is read only at confirm time and cast to byte.
            Node = (byte)nbNode.Value;
            this.DialogResult = true;
            this.Close();
        }

        private void CommandBinding_CanExecute_CancelCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_CancelCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing with false tells the caller to ignore Node.
            this.DialogResult = false;
            this.Close();
        }
    }
}
