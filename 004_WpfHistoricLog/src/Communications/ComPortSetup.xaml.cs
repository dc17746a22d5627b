using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PearlCommsComponent;
using System.Threading;
using WpfHistoricLog.Model;
using WpfHistoricLog.Properties;

namespace WpfHistoricLog.Communications
{
    public partial class ComPortSetup : Window
    {
        #region Private members
        /// <summary>
        /// holds the routed commands that are executed by controls in the UI
        /// </summary>
        public static RoutedCommand OKCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        /// <summary>
        /// handle to common Stream object 
        /// </summary>
        private StreamController _stream;
        public string SelectedPort = "";
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor called by calling window
        /// </summary>
        /// <param name="stream"></param>
        public ComPortSetup(StreamController stream)
        {
            this.InitializeComponent(); // required sometime before accessing WPF elements

            _stream = stream;

            this.InitializePorts();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// populates the port combo box with the available ports and
        /// selects the port stored in the registry if it is present.
        /// </summary>
        private void InitializePorts()
        {
            // Null when no port was ever stored. IndexOf below then finds nothing, and the first
            // port stays selected.
            this.SelectedPort = this.GetComPortFromRegistry();

            this.comboBox1.ItemsSource = this._stream.GetUsbAndComPortNames();
            if (this.comboBox1.Items.Count > 0)
            {
                // Default to the first port, so a stored port that is no longer attached still
                // leaves a usable selection.
                this.comboBox1.SelectedIndex = 0;
            }
            int index;
            index = this.comboBox1.Items.IndexOf(this.SelectedPort);
            if (index != -1)
            {
                this.comboBox1.SelectedIndex = index;
            }
        }


        /// <summary>
        /// retrieves com port from registry
        /// </summary>
        /// <returns></returns>
        private string GetComPortFromRegistry()
        {
            string keyName, portName = "";
            keyName = Registry.CurrentUser.Name;
            // GetValue returns the null default when the key or value is missing. A value stored
            // as a non-string kind makes the cast throw.
            portName = (string)Registry.GetValue(keyName + "\\SOFTWARE\\Notifier\\Pearl Tools\\Panel Config", "ComPort", null);
            return portName;
        }

        /// <summary>
        /// updated registry with com port selected
        /// </summary>
        public void SetComPortinRegistry()
        {
            // SetValue creates the key path if it is absent. Confirm reaches here only after
            // CanExecute has copied a non-empty selection into SelectedPort.
            Registry.SetValue(Registry.CurrentUser.Name + "\\SOFTWARE\\Notifier\\Pearl Tools\\Panel Config", "ComPort", SelectedPort, RegistryValueKind.String);
        }
        #endregion

        #region UI Handlers
        /// <summary>
        /// refreshes the list of available ports
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // Rebuilding the list re-reads the registry, so an unconfirmed selection is replaced
            // by the stored port or the first item.
            this.InitializePorts();
            Thread.Sleep(1000);
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Checks if a port is selected and determines whether the confirm 
        /// operation could be executed from the UI element.  If the requirements are not met then
        /// the operation cannot be executed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_ConfirmCmd(object sender, CanExecuteRoutedEventArgs e)
        {                               
            e.CanExecute = false;

            if (this.comboBox1.SelectedIndex != -1)
            {
                // SelectedPort follows the combo selection each time WPF requeries the command,
                // and the confirm handler saves whatever it holds.
                this.SelectedPort = (string)this.comboBox1.SelectedValue;
                if (this.SelectedPort.Equals(String.Empty) == false)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// stores the selected port in the registry and sets result of dialog to true.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_ConfirmCmd(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetComPortinRegistry();
            // DialogResult can only be set on a window opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// checks if the dialog could be cancelled.  Always allowed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecute_CancelCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// cancels dialog   This equates to Window.Dialogresult = false.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_Executed_CancelCmd(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        #endregion
    }
}
