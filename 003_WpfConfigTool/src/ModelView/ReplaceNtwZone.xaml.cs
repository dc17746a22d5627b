/*
 * Modal dialog that asks which existing network zone a new zone number should replace. The
 * constructor shows the new number in the prompt, fills the combo box with the given zone numbers
 * as text and preselects the first one. Confirm parses the selected text back into OldZoneNum and
 * closes with DialogResult true. Cancel closes with false.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.XPath;
using Microsoft.Windows.Controls;

using WpfConfigTool.Model;
using WpfConfigTool;
namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for ReplaceNtwZone.xaml
    /// </summary>
    public partial class ReplaceNtwZone : Window
    {
        /// <summary>
        /// Set only by Confirm, so it stays 0 when the dialog is cancelled.
        /// </summary>
        public int OldZoneNum;

        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        public ReplaceNtwZone(int NewNtwZone, List<int> NtwZones)
        {
            InitializeComponent();
            tbReplaceNum.Text = string.Format(ConfigStrings.txtWith, NewNtwZone);
            foreach (var id in NtwZones)
            {
                cmbNtwZones.Items.Add(id.ToString());
            }
            cmbNtwZones.SelectedIndex = 0;
        }


        private void CommandBinding_CanExecute_Confirm(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Confirm(object sender, ExecutedRoutedEventArgs e)
        {
            // The items were added as the text of ints, so parsing the selected value gives back
            // the chosen zone number.
            OldZoneNum = int.Parse(cmbNtwZones.SelectedValue.ToString());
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
            Close();
        }
    }
}
