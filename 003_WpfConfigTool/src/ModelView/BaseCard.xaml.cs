using WpfConfigTool.Model;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for BaseCard.xaml: the base card options of the current panel's
    /// CommsCardSettings.
    /// </summary>
    public partial class BaseCard : PanelSettingsTab
    {
        public BaseCard()
        {
            InitializeComponent();
        }

        internal override void BindToPanel(FirePanel currentPanel)
        {
            grdCommsCard.DataContext = currentPanel.CommsCardSetting;
        }
    }
}
