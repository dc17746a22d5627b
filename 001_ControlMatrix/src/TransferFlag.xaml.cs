/*
 * A small modal dialog that asks for a flag number and returns it in Flag when the user confirms.
 * When the dialog is for an output, the constructor sets the icon and caption from the logical
 * expression byte, which is None, And, AndNot or Or. Any other byte value, or an input, keeps
 * whatever the markup defines.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Common.Database.Tables;

namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for TransferFlag.xaml
    /// </summary>
    public partial class TransferFlag : Window
    {
        /// <summary>
        /// Defaults to 1 and is overwritten only on Confirm, so after Cancel the caller sees 1 or
        /// the value from an earlier Confirm.
        /// </summary>
        public byte Flag = 1;
        public TransferFlag(bool IsOutput, byte LogicalExp)
        {
            InitializeComponent();
            
            txtCancel.Text = CeStrings.txtCancel;
            txtConfirm.Text = CeStrings.txtConfirm;

            if (IsOutput)
            {
                // LogicalExp is compared with IOLogicalExpression values cast to byte. A value
                // outside the four cases matches nothing and changes nothing.
                switch (LogicalExp)
                {
                    case (byte)IOLogicalExpression.None:
                        imgIOFlagLogic.Source = new BitmapImage(new Uri("pack://application:,,,/ControlMatrix;component/Images/Flag1_Green.png"));
                        lblFlag.Content = CeStrings.txtTransferFlag;
                        break;
                    case (byte)IOLogicalExpression.And:
                        imgIOFlagLogic.Source = new BitmapImage(new Uri("pack://application:,,,/ControlMatrix;component/Images/AND symbol.png"));
                        lblFlag.Content = CeStrings.txtAND + " " + CeStrings.txtFlag;
                        break;
                    case (byte)IOLogicalExpression.AndNot:
                        imgIOFlagLogic.Source = new BitmapImage(new Uri("pack://application:,,,/ControlMatrix;component/Images/ANDNOT symbol.png"));
                        lblFlag.Content = CeStrings.txtANDNOT + " " + CeStrings.txtFlag;
                        break;
                    case (byte)IOLogicalExpression.Or:
                        imgIOFlagLogic.Source = new BitmapImage(new Uri("pack://application:,,,/ControlMatrix;component/Images/OR symbol.png"));
                        lblFlag.Content = CeStrings.txtOR + " " + CeStrings.txtFlag;
                        break;                    
                }
            }
        }

        public static RoutedCommand ConfirmCmd = new RoutedCommand();

        public static RoutedCommand CancelCmd = new RoutedCommand();

        private void CommandBinding_CanExecute_Cancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void CommandBinding_CanExecute_Confirm(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Confirm(object sender, ExecutedRoutedEventArgs e)
        {
            // The numeric box's Value is cast straight to byte, so any fractional part is cut off.
            Flag = (byte)nbFlag.Value;
            DialogResult = true;
            this.Close();
        }
    }
}
