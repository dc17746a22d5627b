using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WpfConfigTool.Model;
using WpfConfigTool.ViewModels;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for ToneAndVolumes.xaml: the tone and volume programs of the current
    /// panel, with its pulse options.
    /// </summary>
    public partial class ToneAndVolumes : UserControl
    {
        private PanelViewModel m_PanelViewModel;
        /// <summary>
        /// Set once the controls are bound; Loaded is raised again each time the tab is shown.
        /// </summary>
        private bool DataBindingSet = false;

        public ToneAndVolumes()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DataBindingSet)
            {
                m_PanelViewModel = (PanelViewModel)DataContext;

                FirePanel currentPanel = m_PanelViewModel.FirePanels.FirstOrDefault(fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);
                // Stays unbound when the current panel is not found, so the next load tries again.
                if (currentPanel != null)
                {
                    dtgTvPrograms.ItemsSource = currentPanel.TVPrograms;
                    DataBindingSet = true;
                }
            }
        }

        /// <summary>
        /// Every edited cell reports here, and the handler marks the panel and the
        /// whole configuration as unsaved.
        /// </summary>
        private void TvProgram_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (PanelViewModel.ControlsLoaded)
            {
                PanelViewModel.NeedsSaving = true;
                FirePanel.CurrentPanel.HasChanged = true;
            }
        }
    }
}
