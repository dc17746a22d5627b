using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WpfConfigTool.Model;
using WpfConfigTool.ViewModels;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// A PanelConfig tab that edits part of the current panel (the base card, add-on card, tone and
    /// volume and soft key tabs). Once loaded with the PanelViewModel as DataContext it binds its
    /// controls to the panel, and every edit of a binding marks the panel and the whole
    /// configuration as unsaved.
    /// </summary>
    public class PanelSettingsTab : UserControl
    {
        /// <summary>
        /// Set once the controls are bound; Loaded is raised again each time the tab is shown.
        /// </summary>
        private bool DataBindingSet = false;

        public PanelSettingsTab()
        {
            Loaded += UserControl_Loaded;
            AddHandler(Binding.SourceUpdatedEvent, new EventHandler<DataTransferEventArgs>(Panel_SourceUpdated));
        }

        /// <summary>
        /// Binds the tab's controls to the panel's settings.
        /// </summary>
        internal virtual void BindToPanel(FirePanel currentPanel)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DataBindingSet)
            {
                PanelViewModel panelViewModel = (PanelViewModel)DataContext;

                FirePanel currentPanel = panelViewModel.FirePanels.FirstOrDefault(fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);
                // Stays unbound when the current panel is not found, so the next load tries again.
                if (currentPanel != null)
                {
                    BindToPanel(currentPanel);
                    DataBindingSet = true;
                }
            }
        }

        private void Panel_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (PanelViewModel.ControlsLoaded)
            {
                PanelViewModel.NeedsSaving = true;
                FirePanel.CurrentPanel.HasChanged = true;
            }
        }
    }
}
