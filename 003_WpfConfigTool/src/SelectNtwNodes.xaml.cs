using System.Windows;

using WpfConfigTool.ViewModels;

namespace WpfConfigTool
{
    /// <summary>
    /// Interaction logic for SelectNtwNodes.xaml: the nodes NetworkInfoVM found on the network,
    /// with their version information. NetworkInfoVM opens it with itself as DataContext.
    /// </summary>
    public partial class SelectNtwNodes : Window
    {
        public SelectNtwNodes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model's command bindings (SendToExcelCmd) are taken over when it arrives.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            NetworkInfoVM networkInfo = e.NewValue as NetworkInfoVM;
            if (networkInfo != null)
            {
                CommandBindings.AddRange(networkInfo.CommandBindings);
            }
        }
    }
}
