/*
 * Dialog that asks for a target zone number. The constructor localizes its texts and sizes the
 * numeric box for the kind of zone: network zones allow up to 8192 with four characters, other
 * zones up to 255 with three. Confirm copies the box value into ZoneNum and closes with
 * DialogResult true; Cancel closes with false and leaves ZoneNum unchanged.
 */
using System.Windows;
using System.Windows.Input;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for MoveToZone.xaml
    /// </summary>
    public partial class MoveToZone : Window
    {
        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        /// <summary>
        /// Defaults to 1 and changes only when the user confirms.
        /// </summary>
        public int ZoneNum = 1;
        public MoveToZone(bool IsNtwZone)
        {
            InitializeComponent();
            lblZone.Content = ConfigStrings.txtMoveToZone;
            txtConfirm.Text = ConfigStrings.txtConfirm;
            txtCancel.Text = ConfigStrings.txtCancel;
            if (IsNtwZone)
            {
                nbZone.Width = 55;
                nbZone.MaxCharLenght = 4;
                nbZone.Maximum = 8192;
            }
            else
            {
                nbZone.MaxCharLenght = 3;
                nbZone.Maximum = 255;
                nbZone.Width = 45;
            }
        }

        private void CommandBinding_CanExecute_OK(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_OK(object sender, ExecutedRoutedEventArgs e)
        {
            // The value is read only at confirm time, so edits made after opening are all
            // captured.
            ZoneNum = nbZone.Value;

            DialogResult = true;
            Close();
        }

        private void CommandBinding_CanExecute_Cancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
