/*
 * Lets the user pick a port from the USB and COM names the stream controller reports, preselecting
 * the port last saved under the current user's registry key. The confirm command is enabled only
 * while the combo box holds a non-empty selection. Its CanExecute handler copies that selection
 * into SelectedPort, and Executed writes it back to the registry before closing with DialogResult
 * true. Cancel closes with DialogResult false and DialogCancel true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using PearlCommsComponent;


namespace WpfConfigTool.Communications
{
    /// <summary>
    /// Interaction logic for ComPortSetup.xaml
    /// </summary>
    public partial class ComPortSetup
    {
        /// <summary>
        /// Used only to list the port names for the combo box.
        /// </summary>
        private StreamController _stream;
        public static RoutedCommand OKCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        public bool DialogCancel { get; private set; }

        /// <summary>
        /// Holds the saved registry value, which is null when none exists, until the confirm
        /// command's CanExecute overwrites it with the current selection. Callers read it once the
        /// dialog has closed.
        /// </summary>
        public string SelectedPort = string.Empty;

        public ComPortSetup(StreamController stream)
        {
            InitializeComponent();
            _stream = stream;

            Title = ConfigStrings.txtCommPortSel;
            lblAvailablePorts.Content = ConfigStrings.txtAvailbalePorts;
            textBlock1.Text = ConfigStrings.txtcheckConnection;
            txtCancel.Text = ConfigStrings.txtCancel;
            txtConfirm.Text = ConfigStrings.txtConfirm;
            InitializePorts();
        }

        private void InitializePorts()
        {
            // Get last set port in registry, if and default it to the combo box
            SelectedPort = GetComPortFromRegistry();

            // Refreshing replaces the list, so a port plugged in since the dialog opened appears
            // here.
            comboBox1.ItemsSource = _stream.GetUsbAndComPortNames();

            if (comboBox1.Items.Count > 0)
                comboBox1.SelectedIndex = 0;

            // HAS to be done after set of ComboBox ItemSource, otherwise it can't find the item!
            int selectedIndex = comboBox1.Items.IndexOf(SelectedPort);
            // IndexOf gives -1 when the saved port is no longer listed or nothing was saved,
            // leaving the first item selected.
            if (selectedIndex != -1)
                comboBox1.SelectedIndex = selectedIndex;
        }

        private string GetComPortFromRegistry()
        {
            string userRoot = Registry.CurrentUser.Name;
            string subkey = @"SOFTWARE\Notifier\Pearl Tools\Panel Config";
            string keyName = userRoot + "\\" + subkey;

            // GetValue returns null when the key or the value is missing.
            string portSettingInRegistry = (string) Registry.GetValue(keyName, "ComPort", null);

            return portSettingInRegistry;
        }

        public void SetComPortinRegistry()
        {
            string userRoot = Registry.CurrentUser.Name;
            string subkey = @"SOFTWARE\Notifier\Pearl Tools\Panel Config";
            string keyName = userRoot + "\\" + subkey;

            // SetValue creates the key if it does not yet exist.
            Registry.SetValue(keyName, "ComPort", SelectedPort, Microsoft.Win32.RegistryValueKind.String);
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            InitializePorts();
            // Keeps the wait cursor up for at least a second so the refresh is visible even when
            // listing is instant.
            System.Threading.Thread.Sleep(1000);
            Mouse.OverrideCursor = Cursors.Arrow;
        }


        #region CommandBinding_OK
        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // default cannot execute, if parameters valid we can execute
            e.CanExecute = false;
            if (comboBox1.SelectedIndex != -1)
            {
                // WPF re-queries CanExecute as focus and selection change, so SelectedPort follows
                // the combo box while the dialog is open.
                SelectedPort = (string)comboBox1.SelectedValue;

                if (!SelectedPort.Equals(string.Empty))
                {
                    e.CanExecute = true;
                }
            }
        }

        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // good selection, set it in registry and set dialog result
            SetComPortinRegistry();
            this.DialogResult = true;
            this.DialogCancel = false;
            Close();
        }
        #endregion

        #region CommandBinding_Cancel
        private void CommandBinding_CanExecute_CancelCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_CancelCmd(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
            this.DialogCancel = true;
            Close();
        }
        #endregion

    }
}
