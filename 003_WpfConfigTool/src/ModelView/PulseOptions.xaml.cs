/*
 * Binds the pulse-option controls to the settings of the fire panel currently being edited. On the
 * first Loaded event, it reads the PanelViewModel from DataContext. It then finds the panel whose
 * ID and network type match FirePanel.CurrentPanel, and binds a checkbox and two numeric boxes
 * two-way to that panel's PulseOptions. The bindings are made once, but only after a matching
 * panel is found.
 */
using System.Linq;
using System.Windows;
using WpfConfigTool.ViewModels;
using WpfConfigTool.Model;
using NumericBox;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for PulseOptions.xaml
    /// </summary>
    public partial class PulseOptionsMV : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Read from DataContext on each Loaded until the bindings succeed.
        /// </summary>
        private PanelViewModel m_PanelViewModel;

        public PulseOptionsMV()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire more than once for a control, so the flag prevents rebinding.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataBindingSet == false)
            {
                // Direct cast, so a DataContext of any other non-null type throws here.
                this.m_PanelViewModel = (PanelViewModel)this.DataContext;
                DataBindingSet = SetDataBindings();
            }
        }

        /// <summary>
        /// Stays false while no matching panel exists, so the next Loaded retries.
        /// </summary>
        bool DataBindingSet = false;
        private bool SetDataBindings()
        {
            bool result = false;

            // Both PanelID and NetworkType must match. Duplicates resolve to the first, and no
            // match gives null.
            FirePanel _panel = (from fp in m_PanelViewModel.FirePanels where fp.PanelID == FirePanel.CurrentPanel.PanelID 
                                    && fp.NetworkType == FirePanel.CurrentPanel.NetworkType select fp).FirstOrDefault();
            if (_panel != null)
            {
                System.Windows.Data.Binding value = new System.Windows.Data.Binding();
                // TwoWay makes each edit write straight into the panel's PulseOptions, which
                // FirePanel.Save stores with the panel's options.
                value.Mode = System.Windows.Data.BindingMode.TwoWay;
                value.Source = _panel.PulseOptions;
                value.Path = new PropertyPath("SynchronizeSounders");
                chbSynch.SetBinding(System.Windows.Controls.CheckBox.IsCheckedProperty, value);

                System.Windows.Data.Binding ONPeriodBinding = new System.Windows.Data.Binding();
                ONPeriodBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
                ONPeriodBinding.Source = _panel.PulseOptions;
                ONPeriodBinding.Path = new PropertyPath("ON_Period");
                nbONPeriod.SetBinding(NumericBox.NumericBox.ValueProperty, ONPeriodBinding);

                System.Windows.Data.Binding OFFPeriodBinding = new System.Windows.Data.Binding();
                OFFPeriodBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
                OFFPeriodBinding.Source = _panel.PulseOptions;
                OFFPeriodBinding.Path = new PropertyPath("OFF_Period");
                nbOFFperiod.SetBinding(NumericBox.NumericBox.ValueProperty, OFFPeriodBinding);

                result = true;
            }

            // On false, the controls stay unbound.
            return result;
        }

    }
}
