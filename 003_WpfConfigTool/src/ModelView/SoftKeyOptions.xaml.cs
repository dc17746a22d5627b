using WpfConfigTool.Model;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for SoftKeyOptions.xaml: the soft keys of the current panel.
    /// </summary>
    public partial class SoftKeyOptions : PanelSettingsTab
    {
        public SoftKeyOptions()
        {
            InitializeComponent();
        }

        internal override void BindToPanel(FirePanel currentPanel)
        {
            dtgSoftKeys.ItemsSource = currentPanel.SoftKeys;
        }
    }
}
