using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

using WpfConfigTool.Model;
using WpfConfigTool.ViewModels;

namespace WpfConfigTool
{
    /// <summary>
    /// Interaction logic for ProductSettings.xaml, the "Project View": the panels of the project.
    /// </summary>
    public partial class ProductSettings : Page
    {
        #region Fields

        PanelViewModel _panelViewModel;

        #endregion

        #region Application Commands

        public static RoutedCommand OpenPanelCmd = new RoutedCommand();
        public static RoutedCommand NewPanelCmd = new RoutedCommand();
        public static RoutedCommand DeletePanelCmd = new RoutedCommand();
        public static RoutedCommand NetworkInfoCmd = new RoutedCommand();

        #endregion

        #region Class constructors

        public ProductSettings()
        {
            InitializeComponent();

            // The panels and the network nodes of the project are read once per visit of this
            // page; PanelConfig takes this view model along as its navigation extra data.
            _panelViewModel = new PanelViewModel();
            _panelViewModel.LoadFirePanels();
            _panelViewModel.LoadNetworkSettings();
            DataContext = _panelViewModel;
        }

        #endregion

        /// <summary>
        /// Navigates to PanelConfig with the view model as extra data; FirePanel.CurrentPanel must
        /// already be set. PanelConfig takes the view model in container_LoadCompleted, and the
        /// handler is taken off again once it has been called.
        /// </summary>
        private void OpenPanelConfig()
        {
            NavigationService navigationService = NavigationService;
            LoadCompletedEventHandler loadCompleted = null;
            loadCompleted = (sender, e) =>
            {
                navigationService.LoadCompleted -= loadCompleted;
                PanelConfig panelConfig = e.Content as PanelConfig;
                if (panelConfig != null)
                {
                    panelConfig.container_LoadCompleted(sender, e);
                }
            };
            navigationService.LoadCompleted += loadCompleted;
            navigationService.Navigate(new Uri("PanelConfig.xaml", UriKind.Relative), _panelViewModel);
        }

        private void CommandBinding_CanExecute_SelectedPanel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = dtgPanels.SelectedItem != null;
        }

        private void CommandBinding_Executed_OpenPanel(object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // The grid can be sorted, so the index is taken from the collection, not the grid.
            _panelViewModel.SetCurrentFirePanel(_panelViewModel.FirePanels.IndexOf((FirePanel)dtgPanels.SelectedItem));
            _panelViewModel.LoadPanelSettings();
            Mouse.OverrideCursor = Cursors.Arrow;

            OpenPanelConfig();
        }

        private void dtgPanels_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dtgPanels.SelectedItem != null)
            {
                OpenPanelCmd.Execute(null, dtgPanels);
            }
        }

        private void CommandBinding_CanExecute_NewPanel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_NewPanel(object sender, ExecutedRoutedEventArgs e)
        {
            // A new panel starts stand-alone, at address 0.
            if (!_panelViewModel.CanAddNewPanel(0))
            {
                Microsoft.Windows.Controls.MessageBox.Show(
                    string.Format(ConfigStrings.txtPanelAlreadyExists1, 0) + Environment.NewLine +
                    ConfigStrings.txtPanelAlreadyExists3);
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            _panelViewModel.AddNewFirePanel();
            Mouse.OverrideCursor = Cursors.Arrow;

            OpenPanelConfig();
        }

        private void CommandBinding_Executed_DeletePanel(object sender, ExecutedRoutedEventArgs e)
        {
            FirePanel panel = (FirePanel)dtgPanels.SelectedItem;
            if (Microsoft.Windows.Controls.MessageBox.Show(
                    panel.Description + Environment.NewLine + ConfigStrings.msgProceed,
                    ConfigStrings.msgConfDelete,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _panelViewModel.DeletePanelConfig(panel);
            }
        }

        private void CommandBinding_CanExecute_NetworkInfo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_NetworkInfo(object sender, ExecutedRoutedEventArgs e)
        {
            // Connects to the network, reads the node versions and shows them in SelectNtwNodes.
            NetworkInfoVM networkInfo = new NetworkInfoVM();
            networkInfo.ReadNetworkInformation();
        }
    }
}
