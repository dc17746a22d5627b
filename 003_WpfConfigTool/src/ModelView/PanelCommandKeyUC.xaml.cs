/*
 * Creates its own PanelAccessKeyVM when constructed and uses it as the data context for the
 * control's XAML bindings.
 */
using System.Windows.Controls;
using WpfConfigTool.ViewModels;

namespace WpfConfigTool.ModelView
{
    public partial class PanelCommandKeyUC : UserControl
    {
        public PanelAccessKeyVM Context { get; set; }

        public PanelCommandKeyUC()
        {
            InitializeComponent();
            Context = new PanelAccessKeyVM();
            // Assigning Context later does not update DataContext; bindings keep this first
            // instance.
            DataContext = Context;
        }
    }
}
