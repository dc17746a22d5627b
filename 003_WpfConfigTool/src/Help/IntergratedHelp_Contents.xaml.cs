using System.Windows.Controls;

namespace WpfConfigTool.Help
{
    /// <summary>
    /// Contents of the help pane that F1 shows beside the panel, loop and zone views.
    /// </summary>
    public partial class IntergratedHelp_Contents : Page
    {
        public IntergratedHelp_Contents()
        {
            InitializeComponent();
        }
    }
}
