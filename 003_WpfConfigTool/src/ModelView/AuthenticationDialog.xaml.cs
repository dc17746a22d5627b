/*
 * Dialog that shows the customer code from Licensing when loaded and lets the user type a license
 * key. OK is enabled only while the key box holds text. Running it passes the key to
 * Licensing.SetVendorKey, closing with DialogResult true on success and staying open with a
 * warning on failure. Cancel closes with DialogResult false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WpfConfigTool.Model.Licensor;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for AuthenticationDialog.xaml
    /// </summary>
    public partial class AuthenticationDialog : Window
    {
        /// <summary>
        /// Static routed commands are shared by every instance; the CommandBinding handlers below
        /// supply their CanExecute and Executed logic.
        /// </summary>
        public static RoutedCommand OKCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();

        public AuthenticationDialog()
        {
            InitializeComponent();
			txtKey.Text = string.Empty;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textBox1.Text = Licensing.GetCustomerCode();
        }

        private void CommandBinding_Executed_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void CommandBinding_CanExecute_Cancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_CanExecute_Ok(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (!txtKey.Text.Equals(String.Empty))
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed_Ok(object sender, ExecutedRoutedEventArgs e)
        {
            // A rejected key leaves the dialog open and DialogResult unset, so the user can enter
            // another key.
            if (Licensing.SetVendorKey(txtKey.Text))
            {
                DialogResult = true;
                Microsoft.Windows.Controls.MessageBox.Show("Authentication is completed!", "Authentication", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.Close();
            }
            else
            {
                Microsoft.Windows.Controls.MessageBox.Show("Invalid License Key has been entered.\nAuthentication NOT completed!", "Authentication", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
