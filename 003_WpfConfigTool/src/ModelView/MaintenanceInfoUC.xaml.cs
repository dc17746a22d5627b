/*
 * Hosts a maintenance view backed by its own MaintenanceInfoVm and shows the current panel's
 * version text. Key checks and commit checks for the loop resistance grid are handed to that view
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfConfigTool.ViewModels;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for MaintenanceInfoUC.xaml
    /// </summary>
    public partial class MaintenanceInfoUC : UserControl
    {
        public MaintenanceInfoVm Context;

        public MaintenanceInfoUC()
        {
            this.InitializeComponent();
            // The view model is created here, so any DataContext a parent would pass down is
            // replaced.
            Context = new MaintenanceInfoVm();
            DataContext = Context;
            if (Model.FirePanel.CurrentPanel != null) TxtVersionInfo.Text = Model.FirePanel.CurrentPanel.PanelVerInfo;
        }


        private void GridLoopResistanceData_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A true result from CanAcceptKey marks the key handled, which keeps it from the grid.
            e.Handled = Context.CanAcceptKey(e);
        }


        private void GridLoopResistanceData_OnPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var DataGrid = (DataGrid)sender;
            var currentIndex = DataGrid.SelectedIndex;

            if (e.Command == DataGrid.CommitEditCommand)
            {
                var editingCell = e.OriginalSource as DataGridCell;
                var textEntry = editingCell.Content as TextBox;

                if (textEntry != null)
                {

                    var res = string.Empty;

                    // A true result means the value is refused, and res carries the message to
                    // show. currentIndex, the grid's selected row, tells the view model which row
                    // is being edited.
                    if (Context.CanChangeValue(textEntry.Text, currentIndex, ref res))
                    {
                        editingCell.Focus();
                        editingCell.Content = (string.Empty);
                        e.Handled = true;
                        Microsoft.Windows.Controls.MessageBox.Show(
                        res, ConfigStrings.txtError,
                        MessageBoxButton.OK, MessageBoxImage.Hand);

                        DataGrid.CommitEdit();
                        DataGrid.CancelEdit();
                    }
                }
            }
        }
    }
}
