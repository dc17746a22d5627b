/*
 * Modal dialog that collects a node, a loop and a start/end address range, copying them into
 * public byte fields when it is confirmed. On cancel, Node keeps 0 and Loop, Start and End keep 1.
 * Zero in either end of the range is widened to the full range before the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for LoopAddressFilter.xaml
    /// </summary>
    public partial class LoopAddressFilter : Window
    {
        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        /// <summary>
        /// Filled only by a confirm; read by the caller after DialogResult is true.
        /// </summary>
        public byte Node;
        public byte Loop = 1;
        public byte Start = 1;
        public byte End = 1;

        public LoopAddressFilter()
        {
            InitializeComponent();
            nbNode.Focus();
        }

        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {           
            e.CanExecute = true;           
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            Node = (byte)nbNode.Value;
            // The combo list is zero-based while loops count from 1, so the first entry gives Loop
            // 1; with nothing selected, -1 + 1 gives 0.
            Loop = (byte)(cmbLoops.SelectedIndex + 1);
            Start = (byte)nbStart.Value;
            End = (byte)nbEnd.Value;
            // A start of 0 is raised to 1, so the range never begins below the first address.
            if (Start == 0)
            {
                Start++;
            }
            // An end of 0 means no upper limit and takes the control's maximum instead; for
            // example, a maximum of 200 makes End 200.
            if (End == 0)
            {
                End = (byte)nbEnd.Maximum;
            }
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
