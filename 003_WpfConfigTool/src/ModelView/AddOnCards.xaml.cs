using WpfConfigTool.Model;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for AddOnCards.xaml: the add-on cards A and B options of the current
    /// panel's CommsCardSettings.
    /// </summary>
    public partial class AddOnCards : PanelSettingsTab
    {
        public AddOnCards()
        {
            InitializeComponent();
        }

        internal override void BindToPanel(FirePanel currentPanel)
        {
            grdCommsCard.DataContext = currentPanel.CommsCardSetting;
        }
    }
}
