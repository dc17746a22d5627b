using WpfConfigTool.Model;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for ToneAndVolumes.xaml: the tone and volume programs of the current
    /// panel, with its pulse options.
    /// </summary>
    public partial class ToneAndVolumes : PanelSettingsTab
    {
        public ToneAndVolumes()
        {
            InitializeComponent();
        }

        internal override void BindToPanel(FirePanel currentPanel)
        {
            dtgTvPrograms.ItemsSource = currentPanel.TVPrograms;
        }
    }
}
