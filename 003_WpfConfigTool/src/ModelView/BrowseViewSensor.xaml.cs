/*
 * Dialog that lists the given devices in a grid and, when OK is pressed, records the address of
 * the selected row in _selectedAdress. Cancel resets that address to 0.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using WpfConfigTool.Model;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for BrowseViewSensor.xaml
    /// </summary>
    public partial class BrowseViewSensor : Window
    {
        public static RoutedCommand OKCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();
        /// <summary>
        /// The caller reads this after the dialog closes; OK with no row selected leaves it at its
        /// earlier value, which starts as 0.
        /// </summary>
        public byte _selectedAdress;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewSensors"></param>
        public BrowseViewSensor(IEnumerable<Device> viewSensors)
        {
            InitializeComponent();
            dgViewSensors.ItemsSource = viewSensors;
        }

        private void CommandBinding_CanExecute_OK(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_OK(object sender, ExecutedRoutedEventArgs e)
        {
            // DialogResult becomes true even when no row is selected.
            DialogResult = true;
            Device sensor = dgViewSensors.SelectedItem as Device;
            if (null != sensor)
            {
                _selectedAdress = (byte)sensor.Address;
            }
            this.Close();
        }

        private void CommandBinding_CanExecute_Cancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            _selectedAdress = 0x00;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
