/*
 * Modal dialog that lists network nodes in the dtgNtwSettings grid and returns the chosen node's
 * address, panel ID and local flag through public fields. The constructor takes its PanelViewModel
 * from the DataContext and asks it to load the network settings. Confirm is enabled only while a
 * row is selected, and a caller reads the fields after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for SelectNtwNode.xaml
    /// </summary>
    public partial class SelectNtwNode : Window
    { 
        ControlMatrix.ViewModels.PanelViewModel m_PanelViewModel = null;

        /// <summary>
        /// Confirm Command.
        /// </summary>
        public static RoutedCommand ConfirmCmd = new RoutedCommand();

        /// <summary>
        /// Cancel command.
        /// </summary>
        public static RoutedCommand CancelCmd = new RoutedCommand();

        /// <summary>
        /// These keep 0, 0 and false unless Confirm finds a NetworkNode in the selected row.
        /// </summary>
        public byte PanelAddress = 0;
        public byte PanelID = 0;

        public bool Local = false; 

        public SelectNtwNode()
        {
            InitializeComponent();
            // Translate text strings
            // 
            txtCancel.Text = CeStrings.txtCancel;
            txtConfirm.Text = CeStrings.txtConfirm;

            // Translate text to other language.
            //
            txtNtwSettings.Text = CeStrings.txtNtwSettings;
            this.Title = CeStrings.btnSpecificNode;

            hdrDesc.Header = CeStrings.txtDescription;
            hdrNode.Header = CeStrings.txtNodeNum;
            hdrNodeType.Header = CeStrings.txtNodeType;

            // Runs after InitializeComponent, so the DataContext must already be a PanelViewModel
            // here; a different type makes the cast throw.
            m_PanelViewModel = (ControlMatrix.ViewModels.PanelViewModel)this.DataContext;
            m_PanelViewModel.LoadNetworkSettings(); 
           
        }

         
        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dtgNtwSettings.SelectedIndex == -1)
                e.CanExecute = false;
            else
                e.CanExecute = true;
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // If the grid holds items of another type, the cast gives null, the fields keep their
            // defaults and the dialog still returns true.
            ControlMatrix.Model.NetworkNode _NtwNode = dtgNtwSettings.SelectedItem as ControlMatrix.Model.NetworkNode;
            if (_NtwNode != null)
            {
                PanelAddress = _NtwNode.Address;
                PanelID = _NtwNode.PanelID;
                Local = _NtwNode.Local; 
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
